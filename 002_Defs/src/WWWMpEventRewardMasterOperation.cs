/*
 * Downloads the multiplayer event reward master, decoding the response with Unity's JsonUtility
 * instead of JSONSerializer.
 */
using UnityEngine;

[System.Serializable]
public class WWWMpEventRewardMasterOperation : WWWOperation
{
	public MpEventRewardMasterResponse jsonData;

	public override void Routine()
	{
		WWWForm form = base.GetFormWithCUS();
		// Sends the version that MasterManager reports for the locally held reward master.
		form.AddField("version", MasterManager.Instance.GetMpEventRewardMasterVer());
		base.StartRequest("mpEventRewardMaster", form);
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		jsonData = JsonUtility.FromJson<MpEventRewardMasterResponse>(json);
		return jsonData.code;
	}

	public override T GetVals<T>()
	{
		return jsonData.vals as T;
	}
}
