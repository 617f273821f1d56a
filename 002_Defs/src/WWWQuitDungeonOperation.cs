/*
 * Reports leaving a dungeon through the session base class. Routine reads the dungeon, floor,
 * hash, deck, formation, area, memory data, turn counts and double-speed flag from the managers at
 * send time and posts them as quitDungeon, adding the awakening data when available. The reply is
 * read into a plain WWWModel for its code only.
 */
using System;
using System.Text;
using UnityEngine;

public class WWWQuitDungeonOperation : WWWSessionOperation
{
	public WWWQuitDungeonOperation()
	{
	}

	public override void Routine()
	{
		int dungeonId = GamePlayManager.Instance.DungeonId;
		int floorId = GamePlayManager.Instance.FloorId;
		string hash = GamePlayManager.Instance.Hash;
		// AreaIndex counts from 0, so the first area is sent as 1.
		int area = GamePlayManager.Instance.AreaIndex + 1;
		DeckModel deck = UserManager.Instance.User.Deck;
		// The reused builder is cleared first. Each id is written with int.ToString, with commas
		// between ids, so ActiveDeck {10, 20} becomes [10,20].
		this.deck.Length = 0;
		this.deck.Append("[");
		for (int i = 0; i < deck.ActiveDeck.Length; i++)
		{
			if (i != 0)
			{
				this.deck.Append(",");
			}
			this.deck.Append(deck.ActiveDeck[i].ToString());
		}
		this.deck.Append("]");
		int[] formation = GameUtility.FormationToArray(deck.ActiveDeckFormation);
		string formationText = UnityUtility.MkString<int>(formation, "[", ",", "]");
		WWWForm formWithCUS = base.GetFormWithCUS();
		formWithCUS.AddField("dung", dungeonId);
		formWithCUS.AddField("floor", floorId);
		formWithCUS.AddField("hash", hash);
		formWithCUS.AddField("deck", this.deck.ToString());
		formWithCUS.AddField("pos", formationText);
		formWithCUS.AddField("area", area);
		formWithCUS.AddField("memoryLS", GamePlayManager.Instance.MemoryLSToString());
		formWithCUS.AddField("turn", GamePlayManager.Instance.GetTurns());
		formWithCUS.AddField("turnRemained", GamePlayManager.Instance.GetDisplayTurns());
		formWithCUS.AddField("x2", GamePlayManager.Instance.ResumeIsOptBtlSpeed ? 1 : 0);
		// If SEND_ToString throws, the awakening field is left out and the request is still sent.
		try
		{
			string awakening = GamePlayManager.Instance.SEND_ToString();
			formWithCUS.AddField("awakening", awakening);
		}
		catch (Exception)
		{
		}
		this.StartRequest("quitDungeon", formWithCUS);
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		this.jsonData = JSONSerializer.Deserialize<WWWModel>(json, true);
		return this.jsonData.code;
	}

	public WWWModel jsonData;

	private StringBuilder deck = new StringBuilder(0x400);
}
