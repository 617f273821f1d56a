/*
 * Requests the player's limited dungeons by posting a form that holds only the CUS fields, reads
 * the reply into WWWGetReleasedDungeonsResultModel, and GetVals returns its vals.
 */
using UnityEngine;

public class WWWGetReleasedDungeonsOperation : WWWOperation
{
	public WWWGetReleasedDungeonsOperation()
	{
	}

	public override void Routine()
	{
		WWWForm formWithCUS = base.GetFormWithCUS();
		this.StartRequest("getUserLimitedDungeons", formWithCUS);
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		this.jsonData = JSONSerializer.Deserialize<WWWGetReleasedDungeonsResultModel>(json, false);
		return this.jsonData.code;
	}

	public override T GetVals<T>()
	{
		return this.jsonData.vals as T;
	}

	public WWWGetReleasedDungeonsResultModel jsonData;
}
