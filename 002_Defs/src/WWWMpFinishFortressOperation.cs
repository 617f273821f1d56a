/*
 * Reports the end of a fortress battle. Routine sends the same deck, formation, turn, memory, yell
 * and battler data as the dungeon finish, plus map_path_id and two damage values. Decode keeps the
 * multiplayer result for GetVals. map_path_id comes from GameManager, so GameManager must already
 * hold the fortress path when Routine runs.
 */
using System.Linq;
using System.Text;
using UnityEngine;

public class WWWMpFinishFortressOperation : WWWOperationMp
{
	public WWWMpFinishFortressResponse jsonData;
	/// <summary>
	/// Reused across calls and emptied first in Routine; for ActiveDeck {5, 8, 13}, the field
	/// becomes "[5,8,13]".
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

		w.AddField("map_path_id", GameManager.Instance.MapPathId);

		w.AddField("hash", hash);
		w.AddField("deck", Routine_deck.ToString());
		w.AddField("pos", pos);
		w.AddField("turn", GamePlayManager.Instance.GetTurns());
		w.AddField("turnRemained", GamePlayManager.Instance.GetDisplayTurns());
		w.AddField("memoryLS", GamePlayManager.Instance.MemoryLSToString());
		// A throw from SEND_ToString only drops the awakening field; the rest of the request is
		// still sent.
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
			w.AddField("tutorial", 1300);           // 1300はクライアント側で任意の数字
		}

		w.AddField("x2", GamePlayManager.Instance.ResumeIsOptBtlSpeed ? 1 : 0);
		// WWWForm.AddField accepts strings or ints, so the damage values are sent as text.
		w.AddField("atk", GamePlayManager.Instance.FortressEncodeDamage.ToString());
		// matk stays 0 unless member attack damage has been set; when it is unset, "0" is sent.
		long matk = 0;
		if (GamePlayManager.Instance.IsMemberAttackDamageSet)
		{
			matk = GamePlayManager.Instance.MemberAttackDamage;
		}
		w.AddField("matk", matk.ToString());
		MpUtility.SetSentAndReceivedYell(w, GamePlayManager.Instance.YellSentIds, GamePlayManager.Instance.YellRecvIds);
		MpUtility.SetBattlersId(w, GamePlayManager.Instance.BattlerMids);

		StartRequest("mpFortressFinish", w);
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		jsonData = JSONSerializer.Deserialize<WWWMpFinishFortressResponse>(json, false);
		return jsonData.code;
	}

	public override T GetVals<T>()
	{
		return jsonData.vals as T;
	}
}
