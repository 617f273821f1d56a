/*
 * Sends leaveGuild by posting the stored guild id. Only the result code of the reply is kept, and
 * GetVals returns null.
 */
using UnityEngine;
using System.Security.Cryptography;

public class WWWGuildLeaveOperation : WWWOperation
{
	public WWWModel jsonData;

	private long guildId;


	public WWWGuildLeaveOperation()
	{
	}

	public override void Routine()
	{
		WWWForm _form = this.GetFormWithCUS ();

		// guildId is 0 if SetParams has not been called before Routine.
		_form.AddField("gid", guildId.ToString());
		
		this.StartRequest("leaveGuild", _form);
	}

	// オーバーライド
	protected override WWW_ERROR_CODE Decode(string json)
	{
		this.jsonData = JSONSerializer.Deserialize<WWWModel>(json, true);

		return this.jsonData.code;
	}

	public override T GetVals<T>()
	{
		return null;
	}

	// **********************************************
	// Public SetParam
	// **********************************************
	public void SetParams(long _guildId)
	{
		guildId = _guildId;
	}
}
