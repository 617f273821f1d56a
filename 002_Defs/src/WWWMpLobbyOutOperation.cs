/*
 * Leaves the lobby; the request sends only the common form, and the reply carries just a code.
 */
using UnityEngine;

public class WWWMpLobbyOutOperation : WWWOperationMp
{

	public WWWModel jsonData;

	public override void Routine()
	{
		WWWForm w = GetFormWithCUS();
		StartRequest("mpLobbyOut", w);
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		jsonData = JSONSerializer.Deserialize<WWWModel>(json, true);
		return jsonData.code;
	}
}
