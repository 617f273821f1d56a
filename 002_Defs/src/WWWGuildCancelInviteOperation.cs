/*
 * Withdraws a guild invitation. SetParams must supply the parameters before Routine, which sends
 * the guild id, the invited user and the mail id, the mail id under the key mid. The reply is read
 * for its code only, and GetVals always returns null.
 */
using UnityEngine;

public class WWWGuildCancelInviteOperation : WWWOperation
{
	public WWWGuildCancelInviteOperation()
	{
	}

	public override void Routine()
	{
		WWWForm formWithCUS = base.GetFormWithCUS();
		formWithCUS.AddField("gid", this.parameters.gid.ToString());
		formWithCUS.AddField("ruid", this.parameters.ruid.ToString());
		formWithCUS.AddField("mid", this.parameters.mailId.ToString());
		this.StartRequest("cancelUserInvite", formWithCUS);
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		this.jsonData = JSONSerializer.Deserialize<WWWModel>(json, true);
		return this.jsonData.code;
	}

	public override T GetVals<T>()
	{
		return (T)((object)null);
	}

	public void SetParams(GuildCancelInviteRequestParams _parameters)
	{
		this.parameters = _parameters;
	}

	public WWWModel jsonData;

	private GuildCancelInviteRequestParams parameters;
}
