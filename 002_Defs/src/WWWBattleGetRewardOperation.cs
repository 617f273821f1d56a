/*
 * Requests the battle reward data with only the CUS path, reads the reply into
 * WWWBattleRewardResultModel, and GetVals returns its vals.
 */
using UnityEngine;

public class WWWBattleGetRewardOperation : WWWOperation
{
	public WWWBattleGetRewardOperation()
	{
	}

	public override void Routine()
	{
		this.StartRequest("getBattleRewardData", base.GetCUS());
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		this.jsonData = JSONSerializer.Deserialize<WWWBattleRewardResultModel>(json, false);
		return this.jsonData.code;
	}

	public override T GetVals<T>()
	{
		return this.jsonData.vals as T;
	}

	public WWWBattleRewardResultModel jsonData;
}
