/*
 * Registers this device by posting otype, OS, model, UUID and cv to register. Decode then updates
 * WWWManager's Rt and Cc and refreshes master data when needed.
 */
using System;
using UnityEngine;

public class WWWRegisterOperation : WWWSessionOperation
{
	public WWWRegistModel jsonData;

	public override void Routine()
	{
		int otype = this.GetOtype();
		string deviceModel = SystemInfo.deviceModel;
		string operatingSystem = SystemInfo.operatingSystem;
		string uuid = this.GetUUID().Trim();
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("otype", otype);
		wwwform.AddField("osv", operatingSystem);
		wwwform.AddField("osn", deviceModel);
		wwwform.AddField("duid", uuid);
		wwwform.AddField("cv", BuildManager.Instance.ClientVersion);
		// The ad_id and ad_flag fields are added only once AIDManager reports Ready.
		if (AIDManager.Ready)
		{
			wwwform.AddField("ad_id", AIDManager.AID);
			wwwform.AddField("ad_flag", AIDManager.EnableLimit);
		}
		base.StartRequest("register", wwwform);
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		this.jsonData = JSONSerializer.Deserialize<WWWRegistModel>(json, false);
		// Rt is overwritten with the reply's rt before the code is checked.
		WWWManager.Instance.Rt = this.jsonData.rt;
		// This comparison must run before Cc is overwritten below. With a stored 4 and a reply of
		// 5, all master data is updated; with 5 and 5, it is not.
		if (this.jsonData.cc > WWWManager.Instance.Cc)
		{
			MasterManager.Instance.OnUpdateAllMaster();
		}
		// The boss dictionaries are cleared on every decode, whether or not master data was
		// refreshed.
		MasterManager.Instance.ClearBossesDictionaries();
		WWWManager.Instance.Cc = this.jsonData.cc;
		return this.jsonData.code;
	}
}
