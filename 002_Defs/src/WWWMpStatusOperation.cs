/*
 * Requests mpStatus with only the common CUS form fields, decodes the multiplayer status response,
 * and exposes its vals through GetVals.
 */
using UnityEngine;

public class WWWMpStatusOperation : WWWOperationMp
{
	public WWWMpStatusResponse jsonData;

	public override void Routine()
	{
		WWWForm form = base.GetFormWithCUS();
		base.StartRequest("mpStatus", form);
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		jsonData = JSONSerializer.Deserialize<WWWMpStatusResponse>(json, true);
		return jsonData.code;
	}

	public override T GetVals<T>()
	{
		return jsonData.vals as T;
	}
}
