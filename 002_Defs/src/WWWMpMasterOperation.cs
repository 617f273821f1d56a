/*
 * Requests the multiplayer master tables, reporting the local cache version of each of eight
 * tables as one JSON string in the versions field.
 */
using System;
using UnityEngine;

[Serializable]
public class WWWMpMasterOperation : WWWOperation
{
	public WWWMpResponse jsonData;

	public override void Routine()
	{
		// Sets Timeout to 60 before StartRequest so the value applies to this request.
		base.Timeout = 60f;
		// The array order must match GetLocalVersionString's positional reads: stamp, ticker, msg,
		// player color, dmy, yell, lock, weather. Swapping two entries would send each version
		// under the other's name.
		string versionString = MpNoneDateMasterVersion.GetLocalVersionString(new int[MpNoneDateMasterVersion.Num]
		{
			SaveManager.Instance.GetCacheVersion(MasterCache.Type.MpStamp),
			SaveManager.Instance.GetCacheVersion(MasterCache.Type.MpTicker),
			SaveManager.Instance.GetCacheVersion(MasterCache.Type.MpMsg),
			SaveManager.Instance.GetCacheVersion(MasterCache.Type.MpPlayerColor),
			SaveManager.Instance.GetCacheVersion(MasterCache.Type.MpDmy),
			SaveManager.Instance.GetCacheVersion(MasterCache.Type.MpYell),
			SaveManager.Instance.GetCacheVersion(MasterCache.Type.MpLock),
			SaveManager.Instance.GetCacheVersion(MasterCache.Type.MpWeather)
		});
		WWWForm form = base.GetFormWithCUS();
		form.AddField("versions", versionString);
		base.StartRequest("mpMaster", form);
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		jsonData = JSONSerializer.Deserialize<WWWMpResponse>(json, true);
		return jsonData.code;
	}

	public override T GetVals<T>()
	{
		return jsonData.vals as T;
	}
}
