/*
 * Claims a bonus tied to one mail id. SetParams stores the id, Routine posts it as "mid" on the
 * GetFormWithCUS form to receiveNoticeBonus, and Decode keeps the parsed reply whose vals GetVals
 * returns.
 */
using UnityEngine;

public class WWWBonusReceiveOperation : WWWOperation
{
	public WWWBonusReceiveResultModel jsonData;

	private int mid;

	public override void Routine()
	{
		WWWForm formWithCUS = base.GetFormWithCUS();
		formWithCUS.AddField("mid", this.mid);
		base.StartRequest("receiveNoticeBonus", formWithCUS);
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		this.jsonData = JSONSerializer.Deserialize<WWWBonusReceiveResultModel>(json, false);
		return this.jsonData.code;
	}

	public override T GetVals<T>()
	{
		return this.jsonData.vals as T;
	}

	public void SetParams(int mailId)
	{
		this.mid = mailId;
	}
}
