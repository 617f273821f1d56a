/*
 * Leaves the current room; only the common form is sent, and the reply holds just a code.
 */
using UnityEngine;

public class WWWMpRoomOutOperation : WWWOperationMp
{

	public WWWModel jsonData;

	public override void Routine()
	{
		WWWForm w = GetFormWithCUS();
		StartRequest("mpRoomOut", w);
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		jsonData = JSONSerializer.Deserialize<WWWModel>(json, true);
		return jsonData.code;
	}

}
