/*
 * Sends a continue request for the current dungeon floor through the session base class. The
 * continue hash is made once per instance and saved through SaveManager, and the reply is read
 * into a plain WWWModel for its code only.
 */
using UnityEngine;

public class WWWContinueOperation : WWWSessionOperation
{
	public WWWContinueOperation()
	{
	}

	public override void Routine()
	{
		int dungeonId = GamePlayManager.Instance.DungeonId;
		int floorId = GamePlayManager.Instance.FloorId;
		// The hash is the MD5 of the game hash plus the current time text. It is created only
		// while empty, so running Routine again on the same instance resends the same hash.
		if (string.IsNullOrEmpty(this.hash))
		{
			this.hash = GameUtility.MD5(GamePlayManager.Instance.Hash + WWWManager.Instance.Now.ToString());
			SaveManager.Instance.SaveContinueHash(this.hash);
		}
		WWWForm formWithCUS = base.GetFormWithCUS();
		formWithCUS.AddField("dung", dungeonId);
		formWithCUS.AddField("floor", floorId);
		formWithCUS.AddField("dHash", GamePlayManager.Instance.Hash);
		formWithCUS.AddField("hash", this.hash);
		this.StartRequest("doContinue", formWithCUS);
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		this.jsonData = JSONSerializer.Deserialize<WWWModel>(json, true);
		return this.jsonData.code;
	}

	public WWWModel jsonData;

	private string hash;
}
