/*
 * Tells the server that the player is quitting the multiplayer dungeon. Routine gathers the event,
 * dungeon, floor, hash, deck, formation, area, memory, turn, speed, yell and battler data from the
 * managers and posts them. Decode keeps the misClear result for GetVals. Every value is read at
 * call time, so no setup is needed.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Linq;
using System.Text;
using UnityEngine;

public class WWWMpQuitDungeonOperation : WWWSessionOperation
{
	public WWWMpQuitDungeonResponse jsonData;

	public override void Routine()
	{
		int dungeonId = GamePlayManager.Instance.DungeonId;
		int floorId = GamePlayManager.Instance.FloorId;
		string hash = GamePlayManager.Instance.Hash;
		// The area is sent one-based: AreaIndex 0 goes out as 1, whereas the battle status poll
		// sends AreaIndex unchanged.
		int area = GamePlayManager.Instance.AreaIndex + 1;
		DeckModel deck = UserManager.Instance.User.Deck;

		// A fresh builder is made on each call; ActiveDeck {3, 4} yields "[3,4]", and an empty
		// deck yields "[]".
		System.Text.StringBuilder Routine_deck = new StringBuilder(1024);
		Routine_deck.Append("[");
		for (int i = 0; i < deck.ActiveDeck.Length; i++)
		{
			if (i != 0)
			{
				Routine_deck.Append(",");
			}
			Routine_deck.Append(deck.ActiveDeck[i].ToString());
		}
		Routine_deck.Append("]");


		string pos = UnityUtility.MkString(GameUtility.FormationToArray(deck.ActiveDeckFormation), "[", ",", "]");

		WWWForm w = GetFormWithCUS();

		w.AddField("event_id", MpManager.Instance.event_id);
		w.AddField("dung", dungeonId);
		w.AddField("floor", floorId);
		w.AddField("hash", hash);
		w.AddField("deck", Routine_deck.ToString());
		w.AddField("pos", pos);
		w.AddField("area", area);
		w.AddField("memoryLS", GamePlayManager.Instance.MemoryLSToString());
		w.AddField("turn", GamePlayManager.Instance.GetTurns());
		w.AddField("turnRemained", GamePlayManager.Instance.GetDisplayTurns());
		w.AddField("x2", GamePlayManager.Instance.ResumeIsOptBtlSpeed ? 1 : 0);
		// A failure in SEND_ToString leaves out the awakening field without stopping the request.
		try
		{
			string sendData = GamePlayManager.Instance.SEND_ToString();
			w.AddField("awakening", sendData);
		}
		catch (System.Exception)
		{

		}
		MpUtility.SetSentAndReceivedYell(w, GamePlayManager.Instance.YellSentIds, GamePlayManager.Instance.YellRecvIds);
		MpUtility.SetBattlersId(w, GamePlayManager.Instance.BattlerMids);

		StartRequest("mpDungeonQuit", w);
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		jsonData = JSONSerializer.Deserialize<WWWMpQuitDungeonResponse>(json, true);
		return jsonData.code;
	}

	public override T GetVals<T>()
	{
		return jsonData.vals as T;
	}
}
