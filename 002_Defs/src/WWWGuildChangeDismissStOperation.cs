/*
 * Changes a guild's dismiss stance. SetParams stores the guild id, stance and policy list, and
 * Routine later posts them as gid, stance and policy to changeGuildDismissSt. Decode keeps only
 * the generic reply, so GetVals has no payload and returns null.
 */
using UnityEngine;
using System.Security.Cryptography;

public class WWWGuildChangeDismissStOperation : WWWOperation
{
	public WWWModel jsonData;

	private long guildId;
	private int stance;
	/// <summary>
	/// Starts empty so Routine can still format a policy list if SetParams never ran. Passing null
	/// to SetParams replaces it.
	/// </summary>
	private int[] policy = new int[0];

	public WWWGuildChangeDismissStOperation()
	{
	}

	public override void Routine()
	{
		WWWForm _form = this.GetFormWithCUS ();

		_form.AddField("gid", guildId.ToString());
		_form.AddField("stance", stance.ToString());
		_form.AddField("policy", UnityUtility.MkString(policy, "[", ",", "]"));

		this.StartRequest("changeGuildDismissSt", _form);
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
	public void SetParams(long _guildId, int _stance, int[] _policy)
	{
		guildId = _guildId;
		stance  = _stance;
		policy  = _policy;
	}
}
