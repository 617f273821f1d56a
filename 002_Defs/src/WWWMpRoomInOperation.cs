/*
 * Joins a room by code, sending netmode 1 or 2 depending on MpRate.
 */
using UnityEngine;

public class WWWMpRoomInOperation : WWWOperationMp
{
	public WWWMpRoomInResponse jsonData;

	public override void Routine()
	{
		WWWForm w = GetFormWithCUS();

		w.AddField("room_code", MpManager.Instance.enteredRoomCodeForInRoomAndSearch);
		w.AddField("netmode", GameManager.Instance.MpRate ? 1 : 2);
		StartRequest("mpRoomIn", w);
	}

	/// <summary>
	/// The code is kept in the MpManager field that WWWMpRoomSearchOperation also reads, so the two
	/// Setup methods share it; Setup must run before Routine.
	/// </summary>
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
		jsonData = JSONSerializer.Deserialize<WWWMpRoomInResponse>(json, true);
		return jsonData.code;
	}

}
