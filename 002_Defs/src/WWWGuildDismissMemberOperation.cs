/*
 * Sends dismissGuildMember with the stored guild id and the user id as gid and duid. As in the
 * other guild-changing operations here, the reply is only a result code and GetVals returns null.
 * Both ids are 0 until SetParams runs.
 */
using UnityEngine;
using System.Security.Cryptography;

public class WWWGuildDismissMemberOperation : WWWOperation
{
	public WWWModel jsonData;

	private long guildId;
	private long userId;


	public WWWGuildDismissMemberOperation()
	{
	}

	public override void Routine()
	{
		WWWForm _form = this.GetFormWithCUS ();

		_form.AddField("gid", guildId.ToString());
		_form.AddField("duid", userId.ToString());
		
		this.StartRequest("dismissGuildMember", _form);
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
		guildId = _guildId;
		userId  = _userId;
	}
}
