/*
 * Fetches the asset bundle version data. Routine starts the version request, Decode parses the
 * reply with JsonUtility into jsonData and returns its code, and GetVals casts jsonData.vals to
 * the requested type.
 */
using UnityEngine;

public class WWWAssetBundleMasterOperation : WWWOperation
{
	public WWWAssetBundleModel jsonData;

	public WWWAssetBundleMasterOperation()
	{
	}

	public override void Routine()
	{
		this.StartAssetBundleVersionRequest();
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		this.jsonData = JsonUtility.FromJson<WWWAssetBundleModel>(json);
		return this.jsonData.code;
	}

	public override T GetVals<T>()
	{
		return this.jsonData.vals as T;
	}
}
