/*
 * Posts the resume hash from GamePlayManager to restart a fortress run. Build must run first,
 * because Routine sends the hash field that Build fills. The reply is decoded as a break-dungeon
 * model.
 */
using UnityEngine;

public class WWWMpBreakFortressResOperation : WWWOperationMp
{
	public WWWBreakDungeonModel jsonData;

	private string hash;

	public WWWOperation Build()
	{
		// これで現在の跡地攻略情報に対するハッシュ値が決定する
		hash = GamePlayManager.Instance.ResumeHash;

		return this;
	}

	public override void Routine()
	{
		WWWForm w = GetFormWithCUS();

		w.AddField("hash", hash);

		StartRequest("mpFortressRestart", w);
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		jsonData = JSONSerializer.Deserialize<WWWBreakDungeonModel>(json, false);
		return jsonData.code;
	}

	public override T GetVals<T>()
	{
		return jsonData.vals as T;
	}
}
