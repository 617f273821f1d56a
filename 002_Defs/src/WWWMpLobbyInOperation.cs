/*
 * Enters a lobby of a chosen type and parses the reply with JsonUtility.
 */
using UnityEngine;

public class WWWMpLobbyInOperation : WWWOperationMp
{

	public WWWMpLobbyInResponse jsonData;

	public override void Routine()
	{
		WWWForm w = GetFormWithCUS();
		w.AddField("type", MpManager.Instance.selectedLobbyType);
		StartRequest("mpLobbyIn", w);
	}

	/// <summary>
	/// The type is stored on MpManager rather than here, and Routine reads it from there, so Setup
	/// must run first or an earlier type is sent.
	/// </summary>
	public void Setup(int lobbyType)
	{
		MpManager.Instance.selectedLobbyType = lobbyType;
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		jsonData = JsonUtility.FromJson<WWWMpLobbyInResponse>(json);
		return jsonData.code;
	}

	public override T GetVals<T>()
	{
		return jsonData.vals as T;
	}
}
