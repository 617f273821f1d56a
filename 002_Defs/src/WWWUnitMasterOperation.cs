/*
 * Requests the unit master, sending the locally cached Unit version in the versions field, and
 * keeps the parsed reply in jsonData for GetVals.
 */
using UnityEngine;

public class WWWUnitMasterOperation : WWWOperation
{
	public WWWUnitModel jsonData;

	public WWWUnitMasterOperation()
	{
	}

	public override void Routine()
	{
		base.Timeout = 60 * 1;	// 1分

		string _version = UnitMasterVersion.GetLocalVersionString(
			SaveManager.Instance.GetCacheVersion(MasterCache.Type.Unit));

		WWWForm _form = this.GetFormWithCUS ();
		_form.AddField("versions", _version);
		
		this.StartRequest("getUnitMaster", _form);
	}

	// オーバーライド
	protected override WWW_ERROR_CODE Decode(string json)
	{
		this.jsonData = JSONSerializer.Deserialize<WWWUnitModel>(json,true);

		return this.jsonData.code;
	}

	public override T GetVals<T>()
	{
		// jsonData must already be set by Decode. The as cast gives null when T is not the payload
		// type.
		return jsonData.vals as T;
	}
}
