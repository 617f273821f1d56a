/*
 * Sends searchGuild with a type and, for every type except 3, a prm value. It guarantees a
 * non-null result by substituting an empty guilds array when the reply has no vals.
 */
using UnityEngine;
using System.Security.Cryptography;

public class WWWGuildSearchOperation : WWWOperation
{
	public WWWGuildSearchResultModel jsonData;

	private GuildSearchRequestParams parameters;

	public WWWGuildSearchOperation()
	{
	}

	public override void Routine()
	{
		WWWForm _form = this.GetFormWithCUS ();

		_form.AddField("type",   parameters.type);
		// Type 3 sends no prm field. For example, type 1 posts both type and prm.
		if(parameters.type != 3)
		{
			_form.AddField("prm", parameters.prm);
		}

		this.StartRequest("searchGuild", _form);
	}

	// オーバーライド
	protected override WWW_ERROR_CODE Decode(string json)
	{
		this.jsonData = JSONSerializer.Deserialize<WWWGuildSearchResultModel>(json, false);

		if(this.jsonData.vals == null)
		{
			this.jsonData.vals = new GuildSearchResultModel();
			this.jsonData.vals.guilds = new GuildListModel[0];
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
	public void SetParams(GuildSearchRequestParams parameters_)
	{
		parameters = parameters_;
	}
}
