/*
 * Groups asset bundle records by category, one array per category. Only packages uses the
 * period-aware record type, so only its entries carry begin and end dates that IsInPeriod can
 * check. AllMasterModel embeds this class as its asset field.
 */
using UnityEngine;

[System.Serializable]
public class WWWAssetBundleAdapter
{
	public AssetBundleMasterModel[] units;
	public AssetBundleMasterModel[] unitsIcon;
	public AssetBundleMasterModel[] stages;
	public AssetBundleMasterModel[] stagesIcon;
	public AssetBundleMasterModel[] gachas;
	public AssetBundleMasterModel[] sounds;
	public AssetBundleMasterModel[] fonts;
	public AssetBundleMasterModel[] collabos;
	public AssetBundleMasterModel[] se;
	public AssetBundleMasterModel[] embs;
	public AssetBundleMasterModel[] intruders;
	public AssetBundleWithPeriodMasterModel[] packages;
	public AssetBundleMasterModel[] tutorial;
    public AssetBundleMasterModel[] stamp;
	public AssetBundleMasterModel[] gachaMissionGacha;
	public AssetBundleMasterModel[] badges;
}
