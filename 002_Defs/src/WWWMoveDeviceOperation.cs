/*
 * Moves an account to this device through moveDevice. The server gets the user id, mCode and hash
 * from SetParams, plus this device's otype, OS, model and UUID.
 */
using System;
using UnityEngine;

public class WWWMoveDeviceOperation : WWWSessionOperation
{
	private MoveDeviceRequestParams parameters;

	public WWWMoveDeviceResultModel jsonData;

	public override void Routine()
	{
		int otype = this.GetOtype();
		string deviceModel = SystemInfo.deviceModel;
		string operatingSystem = SystemInfo.operatingSystem;
		// The UUID is trimmed so that surrounding whitespace is not sent as part of duid.
		string uuid = this.GetUUID().Trim();
		// A plain form is built, so only the fields listed below are sent, with none added by
		// GetFormWithCUS.
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("cv", BuildManager.Instance.ClientVersion);
		wwwform.AddField("uid", this.parameters.userId);
		wwwform.AddField("mCode", this.parameters.mCode);
		wwwform.AddField("hash", this.parameters.hash);
		wwwform.AddField("otype", otype);
		wwwform.AddField("osv", operatingSystem);
		wwwform.AddField("osn", deviceModel);
		wwwform.AddField("duid", uuid);
		base.StartRequest("moveDevice", wwwform);
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		this.jsonData = JSONSerializer.Deserialize<WWWMoveDeviceResultModel>(json, false);
		return this.jsonData.code;
	}

	public override T GetVals<T>()
	{
		return this.jsonData.vals as T;
	}
	
	public void SetParams(MoveDeviceRequestParams _parameters)
	{
		this.parameters = _parameters;
	}
}
