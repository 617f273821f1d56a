/*
 * Sends a user id and mCode to certifyMdCode and keeps the parsed reply for GetVals. SetParams
 * must run before Routine, because Routine reads the stored parameters object.
 */
using UnityEngine;

public class WWWCertifyMdCodeOperation : WWWOperation
{
	public WWWCertifyMdCodeResultModel jsonData;

	private CertifyMdCodeRequestParams parameters;

	public override void Routine()
	{
		// This is a fresh form rather than GetFormWithCUS, so the request carries only cv, uid and
		// mCode.
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("cv", BuildManager.Instance.ClientVersion);
		wwwform.AddField("uid", this.parameters.userId);
		wwwform.AddField("mCode", this.parameters.mCode);
		base.StartRequest("certifyMdCode", wwwform);
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		this.jsonData = JSONSerializer.Deserialize<WWWCertifyMdCodeResultModel>(json, false);
		return this.jsonData.code;
	}

	public override T GetVals<T>()
	{
		return this.jsonData.vals as T;
	}
	
	public void SetParams(CertifyMdCodeRequestParams _parameters)
	{
		this.parameters = _parameters;
	}
}
