/*
 * Asks the server for the combined master data by sending the locally cached version of each of
 * thirteen master cache types in one versions field. Routine builds and starts the request. Decode
 * stores the parsed model in jsonData and returns its result code. GetVals then exposes the
 * payload from jsonData.
 */
using UnityEngine;

[System.Serializable]
public class WWWAllMasterOperation : WWWOperation
{
	public WWWAllMasterModel jsonData;
	
	public WWWAllMasterOperation()
	{
	}

	public override void Routine()
	{
		base.Timeout = 60 * 1;	// 1分

		// The versions are passed by position, so their order here is the order
		// GetLocalVersionString receives them in. A new master type needs its version added at the
		// matching position.
		string _version = ALLMasterVersion.GetLocalVersionString(
			SaveManager.Instance.GetCacheVersion(MasterCache.Type.Skill), 
			SaveManager.Instance.GetCacheVersion(MasterCache.Type.LeaderSkill), 
			SaveManager.Instance.GetCacheVersion(MasterCache.Type.Slate), 
			SaveManager.Instance.GetCacheVersion(MasterCache.Type.Badge),
			SaveManager.Instance.GetCacheVersion(MasterCache.Type.FriendBuff),
			SaveManager.Instance.GetCacheVersion(MasterCache.Type.Ability),
			SaveManager.Instance.GetCacheVersion(MasterCache.Type.UserCognomen),
			SaveManager.Instance.GetCacheVersion(MasterCache.Type.UserEmblem),
			SaveManager.Instance.GetCacheVersion(MasterCache.Type.Purchase),
			SaveManager.Instance.GetCacheVersion(MasterCache.Type.AwakenPower),
			SaveManager.Instance.GetCacheVersion(MasterCache.Type.SkillEffect),
			SaveManager.Instance.GetCacheVersion(MasterCache.Type.CollaboPeriod),
			SaveManager.Instance.GetCacheVersion(MasterCache.Type.GooglePointReward)
			);

		WWWForm _form = this.GetFormWithCUS ();
		_form.AddField("versions", _version);

		this.StartRequest("getAllMaster", _form);
	}

	// オーバーライド
	protected override WWW_ERROR_CODE Decode(string json)
	{
		this.jsonData = JSONSerializer.Deserialize<WWWAllMasterModel>(json, true);

		return this.jsonData.code;
	}

	/// <summary>
	/// Valid only after Decode has filled jsonData. The as cast yields null when T does not match
	/// the payload type.
	/// </summary>
	public override T GetVals<T>()
	{
		return jsonData.vals as T;
	}
}
