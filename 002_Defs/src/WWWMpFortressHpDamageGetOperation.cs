/*
 * Requests the fortress HP damage for the current game hash, which is read from GamePlayManager
 * when Routine runs; GetVals then yields the MpFortressHpDamageGetModel.
 */
using UnityEngine;

public class WWWMpFortressHpDamageGetOperation : WWWOperationMp
{
	public WWWMpFortressHpDamageGetResponse jsonData;

	public override void Routine()
	{
		string hash = GamePlayManager.Instance.Hash;

		WWWForm w = GetFormWithCUS();

		w.AddField("hash", hash);

		StartRequest("mpFortressHpDamageGet", w);
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		jsonData = JSONSerializer.Deserialize<WWWMpFortressHpDamageGetResponse>(json, false);
		return jsonData.code;
	}

	public override T GetVals<T>()
	{
		return jsonData.vals as T;
	}
}
