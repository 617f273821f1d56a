/*
 * Claims one slate reward by its reId through receiveSlateReward. Decode keeps the parsed reply
 * for GetVals.
 */
using UnityEngine;

public class WWWReceiveSlateRewardOperation : WWWSessionOperation
{
	private int reId;

	public WWWReceiveSlateRewardResultModel jsonData;

	public override void Routine()
	{
		WWWForm formWithCUS = base.GetFormWithCUS();
		// SetParams must run first; otherwise reId is sent as 0.
		formWithCUS.AddField("reId", this.reId);
		base.StartRequest("receiveSlateReward", formWithCUS);
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		this.jsonData = JSONSerializer.Deserialize<WWWReceiveSlateRewardResultModel>(json, false);
		return this.jsonData.code;
	}

	public override T GetVals<T>()
	{
		return this.jsonData.vals as T;
	}
	
	public void SetParams(int _reId)
	{
		this.reId = _reId;
	}
}
