/*
 * Fetches the lobby list with no extra parameters; unlike most siblings, Decode parses the reply
 * with Unity's JsonUtility.
 */
using UnityEngine;

public class WWWMpLobbyGetOperation : WWWOperationMp
{
	public WWWMpLobbyGetResponse jsonData;
	public override void Routine()
	{

		WWWForm w = GetFormWithCUS();

		StartRequest("mpLobbyGet", w);
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		jsonData = JsonUtility.FromJson<WWWMpLobbyGetResponse>(json);

		return jsonData.code;
	}

	public override T GetVals<T>()
	{
		return jsonData.vals as T;
	}
}
