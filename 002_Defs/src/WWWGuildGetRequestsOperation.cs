/*
 * Fetches getGuildRequests for a guild by appending the gid from the stored request parameters to
 * the GetCUS() path. Decode guarantees that vals and its users array exist after parsing, so
 * callers always get an array, possibly an empty one.
 */
using UnityEngine;
using System.Text;
using System.Security.Cryptography;

public class WWWGuildGetRequestsOperation : WWWOperation
{
	public WWWGuildGetRequestsResultModel jsonData;

	private GuildGetRequestsRequestParams parameters;

	public WWWGuildGetRequestsOperation()
	{
	}

	public override void Routine()
	{
		StringBuilder _sb = new StringBuilder(this.GetCUS());
		_sb.Append ("/");
		_sb.Append (parameters.gid);

		this.StartRequest("getGuildRequests", _sb.ToString());
	}

	// オーバーライド
	protected override WWW_ERROR_CODE Decode(string json)
	{
		this.jsonData = JSONSerializer.Deserialize<WWWGuildGetRequestsResultModel>(json, false);

		if(this.jsonData.vals == null)
		{
			this.jsonData.vals = new GuildGetRequestsResultModel();
		}
		
		// Checked separately from vals, so a reply that has vals but no users still gets an empty
		// array.
		if(this.jsonData.vals.users == null)
		{
			this.jsonData.vals.users = new GuildRequestMemberModel[0];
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
	public void SetParams(GuildGetRequestsRequestParams _parameters)
	{
		parameters = _parameters;
	}
}
