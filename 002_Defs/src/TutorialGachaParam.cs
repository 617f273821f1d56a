/*
 * Holds the tutorial gacha data and the client-side rolls made on it. The get response wraps a
 * TutorialGachaProbModel whose unit list and two badge lists carry integer weights in prob. Its
 * lottery methods pick one badge by weighted choice with UnityEngine.Random; the monster variant
 * considers only badges tied to a given unit id. Unit and badge entries roll a level inside an
 * inclusive min to max range. Two flags look up each unit's rarity through MasterManager. The save
 * response exposes its first returned unit through unit.
 */
using System;
using UnityEngine;

[Serializable]
public class WWWGetTutorialGachaResponseModel : WWWModel
{
    public TutorialGachaProbModel vals;
}

[Serializable]
public class TutorialGachaProbModel
{
    /// <summary>
    /// Returns 1 only when every listed unit has rarity above 4, and 0 when the list is null or
    /// empty. For example, rarities 5 and 6 give 1, while 5 and 4 give 0.
    /// </summary>
    public int NoSilver
    {
        get
        {
            if (this.units == null || this.units.Length == 0)
            {
                return 0;
            }
            MasterManager instance = MasterManager.Instance;
            for (int i = 0; i < this.units.Length; i++)
            {
                UnitMasterModel unit = instance.GetUnit(this.units[i].mid);
                if (unit.rarity <= 4)
                {
                    return 0;
                }
            }
            return 1;
        }
    }

    /// <summary>
    /// Follows the NoSilver rule with a threshold of 5, so every unit must have rarity above 5. For
    /// example, rarities 6 and 7 give 1, while 6 and 5 give 0.
    /// </summary>
    public int NoRare5
    {
        get
        {
            if (this.units == null || this.units.Length == 0)
            {
                return 0;
            }
            MasterManager instance = MasterManager.Instance;
            for (int i = 0; i < this.units.Length; i++)
            {
                UnitMasterModel unit = instance.GetUnit(this.units[i].mid);
                if (unit.rarity <= 5)
                {
                    return 0;
                }
            }
            return 1;
        }
    }

    public bool HasBadgesOfGacha
    {
        get
        {
            return this.badgesOfGacha != null && 0 < this.badgesOfGacha.Length;
        }
    }

    public bool HasBadgesOfMonster
    {
        get
        {
            return this.badgesOfMonster != null && 0 < this.badgesOfMonster.Length;
        }
    }

    /// <summary>
    /// True when either badge list has at least one entry.
    /// </summary>
    public bool HasBadges
    {
        get
        {
            return this.HasBadgesOfGacha || this.HasBadgesOfMonster;
        }
    }

    public TutorialGachaProbUnitModel[] units;

    public BadgesOfGachaModel[] badgesOfGacha;

    public BadgesOfMonsterModel[] badgesOfMonster;

    /// <summary>
    /// Returns null when the list is null or when no entry with a matching targetMid has weight.
    /// For example, if the matching weights are 30 and 70, the total is 100. A roll of 45 drops to
    /// 15 after the first entry and to -55 after the second, so the second entry is returned.
    /// </summary>
    public BadgesOfMonsterModel LotteryBadgeOfMonster(int unitId)
    {
        if (this.badgesOfMonster == null)
        {
            return null;
        }
        int totalProb = 0;
        for (int i = 0; i < this.badgesOfMonster.Length; i++)
        {
            BadgesOfMonsterModel badgesOfMonsterModel = this.badgesOfMonster[i];
            if (badgesOfMonsterModel.targetMid == unitId)
            {
                totalProb += badgesOfMonsterModel.prob;
            }
        }
        if (totalProb == 0)
        {
            return null;
        }
        // The integer Range excludes its upper bound, so the roll lies in 0 to total minus 1.
        int roll = UnityEngine.Random.Range(0, totalProb);
        for (int j = 0; j < this.badgesOfMonster.Length; j++)
        {
            BadgesOfMonsterModel candidate = this.badgesOfMonster[j];
            if (candidate.targetMid == unitId)
            {
                // Subtracting each weight in turn returns the first entry whose running weight
                // exceeds the roll.
                roll -= candidate.prob;
                if (roll < 0)
                {
                    return candidate;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Draws from every entry regardless of targetMid. For example, weights 10, 0 and 5 give a
    /// total of 15. A roll of 12 goes to 2, stays at 2, then goes to -3, so the third entry wins.
    /// With non-negative weights, a zero-weight entry is never returned.
    /// </summary>
    public BadgesOfGachaModel LotteryBadgeOfGacha()
    {
        if (this.badgesOfGacha == null)
        {
            return null;
        }
        int totalProb = 0;
        for (int i = 0; i < this.badgesOfGacha.Length; i++)
        {
            BadgesOfGachaModel badgesOfGachaModel = this.badgesOfGacha[i];
            totalProb += badgesOfGachaModel.prob;
        }
        if (totalProb == 0)
        {
            return null;
        }
        // The roll lies in 0 to total minus 1, because the integer Range excludes its upper bound.
        int roll = UnityEngine.Random.Range(0, totalProb);
        for (int j = 0; j < this.badgesOfGacha.Length; j++)
        {
            BadgesOfGachaModel candidate = this.badgesOfGacha[j];
            roll -= candidate.prob;
            if (roll < 0)
            {
                return candidate;
            }
        }
        return null;
    }
}

[Serializable]
public class TutorialGachaProbUnitModel
{
    /// <summary>
    /// A fixed level is returned when both bounds match. Otherwise the integer Range gives minLv up
    /// to maxLv inclusive.
    /// </summary>
    public int LotteryLv()
    {
        if (this.minLv == this.maxLv)
        {
            return this.minLv;
        }
        return UnityEngine.Random.Range(this.minLv, this.maxLv + 1);
    }

    /// <summary>
    /// Uses the LotteryLv rule on the SLv bounds. For example, min 1 and max 3 call Range(1, 4),
    /// which yields 1, 2 or 3.
    /// </summary>
    public int LotterySLv()
    {
        if (this.minSLv == this.maxSLv)
        {
            return this.minSLv;
        }
        return UnityEngine.Random.Range(this.minSLv, this.maxSLv + 1);
    }

    public int mid;

    public int minLv;

    public int maxLv;

    public int minSLv;

    public int maxSLv;

    public int prob;
}

[Serializable]
public class BadgesOfGachaModel
{
    /// <summary>
    /// Returns minLv when both bounds are equal. Otherwise the upper bound passed to Range is maxLv
    /// + 1, so maxLv itself can be drawn.
    /// </summary>
    public int LotteryLv()
    {
        if (this.minLv == this.maxLv)
        {
            return this.minLv;
        }
        return UnityEngine.Random.Range(this.minLv, this.maxLv + 1);
    }

    public int badgeId;

    public int minLv;

    public int maxLv;

    public int prob;
}

[Serializable]
public class BadgesOfMonsterModel : BadgesOfGachaModel
{
    /// <summary>
    /// Compared with the unitId given to LotteryBadgeOfMonster; entries whose value differs are
    /// left out of both the total and the draw.
    /// </summary>
    public int targetMid;
}

public class SaveTutorialGachaRequestParams
{
    public int osType;

    public int gachaId;

    public int bonusType;

    public int tutorial;

    public int mid;

    public int mLv;

    public int mSLv;

    public int badgeId;

    public int badgeLv;
}

[Serializable]
public class WWWSaveTutorialGachaResponseModel : WWWModel
{
    public SaveTutorialGachaResponseModel vals;
}

[Serializable]
public class SaveTutorialGachaResponseModel
{
    /// <summary>
    /// Gives the first element of units, or null when the array is null or empty.
    /// </summary>
    public AddUnitModel unit
    {
        get
        {
            if (this.units == null || this.units.Length == 0)
            {
                return null;
            }
            return this.units[0];
        }
    }

    public int mstone;

    public AddUnitModel[] units;

    public GachaMissionResult gachaMission;
}
