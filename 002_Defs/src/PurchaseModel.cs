/*
 * Serializable purchase record with raw public fields and read-only properties that derive whether
 * bonuses exist, whether it can be bought, and a parsed bonus end time.
 */
using System;

[System.Serializable]
public class PurchaseModel : System.Object
{
    public string key;
    public int type;
    public string name;
    public int mstone;
    public int price;
    public int status;
    public int bnsLimitCnt;
    public PurchaseBonusData[] bonuses;
    public string bnsEndAt;

    public bool HasBonus
    {
        get
        {
            return this.bonuses != null && this.bonuses.Length > 0;
        }
    }

    public bool CanMakePurchase
    {
        get
        {
            // Only status 1 allows buying, so the default 0 does not.
            return this.status == 1;
        }
    }

    public DateTime EndAt
    {
        get
        {
            return GameUtility.ParseDate(this.bnsEndAt);
        }
    }
}
