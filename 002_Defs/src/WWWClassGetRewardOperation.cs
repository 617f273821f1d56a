/*
 * Requests the class reward data with only the CUS path, reads the reply into
 * WWWClassRewardResultModel, and GetVals returns its vals.
 */
using UnityEngine;

public class WWWClassGetRewardOperation : WWWOperation
{
	public WWWClassGetRewardOperation()
	{
	}

	public override void Routine()
	{
		this.StartRequest("getClassRewardData", base.GetCUS());
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		this.jsonData = JSONSerializer.Deserialize<WWWClassRewardResultModel>(json, false);
		return this.jsonData.code;
	}

	public override T GetVals<T>()
	{
		return this.jsonData.vals as T;
	}

	public WWWClassRewardResultModel jsonData;
}
