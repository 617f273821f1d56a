/*
 * Polls the lobby status with no extra parameters, returns true from isMpRT, and exposes the
 * MpLobbyStatusModel through GetVals.
 */
using UnityEngine;

// ロビーの滞在人数更新
public class WWWMpLobbyStatusOperation : WWWOperationMp
{
	public WWWMpLobbyStatusResponse jsonData;

	public override bool isMpRT() { return true; }

	public override void Routine()
	{
		WWWForm w = GetFormWithCUS();

		StartRequest("mpLobbyStatus", w);
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		jsonData = JSONSerializer.Deserialize<WWWMpLobbyStatusResponse>(json, true);
		return jsonData.code;
	}

	public override T GetVals<T>()
	{
		return jsonData.vals as T;
	}
}
