/*
 * Requests the mission master, sending the cached mission version in the versions field, and keeps
 * the parsed reply in jsonData for GetVals, following the same pattern as the other master
 * requests.
 */
using UnityEngine;

public class WWWMissionMasterOperation : WWWOperation
{
	public WWWMissionModel jsonData;

	public WWWMissionMasterOperation()
	{
	}

	public override void Routine()
	{
		base.Timeout = 60 * 1;	// 1分

		string _version = MissionMasterVersion.GetLocalVersionString(
			SaveManager.Instance.GetCacheVersion(MasterCache.Type.mission));

		WWWForm _form = this.GetFormWithCUS ();
		_form.AddField("versions", _version);
		
		this.StartRequest("getMissionMaster", _form);
	}

	// オーバーライド
	protected override WWW_ERROR_CODE Decode(string json)
	{
		this.jsonData = JSONSerializer.Deserialize<WWWMissionModel>(json,true);

		return this.jsonData.code;
	}

	public override T GetVals<T>()
	{
		return jsonData.vals as T;
	}
}
