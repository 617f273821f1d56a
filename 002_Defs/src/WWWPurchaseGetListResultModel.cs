/*
 * Response types for a purchase list: the wrapper's vals holds PurchaseModel entries, and
 * PurchaseBonusData describes one bonus item whose integer type drives the is-flags and also
 * converts to GameUtility.RewardType.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class WWWPurchaseGetListResultModel : WWWModel
{
	public PurchaseGetListResultModel vals;
}

[Serializable]
public class PurchaseGetListResultModel
{
    public PurchaseModel[] purchases;
}

[Serializable]
public class PurchaseBonusData
{
    public int type;
    public int cnt;
    public int id;
    public string aid;
    public int monLv;
    public int monSlv;
    public int sub1Attr;
    public int sub2Attr;
    public List<BadgeModel> badges;

    // 表示系
    public bool isMonster       { get { return this.type == 1; } }
    /// <summary>
    /// Each flag tests one exact code from 1 to 9, so a type outside that range makes every flag
    /// false.
    /// </summary>
    public bool isCoin          { get { return this.type == 2; } }
    public bool isGP            { get { return this.type == 3; } }
    public bool isBattleTicket  { get { return this.type == 4; } }
    public bool isStone         { get { return this.type == 5; } }
    public bool isApPotion      { get { return this.type == 6; } }
    public bool isStaminaPotion { get { return this.type == 7; } }
    public bool isBP            { get { return this.type == 8; } }
    public bool isExtraBox      { get { return this.type == 9; } }

    public GameUtility.RewardType RewardType { get { return (GameUtility.RewardType)(this.type); } }
}
