/*
 * Fetches multiplayer event date records, with a 60-second timeout set on each Routine; unlike its
 * siblings, it derives from WWWOperation directly.
 */
using System;
using UnityEngine;

[Serializable]
public class WWWMpEventGetOperation : WWWOperation
{
	public WWWMpEventGetResponse jsonData;

	public override void Routine()
	{
		Timeout = 60.0f;
		WWWForm w = GetFormWithCUS();
		StartRequest("mpEventGet", w);
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		jsonData = JSONSerializer.Deserialize<WWWMpEventGetResponse>(json, true);
		return jsonData.code;
	}

	public override T GetVals<T>()
	{
		return jsonData.vals as T;
	}
}
