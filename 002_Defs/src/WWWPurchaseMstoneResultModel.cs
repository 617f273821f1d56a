/*
 * Purchase result wrapper whose flags read the raw integers, some by exact value and some by sign.
 */
using System;

[Serializable]
public class WWWPurchaseMstoneResultModel : WWWModel
{
	public PurchaseMstoneResultModel vals;
}

[Serializable]
public class PurchaseMstoneResultModel
{
	public int mstone; //購入していれば1、していなければ0
	public int bmstone; //おまけクリスタル,mstoneが無い場合は0であることに注意
	public int bFlg; //私たちからの特別なプレゼントがある場合は１、無い場合は０
	public int pDungId; //フィエスタの日プロモーションコードではじめて購入していれば1、していなければ0
	public int packageGachaMail;
	public int dailyPackageReceived;
	public int pPoints; //プロモーションとして付与したポイント数

	public bool HasBonus { get { return this.bFlg == 1; } }
	public bool HasBonusStone { get { return bmstone > 0; } }
	public bool IsPromocode { get { return pDungId > 0; } }
	/// <summary>
	/// Any nonzero pPoints counts here, while HasBonus and GachaMailReceived need exactly 1, so a
	/// value of 2 is false for those two.
	/// </summary>
	public bool IsPromoPointsMailReceived { get { return pPoints != 0; } }
	public bool GachaMailReceived { get { return packageGachaMail == 1; } }
}
