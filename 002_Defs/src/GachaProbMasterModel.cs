/*
 * Holds a gacha probability response: the wrapper carries one GachaProbModel, whose unit entries
 * give level and skill-level ranges, a rate and a limited flag. Each entry derives pickup, limited
 * and bonus flags from those values, and looks up its unit master on first use.
 */
using System;

[Serializable]
public class WWWGachaProbResponseModel : WWWModel
{
    public GachaProbModel vals;
}

[Serializable]
public class GachaProbModel 
{
    public int gachaId;
    public GachaProbUnitModel[] units;
    public GachaProbNotesModel notes;

}

[Serializable]
public class GachaProbUnitModel
{
    public int mid;
    public int minLv;
    public int maxLv;
    public int minSLv;
    public int maxSLv;
    public int rate;
    public string prob;
    public int limited;

    [NonSerialized]
    private UnitMasterModel masterCache;

    public UnitMasterModel Master
    {
        get
        {
            // The unit master is fetched from MasterManager on first access and cached in a
            // NonSerialized field, so it is kept out of serialization; a null result is fetched
            // again on the next access.
            if (masterCache == null)
                masterCache = MasterManager.Instance.GetUnit(this.mid);
            return masterCache;
        }
    }

    // スタイルガチャ用
    public bool IsPickup {
        get {
            // Only a rate above 100 counts as pickup, so a rate of exactly 100 is false.
            return 100 < this.rate;
        }
    }

    public bool IsLimited {
        get { return 0 < this.limited; }
    }

    public bool IsLevelBonus {
        // True only for a fixed level of at least 2: minLv = maxLv = 3 gives true, while 1..1 or
        // 3..5 give false.
        get { return 2 <= this.minLv && this.minLv == this.maxLv; }
    }

    public bool IsSkillLevelBonus {
        get { return 2 <= this.minSLv && this.minSLv == this.maxSLv; }
    }
}

[Serializable]
public class GachaProbNotesModel
{
    public int id;
    public string title;
    public string prm1;
    public string prm2;
    public string prm3;
}
