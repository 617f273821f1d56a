/*
 * Reports a cleared dungeon floor. Routine reads the dungeon, floor, hash, deck, formation, slate
 * total, turn counts and memory data straight from the managers at send time, with no Build step,
 * and posts them as clearDungeon. The awakening data, tutorial marker and double-speed flag are
 * added when they apply. The reply is read into WWWResultModel.
 */
using System;
using System.Text;
using UnityEngine;

public class WWWClearDungeonOperation : WWWOperation
{
	public WWWClearDungeonOperation()
	{
	}

	public override void Routine()
	{
		int dungeonId = GamePlayManager.Instance.DungeonId;
		int floorId = GamePlayManager.Instance.FloorId;
		string hash = GamePlayManager.Instance.Hash;
		DeckModel deck = UserManager.Instance.User.Deck;
		// The reused builder is cleared first. Each deck id goes through NumString with commas
		// between ids, so ActiveDeck {10, 20} gives "[" + NumString(10) + "," + NumString(20) +
		// "]".
		this.Routine_deck.Length = 0;
		this.Routine_deck.Append("[");
		for (int i = 0; i < deck.ActiveDeck.Length; i++)
		{
			if (i != 0)
			{
				this.Routine_deck.Append(",");
			}
			this.Routine_deck.Append(UnityUtility.NumString(deck.ActiveDeck[i]));
		}
		this.Routine_deck.Append("]");
		int[] formation = GameUtility.FormationToArray(deck.ActiveDeckFormation);
		string formationText = UnityUtility.MkString<int>(formation, "[", ",", "]");
		WWWForm formWithCUS = base.GetFormWithCUS();
		formWithCUS.AddField("dung", dungeonId);
		formWithCUS.AddField("floor", floorId);
		formWithCUS.AddField("hash", hash);
		formWithCUS.AddField("deck", this.Routine_deck.ToString());
		formWithCUS.AddField("pos", formationText);
		formWithCUS.AddField("slate", GamePlayManager.Instance.TotalSlate);
		formWithCUS.AddField("turn", GamePlayManager.Instance.GetTurns());
		formWithCUS.AddField("turnRemained", GamePlayManager.Instance.GetDisplayTurns());
		formWithCUS.AddField("memoryLS", GamePlayManager.Instance.MemoryLSToString());
		// If SEND_ToString throws, the awakening field is left out and the request is still sent.
		try
		{
			string awakening = GamePlayManager.Instance.SEND_ToString();
			formWithCUS.AddField("awakening", awakening);
		}
		catch (Exception)
		{
		}
		if (GameManager.Instance.IsPlayTutorial)
		{
			formWithCUS.AddField("tutorial", 1300);
		}
		// The double battle speed option is sent as x2, 1 when on and 0 when off.
		formWithCUS.AddField("x2", GamePlayManager.Instance.ResumeIsOptBtlSpeed ? 1 : 0);
		this.StartRequest("clearDungeon", formWithCUS);
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		this.jsonData = JSONSerializer.Deserialize<WWWResultModel>(json, false);
		return this.jsonData.code;
	}

	public override T GetVals<T>()
	{
		return this.jsonData.vals as T;
	}

	public WWWResultModel jsonData;

	private StringBuilder Routine_deck = new StringBuilder(0x400);
}
