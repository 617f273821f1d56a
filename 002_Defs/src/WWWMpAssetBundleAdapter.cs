/*
 * Serializable asset bundle arrays for weather, weather_icon, stamps and maptex.
 */
using UnityEngine;

[System.Serializable]
public class WWWMpAssetBundleAdapter
{
	public AssetBundleMasterModel[] weather;
	public AssetBundleMasterModel[] weather_icon;
	public AssetBundleMasterModel[] stamps;
	public AssetBundleMasterModel[] maptex;
}
