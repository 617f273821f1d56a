/*
 * Posts the clb and sub values set through SetParams to the appendCollaboReward endpoint. The
 * response carries only a status code, so GetVals returns default.
 */
using UnityEngine;

public class WWWAppendCollaboRewardOperation : WWWOperation
{
	public WWWModel jsonData;

	private int clb;

	private int sub;

	public override void Routine()
	{
		WWWForm form = base.GetFormWithCUS();
		form.AddField("clb", clb);
		form.AddField("sub", sub);
		base.StartRequest("appendCollaboReward", form);
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		jsonData = JSONSerializer.Deserialize<WWWModel>(json, true);
		return jsonData.code;
	}

	public override T GetVals<T>()
	{
		return default(T);
	}

	public void SetParams(int _clb, int _sub)
	{
		clb = _clb;
		sub = _sub;
	}
}
