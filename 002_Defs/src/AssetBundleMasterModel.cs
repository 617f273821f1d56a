/*
 * Serializable record holding an asset bundle's aid, ver and size integers.
 */
using UnityEngine;


[System.Serializable]
public class AssetBundleMasterModel
{
	public int aid;
	public int ver;
	public int size;
}
