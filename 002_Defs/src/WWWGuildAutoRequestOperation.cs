/*
 * Turns automatic acceptance of guild requests on or off for the player's current guild. SetParams
 * stores the flag, and Routine sends it as 1 or 0 with the guild id. The reply is read into
 * WWWGuildCreateResultModel.
 */
using UnityEngine;

public class WWWGuildAutoRequestOperation : WWWOperation
{
	public WWWGuildAutoRequestOperation()
	{
	}

	public override void Routine()
	{
		WWWForm formWithCUS = base.GetFormWithCUS();
		formWithCUS.AddField("gid", GuildManager.Instance.GuildId.ToString());
		formWithCUS.AddField("auto", (!this.isAuto) ? 0 : 1);
		this.StartRequest("autoGuildRequest", formWithCUS);
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		this.jsonData = JSONSerializer.Deserialize<WWWGuildCreateResultModel>(json, false);
		return this.jsonData.code;
	}

	public override T GetVals<T>()
	{
		return this.jsonData.vals as T;
	}

	public void SetParams(bool _isAuto)
	{
		this.isAuto = _isAuto;
	}

	public WWWGuildCreateResultModel jsonData;

	private bool isAuto;
}
