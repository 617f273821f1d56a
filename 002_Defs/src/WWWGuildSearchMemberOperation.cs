/*
 * Sends searchInviteMember. Routine posts gid and a search type, and Decode replaces a missing
 * result with an empty user array so callers need no null check.
 */
using UnityEngine;
using System.Security.Cryptography;

public class WWWGuildSearchMemberOperation : WWWOperation
{
	public WWWGuildSearchMemberResultModel jsonData;

	private GuildSearchMemberRequestParams parameters;

	public WWWGuildSearchMemberOperation()
	{
	}

	public override void Routine()
	{
		WWWForm _form = this.GetFormWithCUS ();

		_form.AddField("gid",    parameters.gid.ToString());
		_form.AddField("type",   parameters.type);

		// The prm field is sent only for type 1. Any other type posts gid and type alone.
		if(parameters.type == 1)
		{
			_form.AddField("prm", parameters.prm.ToString());
		}

		this.StartRequest("searchInviteMember", _form);
	}

	// オーバーライド
	protected override WWW_ERROR_CODE Decode(string json)
	{
		this.jsonData = JSONSerializer.Deserialize<WWWGuildSearchMemberResultModel>(json, false);

		// Only a reply with no vals gets the substitute. A reply that has vals keeps whatever
		// users it carried.
		if(this.jsonData.vals == null)
		{
			this.jsonData.vals = new GuildSearchMemberResultModel();
			this.jsonData.vals.users = new GuildSimpleMemberListModel[0];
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
	public void SetParams(GuildSearchMemberRequestParams parameters_)
	{
		parameters = parameters_;
	}
}
