/*
 * Requests the getUserInvitations endpoint for one guild. It appends the guild id set through
 * SetParams to the GetCUS() path and keeps the parsed reply in jsonData.
 */
using UnityEngine;
using System.Text;
using System.Security.Cryptography;

public class WWWGuildGetRecruitsOperation : WWWOperation
{
	public WWWGuildGetRecruitsResultModel jsonData;

	/// <summary>
	/// Stays 0 until SetParams runs, so without it the path ends in /0.
	/// </summary>
	private long guildId;
	public WWWGuildGetRecruitsOperation()
	{
	}

	public override void Routine()
	{
		StringBuilder _sb = new StringBuilder(this.GetCUS());
		_sb.Append ("/");
		_sb.Append (guildId);
	
		this.StartRequest("getUserInvitations", _sb.ToString());
	}

	// オーバーライド
	protected override WWW_ERROR_CODE Decode(string json)
	{
		this.jsonData = JSONSerializer.Deserialize<WWWGuildGetRecruitsResultModel>(json,false);

		return this.jsonData.code;
	}

	public override T GetVals<T>()
	{
		return jsonData.vals as T;
	}

	// **********************************************
	// Public SetParam
	// **********************************************
	public void SetParams(long _guildId)
	{
		guildId  = _guildId;
	}
}
