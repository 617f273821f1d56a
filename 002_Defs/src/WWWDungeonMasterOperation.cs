/*
 * Requests the dungeon master by sending six cached versions, one for each dungeon type from
 * Tutorial to Mp. These are read through SaveManager's GetDungMasterVersion rather than the
 * GetCacheVersion used by the other master requests. Decode keeps the parsed reply and returns its
 * code, and GetVals reads the payload from it.
 */
using UnityEngine;

public class WWWDungeonMasterOperation : WWWOperation
{
	public WWWDungeonModel jsonData;

	public WWWDungeonMasterOperation()
	{
	}

	public override void Routine()
	{
		base.Timeout = 60 * 1;	// 1分

		string _version = DungeonMasterVersion.GetLocalVersionString(
			SaveManager.Instance.GetDungMasterVersion(GameUtility.DungeonType.Tutorial), 
			SaveManager.Instance.GetDungMasterVersion(GameUtility.DungeonType.Normal), 
			SaveManager.Instance.GetDungMasterVersion(GameUtility.DungeonType.Technical), 
			SaveManager.Instance.GetDungMasterVersion(GameUtility.DungeonType.Challenge), 
			SaveManager.Instance.GetDungMasterVersion(GameUtility.DungeonType.Extra), 
			SaveManager.Instance.GetDungMasterVersion(GameUtility.DungeonType.Mp)
			);

		WWWForm _form = this.GetFormWithCUS ();
		_form.AddField("versions", _version);
		
		this.StartRequest("getDungeonMaster", _form);
	}

	// オーバーライド
	protected override WWW_ERROR_CODE Decode(string json)
	{
		this.jsonData = JSONSerializer.Deserialize<WWWDungeonModel>(json,true);

		return this.jsonData.code;
	}

	public override T GetVals<T>()
	{
		return jsonData.vals as T;
	}
}
