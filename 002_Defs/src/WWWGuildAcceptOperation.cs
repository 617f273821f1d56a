/*
 * Accepts a request to join a guild. SetParams stores the request parameters, and Routine sends
 * their guild id, requester id and mail id as strings, so SetParams must run first or Routine
 * dereferences a null field. The reply is read into WWWGuildRequestResultModel.
 */
using UnityEngine;

public class WWWGuildAcceptOperation : WWWOperation
{
	public WWWGuildAcceptOperation()
	{
	}

	public override void Routine()
	{
		WWWForm formWithCUS = base.GetFormWithCUS();
		formWithCUS.AddField("gid", this.parameters.gid.ToString());
		formWithCUS.AddField("ruid", this.parameters.ruid.ToString());
		formWithCUS.AddField("mailId", this.parameters.mailId.ToString());
		this.StartRequest("acceptGuildRequest", formWithCUS);
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		this.jsonData = JSONSerializer.Deserialize<WWWGuildRequestResultModel>(json, false);
		return this.jsonData.code;
	}

	public override T GetVals<T>()
	{
		return this.jsonData.vals as T;
	}

	public void SetParams(GuildAcceptRequestParams parameters_)
	{
		this.parameters = parameters_;
	}

	public WWWGuildRequestResultModel jsonData;

	private GuildAcceptRequestParams parameters;
}
