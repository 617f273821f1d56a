/*
 * Renames a guild by posting the stored guild id and new name to changeGuildName. The reply
 * carries only a result code.
 */
using UnityEngine;
using System.Security.Cryptography;

public class WWWGuildChangeNameOperation : WWWOperation
{
	public WWWModel jsonData;

	private long   guildId;
	/// <summary>
	/// Stays empty until SetParams sets it.
	/// </summary>
	private string guildName = string.Empty;
	
	public WWWGuildChangeNameOperation()
	{
	}

	public override void Routine()
	{
		WWWForm _form = this.GetFormWithCUS ();

		_form.AddField("gid", guildId.ToString());
		_form.AddField("name", guildName);
		
		this.StartRequest("changeGuildName", _form);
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
	public void SetParams(long _guildId, string _guildName)
	{
		// Must be called before Routine, otherwise the gid field is sent as 0 and the name field
		// is empty.
		guildId   = _guildId;
		guildName = _guildName;
	}
}
