/*
 * Polls the current room's status with no extra parameters and exposes the MpRoomStatusModel
 * through GetVals once Decode has stored the reply.
 */
using UnityEngine;

public class WWWMpRoomStatusOperation : WWWOperationMp
{
	public WWWMpRoomStatusResponse jsonData;

	public override void Routine()
	{
		WWWForm w = GetFormWithCUS();

		StartRequest("mpRoomStatus", w);
	}

	public override T GetVals<T>()
	{
		return jsonData.vals as T;
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		jsonData = JSONSerializer.Deserialize<WWWMpRoomStatusResponse>(json, true);
		return jsonData.code;
	}
}
