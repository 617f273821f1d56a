/*
 * Reports a finished multiplayer dungeon. Routine gathers the session hash, active deck,
 * formation, turn counts, memory data and yell and battler ids from the game managers and posts
 * them. Decode stores the reply as a multiplayer result for GetVals. Nothing needs setting up
 * first, because every value is read when Routine runs.
 */
using System.Linq;
using System.Text;
using UnityEngine;

public class WWWMpClearDungeonOperation : WWWOperationMp
{
	public WWWMpClearResponse jsonData;
	/// <summary>
	/// Kept per instance and cleared at the start of each Routine, so a repeated call rebuilds the
	/// deck string instead of appending to the old one.
	/// </summary>
	StringBuilder Routine_deck = new StringBuilder(1024);

	public override void Routine()
	{
		int dungeonId = GamePlayManager.Instance.DungeonId;
		int floorId = GamePlayManager.Instance.FloorId;
		string hash = GamePlayManager.Instance.Hash;
		DeckModel deck = UserManager.Instance.User.Deck;


		Routine_deck.Length = 0;
		Routine_deck.Append("[");
		// Builds a bracketed comma list by hand; for example, ActiveDeck {12, 34} gives "[12,34]",
		// and an empty deck gives "[]".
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


		w.AddField("hash", hash);
		w.AddField("deck", Routine_deck.ToString());
		w.AddField("pos", pos);
		w.AddField("turn", GamePlayManager.Instance.GetTurns());
		w.AddField("turnRemained", GamePlayManager.Instance.GetDisplayTurns());
		w.AddField("memoryLS", GamePlayManager.Instance.MemoryLSToString());
		// If SEND_ToString throws, the awakening field is left out and the request still goes
		// ahead.
		try
		{
			string sendData = GamePlayManager.Instance.SEND_ToString();
			w.AddField("awakening", sendData);
		}
		catch (System.Exception)
		{

		}
		if (GameManager.Instance.IsPlayTutorial)
		{
			w.AddField("tutorial", 1300);			// 1300はクライアント側で任意の数字
		}

		// x2 is 1 when ResumeIsOptBtlSpeed is set, otherwise 0.
		w.AddField("x2", GamePlayManager.Instance.ResumeIsOptBtlSpeed ? 1 : 0);
		MpUtility.SetSentAndReceivedYell(w, GamePlayManager.Instance.YellSentIds, GamePlayManager.Instance.YellRecvIds);
		MpUtility.SetBattlersId(w, GamePlayManager.Instance.BattlerMids);

		StartRequest("mpDungeonFinish", w);
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		jsonData = JSONSerializer.Deserialize<WWWMpClearResponse>(json, false);
		return jsonData.code;
	}

	public override T GetVals<T>()
	{
		return jsonData.vals as T;
	}
}
