/*
 * Sends inviteGuildMember by posting the stored guild id and the invitee's user id as gid and
 * iuid. The reply is only a result code, so GetVals returns null.
 */
using UnityEngine;
using System.Security.Cryptography;

public class WWWGuildInviteMemberOperation : WWWOperation
{
	public WWWModel jsonData;

	private long guildId;
	private long userId;

	public WWWGuildInviteMemberOperation()
	{
	}

	public override void Routine()
	{
		WWWForm _form = this.GetFormWithCUS ();

		_form.AddField("gid", guildId.ToString());
		_form.AddField("iuid", userId.ToString());
		
		this.StartRequest("inviteGuildMember", _form);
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
	public void SetParams(long _guildId, long _userId)
	{
		// Both ids default to 0 until this runs.
		guildId = _guildId;
		userId  = _userId;
	}
}
