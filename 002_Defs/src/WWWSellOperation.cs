/*
 * Sells units by posting SellRequestParams.uids as "muids" to sellUnit. Decode keeps the parsed
 * reply for GetVals.
 */
using UnityEngine;

public class WWWSellOperation : WWWOperation
{
	public WWWSellResultModel jsonData;

	private SellRequestParams parameters;

	public override void Routine()
	{
		// SetParams must run before Routine, because parameters is read here.
		string muids = UnityUtility.MkString<int>(this.parameters.uids, "[", ",", "]");
		WWWForm formWithCUS = base.GetFormWithCUS();
		formWithCUS.AddField("muids", muids);
		base.StartRequest("sellUnit", formWithCUS);
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		this.jsonData = JSONSerializer.Deserialize<WWWSellResultModel>(json, false);
		return this.jsonData.code;
	}

	public override T GetVals<T>()
	{
		return this.jsonData.vals as T;
	}
	
	public void SetParams(SellRequestParams parameters_)
	{
		this.parameters = parameters_;
	}
}
