/*
 * Serializable GVM battle state from the server, plus helpers that interpret it. The event window
 * comes from gvmRge, whose BeginAt, EndAt and status drive the IsGvm checks. Combo timing comes
 * from comboCnt and comboAt. AP reward progress compares usedApCnt with rewardAPCnt. gunInfo is
 * read by index as a level at 0 and three exp marks at 1 to 3.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class GvmSubMonsterModel
{
    public int                 id;
    public int                 lv;
    public List<BadgeModel>    badges;
}

[Serializable]
public class GvmMonsterModel
{
    public int                 id;
    public int                 lv;
    public List<BadgeModel>    badges;
    public GvmSubMonsterModel[] subMonsters;
    public int                 cnt;
    public int                 seq;
    public int                 turn;
}

[Serializable]
public class GvmGetBattleResultModel
{
    public int[]         ap3PurUp;
    public int[]         ap2PurUp;
    public int[]         ap1PurUp;

    public int[] gunInfo;
    public int           gvmFlg;
    public GvmRgeModel   gvmRge;
    public GvmMonsterModel gMonster;

    public int           mid;
    public int           monLv;
    public int           monHp;
    public int           monCnt;
    public int           totalMonCnt;
    public int           comboCnt;
    public string        comboAt;
    public int           usedApCnt;
    public int           rewardAPCnt;
    public int           okCnt;

    public int           OverKillCount {
        get {
            return okCnt;
        }
    }

    /// <summary>
    /// Needs both a nonzero comboCnt and a non-empty comboAt string.
    /// </summary>
    public bool HasCombo {
        get {
            if(comboCnt == 0) {
                return false;
            }
            return !String.IsNullOrEmpty(comboAt);
        }
    }

    /// <summary>
    /// All three must hold: gMonster is present, its id is nonzero, and mid is nonzero.
    /// </summary>
    public bool HasMonster {
        get {
            return gMonster != null && gMonster.id != 0 && mid != 0;
        }
    }

    public DateTime ComboAt {
        get {
            return GameUtility.ParseDate(comboAt);
        }
    }

    /// <summary>
    /// ComboAt plus GameUtility.GvmComboEffectiveTime minutes.
    /// </summary>
    public DateTime ComboEndAt {
        get {
            return ComboAt.AddMinutes(GameUtility.GvmComboEffectiveTime);
        }
    }

    /// <summary>
    /// The combo end instant still counts as combo time, because the comparison is inclusive.
    /// </summary>
    public bool IsComboNow(DateTime now) {
        if(!HasCombo) {
            return false;
        }
        return now.Ticks <= ComboEndAt.Ticks;
    }

    /// <summary>
    /// A half-open window: true from BeginAt up to, but not including, EndAt.
    /// </summary>
    public bool IsGvmNow(DateTime now) {
        if(gvmRge == null) {
            return false;
        }
        return gvmRge.BeginAt <= now && now < gvmRge.EndAt;
    }

    /// <summary>
    /// Checked in order. A missing range or a finished event gives false. Status 1 or 2 gives true
    /// even before BeginAt. Otherwise the result is true once BeginAt has passed.
    /// </summary>
    public bool IsGvmReady(DateTime now) {
        if(gvmRge == null) {
            return false;
        }
        if(IsGvmFinished(now)) {
            return false;
        }
        if(gvmRge.status == 1) {
            return true;
        }
        if(gvmRge.status == 2) {
            return true;
        }
        if(gvmRge.BeginAt <= now) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// True at any time up to and including EndAt, which also covers times before BeginAt. A
    /// missing range gives false.
    /// </summary>
    public bool IsGvmStarted(DateTime now) {
        if(gvmRge == null) {
            return false;
        }
        return now <= gvmRge.EndAt;
    }

    /// <summary>
    /// True from EndAt onward, so the instant EndAt counts as both started and finished.
    /// </summary>
    public bool IsGvmFinished(DateTime now) {
        if(gvmRge == null) {
            return false;
        }
        return gvmRge.EndAt <= now;
    }

    /// <summary>
    /// Always false during the live window. Outside it, any nonzero gvmFlg counts.
    /// </summary>
    public bool HasPreviousData(DateTime now) {
        if(IsGvmNow(now)) {
            return false;
        }
        return (0 != gvmFlg);
    }

    public GvmMonsterModel GetCurrentMonster() {
        return gMonster;
    }


	/// <summary>
	/// Example: rewardAPCnt 10 with usedApCnt 7 gives 3, while usedApCnt 12 gives 0 rather than -2.
	/// </summary>
	public int LackAp { 
		get {
			return Math.Max(rewardAPCnt - usedApCnt, 0);
		}
	}

	/// <summary>
	/// True exactly when LackAp is 0.
	/// </summary>
	public bool RewardReceivable { 
		get {
			return (rewardAPCnt <= usedApCnt);
		}
	}

    // ガンLV
    public int GunLevel {
        get {
            return gunInfo[0];
        }
    }

    // ガンLVMAXか
    public bool IsGunLevelMax {
        get {
            return gunInfo[2] == gunInfo[3];
        }
    }

    // 残りガン経験値
    public int GunExpRemains {
        get {
            return gunInfo[3] - gunInfo[1];
        }
    }

    // ガン経験値(レベル内)
    public int GunExpOfLevel {
        get {
            return gunInfo[1] - gunInfo[2];
        }
    }

    /// <summary>
    /// Width of the current level in exp, measured from gunInfo[2] to gunInfo[3].
    /// </summary>
    public int GunTotalExpOfLevel {
        get {
            return gunInfo[3] - gunInfo[2];
        }
    }

    /// <summary>
    /// Share of the current level already earned. Example: gunInfo {5, 130, 100, 200} gives 30 /
    /// 100 = 0.3.
    /// </summary>
    public float GunExpRemainsRatio {
        get {
            return (float)GunExpOfLevel / (float)GunTotalExpOfLevel;
        }
    }

    /// <summary>
    /// Predicts at most one level-up. With gunInfo {5, 130, 100, 200}, 70 exp remain, so
    /// incrementalAp 70 gives 6 and 69 gives 5. At max level the current level is returned
    /// unchanged.
    /// </summary>
    public int GetGunLevelInGame(int incrementalAp) {
        if(IsGunLevelMax) {
            return GunLevel;
        }
        if(GunExpRemains <= incrementalAp) {
            return GunLevel + 1;
        }
        return GunLevel;
    }
}
