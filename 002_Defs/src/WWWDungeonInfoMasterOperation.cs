/*
 * Requests the dungeon-info master, sending the cached FieldItem and FieldGimmick versions in the
 * versions field, and keeps the parsed reply in jsonData for Decode and GetVals.
 */
using UnityEngine;


public class WWWDungeonInfoMasterOperation : WWWOperation
{
	public WWWDungeonInfoModel jsonData;

	public WWWDungeonInfoMasterOperation()
	{
	}

	public override void Routine()
	{
		base.Timeout = 60 * 1;	// 1分

		string _version = DungeonInfoMasterVersion.GetLocalVersionString(
							SaveManager.Instance.GetCacheVersion(MasterCache.Type.FieldItem), 
							SaveManager.Instance.GetCacheVersion(MasterCache.Type.FieldGimmick));

		WWWForm _form = this.GetFormWithCUS ();
		_form.AddField("versions", _version);
		
		this.StartRequest("getDungeonInfoMaster", _form);
	}

	// オーバーライド
	protected override WWW_ERROR_CODE Decode(string json)
	{
		this.jsonData = JSONSerializer.Deserialize<WWWDungeonInfoModel>(json,false);

		return this.jsonData.code;
	}

	/// <summary>
	/// The as cast returns null if T is not the payload type.
	/// </summary>
	public override T GetVals<T>()
	{
		return jsonData.vals as T;
	}
}
