/*
 * Looks up a room by code. Setup writes the code to the MpManager field shared with
 * WWWMpRoomInOperation, Routine sends it, and GetVals yields the MpRoomSearchModel.
 */
using UnityEngine;

public class WWWMpRoomSearchOperation : WWWOperationMp
{
	public WWWMpRoomSearchResponse jsonData;

	public override void Routine()
	{
		WWWForm w = GetFormWithCUS();

		w.AddField("room_code", MpManager.Instance.enteredRoomCodeForInRoomAndSearch);

		StartRequest("mpRoomSearch", w);
	}

	public void Setup(string roomCode)
	{
		MpManager.Instance.enteredRoomCodeForInRoomAndSearch = roomCode;
	}

	public override T GetVals<T>()
	{
		return jsonData.vals as T;
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		jsonData = JSONSerializer.Deserialize<WWWMpRoomSearchResponse>(json, true);
		return jsonData.code;
	}

}
