/*
 * Fetches getGvmRewardData for one guild, with the gid from SetParams appended after a slash to
 * the GetCUS() path. The typed reply is kept in jsonData for GetVals.
 */
using UnityEngine;
using System.Security.Cryptography;

public class WWWGvmGetRewardOperation : WWWOperation
{
	public WWWGvmGetRewardResultModel jsonData;

	private long gid;

	public WWWGvmGetRewardOperation()
	{
	}

	public override void Routine()
	{
		this.StartRequest("getGvmRewardData", this.GetCUS()  + "/" + gid.ToString());
	}

	// オーバーライド
	protected override WWW_ERROR_CODE Decode(string json)
	{
		this.jsonData = JSONSerializer.Deserialize<WWWGvmGetRewardResultModel>(json,false);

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
		gid = guildId;
	}
}
