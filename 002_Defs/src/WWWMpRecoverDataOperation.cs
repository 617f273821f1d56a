/*
 * Posts the bare CUS form to mpRecoverData and returns the server code.
 */
using UnityEngine;

public class WWWMpRecoverDataOperation : WWWOperationMp
{
	public WWWModel jsonData;

	public override void Routine()
	{
		WWWForm formWithCUS = base.GetFormWithCUS();
		base.StartRequest("mpRecoverData", formWithCUS);
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		this.jsonData = JSONSerializer.Deserialize<WWWModel>(json, true);
		return this.jsonData.code;
	}
}
