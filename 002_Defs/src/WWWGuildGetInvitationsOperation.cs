/*
 * Fetches getGuildInvitations using only the base form, and keeps the parsed list in jsonData.
 */
using UnityEngine;
using System.Security.Cryptography;

public class WWWGuildGetInvitationsOperation : WWWOperation
{
	public WWWGuildGetInvitationsResultModel jsonData;

	public WWWGuildGetInvitationsOperation()
	{
	}

	public override void Routine()
	{
		WWWForm _form = this.GetFormWithCUS ();
		
		this.StartRequest("getGuildInvitations", _form);
	}

	// オーバーライド
	protected override WWW_ERROR_CODE Decode(string json)
	{
		this.jsonData = JSONSerializer.Deserialize<WWWGuildGetInvitationsResultModel>(json, false);

		// Only a reply with no vals at all is replaced by an empty model with a zero-length guilds
		// array, so callers can loop without a null check.
		if(this.jsonData.vals == null)
		{
			this.jsonData.vals = new GuildGetInvitationsResultModel();
			this.jsonData.vals.guilds = new GuildListModel[0];
		}

		return this.jsonData.code;
	}

	public override T GetVals<T>()
	{
		return jsonData.vals as T;
	}
}
