/*
 * Creates a room, sending only netmode, which is 1 when GameManager.MpRate is set and 2 otherwise;
 * GetVals yields the MpRoomCreateModel.
 */
using UnityEngine;

public class WWWMpRoomCreateOperation : WWWOperationMp
{

	public WWWMpRoomCreateResponse jsonData;

	public override void Routine()
	{
		WWWForm w = GetFormWithCUS();

		w.AddField("netmode", GameManager.Instance.MpRate ? 1 : 2);
		StartRequest("mpRoomCreate", w);
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		jsonData = JSONSerializer.Deserialize<WWWMpRoomCreateResponse>(json, true);
		return jsonData.code;
	}

	public override T GetVals<T>()
	{
		return jsonData.vals as T;
	}

}
