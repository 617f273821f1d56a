/*
 * Fetches getGvmMembers for a guild by appending the stored gid to GetCUS(). Decode fills in an
 * empty users array when the reply has no vals, so callers always get a usable list.
 */
using UnityEngine;
using System.Security.Cryptography;

public class WWWGvmGetMembersOperation : WWWOperation
{
	public WWWGvmGetMembersResultModel jsonData;

	private long gid;

	public WWWGvmGetMembersOperation()
	{
	}

	public override void Routine()
	{
		this.StartRequest("getGvmMembers", this.GetCUS() + "/" + gid.ToString());
	}

	// オーバーライド
	protected override WWW_ERROR_CODE Decode(string json)
	{
		this.jsonData = JSONSerializer.Deserialize<WWWGvmGetMembersResultModel>(json,false);

		if(this.jsonData.vals == null)
		{
			this.jsonData.vals = new GvmGetMembersResultModel();
			this.jsonData.vals.users = new GvmMemberModel[0];
		}

		return this.jsonData.code;
	}

	public override T GetVals<T>()
	{
		return jsonData.vals as T;
	}

	// **********************************************
	// Public SetParam
	// **********************************************
	public void SetParams(long guildId)
	{
		// gid stays 0 until this runs.
		gid = guildId;
	}
}
