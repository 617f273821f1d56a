/*
 * Posts to requestGuild the gid from the GuildRequestRequestParams set through SetParams, and
 * keeps the typed reply in jsonData for GetVals.
 */
using UnityEngine;
using System.Security.Cryptography;

public class WWWGuildRequestOperation : WWWOperation
{
	public WWWGuildRequestResultModel jsonData;

	private GuildRequestRequestParams parameters;

	public WWWGuildRequestOperation()
	{
	}

	public override void Routine()
	{
		WWWForm _form = this.GetFormWithCUS ();

		// Throws if SetParams has not supplied parameters before Routine runs.
		_form.AddField("gid", parameters.gid.ToString());

		this.StartRequest("requestGuild", _form);
	}

	// オーバーライド
	protected override WWW_ERROR_CODE Decode(string json)
	{
		this.jsonData = JSONSerializer.Deserialize<WWWGuildRequestResultModel>(json,false);

		return this.jsonData.code;
	}

	public override T GetVals<T>()
	{
		return jsonData.vals as T;
	}

	// **********************************************
	// Public SetParam
	// **********************************************
	public void SetParams(GuildRequestRequestParams parameters_)
	{
		parameters = parameters_;
	}
}
