/*
 * Logs in by posting device and client details to login. Decode keeps the parsed reply for
 * GetVals.
 */
using UnityEngine;

public class WWWLoginOperation : WWWSessionOperation
{
	public WWWLoginModel jsonData;

	public override void Routine()
	{
		int otype = this.GetOtype();
		int clientVersion = BuildManager.Instance.ClientVersion;
		string operatingSystem = SystemInfo.operatingSystem;
		string uuid = this.GetUUID();
		// A plain form is used, not GetFormWithCUS. The server gets otype, cv, osv from
		// SystemInfo.operatingSystem, duid from GetUUID, and dtoken from Initializer.DToken.
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("otype", otype);
		wwwform.AddField("cv", clientVersion);
		wwwform.AddField("osv", operatingSystem);
		wwwform.AddField("duid", uuid);
		wwwform.AddField("dtoken", Initializer.DToken);
		base.StartRequest("login", wwwform);
	}
	
	protected override WWW_ERROR_CODE Decode(string json)
	{
		this.jsonData = JSONSerializer.Deserialize<WWWLoginModel>(json, false);
		return this.jsonData.code;
	}

	public override T GetVals<T>()
	{
		return this.jsonData.vals as T;
	}
}
