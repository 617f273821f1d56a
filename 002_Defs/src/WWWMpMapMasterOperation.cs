/*
 * Downloads the map master for the current multiplayer event through mpEventMaster, decoding it
 * with JsonUtility.
 */
using UnityEngine;

[System.Serializable]
public class WWWMpMapMasterOperation : WWWOperationMp
{
	public MpEventMapMasterResponse jsonData;

	public override void Routine()
	{
		WWWForm form = base.GetFormWithCUS();
		// The version is looked up per event, keyed by MpManager's current event_id, so the
		// request follows whichever event is set there.
		form.AddField("version", MasterManager.Instance.GetMpEventMapMasterVer(MpManager.Instance.event_id));
		base.StartRequest("mpEventMaster", form);
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		jsonData = JsonUtility.FromJson<MpEventMapMasterResponse>(json);
		return jsonData.code;
	}

	public override T GetVals<T>()
	{
		return jsonData.vals as T;
	}
}
