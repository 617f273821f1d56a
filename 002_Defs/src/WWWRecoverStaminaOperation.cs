/*
 * Recovers stamina by posting rType to recoverSta. Decode keeps the parsed reply, which GetVals
 * returns.
 */
using UnityEngine;

public class WWWRecoverStaminaOperation : WWWOperation
{
	public WWWRecoverStaminaModel jsonData;

	private int rType;

	public override void Routine()
	{
		WWWForm formWithCUS = base.GetFormWithCUS();
		// rType is whatever SetParameters stored, or 0 if SetParameters never ran.
		formWithCUS.AddField("rType", this.rType);
		base.StartRequest("recoverSta", formWithCUS);
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		this.jsonData = JSONSerializer.Deserialize<WWWRecoverStaminaModel>(json, false);
		return this.jsonData.code;
	}

	public override T GetVals<T>()
	{
		return this.jsonData.vals as T;
	}

	public void SetParameters(int _rType)
	{
		this.rType = _rType;
	}
}
