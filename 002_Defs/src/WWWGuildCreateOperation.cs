/*
 * Creates a guild from the GuildCreateRequestParams object given to SetParams. Routine posts its
 * name, dismissSt and policy list, and the typed creation result is kept in jsonData for GetVals.
 */
using UnityEngine;
using System.Security.Cryptography;

public class WWWGuildCreateOperation : WWWOperation
{
	public WWWGuildCreateResultModel jsonData;

	private GuildCreateRequestParams parameters;

	public WWWGuildCreateOperation()
	{
	}

	public override void Routine()
	{
		// parameters has no default, so Routine throws if SetParams was not called first.
		WWWForm _form = this.GetFormWithCUS ();

		_form.AddField("name",    parameters.name);
		_form.AddField("dismissSt", parameters.dismissSt);
		_form.AddField("policy",  UnityUtility.MkString (parameters.policy, "[", ",", "]"));

		this.StartRequest("createGuild", _form);
	}

	// オーバーライド
	protected override WWW_ERROR_CODE Decode(string json)
	{
		this.jsonData = JSONSerializer.Deserialize<WWWGuildCreateResultModel>(json, false);

		return this.jsonData.code;
	}

	public override T GetVals<T>()
	{
		return jsonData.vals as T;
	}

	// **********************************************
	// Public SetParam
	// **********************************************
	public void SetParams(GuildCreateRequestParams parameters_)
	{
		parameters = parameters_;
	}
}
