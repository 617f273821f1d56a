/*
 * Accepts a guild invitation. SetParams stores the guild id, which Routine posts as a string under
 * gid, so SetParams must run first. The reply is read for its code only, and GetVals always
 * returns null.
 */
using UnityEngine;

public class WWWGuildAcceptInvitationOperation : WWWOperation
{
	public WWWGuildAcceptInvitationOperation()
	{
	}

	public override void Routine()
	{
		WWWForm formWithCUS = base.GetFormWithCUS();
		formWithCUS.AddField("gid", this.guildId.ToString());
		this.StartRequest("acceptGuildInvitation", formWithCUS);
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

	public void SetParams(long _guildId)
	{
		this.guildId = _guildId;
	}

	public WWWModel jsonData;

	private long guildId;
}
