/*
 * Asks the server to continue the current multiplayer dungeon. It sends the dungeon, floor, game
 * hash, event id and a continue hash, and the reply holds only a code.
 */
using UnityEngine;

public class WWWMpDungeonContinueOperation : WWWSessionOperation
{
	public WWWModel jsonData;

	private string hash;

	public override void Routine()
	{
		int dungeonId = GamePlayManager.Instance.DungeonId;
		int floorId = GamePlayManager.Instance.FloorId;
		// The continue hash is made once per instance from the game hash and the current time,
		// then saved, so a repeated Routine sends the same value rather than a fresh one.
		if (string.IsNullOrEmpty(hash))
		{
			hash = GameUtility.MD5(GamePlayManager.Instance.Hash + WWWManager.Instance.Now.ToString());
			SaveManager.Instance.SaveContinueHash(hash);
		}

		WWWForm w = GetFormWithCUS();

		w.AddField("dung", dungeonId);
		w.AddField("floor", floorId);
		w.AddField("dHash", GamePlayManager.Instance.Hash);
		w.AddField("hash", hash);
		w.AddField("event_id", MpManager.Instance.event_id);

		StartRequest("mpDungeonContinue", w);
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		jsonData = JSONSerializer.Deserialize<WWWModel>(json, true);
		return jsonData.code;
	}
}
