/*
 * Requests getGuildRewardData with the GetCUS() string as the whole path, and keeps the reply,
 * typed as a battle reward result, in jsonData.
 */
using UnityEngine;
using System.Security.Cryptography;

public class WWWGuildGetRewardOperation : WWWOperation
{
	public WWWBattleRewardResultModel jsonData;

	public WWWGuildGetRewardOperation()
	{
	}

	public override void Routine()
	{
		this.StartRequest("getGuildRewardData", this.GetCUS());
	}

	// オーバーライド
	protected override WWW_ERROR_CODE Decode(string json)
	{
		this.jsonData = JSONSerializer.Deserialize<WWWBattleRewardResultModel>(json,false);

		return this.jsonData.code;
	}

	public override T GetVals<T>()
	{
		return jsonData.vals as T;
	}
}
