/*
 * Sends a changeGuildMaster request. SetParams must run before Routine, which posts the stored
 * guild and user ids as gid and cuid. The reply carries only a result code, so GetVals returns
 * null, and both ids stay 0 if SetParams is skipped.
 */
using UnityEngine;
using System.Security.Cryptography;

public class WWWGuildChangeMasterOperation : WWWOperation
{
	public WWWModel jsonData;

	private long guildId;
	private long userId;

	public WWWGuildChangeMasterOperation()
	{
	}

	public override void Routine()
	{
		WWWForm _form = this.GetFormWithCUS ();

		_form.AddField("gid", guildId.ToString());
		_form.AddField("cuid", userId.ToString());
		
		this.StartRequest("changeGuildMaster", _form);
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
