/*
 * Requests getMdCode with the CUS form and keeps the parsed reply for GetVals.
 */
using UnityEngine;

public class WWWGetMdCodeOperation : WWWOperation
{
	private WWWMdCodeGetResultModel jsonData;

	private string mData;

	public override void Routine()
	{
		WWWForm formWithCUS = base.GetFormWithCUS();
		// mData is sent only when it is non-null and non-empty. If SetParams was never called, or
		// got an empty string, the form carries just the CUS fields.
		if (!string.IsNullOrEmpty(this.mData))
		{
			formWithCUS.AddField("mData", this.mData);
		}
		base.StartRequest("getMdCode", formWithCUS);
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		this.jsonData = JSONSerializer.Deserialize<WWWMdCodeGetResultModel>(json, false);
		return this.jsonData.code;
	}

	public override T GetVals<T>()
	{
		return this.jsonData.vals as T;
	}
	
	public void SetParams(string _mData)
	{
		this.mData = _mData;
	}
}
