/*
 * Fetches getGuildMembers with a path request rather than a form. Routine appends a slash and the
 * string form of the stored request parameters to GetCUS().
 */
using UnityEngine;
using System.Security.Cryptography;

public class WWWGuildGetMembersOperation : WWWOperation
{
	public WWWGuildGetMembersResultModel jsonData;

	private GuildGetMembersRequestParams parameters;

	public WWWGuildGetMembersOperation()
	{
	}

	public override void Routine()
	{
		// Depends on GuildGetMembersRequestParams.ToString producing the path segment. A null
		// parameters throws here.
		string _url = this.GetCUS() + "/" + parameters.ToString(); 

		this.StartRequest("getGuildMembers", _url);
	}

	// オーバーライド
	protected override WWW_ERROR_CODE Decode(string json)
	{
		this.jsonData = JSONSerializer.Deserialize<WWWGuildGetMembersResultModel>(json, false);

		return this.jsonData.code;
	}

	public override T GetVals<T>()
	{
		return jsonData.vals as T;
	}

	// **********************************************
	// Public SetParam
	// **********************************************
	public void SetParams(GuildGetMembersRequestParams _parameters)
	{
		parameters = _parameters;
	}
}
