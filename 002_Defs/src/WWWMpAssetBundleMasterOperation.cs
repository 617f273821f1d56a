/*
 * Fetches the asset bundle version data for the Mp asset set. Routine starts the version request,
 * Decode parses the reply with JsonUtility into WWWMpAssetBundleModel, and GetVals casts its vals.
 */
using UnityEngine;

public class WWWMpAssetBundleMasterOperation : WWWOperation
{
	public WWWMpAssetBundleModel jsonData;

	public WWWMpAssetBundleMasterOperation()
	{
	}

	public override void Routine()
	{
		this.StartAssetBundleVersionRequest();
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		this.jsonData = JsonUtility.FromJson<WWWMpAssetBundleModel>(json);
		return this.jsonData.code;
	}

	public override T GetVals<T>()
	{
		return this.jsonData.vals as T;
	}
}
