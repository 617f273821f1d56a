/*
 * Switches whether others may join the room. Setup sets the flag, and Routine sends mode 0 to
 * allow joining or 1 to deny it, matching the deny_joining convention.
 */
using UnityEngine;

public class WWWMpRoomStatusChangeOperation : WWWOperationMp
{
	public WWWMpRoomStatusChangeResponse jsonData;

	/// <summary>
	/// Defaults to false, so without Setup the request sends mode 1.
	/// </summary>
	private bool joinAllow;

	public override void Routine()
	{
		WWWForm w = GetFormWithCUS();

		w.AddField("mode", joinAllow ? 0 : 1);
		StartRequest("mpRoomStatusChange", w);
	}

	public override T GetVals<T>()
	{
		return jsonData.vals as T;
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		jsonData = JSONSerializer.Deserialize<WWWMpRoomStatusChangeResponse>(json, true);
		return jsonData.code;
	}

	public void Setup(bool joinAllow_)
	{
		joinAllow = joinAllow_;
	}
}
