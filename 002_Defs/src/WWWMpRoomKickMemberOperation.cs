/*
 * Removes a member from the room. Setup stores the target user id on MpManager, Routine sends it,
 * and the reply holds only a code.
 */
using UnityEngine;

public class WWWMpRoomKickMemberOperation : WWWOperationMp
{
	public WWWModel jsonData;

	public override void Routine()
	{
		WWWForm w = GetFormWithCUS();

		w.AddField("target", MpManager.Instance.kickTargetId);
		StartRequest("mpRoomMemberKick", w);
	}

	public void Setup(int kickUserId)
	{
		MpManager.Instance.kickTargetId = kickUserId;
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		jsonData = JSONSerializer.Deserialize<WWWModel>(json, true);
		return jsonData.code;
	}

}
