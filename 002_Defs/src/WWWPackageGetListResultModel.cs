/*
 * Package list response: vals holds aVer and an array of MarketItemModel items.
 */
using System;

[Serializable]
public class WWWPackageGetListResultModel : WWWModel
{
	public PackageGetListResultModel vals;
}

[Serializable]
public class PackageGetListResultModel
{
	//全体バージョン
	public int aVer;
	//常設商品一覧
	public MarketItemModel[] items;
}
