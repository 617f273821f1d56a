/*
 * Sends dissolveGuild, posting only the gid taken from the GuildDissolveRequestParams set by
 * SetParams. The reply carries just a result code.
 */
using UnityEngine;
using System.Security.Cryptography;

public class WWWGuildDissolveOperation : WWWOperation
{
	public WWWModel jsonData;

	private GuildDissolveRequestParams parameters;

	public WWWGuildDissolveOperation()
	{
	}

	public override void Routine()
	{
		WWWForm _form = this.GetFormWithCUS ();

		// Throws if SetParams has not supplied parameters before Routine runs.
		_form.AddField("gid", parameters.gid.ToString());
		
		this.StartRequest("dissolveGuild", _form);
	}

	// オーバーライド
	protected override WWW_ERROR_CODE Decode(string json)
	{
		this.jsonData = JSONSerializer.Deserialize<WWWModel>(json,true);

		return this.jsonData.code;
	}

	public override T GetVals<T>()
	{
		return null;
	}

	// **********************************************
	// Public SetParam
	// **********************************************
	public void SetParams(GuildDissolveRequestParams parameters_)
	{
		parameters = parameters_;
	}
}
