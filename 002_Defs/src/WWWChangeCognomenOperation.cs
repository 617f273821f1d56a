/*
 * Sends three cognomen values to changeCognomen. Setup fills the fixed three-slot array, Routine
 * serialises it, and Decode reports the server code.
 */
using UnityEngine;

public class WWWChangeCognomenOperation : WWWSessionOperation
{
	public WWWModel jsonData;

	private int[] cogs;

	public void Setup(int cog1, int cog2, int cog3)
	{
		this.cogs = new int[3];
		this.cogs[0] = cog1;
		this.cogs[1] = cog2;
		this.cogs[2] = cog3;
	}

	public override void Routine()
	{
		WWWForm formWithCUS = base.GetFormWithCUS();
		// The three values go out as one field, built by MkString with bracket and comma
		// delimiters; Setup must run first or cogs is null.
		formWithCUS.AddField("cogs", UnityUtility.MkString<int>(this.cogs, "[", ",", "]"));
		base.StartRequest("changeCognomen", formWithCUS);
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		this.jsonData = JSONSerializer.Deserialize<WWWModel>(json, true);
		return this.jsonData.code;
	}
}
