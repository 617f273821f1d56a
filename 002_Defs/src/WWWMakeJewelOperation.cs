/*
 * Sends the unit ids in JewelizeRequestParams.uids to makeJewelItem. Decode keeps the parsed reply
 * for GetVals.
 */
using UnityEngine;

public class WWWMakeJewelOperation : WWWOperation
{
	private WWWJewelizeResultModel jsonData;

	private JewelizeRequestParams parameters;

	public override void Routine()
	{
		// SetParams must run first, because parameters is read here without a check.
		string muids = UnityUtility.MkString<int>(this.parameters.uids, "[", ",", "]");
		WWWForm formWithCUS = base.GetFormWithCUS();
		formWithCUS.AddField("muids", muids);
		base.StartRequest("makeJewelItem", formWithCUS);
	}

	public override T GetVals<T>()
	{
		return this.jsonData.vals as T;
	}
	
	public void SetParams(JewelizeRequestParams parameters_)
	{
		this.parameters = parameters_;
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		this.jsonData = JSONSerializer.Deserialize<WWWJewelizeResultModel>(json, false);
		return this.jsonData.code;
	}
}
