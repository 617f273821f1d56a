/*
 * Withdraws the player's request to join a guild. SetParams must supply the parameters before
 * Routine, which sends only ruid. The reply is read for its code only, and GetVals always returns
 * null.
 */
using UnityEngine;

public class WWWGuildCancelRequestOperation : WWWOperation
{
	public WWWGuildCancelRequestOperation()
	{
	}

	public override void Routine()
	{
		WWWForm formWithCUS = base.GetFormWithCUS();
		formWithCUS.AddField("ruid", this.parameters.ruid.ToString());
		this.StartRequest("cancelGuildRequest", formWithCUS);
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

	public void SetParams(GuildCancelRequestRequestParams parameters_)
	{
		this.parameters = parameters_;
	}

	public WWWModel jsonData;

	private GuildCancelRequestRequestParams parameters;
}
