/*
 * Replaces a guild's policy list. SetParams stores the guild id and policy array, and Routine
 * posts them to changeGuildPolicy, formatting the array through MkString with bracket and comma
 * arguments. Only the result code comes back, so GetVals returns null.
 */
using UnityEngine;
using System.Security.Cryptography;

public class WWWGuildChangePolicyOperation : WWWOperation
{
	public WWWModel jsonData;

	private long guildId;
	/// <summary>
	/// Empty by default, so the policy field is still built if SetParams never ran.
	/// </summary>
	private int[] policy = new int[0];

	public WWWGuildChangePolicyOperation()
	{
	}

	public override void Routine()
	{
		WWWForm _form = this.GetFormWithCUS ();

		_form.AddField("gid", guildId.ToString());
		_form.AddField("policy",  UnityUtility.MkString (policy, "[", ",", "]"));

		this.StartRequest("changeGuildPolicy", _form);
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
	public void SetParams(long _guildId, int[] _policy)
	{
		guildId = _guildId;
		policy  = _policy;
	}
}
