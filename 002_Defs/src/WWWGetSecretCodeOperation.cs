/*
 * Posts the bare CUS form to getSecretCode. Decode keeps the parsed reply, and GetVals returns its
 * vals.
 */
using UnityEngine;

public class WWWGetSecretCodeOperation : WWWSessionOperation
{
	public WWWSecretCodeResultModel jsonData;

	public override void Routine()
	{
		WWWForm formWithCUS = base.GetFormWithCUS();
		base.StartRequest("getSecretCode", formWithCUS);
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		this.jsonData = JSONSerializer.Deserialize<WWWSecretCodeResultModel>(json, false);
		return this.jsonData.code;
	}

	public override T GetVals<T>()
	{
		return this.jsonData.vals as T;
	}
}
