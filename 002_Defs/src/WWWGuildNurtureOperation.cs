/*
 * Sends a nurtureGuild request, posting gid, type and point from the GuildNurtureRequestParams set
 * through SetParams. The typed nurture result is kept for GetVals.
 */
using UnityEngine;
using System.Security.Cryptography;

public class WWWGuildNurtureOperation : WWWOperation
{
	public WWWGuildNurtureResultModel jsonData;

	private GuildNurtureRequestParams parameters;

	public WWWGuildNurtureOperation()
	{
	}

	public override void Routine()
	{
		// parameters must be set before Routine, otherwise reading its fields throws.
		WWWForm _form = this.GetFormWithCUS ();

		_form.AddField("gid", parameters.gid.ToString());
		_form.AddField("type", parameters.type);
		_form.AddField("point",  parameters.point);

		this.StartRequest("nurtureGuild", _form);
	}

	// オーバーライド
	protected override WWW_ERROR_CODE Decode(string json)
	{
		this.jsonData = JSONSerializer.Deserialize<WWWGuildNurtureResultModel>(json,false);

		return this.jsonData.code;
	}

	public override T GetVals<T>()
	{
		return jsonData.vals as T;
	}

	// **********************************************
	// Public SetParam
	// **********************************************
	public void SetParams(GuildNurtureRequestParams parameters_)
	{
		parameters = parameters_;
	}
}
