/*
 * Holds the awaken-point bonus table and the scaling helpers used around it. Config keeps every
 * tunable as an ObscuredInt. UpdateBonus copies those values into a Bonus array laid out in
 * ActionBonusType order, and Bonuses builds that array on first read. GetAwakenBonus looks up an
 * entry by enum value, GetAwakenBonusPt turns it into points through getPt, and the remaining
 * static methods scale a cost by game mode or read a clamped rate from the area or unit-count
 * tables.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// 覚醒のステータス・ボーナスのまとめ用。
/// </summary>
public static class Awaken
{
    /// <summary>
    /// Each value is a distinct bit, so categories can be combined and tested with bitwise masks;
    /// NONE is zero and matches no bit.
    /// </summary>
    public enum BonusCategory
    {
        NONE = 0,
        KILL = 1 << 0,                      // 撃破したときに得られるボーナス
        KILL_ACTION = 1 << 1,               // より高い行動をつなげての撃破時に得られるボーナス
        DMG_2x2 = 1 << 2,                   // 2×2ユニットへのダメージで得られるボーナス

        // 以下、ボーナスではないがボーナス付与を調整する
        PT_MORE_GET_JUDGE_2x2 = 1 << 3,     // 2×2ユニットに与えるダメージで、挟撃以外でもポイントが発生する条件
    }

    /// <summary>
    /// The order of this enum is also the index into Config.Bonuses. UpdateBonus lists its entries
    /// in the same order, starting with EmptyBonus for NONE, which lets GetAwakenBonus read
    /// Bonuses[(int)type] directly. Length (13) is one past the last entry and has no table row.
    /// </summary>
    public enum ActionBonusType
    {
        NONE,
        KILL_1x1,                           // 1×1を撃破
        KILL_2x2,                           // 2×2を撃破
        KILL_1x1_COMBO,                     // 1×1を撃破したときに、コンボカウントが7回行動以上だった
        KILL_2x2_COMBO,                     // 2×2を撃破したときに、コンボカウントが24回行動以上だった
        KILL_DMGSKILL,                      // 必殺技で撃破した
        KILL_COUNTER,                       // 迎撃で撃破した
        KILL_DEBUFF_DMG,                    // 攻撃に伴う状態異常で撃破した
        KILL_ON_LOWHP,                      // HPを30%以下でそれ以外の撃破処理を行った

        ATK_DAMAGE_TO2x2,                   // 2×2ユニットに対して物理攻撃でダメージを与えた(追撃・メガトン・挟撃など)
        ATK_INVINCIBLE_TO2x2,               // 2×2ユニットに対して、有利攻撃でダメージを与えた
        ATK_CHAINSKILL_TO2x2,               // 2×2ユニットに対して、物理攻撃で、コンビネーションダメージを与えた
        ATK_PARTYHPSKILL_TO2x2,             // 2×2ユニットに対して、物理攻撃で、ダメージシェアを行った

        Length,
    }

    /// <summary>
    /// One row of the bonus table. prm1 to prm5 carry per-type parameters and are zero in every row
    /// except the two combo rows, the low-HP row and the ATK_DAMAGE_TO2x2 row. getPtMin and
    /// getPtMax bound the points awarded.
    /// </summary>
    public struct Bonus
    {
        public ActionBonusType type;
        public BonusCategory category;
        public int prm1;
        public int prm2;
        public int prm3;
        public int prm4;
        public int prm5;

        public int getPtMin;
        public int getPtMax;
        /// <summary>
        /// With the default Config only ATK_DAMAGE_TO2x2 has min and max apart (1 and 3), so it is
        /// the only row that draws from Mathfx.Range. Every other row returns its fixed value, e.g.
        /// KILL_2x2 gives 10 by default.
        /// </summary>
        public int getPt { get { return getPtMin == getPtMax ? getPtMin : Mathfx.Range(Mathfx.Rkey.Generic, getPtMin, getPtMax + 1); } }

        /// <summary>
        /// Only the ATK_DAMAGE_TO2x2 row answers. Its prm4..prm5 hold the no-arrow point range (0
        /// and 0 by default) and its prm3 holds the no-arrow probability (10 by default). Every
        /// other type yields 0 without a draw.
        /// </summary>
        public int get2x2NoArrowAttackBonusPt { get { return type == ActionBonusType.ATK_DAMAGE_TO2x2 ? Mathfx.Range(Mathfx.Rkey.Generic, prm4, prm5 + 1) : 0; } }
        public int get2x2NoArrowAttackBonusProb { get { return type == ActionBonusType.ATK_DAMAGE_TO2x2 ? prm3 : 0; } }


        /// <summary>
        /// isEnable is false for EmptyBonus, which GetAwakenBonus returns on a miss, so callers can
        /// test it instead of comparing types.
        /// </summary>
        public bool isEnable { get { return type != ActionBonusType.NONE; } }
    }

    /// <summary>
    /// Sits at index 0 of the table for NONE and is also the fallback that GetAwakenBonus returns;
    /// all its points are 0, so getPt on it yields 0.
    /// </summary>
    public static readonly Bonus EmptyBonus = new Bonus() { type = ActionBonusType.NONE, category = BonusCategory.NONE, prm1 = 0, prm2 = 0, prm3 = 0, prm4 = 0, prm5 = 0, getPtMin = 0, getPtMax = 0, };

    public static class Config
    {
        #region Obsucredfield
        static public ObscuredInt PtMax = (ObscuredInt)999;
        /// <summary>
        /// Percent used by GetAwakenCostAndSkillModified while GamePlayManager.IsBattle is true: 30
        /// turns a value of 10 into 3.
        /// </summary>
        static public ObscuredInt awakenCostRateBattlePer = (ObscuredInt)30;               // バトルレイドでの覚醒コストの割合
        /// <summary>
        /// Same kind of percent for GVM or coop fortress play, applied only when the battle check
        /// fails and ignoreGVM is false.
        /// </summary>
        static public ObscuredInt awakenCostRateGvmPer = (ObscuredInt)30;                  // GVで覚醒

        static public ObscuredInt AwakenArrowAttackUpPercent = (ObscuredInt)200;                         //覚醒アロー時の方向力UP
        // 撃破時に得られるボーナス
        static public ObscuredInt killedGetPt1x1 = (ObscuredInt)2;                                      // 基本条件は1×1を撃破した

        static public ObscuredInt killedGetPt2x2 = (ObscuredInt)10;                                     // 基本条件は2×2を撃破した

        // 撃破・コンボボーナス
        static public ObscuredInt comboCountKillBonus1x1 = (ObscuredInt)7;                              // 1×1を撃破したときに、コンボカウントが7回行動以上だった
        /// <summary>
        /// These thresholds are copied into prm1 of the KILL_1x1_COMBO and KILL_2x2_COMBO rows;
        /// nothing in this file compares a combo count against them.
        /// </summary>
        static public ObscuredInt comboCountKillBonus2x2 = (ObscuredInt)24;                             // 2×2を撃破したときに、コンボカウントが24回行動以上だった

        static public ObscuredInt lowHpPerKillBonus = (ObscuredInt)30;                                  // HPを30%以下でそれ以外の撃破処理を行った
        static public ObscuredInt killBonusPt1x1Combo = (ObscuredInt)1;                                 // 1×1を7ターン以上で撃破
        static public ObscuredInt killBonusPt2x2Combo = (ObscuredInt)2;                                 // 2×2を24ターン以上で撃破
        static public ObscuredInt killBonusPtDmgSkill = (ObscuredInt)1;                                 // 必殺技 で撃破した
        static public ObscuredInt killBonusPtCounterSet = (ObscuredInt)1;                               // 迎撃 で撃破した
        static public ObscuredInt killBonusPtDebuffDmg = (ObscuredInt)2;                                // 攻撃に伴う状態異常で撃破した
        static public ObscuredInt killBonusPtLowHp = (ObscuredInt)2;                                    // HP30%以下で撃破した

        // 特記ボーナス
        static 	public ObscuredInt prob_attackedGetPt2x2 = (ObscuredInt)5;                                    // 基本条件になる確率
        /// <summary>
        /// Together with prob_attackedGetPt2x2 and the no-arrow increase below, this fills prm1,
        /// prm2 and prm3 of the ATK_DAMAGE_TO2x2 row.
        /// </summary>
        static 	public ObscuredInt prob_attackedIncreasePerTurn2x2 = (ObscuredInt)5;                          // ターン経過で増加する確率
        static 	public ObscuredInt prob_attackedMax2x2 = (ObscuredInt)100;                                     // 基本条件になる確率は(中略)で最大値

        /// <summary>
        /// These become getPtMin and getPtMax of ATK_DAMAGE_TO2x2; because they differ, getPt draws
        /// a new value in that range each time it is read.
        /// </summary>
        static 	public ObscuredInt attackedGetPtMin2x2 = (ObscuredInt)1;                                      // 獲得Pt範囲・最小値
        static 	public ObscuredInt attackedGetPtMax2x2 = (ObscuredInt)3;                                      // 獲得Pt範囲・最大値
        static 	public ObscuredInt prob_attackedIncreaseFromNoArrows2x2 = (ObscuredInt)10;                    //矢がない時に増加する確率
        static 	public ObscuredInt prob_attackedIncreaseFromNoArrowsMin2x2 = (ObscuredInt)0;                  // 矢がない時の獲得Pt範囲・最小値
        static 	public ObscuredInt prob_attackedIncreaseFromNoArrowsMax2x2 = (ObscuredInt)0;                  // 矢がない時の獲得Pt範囲・最大値

        /// <summary>
        /// For the three DMG_2x2 rows, min and max are equal by default, so each row gives a fixed
        /// number of points unless a pair is set apart before UpdateBonus runs.
        /// </summary>
        static 	public ObscuredInt invincibleAtkTo2x2Min = (ObscuredInt)2;                                // 自身が ATTRIBUTE_ADVANTAGE（有利） だった時
        static 	public ObscuredInt invincibleAtkTo2x2Max = (ObscuredInt)2;

        static 	public ObscuredInt chainSkillTo2x2Min = (ObscuredInt)1;                                   // メガトン攻撃
        static 	public ObscuredInt chainSkillTo2x2Max = (ObscuredInt)1;

        static 	public ObscuredInt partyHpSkillTo2x2Min = (ObscuredInt)1;                                 // 挟撃特殊攻撃(バディ同士の特殊攻撃)
        static 	public ObscuredInt partyHpSkillTo2x2Max = (ObscuredInt)1;

        static public ObscuredInt dmgBonusPtSkillDmg = (ObscuredInt)1;                                    //必殺技でダメージを与えた
        static public ObscuredInt dmgBonusPtInvincibleAttacks = (ObscuredInt)2;                           //挟撃以外でダメージを与えた
        static public ObscuredInt dmgBonusPtPartyHpSkillDmg = (ObscuredInt)1;                             //ダメージシェア
        #endregion

        /// <summary>
        /// Built on first read. After any Config field changes, UpdateBonus must be called again,
        /// because the rows hold int copies taken when the array was built.
        /// </summary>
        static public Bonus[] Bonuses { get { if (bonuses == null) { UpdateBonus(); } return bonuses; } }
        static private Bonus[] bonuses = null;

        /// <summary>
        /// Replaces the whole array, so a caller still holding the old array keeps the old values.
        /// Entry order must keep matching ActionBonusType; any type whose row moves is found only
        /// through the linear scan in GetAwakenBonus.
        /// </summary>
        static public void UpdateBonus()
        {
            bonuses = new Bonus[]
            {
            EmptyBonus,
            new Bonus() {type = ActionBonusType.KILL_1x1,           category = BonusCategory.KILL,          prm1 = 0,                       prm2 = 0,                           prm3 = 0,                           prm4 = 0,                       prm5 = 0,                       getPtMin  = (int)killedGetPt1x1,                getPtMax  = (int)killedGetPt1x1 },
            new Bonus() {type = ActionBonusType.KILL_2x2,           category = BonusCategory.KILL,          prm1 = 0,                       prm2 = 0,                           prm3 = 0,                           prm4 = 0,                       prm5 = 0,                       getPtMin  = (int)killedGetPt2x2,                getPtMax  = (int)killedGetPt2x2 },
            new Bonus() {type = ActionBonusType.KILL_1x1_COMBO,     category = BonusCategory.KILL_ACTION,   prm1 = (int)comboCountKillBonus1x1,    prm2 = 0,                           prm3 = 0,                           prm4 = 0,                       prm5 = 0,                       getPtMin  = (int)killBonusPt1x1Combo,           getPtMax  = (int)killBonusPt1x1Combo },
            new Bonus() {type = ActionBonusType.KILL_2x2_COMBO,     category = BonusCategory.KILL_ACTION,   prm1 = (int)comboCountKillBonus2x2,    prm2 = 0,                           prm3 = 0,                           prm4 = 0,                       prm5 = 0,                       getPtMin  = (int)killBonusPt2x2Combo,           getPtMax  = (int)killBonusPt2x2Combo },

            new Bonus() {type = ActionBonusType.KILL_DMGSKILL,      category = BonusCategory.KILL_ACTION,   prm1 = 0,                       prm2 = 0,                           prm3 = 0,                           prm4 = 0,                       prm5 = 0,                       getPtMin  = (int)killBonusPtDmgSkill,           getPtMax  = (int)killBonusPtDmgSkill },
            new Bonus() {type = ActionBonusType.KILL_COUNTER,       category = BonusCategory.KILL_ACTION,   prm1 = 0,                       prm2 = 0,                           prm3 = 0,                           prm4 = 0,                       prm5 = 0,                       getPtMin  = (int)killBonusPtCounterSet,         getPtMax  = (int)killBonusPtCounterSet },
            new Bonus() {type = ActionBonusType.KILL_DEBUFF_DMG,    category = BonusCategory.KILL_ACTION,   prm1 = 0,                       prm2 = 0,                           prm3 = 0,                           prm4 = 0,                       prm5 = 0,                       getPtMin  = (int)killBonusPtDebuffDmg,          getPtMax  = (int)killBonusPtDebuffDmg },
            new Bonus() {type = ActionBonusType.KILL_ON_LOWHP,      category = BonusCategory.KILL_ACTION,   prm1 = (int)lowHpPerKillBonus,          prm2 = 0,                           prm3 = 0,                           prm4 = 0,                       prm5 = 0,                       getPtMin  = (int)killBonusPtLowHp,              getPtMax  = (int)killBonusPtLowHp },

            new Bonus() {type = ActionBonusType.ATK_DAMAGE_TO2x2,   category = BonusCategory.PT_MORE_GET_JUDGE_2x2,  prm1 = (int)prob_attackedGetPt2x2, prm2 = (int)prob_attackedIncreasePerTurn2x2,    prm3 = (int)prob_attackedIncreaseFromNoArrows2x2,    prm4 = (int)prob_attackedIncreaseFromNoArrowsMin2x2,    prm5 = (int)prob_attackedIncreaseFromNoArrowsMax2x2,    getPtMin  = (int)attackedGetPtMin2x2,           getPtMax  = (int)attackedGetPtMax2x2 },
            new Bonus() {type = ActionBonusType.ATK_INVINCIBLE_TO2x2,category = BonusCategory.DMG_2x2,             prm1 = 0,                       prm2 = 0,                           prm3 = 0,                           prm4 = 0,                       prm5 = 0,                       getPtMin  = (int)invincibleAtkTo2x2Min,         getPtMax  = (int)invincibleAtkTo2x2Max },
            new Bonus() {type = ActionBonusType.ATK_CHAINSKILL_TO2x2,category = BonusCategory.DMG_2x2,             prm1 = 0,                       prm2 = 0,                           prm3 = 0,                           prm4 = 0,                       prm5 = 0,                       getPtMin  = (int)chainSkillTo2x2Min,            getPtMax  = (int)chainSkillTo2x2Max },
            new Bonus() {type = ActionBonusType.ATK_PARTYHPSKILL_TO2x2, category = BonusCategory.DMG_2x2,           prm1 = 0,                       prm2 = 0,                           prm3 = 0,                           prm4 = 0,                       prm5 = 0,                       getPtMin  = (int)partyHpSkillTo2x2Min,          getPtMax  = (int)partyHpSkillTo2x2Max },
        };
        }
    }

    /// <summary>
    /// The fast path uses the enum value as an index and accepts the row only if its type matches,
    /// e.g. KILL_COUNTER (6) reads Bonuses[6]. If the order differs, the loop finds the row by
    /// type. A type with no row, such as Length (13), returns EmptyBonus.
    /// </summary>
    static public Bonus GetAwakenBonus(ActionBonusType awakenBonusType)
    {
        var test = (int)awakenBonusType;

        if (test < Config.Bonuses.Length && Config.Bonuses[test].type == awakenBonusType)
        {
            return Config.Bonuses[test];
        }

        for (int i = 0; i < Config.Bonuses.Length; i++)
        {
            if (Config.Bonuses[i].type == awakenBonusType)
            {
                return Config.Bonuses[i];
            }
        }

        return EmptyBonus;
    }

    /// <summary>
    /// Returns 0 when no row matches, because EmptyBonus then carries type NONE; asking for NONE
    /// itself matches EmptyBonus, whose getPt is also 0. Each call for a ranged type draws a new
    /// value.
    /// </summary>
    static public int GetAwakenBonusPt(ActionBonusType awakenBonusType)
    {
        Bonus bonus = GetAwakenBonus(awakenBonusType);
        if (bonus.type == awakenBonusType)
        {
            return bonus.getPt;
        }

        return 0;
    }

    /// <summary>
    /// Values of 1 or less come back unchanged. Otherwise battle mode is checked first and takes
    /// precedence, and ignoreGVM skips only the GVM and coop fortress branch. Example: 10 in battle
    /// at 30 percent gives 3.0, so the result is 3.
    /// </summary>
    static public int GetAwakenCostAndSkillModified(int src_value, bool ignoreGVM = false)
    {
        int ret = src_value;

        if (src_value > 1)
        {
            if (GamePlayManager.IsBattle)
            {
                ret = (int)(src_value * (int)Config.awakenCostRateBattlePer / 100f);
            }
            else if(ignoreGVM == false)
            {
                if (GamePlayManager.IsGVM || GamePlayManager.Instance.IsCoopFortress)
                {
                    ret = (int)(src_value * (int)Config.awakenCostRateGvmPer / 100f);
                }
            }

            // Keeps a scaled value from dropping to 0: at 30 percent, 2 gives 0.6 and 3 gives 0.9,
            // both truncate to 0 and come back as 1.
            if (ret < 1)
            {
                ret = 1;
            }

        }

        return ret;
    }

    /// <summary>
    /// Indexed by GamePlayManager.Instance.AreaNum through GetAreaRate; index 0 holds 0.
    /// </summary>
    static public int[] areaRate = new int[] { 0, 600, 300, 200, 150, 120, 100, };

    /// <summary>
    /// Area numbers past the end reuse the last entry, so 9 reads index 6 and returns 100; negative
    /// numbers return 0 instead of indexing the array.
    /// </summary>
    static public int GetAreaRate()
    {
        int areaNum = GamePlayManager.Instance.AreaNum;

        if (areaNum >= areaRate.Length){ areaNum = areaRate.Length - 1; }

        if (areaNum < 0) { return 0; }

        return areaRate[areaNum];
    }


    static public int[] unitsRate = new int[] { 0, 500, 250, 170, 130, 100, 84, 72, 63, 56, 50, 46, 42, 39, 36, 34, 32, 30, 28, 27, 25, 24, };

    /// <summary>
    /// Same clamping as GetAreaRate, but on a caller-supplied index: 30 reads index 21 and returns
    /// 24, and -1 returns 0.
    /// </summary>
    static public int GetUnitsRate(int index)
    {
        if (index >= unitsRate.Length) { index = unitsRate.Length - 1; }

        if (index < 0) { return 0; }

        return unitsRate[index];
    }
}
