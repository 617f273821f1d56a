/*
 * Provides the abstract MonoBehaviour base for skill effect controllers: Build stores the skill
 * master model, the user handler and the attack type, Start looks up the unit root, field root and
 * handler in the scene hierarchy, and both end in Init, which allocates the per-layer target
 * queues. Play then resets per-use state, works out the user's unit-specific skill variant,
 * chooses the target stand and counts the use. Subclasses carry out hits through virtual direction
 * actions, each chosen when its bit is set in a range mask. Damage, stun and derivation amounts
 * come from the model's numbered parameters, and soul bonus and total damage build up per defender
 * uid until that defender's last counted hit releases them. Finish calls the stored completion
 * callback once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// スキルエフェクトコントローラー抽象クラス
/// </summary>
public abstract class SkillController : MonoBehaviour
{
    /// <summary>
    /// 攻撃スキル種別
    /// </summary>
    public enum AttackSkillType
    {
        /// <summary>
        /// Members are numbered from zero in declaration order; IsRatedDmgType uses them, together
        /// with the derivation after-flag, to decide which ones scale with attack.
        /// </summary>
        FixedDmg,	//固定ダメージ
        RatedDmg,	//割合ダメージ
        DerivationRR, //派生スキル（前前）
        DerivationRF, //派生スキル（前後）
        DerivationFF, //派生スキル（後後）
        DerivationFR, //派生スキル（後前）
        FixedStun,	//固定スタン
        RatedStun,	//割合スタン
        TrapSetOnly,	// トラップ設置のみ

        // 覚醒後追加スキル
        FixedDmgExEff,  //固定ダメージ
        RatedDmgExEff,  //割合ダメージ
        FixedDmg12Eff,  //固定ダメージ_t3_12
        RatedDmg12Eff,  //割合ダメージ_t3_12
        FixedDmg13Eff,  //固定ダメージ_t3_13
        RatedDmg13Eff,  //割合ダメージ_t3_13
        FixedDmg10Eff,  //固定ダメージ_t3_10
        RatedDmg10Eff,  //割合ダメージ_t3_10
        FixedDmg15Eff,  //固定ダメージ_T3-015
        RatedDmg15Eff,  //割合ダメージ_T3-015
        FixedDmg17Eff,  //固定ダメージ_T3-017
        RatedDmg17Eff,  //割合ダメージ_T3-017
        FixedDmg12rEff,  //固定ダメージ_COL012キズナ
        RatedDmg12rEff,  //割合ダメージ_COL012キズナ
        FixedDmg18rEff,  //固定ダメージ_COL018キズナ
        RatedDmg18rEff,  //割合ダメージ_COL018キズナ
        FixedDmg15n2Eff, //固定ダメージ_COL015n2
        RatedDmg15n2Eff, //割合ダメージ_COL015n2
        FixedDmg20rEff, //固定ダメージ_COL020キズナ
        RatedDmg20rEff, //割合ダメージ_COL020キズナ
        FixedDmg21k1Eff, //固定ダメージ_COL021絆1
        RatedDmg21k1Eff, //割合ダメージ_COL021絆1
        FixedDmg21k2Eff, //固定ダメージ_COL021絆2
        RatedDmg21k2Eff, //割合ダメージ_COL021絆2
        DerivationRR22Eff, //派生スキル_T3_022 前前
        DerivationRF22Eff, //派生スキル_T3_022 前後
        DerivationFF22Eff, //派生スキル_T3_022 後後
        DerivationFR22Eff, //派生スキル_T3_022 後前
        DerivationZR10Eff, //派生スキル_0010 全前

        /// <summary>
        /// Num sits after every real member, so its value equals the count of members declared
        /// before it.
        /// </summary>
        Num
    }

    /// <summary>
    /// 回復スキル種別
    /// </summary>
    public enum RecoverSkillType
    {
        /// <summary>
        /// Numbered from zero in declaration order, like the attack skill types.
        /// </summary>
        Fixed,	//固定回復
        Rated,	//割合回復
        Rated13Eff, //割合回復_t3_13
        Fixed10Eff,  //固定回復_t3_10
        Rated10Eff,  //割合回復_t3_10
        Fixed11Eff,  //固定回復_t3_11
        Rated11Eff,  //割合回復_t3_11
    }

    /// <summary>各ユニット固有スキルの種別</summary>
    private enum SkillColType
    {
        /// <summary>
        /// Normal is only the starting value of skillColType. Play overwrites it when the user's
        /// category and the model match one of the other variants, and no member here sets it back
        /// to Normal.
        /// </summary>
        Normal,         // 標準型スキル
        Co005y,         // col005日本刀
        Co010r,         // col010絆
        Co010a,         // col010ブライトネスソード
        Co011,          // col011フィニッシュ型ダメージスキル
        Co011s,         // col011スタン型スキル
        Co011s2,        // col011スタン型スキル2
        Co012,          // col012割合ダメージスキル
        Co012r1,        // col012絆1
        Co012r2,        // col012絆2
        Co013_Witch,    // col013
        Co013m,         // col013回復バフスキル
        Co013h,
        Co015n,         // col015スローナイフ
        Co015n2_1,      // col015追加スキル1
        Co015n2_2,      // col015追加スキル2
        Co017k1,        // col017キズナ1
        Co017k2,        // col017キズナ2
        Co018r,         // COL018キズナ
        Co019j,         // col019神龍術
        Co020r1,        // col020絆1
        Co020r2,        // col020絆2
        Co021k1,        // col021絆1
        Co021k2,        // col021絆2
        Co013kh,        //COL013キズナ
        Co010e,         // col010終滅
        Co022m          // COL022神殺
    }

    /// <summary>
    /// ソウルダメージ情報
    /// </summary>
    public struct StDefData
    {
        /// <summary>
        /// Several readers check defender for null before use, but AddAttackBySoulAndAwakenBonusChk
        /// reads its Uid directly, so that path needs a defender.
        /// </summary>
        public UnitController defender;
        public GameUtility.MoveDir dir;
        public int col;
        public int row;
        public int index;
        public bool isDerivation;
        public int delayIndex;
        public ISkillHandler attacker;
        public bool isForcePlaceTrap;           // 強制罠設置フラグ
        /// <summary>
        /// Rapid value used when a trap is force-placed; GetCloneWithAddedRapid raises it by a
        /// given amount.
        /// </summary>
        public int nForceRapid;                 // 強制罠適用ラピッド値
        public SkillMasterModel trapModel;

        // 梵天丸専用の方向
        public GameUtility.CmnDir dmgDir;
        /// <summary>
        /// Set through the constructor; the copy made by GetCloneWithAddedRapid sets it to false.
        /// </summary>
        public bool isSkillPillar;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="defender">ユニット</param>
        /// <param name="dir">5x5移動方向</param>
        /// <param name="col">ユニットの列</param>
        /// <param name="row">ユニットの行</param>
        /// <param name="index">エフェクトのインデックス</param>
        /// <param name="isDerivation">派生条件かどうか</param>
        /// <param name="delayIndex">ユニットのインデックス</param>
        public StDefData(UnitController defender, GameUtility.MoveDir dir, int col, int row, int index, bool isDerivation = false, int delayIndex = 0, SkillMasterModel model = null, ISkillHandler atker = null, bool isTrapForceSet = false, int forceNrapid = 0, GameUtility.CmnDir dmgDir = GameUtility.CmnDir.None, bool isSkillPillar = false)
        {
            // Every parameter after index is optional, so callers can pass just the cell; the trap
            // model and attacker then default to null, the force-trap flag to false, the rapid
            // value to zero and the damage direction to None.
            this.defender = defender;
            this.dir = dir;
            this.col = col;
            this.row = row;
            this.index = index;
            this.delayIndex = delayIndex;
            this.trapModel = model;
            this.isDerivation = isDerivation;
            this.attacker = atker;
            this.isForcePlaceTrap = isTrapForceSet;
            this.nForceRapid = forceNrapid;
            this.dmgDir = dmgDir;
            this.isSkillPillar = isSkillPillar;
        }

        /// <summary>
        /// Returns a copy whose nForceRapid is raised by addRapid, so a stored 2 with addRapid 3
        /// gives 5. All other fields carry over, except isSkillPillar, which the copy sets to
        /// false.
        /// </summary>
        public StDefData GetCloneWithAddedRapid(int addRapid)
		{
            return new StDefData(this.defender, this.dir, this.col, this.row, this.index, this.isDerivation, this.delayIndex, this.trapModel, this.attacker, this.isForcePlaceTrap, this.nForceRapid + addRapid, this.dmgDir, false);
        }
    }

    /// <summary>
    /// Shared signature of every direction action. option carries a layer index when DerivationExec
    /// invokes the action (the given layer, or homing group plus one) and keeps its default of zero
    /// when PlayAction invokes it.
    /// </summary>
    public delegate void SkillActionHandler(int col, int row, int option = 0);

    // 移動スキル用
    protected SkillMasterModel model = null;
    /// <summary>
    /// Set by Build from userHandler, and replaced in Start only when this object has its own
    /// ISkillHandler component. Many members dereference it without a null check, so it has to be
    /// set before Play.
    /// </summary>
    protected ISkillHandler handler = null;
    /// <summary>
    /// Stored by Play and passed back unchanged to the completion callback when Finish runs.
    /// </summary>
    protected int[] finishedParams = null;
    protected UnitRootController unitRoot = null;
    /// <summary>
    /// Divisor that splits prm1 of derivation skills into two packed values: the remainder is the
    /// before value and the quotient the after value. prm1 = 2500150 gives 150 before and 25 after.
    /// </summary>
    public static readonly int DerivationRate = 100000;
    /// <summary>
    /// Seconds that IgnoreBuffAction and IgnoreBuffActionForHoming return once at least one
    /// defender has started the defence-ignoring pre-effect.
    /// </summary>
    public static float IgnoreEffectWaitTime = 0.4f;
    /// <summary>
    /// Visited-cell flags of size F_COL by F_ROW. Play allocates a fresh array on each use, and
    /// CheckAndDoBuff reads and sets them only when checkAlreadyFlg is passed.
    /// </summary>
    protected bool[,] checkFlg = null;
    /// <summary>
    /// One target queue per layer. Init allocates them, Play empties them, and ReEnqueueForHoming
    /// rebuilds them with every homing pick placed in layer 0.
    /// </summary>
    protected Queue<StDefData>[] queLayer;
    /// <summary>
    /// Stand treated as the target. Play derives it from targets_Play, and IsNotTargetStand
    /// compares against it.
    /// </summary>
    protected GameUtility.UnitStand targetStand = GameUtility.UnitStand.None;
    /// <summary>
    /// Grid position the actions start from; PlayAction fills it before dispatching.
    /// </summary>
    protected GameUtility.Number2 unitPos = GameUtility.Number2.zero;
    /// <summary>
    /// Private variant tag read through the isCo… properties; only Play assigns it.
    /// </summary>
    private SkillColType skillColType = SkillColType.Normal;
    /// <summary>
    /// Completion callback stored by Play; Finish calls it once and then clears it.
    /// </summary>
    private Action<int[]> finished = null;
    /// <summary>
    /// User unit resolved by Play from the handler's uid. It stays null for handlers that are not
    /// units, which turns off the variant detection, the use counts and the stun-up value.
    /// </summary>
    protected UnitController playUnit = null;
    /// <summary>
    /// Found by Start through the hierarchy, or filled by Build from the unit root's GameMain.
    /// </summary>
    protected FieldRootController fieldRoot = null;
    protected bool secondary = false;
    protected bool isAwakenSkill = false;
    /// <summary>
    /// Keyed by defender uid. UpdateAddAttackSoulDmg adds to it, AddAttackBySoulAndAwakenBonusChk
    /// pays it out, and Play clears it.
    /// </summary>
    protected Dictionary<int, long> soulAddDamage = new Dictionary<int, long>(25, UnityUtility.IntComparer);      // ユニット毎のソウルによる追加ダメージ
    protected Dictionary<int, long> totalDmgList = new Dictionary<int, long>(25, UnityUtility.IntComparer);        // 対象となったユニットごとの合計ダメージ
    /// <summary>
    /// Keyed by defender uid. Each entry counts down on every AddAttackBySoulAndAwakenBonusChk
    /// call, and the bonuses fire only when it reaches zero.
    /// </summary>
    protected Dictionary<int, int> hitCountStacks = new Dictionary<int, int>(128, UnityUtility.IntComparer);       // 対象となったユニットごとの残りヒット数
    protected float addDelay = 0.0f;										// ディレイ時間

    public const int ALL_DELETE = 0;
    public const int ALL_BUFF_DELETE = 1;
    public const int ALL_DEBUFF_DELETE = 2;
    public const int ALL_REF_PRM2_TO_8 = 3;

    // 攻撃スキル用
    protected bool isAllAction = false;	// 特殊エフェクトの起動フラグ
    /// <summary>
    /// Build sets it. Init turns a skill attack type into Normal when the model carries the
    /// melee-damage option bit, and later isSkill checks on it then return false.
    /// </summary>
    protected GameUtility.AttackType atkType = GameUtility.AttackType.Skill;
    private bool isNotCountUseSkill = false;                                // スキル使用回数をカウントしないか

    // 状態異常用
    private static List<BuffType> m_buffList = null;
    private static List<BuffType> m_debuffList = null;

    // スキルエフェクト用
    private bool m_isCmnEfc = false;
    private SkillEffectType m_cmnEfcType = SkillEffectType.None;
    /// <summary>
    /// Effect object created by PlaySkillCommonEffect; it is destroyed and set back to null when
    /// that coroutine ends.
    /// </summary>
    private GameObject cmnEfcObj = null;
    /// <summary>
    /// PlaySkillCommonEffect casts the effect record's type field straight to this enum, so the
    /// numeric values must match that field.
    /// </summary>
    public enum SkillEffectType
    {
        None,   // 無し
        IronCuttingSword,   // 鉄斬剣
        Length
    }

    /// <summary>
    /// Indexed by the integer value of the resolved SkillKind. true means a player handler aims at
    /// the Player stand. Play inverts the entry once for the reverse-target option bit and again
    /// for any handler that is not on the player side.
    /// </summary>
    private readonly bool[] targets_Play = new bool[]
    {
        false,	// 移動系スキル
        true,	// 攻撃スキル		0
        true,	// 回復スキル
        false,	// BUFFスキル
        false,	// DEBUFFスキル		3
        true,	// 特殊あり攻撃スキル
        true,	// 特殊ない攻撃スキル
        true,	// スタンスキル		6
        true,	// トラップ
        false,	// ドロップ
        true,	// 特殊ダメージなしスタンスキル
        true,	// 特殊あり攻撃スキル12
        true,	// 特殊あり攻撃スキル13
        true,	// 特殊あり攻撃スキル10
        false,	// 特母あり攻撃スキル15-1未使用
        true,	// 特殊あり攻撃スキル15-2
        true,	// 特殊あり攻撃スキル17
    };

    /// <summary>
    /// ターゲット陣営
    /// </summary>
    public GameUtility.UnitStand TargetStand
    {
        // Play overwrites whatever was set here on each use when a handler is present.
        get { return this.targetStand; }
        set { this.targetStand = value; }
    }

    /// <summary>
    /// スキルモデルデータを取得
    /// </summary>
    public SkillMasterModel Model
    {
        get
        {
            return this.model;
        }
    }

    /// <summary>
    /// Returns 2 (enlarged) or 1 by comparing prm1 against a threshold that depends on prm2. The
    /// codes in the first list need at least 3000, those in the second at least 1000, and the
    /// derivation codes 2 to 5 check one packed half of prm1. For example, prm2 0 with prm1 3200
    /// gives 2.
    /// </summary>
    private static int _GetEffectLvCheck(SkillMasterModel m, GameUtility.Size size, bool isDerivation)
	{
        if (m.prm2 == 0 || m.prm2 == 9 || m.prm2 == 11 ||						// アタック
			m.prm2 == 15 || m.prm2 == 17 || m.prm2 == 19 || m.prm2 == 21 ||
			m.prm2 == 23 || m.prm2 == 25 || m.prm2 == 27 || m.prm2 == 29 || m.prm2 == 31)
        {
            // Falling below 3000 drops through to the derivation checks, which none of these codes
            // match, so the result is 1.
            if (m.prm1 >= 3000)
            {
                return 2;
            }
		}
        if (m.prm2 == 1 || m.prm2 == 10 || m.prm2 == 12 ||						// ハンドレッド
			m.prm2 == 16 || m.prm2 == 18 || m.prm2 == 20 || m.prm2 == 22 ||
			m.prm2 == 24 || m.prm2 == 26 || m.prm2 == 28 || m.prm2 == 30 || m.prm2 == 32)
        {
            if (m.prm1 >= 1000)
            {
                return 2;
            }
		}
        // Codes 2 to 5 test the before half on the first stage and the after half when
        // isDerivation is set. Code 2 needs 1000 for both halves, 3 needs 1000 before and 3000
        // after, 4 needs 3000 for both, and 5 needs 3000 before and 1000 after. For example, code
        // 2 with prm1 1200 gives 2 on the first stage and 1 after, since the after half is 0.
        if (m.prm2 == 2)
        {
            if (!isDerivation)
            {
                return GetDerivationParamBefore(m) >= 1000 ? 2 : 1;
            }
            else
            {
                return GetDerivationParamAfter(m) >= 1000 ? 2 : 1;
            }
		}
        else if (m.prm2 == 3)
        {
            if (!isDerivation)
            {
                return GetDerivationParamBefore(m) >= 1000 ? 2 : 1;
            }
            else
            {
                return GetDerivationParamAfter(m) >= 3000 ? 2 : 1;
            }
		}
        else if (m.prm2 == 4)
        {
            if (!isDerivation)
            {
                return GetDerivationParamBefore(m) >= 3000 ? 2 : 1;
            }
            else
            {
                return GetDerivationParamAfter(m) >= 3000 ? 2 : 1;
            }
		}
        else if (m.prm2 == 5)
        {
            if (!isDerivation)
            {
                return GetDerivationParamBefore(m) >= 3000 ? 2 : 1;
            }
            else
            {
                return GetDerivationParamAfter(m) >= 1000 ? 2 : 1;
            }
		}
        // Any prm2 not covered above, including codes 6 to 8, keeps the normal size.
        return 1;
	}

    // エフェクトの大きさ(1=通常，２＝拡大)
    public static int GetEffectLv(SkillMasterModel m, GameUtility.Size size, bool isDerivation = false)
    {
        // A null model counts as normal size. Only Col004 and Col010 skills of normal-size users,
        // and Col001 skills of other sizes, reach the threshold check; every other skill returns
        // 1.
        if (m == null)
            return 1;

        if (UnityUtility.isNormal(size))
        {
            if (m.cid == (int)GameUtility.CategoryId.Col004 ||	// アタック
                m.cid == (int)GameUtility.CategoryId.Col010)	// ハンドレッド
            {
                return _GetEffectLvCheck(m, size, isDerivation);
            }
        }
        else
        {
            if (m.cid == (int)GameUtility.CategoryId.Col001)	// ハンドレッド
            {
                return _GetEffectLvCheck(m, size, isDerivation);
            }
        }
        return 1;
    }

    // スタンアップ値
    protected float StunUpValue
    {
        get
        {
            // Zero when Play found no unit for the handler, for example with a field or pillar
            // handler.
            return ((playUnit != null) ? playUnit.GetStunDmgUp(false) : 0.0f);
        }
    }

    /// <summary>
    /// スキル連鎖じゃらし使用可能判定
    /// </summary>
    public bool IsChainPlus
    {
        get
        {
            // Reads Model, so it needs Build to have run first.
            return (this.Model.chainPlus > 0);
        }
    }

    public int ChainPlus
    {
        get { return model.chainPlus; }
    }

    /// <summary>
    /// ホーミングスキルのダメージを当てるかどうか
    /// </summary>
    protected bool isEnableHoming
    {
        get
        {
            // Requires both a homing skill and a positive hit count taken from the size-specific
            // parameter.
            return isHoming && HomingHitNum > 0;
        }
    }

    protected bool isHoming
    {
        get
        {
            // Normal-size handlers home with Col004 skills whose prm4 is positive, and other sizes
            // with Col001 skills whose prm7 is positive. HomingHitNum then reads the same
            // parameter as the hit count.
            if (UnityUtility.isNormal(handler.Size))
            {
                return (model.cid == (int)GameUtility.CategoryId.Col004 &&
                    model.prm4 > 0);
            }
            else
            {
                return (model.cid == (int)GameUtility.CategoryId.Col001 &&
                    model.prm7 > 0);
            }
        }
    }

    protected int HomingHitNum
	{
        get
        {
			// Zero for any skill that does not home, so the pick loop in ReEnqueueForHoming runs
			// no iterations.
			if (isHoming)
			{
                if (UnityUtility.isNormal(handler.Size))
                {
                    return model.prm4;
				}
				else
				{
                    return model.prm7;
				}
			}
            return 0;
		}
	}

    /// <summary>
    /// Homing version of IgnoreBuffAction. It starts the pre-effect for every entry queued in layer
    /// 0 and returns IgnoreEffectWaitTime if at least one defender was found, otherwise zero.
    /// </summary>
    protected float IgnoreBuffActionForHoming()
    {
        float ignoreTime = 0.0f;
        if ((isEnableHoming) && (IsIgnoreBuff))
        {
            if ((unitRoot != null) && (queLayer[0].Count > 0))
            {
                // Iterates over a snapshot of the queue, which leaves the queue itself unchanged.
                // A defender queued once per homing hit gets one coroutine per entry.
                foreach (StDefData data in queLayer[0].ToArray())
                {
                    UnitController defender = data.defender;
                    if (defender != null)
                    {
                        float delayTime = 0.0f;
                        // The Co010e variant delays each defender's pre-effect by three seconds,
                        // while the returned wait time stays IgnoreEffectWaitTime.
                        if (isCo010e)
                        {
                            delayTime = 3.0f;
                        }
                        StartCoroutine(defender.PlayIgnoreBuffSkillPreEffectDelay(delayTime));
                        ignoreTime = IgnoreEffectWaitTime;
                    }
                }
            }
        }
        return ignoreTime;
    }

    /// <summary>
    /// Redistributes the queued targets for a homing shot. Each defender appears once in the pool,
    /// all queues and hit counts are cleared, and HomingHitNum picks are drawn at random into layer
    /// 0, with derivation actions run for each pick. Picks are drawn without replacement until the
    /// pool is empty, then it refills, so 2 targets and 5 hits give one target 3 hits and the other
    /// 2.
    /// </summary>
    public void ReEnqueueForHoming(ref int nRapidRef, int range)
    {
        // 既存の要素をまとめてuidで列挙
        var m = new Dictionary<int, StDefData>(25, UnityUtility.IntComparer);
        // Walks every layer. The first entry found for a uid wins, and entries with a null
        // defender are dropped.
        for (int i = 0; i < queLayer.Length; ++i)
		{
            foreach (StDefData data in queLayer[i].ToArray())
            {
                UnitController u = data.defender;
                if (u != null)
                {
                    int uid = u.Uid;
                    if (!m.ContainsKey(uid))
                    {
                        m[uid] = data;
                    }
                }
            }
            // Each layer is emptied after it is scanned, so the Enqueue calls below start from
            // empty queues.
            queLayer[i].Clear();
        }
        // Hit counts are rebuilt below with one increment per pick, so
        // AddAttackBySoulAndAwakenBonusChk releases a defender's soul bonus only after its last
        // homing hit.
        hitCountStacks.Clear();

        // 列挙した要素を配列化(インデックスアクセス用)
        var targetsAry = UnityUtility.ToValueArray(m);
        // インデックス配列を用意
        var indexes = new List<int>(targetsAry.Length);
        // Refills the pool with every position from 0 to targetsAry.Length - 1; it runs at start
        // and again whenever the pool is used up.
        Action<List<int>> resetIndexes = list =>
        {
            list.Clear();
            for (int i = 0; i < targetsAry.Length; ++i)
            {
                indexes.Add(i);
            }
        };
        resetIndexes(indexes);

        // 説明用辞書はクリア
        m.Clear();

        int nRapid = nRapidRef;
        // With no collected targets the method returns before any pick, leaving every queue empty.
        if ((indexes == null) || (indexes.Count == 0))
        {
            // ヒットできる対象無し
            return;
        }
        for (int i = 0; i < HomingHitNum; ++i)
        {
            // まだ攻撃対象が残っている場合は残っているものからランダムで抽出
            int idx = Mathfx.Rand(Mathfx.Rkey.Skill) % indexes.Count;
            // The random draw modulo the pool size picks a slot; a draw of 17 with 3 slots left
            // takes slot 2.
            StDefData data = targetsAry[indexes[idx]];
            // Relies on the defender's implicit bool conversion. A pick that fails it is used up
            // without a hit, because its slot is still removed below.
            if (data.defender)
            {
                // The copy adds the current rapid value to nForceRapid and is forced to the first
                // stage. For a homing skill with a nonzero range, DerivationExec then runs the
                // derivation actions on layer i + 1.
                var newData = data.GetCloneWithAddedRapid(nRapid);
                newData.isDerivation = false;   // 攻撃時は全列攻撃
                queLayer[0].Enqueue(newData);
                DerivationExec(newData.dir, newData.isDerivation, newData.col, newData.row, 0, newData.defender, range, i);
                // Counts how many picks landed on each defender; the soul bonus logic later counts
                // these down.
                if (hitCountStacks.ContainsKey(data.defender.Uid))
                {
                    ++hitCountStacks[data.defender.Uid];
                }
                else
                {
                    hitCountStacks[data.defender.Uid] = 1;
                }
            }
            // The slot is removed even when the defender check failed, so it is not drawn again
            // before the pool refills.
            indexes.RemoveAt(idx);
            // 残りがない場合はリセット
            if (indexes.Count == 0)
			{
                resetIndexes(indexes);
			}
        }

        // ランダムで変わった値は戻す
        nRapidRef = nRapid;
    }

    /// <summary>
    /// After delayTime seconds, fires one homing projectile at defData's cell. The attribute starts
    /// as the handler's. A trap model with its own prm8 attribute overrides it. Without a trap
    /// model, the skill model's attribute applies instead. A trap model without an attribute keeps
    /// the handler's, even if the skill model has one.
    /// </summary>
    protected IEnumerator PlayEffectAfterDelayHoming(int nShot, int assetId, float delayTime, StDefData defData)
    {
        yield return new WaitForSeconds(delayTime);

        GameUtility.Attr attr = handler.Attr;
        if (defData.trapModel != null)
        {
            if (HasSkillAttribute(defData.trapModel))
            {
                attr = GetSkillAttribute(defData.trapModel);
            }
        }
        else if (HasSkillAttribute(model))
        {
            attr = GetSkillAttribute(model);
        }
        HomingController.AddInfo infoAdd = null;
        // Only the Co013_Witch variant passes extra info carrying its sub-id; all others pass
        // null.
        if (IsCo013_Witch)
		{
            infoAdd = new HomingController.AddInfo();
            infoAdd.colSubId = GameUtility.ColSubId.Col013_Witch;
		}
        // The flag before infoAdd is true when atkType is not a command-skill type.
        handler.PlayHomingAnimation(nShot, assetId, attr, defData.col, defData.row, defData.defender, !UnityUtility.isSkill(atkType), infoAdd);
    }

    // -------------------
    // 各ユニット固有スキルの種別別参照プロパティー

    /// <summary>col005用フラグ</summary>
    protected bool isCo005y { get { return (skillColType == SkillColType.Co005y); } }
    /// <summary>col010絆用フラグ</summary>
    protected bool isCo010r { get { return (skillColType == SkillColType.Co010r); } }
    /// <summary>col010ブライトネスソード用フラグ</summary>
    protected bool isCo010a { get { return (skillColType == SkillColType.Co010a); } }
    /// <summary>col011用フラグ</summary>
    protected bool isCo011 { get { return (skillColType == SkillColType.Co011); } }
    /// <summary>col011用フラグ</summary>
    protected bool isCo011s { get { return (skillColType == SkillColType.Co011s); } }
    /// <summary>col011用フラグ</summary>
    protected bool isCo011s2 { get { return (skillColType == SkillColType.Co011s2); } }
    /// <summary>col012用フラグ</summary>
    protected bool isCo012 { get { return (skillColType == SkillColType.Co012); } }
    /// <summary>col012絆1用フラグ</summary>
    protected bool isCo012r1 => (skillColType == SkillColType.Co012r1);
    /// <summary>col012絆2用フラグ</summary>
    protected bool isCo012r2 { get { return (skillColType == SkillColType.Co012r2); } }
    /// <summary>col013用フラグ</summary>
    protected bool isCo013_Witch { get { return (skillColType == SkillColType.Co013_Witch); } }
    /// <summary>col013回復バフスキル用フラグ</summary>
    protected bool isCo013m { get { return (skillColType == SkillColType.Co013m); } }
    /// <summary>col013割合ダメージスキル用フラグ</summary>
    protected bool isCo013h { get { return (skillColType == SkillColType.Co013h); } }
    /// <summary>col015スローナイフ用フラグ</summary>
    protected bool isCo015n { get { return (skillColType == SkillColType.Co015n); } }
    /// <summary>col015追加スキル1用フラグ</summary>
    protected bool isCo015n2_1 { get { return (skillColType == SkillColType.Co015n2_1); } }
    /// <summary>col015追加スキル2用フラグ</summary>
    protected bool isCo015n2_2 { get { return (skillColType == SkillColType.Co015n2_2); } }
    /// <summary>col017絆用フラグ1</summary>
    protected bool isCo017k1 { get { return (skillColType == SkillColType.Co017k1); } }
    /// <summary>col017絆用フラグ2</summary>
    protected bool isCo017k2 { get { return (skillColType == SkillColType.Co017k2); } }
    /// <summary>col018キズナ用フラグ</summary>
    protected bool isCo018r { get { return (skillColType == SkillColType.Co018r); } }
    /// <summary>col019用フラグ</summary>
    protected bool isCo019j { get { return (skillColType == SkillColType.Co019j); } }
    /// <summary>col020絆1用フラグ</summary>
    protected bool isCo020r1 { get { return (skillColType == SkillColType.Co020r1); } }
    /// <summary>col020絆2用フラグ</summary>
    protected bool isCo020r2 { get { return (skillColType == SkillColType.Co020r2); } }
    /// <summary>col021絆１用フラグ</summary>
    protected bool isCo021k1 { get { return (skillColType == SkillColType.Co021k1); } }
    /// <summary>col021絆2用フラグ</summary>
    protected bool isCo021k2 { get { return (skillColType == SkillColType.Co021k2); } }
    /// <summary>col013キズナ用フラグ</summary>
    protected bool isCo013kh { get { return (skillColType == SkillColType.Co013kh); } }
    /// <summary>col010終滅用フラグ</summary>
    protected bool isCo010e { get { return (skillColType == SkillColType.Co010e); } }
    /// <summary>col022神殺用フラグ</summary>
    protected bool isCo022m { get { return (skillColType == SkillColType.Co022m); } }

    /// <summary>col005 spスキル特殊エフェクト確認</summary>
    private bool IsCo005y
	{
        get
        {
            // Only an attack skill whose Range is exactly 65536 qualifies. That is bit 16 alone,
            // which selects only entry 16 of the action list. The user's skill asset object must
            // also exist and the special-effect option bit must be set.
            if (this.model.kind == SkillKind.Atk && this.Range == 65536)
            {
                if (!UnitFactory.Instance.HasUnitSkillObject<GameObject>(handler.AssetId))
                {
                    return false;
                }
                if (IsActiveOptBit(GameUtility.SKILL_OPTBIT_SPECIAL_EFFECT_JUDGE))
                {
                    return true;
                }	
            }
            return false;
        }
	}
    /// <summary>col011 フィニッシュ型ダメージスキル</summary>
    private bool IsCo011
    {
        get
        {
            // Range 8192 is bit 13 alone, which is AllAction's position in the action list. With
            // prm2 9 or 10 it marks the finish-type variant. Play tests this before IsCo011s,
            // which needs bit 14 alone instead.
            if (this.model.kind == SkillKind.Atk && this.Range == 8192)
            {
                if (this.model.prm2 == 9 || this.model.prm2 == 10)
                {
                    return true;
                }
            }
            return false;
        }
    }
    /// <summary>col011 スタン型スキル</summary>
    private bool IsCo011s
    {
        get
        {
            // Range 16384 is bit 14 alone, and prm2 is in the same 9 and 10 pair used by IsCo011.
            if (this.model.kind == SkillKind.Atk && this.Range == 16384)
            {
                if (this.model.prm2 == 9 || this.model.prm2 == 10)
                {
                    return true;
                }
            }
            return false;
        }
    }
    /// <summary>col011 スタン型スキル2</summary>
    private bool IsCo011s2
    {
        get
        {
            // Recovery skills with prm2 5 or 6. No asset check is made here.
            if (this.model.kind == SkillKind.Recovery)
            {
                if (this.model.prm2 == 5 || this.model.prm2 == 6)
                {
                    return true;
                }
            }
            return false;
        }
    }
    /// <summary>col012 割合ダメージスキル</summary>
    private bool IsCo012
	{
        get
        {
            // Attack skills with prm2 11 or 12. Unlike most later checks, no asset check is made.
            if (this.model.kind == SkillKind.Atk)
            {
                if (this.model.prm2 == 11 || this.model.prm2 == 12)
                {
                    return true;
                }
            }
            return false;
        }
    }
    /// <summary>col013 魔女</summary>
    private bool IsCo013_Witch
    {
        get
        {
            // Unlike the other checks, this one ignores the skill kind: any homing skill with the
            // special-effect bit qualifies once the asset object exists.
            if (!UnitFactory.Instance.HasUnitSkillObject<GameObject>(handler.AssetId))
            {
                return false;
            }
            if (this.isHoming && IsActiveOptBit(GameUtility.SKILL_OPTBIT_SPECIAL_EFFECT_JUDGE))
            {
                return true;
            }
            return false;
        }
    }
    /// <summary>col013 回復バフスキル</summary>
    private bool IsCo013m
    {
        get
        {
            // Recovery skills with prm2 2 only.
            if (this.model.kind == SkillKind.Recovery && this.model.prm2 == 2)
            {
                return true;
            }
            return false;
        }
    }
    /// <summary>col013 割合ダメージスキル</summary>
    private bool IsCo013h
	{
        get
        {
            // Attack skills with prm2 13 or 14. No asset check is made.
            if (this.model.kind == SkillKind.Atk)
            {
                if (this.model.prm2 == 13 || this.model.prm2 == 14)
                {
                    return true;
                }
            }
            return false;
        }
    }
    /// <summary>col010 絆スキル</summary>
    private bool IsCo010r
	{
        get
        {
            // Recovery skills with prm2 3 or 4.
            if (this.model.kind == SkillKind.Recovery)
            {
                if (this.model.prm2 == 4 || this.model.prm2 == 3)
                {
                    return true;
                }
            }
            return false;
        }
    }
    /// <summary>col010 ブライトネスソード</summary>
    private bool IsCo010a
    {
        get
        {
            // Attack skills with prm2 15 or 16.
            if (this.model.kind == SkillKind.Atk)
            {
                if (this.model.prm2 == 15 || this.model.prm2 == 16)
                {
                    return true;
                }
			}
			return false;
        }
    }
    /// <summary>col015n スローナイフスキル</summary>
    private bool IsCo015n
	{
        get
        {
            // Moving attacks qualify only with prm3 8, an existing asset object and prm2 17 or 18.
            // Each failed step returns false straight away.
            if (this.model.kind == SkillKind.MovingAttack)
            {
                if (this.model.prm3 != 8)
                {
                    return false;
                }
                if (!UnitFactory.Instance.HasUnitSkillObject<GameObject>(handler.AssetId))
				{
                    return false;
				}
                if (this.model.prm2 == 17 || this.model.prm2 == 18)
                {
                    return true;
                }
            }
            return false;
        }
	}
    /// <summary>col015n2 割合攻撃スキル</summary>
    private bool IsCo015n2
	{
        get
        {
            // Attack skills with an asset object and prm2 25 or 26. Play then picks variant _1 or
            // _2 from the secondary flag.
            if (this.model.kind == SkillKind.Atk)
            {
                if (!UnitFactory.Instance.HasUnitSkillObject<GameObject>(handler.AssetId))
                {
                    return false;
                }
                if (this.model.prm2 == 25 || this.model.prm2 == 26)
                {
                    return true;
                }
            }
            return false;
        }
	}

    /// <summary>col017絆</summary>
	private bool IsCo017k
	{
        get
        {
            // Attack skills with an asset object and prm2 19 or 20.
            if (this.model.kind == SkillKind.Atk)
            {
                if (!UnitFactory.Instance.HasUnitSkillObject<GameObject>(handler.AssetId))
                {
                    return false;
                }
                if (this.model.prm2 == 19 || this.model.prm2 == 20)
                {
                    return true;
                }
		    }
            return false;
        }
	}

    /// <summary>col012キズナスキル</summary>
    private bool IsCo012r
	{
        get
        {
            // Attack skills with an asset object and prm2 21 or 22. Play splits them into r1 and
            // r2 by the secondary flag.
            if (this.model.kind == SkillKind.Atk)
            {
                if (!UnitFactory.Instance.HasUnitSkillObject<GameObject>(handler.AssetId))
                {
                    return false;
                }
                if (this.model.prm2 == 21 || this.model.prm2 == 22)
                {
                    return true;
                }
            }
            return false;
        }
	}

    /// <summary>col018キズナスキル</summary>
    private bool IsCo018r
    {
        get
        {
            // Attack skills with an asset object and prm2 23 or 24.
            if (this.model.kind == SkillKind.Atk)
            {
                if (!UnitFactory.Instance.HasUnitSkillObject<GameObject>(handler.AssetId))
                {
                    return false;
                }
                if (this.model.prm2 == 23 || this.model.prm2 == 24)
                {
                    return true;
                }
            }
            return false;
        }
	}

    /// <summary>col019 神龍術スキル</summary>
    private bool IsCo019j
	{
        get
        {
            // Buff-up skills whose cid is 15, provided the asset object exists.
            if (this.model.kind == SkillKind.BuffUp)
            {
                if (this.model.cid == 15)
                {
                    if (!UnitFactory.Instance.HasUnitSkillObject<GameObject>(handler.AssetId))
                    {
                        return false;
                    }
                    return true;
                }
            }
            return false;
        }
	}

    /// <summary>col020キズナスキル機能チェック</summary>
    public bool IsCo020r
    {
        // The instance form passes this skill's model and the handler's asset id to the static
        // check.
        get { return IsCo020rSkill(this.model, this.handler.AssetId); }
    }

    /// <summary>
    /// Static, with the model and asset id given explicitly. It matches attack skills with prm2 27
    /// or 28 whose asset object exists.
    /// </summary>
    public static bool IsCo020rSkill(SkillMasterModel model, int assetId)
    {
        if (model.kind == SkillKind.Atk)
        {
            if (!UnitFactory.Instance.HasUnitSkillObject<GameObject>(assetId))
            {
                return false;
            }
            if (model.prm2 == 27 || model.prm2 == 28)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>col021絆スキル</summary>
    private int IsCo021k
	{
        // Returns an index instead of a flag: 1 for prm2 29 or 30, 2 for 31 or 32, and 0 otherwise
        // or when the asset is missing. Play maps 1 and 2 to Co021k1 and Co021k2.
        get
        {
            if (this.model.kind == SkillKind.Atk)
            {
                if (!UnitFactory.Instance.HasUnitSkillObject<GameObject>(handler.AssetId))
                {
                    return 0;
                }
                if (this.model.prm2 == 29 || this.model.prm2 == 30)
                {
                    return 1;
                }
                else if (this.model.prm2 == 31 || this.model.prm2 == 32)
                {
                    return 2;
                }
            }
            return 0;
        }
	}

    /// <summary>col013キズナスキル機能チェック</summary>
    private bool IsCo013kh
    {
        get
        {
            if (this.model.kind == SkillKind.Atk)
            {
                if (!UnitFactory.Instance.HasUnitSkillObject<GameObject>(handler.AssetId))
                {
                    return false;
                }
                // Attack skills with an asset object and prm2 from 33 to 36, the same codes that
                // HasDerivation accepts in its upper band.
                if (this.model.prm2 == 33 || this.model.prm2 == 34 || this.model.prm2 == 35 || this.model.prm2 == 36)
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>col010終滅スキル機能チェック</summary>
    private bool IsCo010e
    {
        get
        {
            if (this.model.kind == SkillKind.Atk)
            {
                if (!UnitFactory.Instance.HasUnitSkillObject<GameObject>(handler.AssetId))
                {
                    return false;
                }
                // Attack skills with an asset object and prm2 37 only.
                if (this.model.prm2 == 37)
                {
                    return true;
                }
            }
            return false;
        }
    }
    
    /// <summary>COL022神殺スキル機能チェック</summary>
    private bool IsCo022m
    {
        get
        {
            if (this.model.kind == SkillKind.Atk)
            {
                if (!UnitFactory.Instance.HasUnitSkillObject<GameObject>(handler.AssetId))
                {
                    return false;
                }
                // Depends on prm5 equal to 4 together with the relief-penetration option bit, and
                // not on prm2.
                if (this.model.prm5 == 4 && IsActiveOptBit(GameUtility.SKILL_OPTBIT_RELIEF_PENETRATION))
                {
                    return true;
                }

            }
            return false;
        }
    }


    /// <summary>
    /// スキル使用前エフェクト再生
    /// </summary>
    /// <param name="assetId">ユニットアセットID</param>
    /// <param name="delayTime">待機秒数</param>
    /// <returns>カウンタ</returns>
    protected IEnumerator PlayEffectAfterDelayCo005y(int assetId, float delayTime)
    {
        // Waits delayTime, then has the handler play its pre-animation with zero in place of prm2
        // and prm3. The flag after typeCond is the negation of secondary, so the primary skill
        // passes true.
        yield return new WaitForSeconds(delayTime);
        // アニメSECIDは5番に変更
        // モーションブレンドは無し
        this.handler.PlaySkillPreAnimation(true, 0, 0, this.model.pairCond, this.model.typeCond, !this.secondary, false, 5);
    }

    /// <summary>
    /// スキル使用前エフェクト再生
    /// </summary>
    /// <param name="assetId">ユニットアセットID</param>
    /// <param name="delayTime">待機秒数</param>
    /// <returns>カウンタ</returns>
    protected IEnumerator PlayEffectAfterDelayCo011(int assetId, float delayTime, bool typeA)
    {
        yield return new WaitForSeconds(delayTime);
        // Hands the throw emission to the field root, along with the handler's stand and the
        // caller's typeA choice.
        this.fieldRoot.StartSkillThorowEmit(assetId, this.handler.Stand, typeA);
    }

    /// <summary>
    /// スキル使用前エフェクト再生
    /// </summary>
    /// <param name="assetId">ユニットアセットID</param>
    /// <param name="delayTime">待機秒数</param>
    /// <returns>カウンタ</returns>
    protected IEnumerator PlayEffectAfterDelayCo011s(int assetId, float delayTime, bool typeA)
    {
        // Same wait-then-animate pattern as the Co005y version, but this one passes the model's
        // prm2 and prm3 and uses the Col011 category id.
        yield return new WaitForSeconds(delayTime);
        // アニメSECIDは11番に変更
        // モーションブレンドは無し
        this.handler.PlaySkillPreAnimation(true, model.prm2, model.prm3, this.model.pairCond, this.model.typeCond, !this.secondary, false, (int)GameUtility.CategoryId.Col011);
    }

    /// <summary>
    /// スキル使用前エフェクト再生
    /// </summary>
    /// <param name="assetId">ユニットアセットID</param>
    /// <param name="delayTime">待機秒数</param>
    /// <returns>カウンタ</returns>
    protected IEnumerator PlayEffectAfterDelayCo012(int assetId, float delayTime)
    {
        // Uses the Col012 category id as the animation selector and passes the model's prm2 and
        // prm3.
        yield return new WaitForSeconds(delayTime);
        // アニメSECIDは12番に変更
        this.handler.PlaySkillPreAnimation(true, model.prm2, model.prm3, this.model.pairCond, this.model.typeCond, !this.secondary, false, (int)GameUtility.CategoryId.Col012);
    }

    /// <summary>
    /// スキル使用前エフェクト再生
    /// </summary>
    /// <param name="assetId">ユニットアセットID</param>
    /// <param name="delayTime">待機秒数</param>
    /// <returns>カウンタ</returns>
    protected IEnumerator PlayEffectAfterDelayCo013h(int assetId, float delayTime)
    {
        // After the delay, starts the field root's Co013H sequence for this asset; no handler
        // animation is played here.
        yield return new WaitForSeconds(delayTime);
        // 魔女隕石演出処理発生
        this.fieldRoot.StartSkillCo013H(assetId);
    }

    /// <summary>
    /// 攻撃対象がソウルを使用した場合、与ダメージ量を計算
    /// </summary>
    /// <param name="dmg">与ダメージ</param>
    /// <param name="defender">防御側</param>
    protected void UpdateAddAttackSoulDmg(long dmg, UnitController defender)
    {
        // Adds this hit's soul share to the defender's running total. Nothing happens for a null
        // defender, for non-skill attack types, or when the handler's DmgSkillUp soul value is
        // zero.
        if (defender == null) {
            return;
        }
        if (!UnityUtility.isSkill(this.atkType)) {
            return;
        }
        if (this.handler.GetSoulValue(UnitSoulHelper.SoulType.DmgSkillUp) == 0)
        {
            return;
        }

        // The first hit on a defender seeds its entry with zero. With a soul value of 20, a hit of
        // 1000 then adds 200 to that entry.
        if (!soulAddDamage.ContainsKey(defender.Uid)) {
            soulAddDamage[defender.Uid] = 0;
        }
        //小数点以下切り捨て
        soulAddDamage[defender.Uid] = (long)(new Dmg(soulAddDamage[defender.Uid]) + new Dmg(dmg) * (this.handler.GetSoulValue(UnitSoulHelper.SoulType.DmgSkillUp) / 100.0)).Val;
    }

    /// <summary>
    /// 対象となったユニットが受けた合計ダメージ
    /// </summary>
    /// <param name="dmg">ダメージ量</param>
    /// <param name="defender">防御側ユニット</param>
    protected void UpdateTotalDmg(long dmg, UnitController defender)
    {
        if (defender == null) {
            return;
        }

        // The first hit on a defender starts its entry at zero, and every later hit is added;
        // Col007 skills read this total for the awaken bonus.
        if (!totalDmgList.ContainsKey(defender.Uid)) {
            totalDmgList[defender.Uid] = 0;
        }
        totalDmgList[defender.Uid] = (long)(new Dmg(totalDmgList[defender.Uid]) + new Dmg(dmg)).Val;
    }

    /// <summary>
    /// 攻撃ダメージにソウルによる追加ダメージを加算して、起動タイミングでダメージ付与
    /// </summary>
    /// <param name="idx">ダメージ発生エフェクトのインデックス</param>
    /// <param name="defData">対象となったユニットの情報</param>
    protected void AddAttackBySoulAndAwakenBonusChk(int idx, StDefData defData)
    {
        // Stun-type skills return here unless they belong to Col007, which goes on even with the
        // stun prm2 codes.
        if (this.model.cid != (int)GameUtility.CategoryId.Col007)
        {
            if (IsStunType)
            {
                return;
            }
        }

        if (handler == null)
        {
            return;
        }

        // Only unit and skill-pillar handlers receive soul or awaken bonuses.
        bool typeRHandler = handler.IsUnit;
        bool typeSkillPillar =  handler.IsHandlerType(SkillHandlerType.SkillPillar);
        if (!typeRHandler && !typeSkillPillar)
        {
            return;
        }

        // Needs defData.defender to be set; its uid keys both the hit counter and the bonus
        // tables.
        int defUid = defData.defender.Uid;

        // A defender never entered in hitCountStacks gets no bonus.
        if (!hitCountStacks.ContainsKey(defUid))
        {
            return;
        }

        // Each call uses up one hit, and only the call that brings the count to zero goes on, so
        // the bonuses land once, after the defender's last hit. With 3 hits the count goes 2, 1,
        // 0, and the third call pays out.
        int stack = --hitCountStacks[defUid];
        
        if (stack != 0)
        {
            return;
        }

        // The soul flash plays whenever the defender has an entry, even when its total is zero.
        if (soulAddDamage.ContainsKey(defUid))
        {
            handler.FlashSoul(UnitSoulHelper.SoulType.DmgSkillUp, false);
            Dmg atackDamage = new Dmg(soulAddDamage[defUid]);
            // A positive total is dealt as a soul-add skill attack, carrying the ignore-buff and
            // relief-penetration flags.
            if (atackDamage > 0)
            {
                defData.defender.ReceiveAttackCurse_AddSoul(atackDamage, GameUtility.DamageType.Val, 1, GameUtility.AttackType.SoulAddSkill, defData.dir, GameUtility.Attr.None, GameUtility.Attr.None, 0, GameUtility.Attr.None, 0, idx, handler, IsIgnoreBuff, IsReliefPenetration);
            }
            else
            {
                // A zero total still sends a forced zero-damage hit, with both trailing flags
                // false.
                defData.defender.ReceiveAttack(new Dmg(0), GameUtility.DamageType.Val, 1, GameUtility.AttackType.ForceZero, defData.dir, GameUtility.Attr.None, GameUtility.Attr.None, 0, GameUtility.Attr.None, 0, idx, handler, false, false);
            }
        }
        // SkillPillarの場合は，Awakenによるパッシブ解放の影響はしないようにする
        if( (!typeSkillPillar) && (totalDmgList.ContainsKey(defUid)) && (totalDmgList[defUid] > 0) )
        {
            // The party HP awaken bonus comes only from Col007 skills with a non-pillar handler,
            // and only for a defender whose total damage is above zero.
            if (model.cid == (int)GameUtility.CategoryId.Col007)
            {
                defData.defender.GiveAwakenBonusPartyHp();
            }
        }
    }

    /// <summary>
    /// 移動カウンタ
    /// </summary>
    /// <param name="delaySec">待機秒数</param>
    /// <returns>カウンタ</returns>
    protected IEnumerator FinishAfterDelay(float delaySec)
    {
        // Waits delaySec and then runs Finish with its default argument, so the skill-kill flags
        // are reset as well.
        yield return new WaitForSeconds(delaySec);
        Finish();
    }

    /// <summary>
    /// セットされている各値をチェックして、条件を満たせば状態異常を付与する
    /// （col_simpleParam ver.）
    /// </summary>
    /// <param name="col">列</param>
    /// <param name="row">行</param>
    /// <param name="prm1">状態異常の種類</param>
    /// <param name="prm2">状態異常を引き起こす効果の程度</param>
    /// <param name="prm3">状態異常を引き起こす確率</param>
    /// <param name="prm4-8">col_simpleParamでは常に0で上書きして呼ばれるため、無意味の値です。これを消すと他columnからの参照部分で修正が入ってしまうので、このままにしています。</param>
    /// <param name="checkTable">対象となったユニットをdictionaryに突っ込むのに使用される変数。col_simpleParamでは0を上書きして呼んでいます</param>
    /// <param name="checkAlreadyFlg">一度状態異常を引き起こしたかどうかを取得するのに使用される変数。col_simpleParamではfalseを上書きして呼んでいます</param>
    public void CheckAndDoBuff(int col, int row, int prm1, int prm2, int prm3, int prm4, int prm5, int prm6, int prm7, int prm8, Hashtable checkTable, bool checkAlreadyFlg)
    {
        // Cells outside the F_COL by F_ROW field are skipped silently.
        if ((col >= 0) && (row >= 0) && (col < GamePlayManager.F_COL) && (row < GamePlayManager.F_ROW))
        {
            // With checkAlreadyFlg set, each cell is handled at most once per Play and each unit
            // once per checkTable, so overlapping ranges do not apply the same effect twice.
            if (checkAlreadyFlg)
            {
                // 一度処理を通っていたらスルー
                if (this.checkFlg[col, row])
                {
                    return;
                }
                // The cell is marked before the unit checks, so a cell whose unit is rejected
                // below is not looked at again.
                this.checkFlg[col, row] = true;
            }

            // 効果範囲内のパネルに乗っているユニットを取得
            UnitController target = this.unitRoot.GetUnitController(col, row);

            // ユニットが存在しなければ終了
            if (target == null)
            {
                return;
            }

            // ユニットが死んでいるか(墓標付きか)、条件を満たさなければ(ターゲットタイプが違うとか)スルー
            if (target.Dead || target.Grave ||
                !GameUtility.IsTargetByTypeAttr(target.Model, this.model.targetType, this.model.target, 0, (GameUtility.Condition)this.model.pairCond, (GameUtility.Condition)this.model.typeCond))
            {
                // Dead units, units with a grave and units outside the skill's target type and
                // conditions get nothing.
                return;
            }

            // 自分自身を狙わないスキルだった場合、スルー
            if (((this.Range & 0x40000000) > 0) && (object)target == (object)this.handler)
            {
                // Bit 30 of Range excludes the handler's own unit; the check compares object
                // references.
                return;
            }

            // The unit is recorded only after passing the death, type and self checks, but before
            // the stand check.
            if (checkAlreadyFlg)
            {
                if (checkTable.ContainsKey(target.Uid))
                {
                    return;
                }
                checkTable[target.Uid] = true;
            }

            // 状態異常をかけられた時にATTACKパネルを付与処理
            if (!IsNotTargetStand(target.Stand))
            {
                if (!CheckIgnoreSoulBuff((BuffType)prm1, target))
                {
                    if (prm1 == 8) // 麻痺
                    {
                        // The paralysis value is prm3 percent of the handler's attack for unit
                        // handlers (prm3 150 on an attack of 2000 gives 3000) and the full attack
                        // for other handlers.
                        Dmg addDamage = this.handler.IsUnit ? this.handler.AtkWithLSkill * (prm3 / 100.0) : this.handler.AtkWithLSkill;
                        // A bad-status damage-up rate scales the value once more; a rate of 120
                        // turns 3000 into 3600, and a rate of 0 leaves it unchanged.
                        int targetDmgUp = this.handler.HasBadStatDmgUp ? this.handler.GetTargetAtkRefLSFS(target) : 0;
                        if (targetDmgUp > 0)
                        {
                            addDamage *= (targetDmgUp / 100.0);
                        }

                        // The damage value is narrowed through long to int, and prm2 takes the
                        // slot that the default branch also fills with prm2.
                        target.AttachBuff(this.handler.Uid, this.model.id, (BuffType)prm1, (int)(long)addDamage.Val, prm2, 0, 0, 0);
                    }
                    else if (prm1 == 29) // 毒
                    {
                        // Poison is prm4 as a flat amount or, when prm3 is 1, prm4 percent of the
                        // target's max HP rounded up. prm4 3 on 1001 max HP gives 31, since 30.03
                        // rounds up.
                        int poisonDmg = prm4;
                        if (prm3 == 1)
                        {
                            poisonDmg = (int)System.Math.Ceiling(target.MaxHp * (prm4 / 100.0));   // 端数は切り上げ
                        }
                        target.AttachBuff(this.handler.Uid, this.model.id, (BuffType)prm1, poisonDmg, prm2, 0, 0, 0);
                    }
                    else if (prm1 == 42)   //呪い
                    {
                        // The curse takes the handler's attribute unless a unit handler's model
                        // overrides it through prm8.
                        GameUtility.Attr attrRef = this.handler.Attr;
                        if ((this.handler.IsUnit) && (HasSkillAttribute(this.model)))
                        {
                            attrRef = GetSkillAttribute(this.model);
                        }
                        target.AttachCurse(this.handler.Uid, this.model.id, prm2, prm3, prm4, 0, attrRef);
                    }
                    else if (prm1 == 50)    //自動再生
                    {
                        // Auto-regeneration puts prm4 in the value slot and passes both prm2 and
                        // prm3 on.
                        target.AttachBuff(this.handler.Uid, this.model.id, (BuffType)prm1, prm4, prm2, prm3, 0, 0);
                    }
                    else if (prm1 == (int)BuffType.RestRegistChange) // 抵抗力最大ターンアップ
                    {
                        // ユニットサイズが異なるため、値を補正
                        if (UnityUtility.isLarge(target.Size)) {
                            // Large targets take prm6 and prm7 in place of prm2 and prm3. The call
                            // below passes on only prm2 and prm5.
                            prm2 = prm6;
                            prm3 = prm7;
                        }
                        target.AttachBuff(this.handler.Uid, this.model.id, (BuffType)prm1, prm2, 0, 0, prm5, -1);
                    }
                    else if (prm1 == 9) // ダメージカット
                    {
                        // Field handlers with the awaken power-up add
                        // AwakenTrapBootSelf.POWERUP_TURN_ADD to prm2 before attaching the damage
                        // cut.
                        if (this.handler.IsHandlerType(SkillHandlerType.Field))
                        {
                            var fh = this.handler as FieldSkillController;
                            if (fh.IsAwakenPowerUp) {
                                prm2 += AwakenTrapBootSelf.POWERUP_TURN_ADD;
                            }
                        }
                        target.AttachBuff(this.handler.Uid, this.model.id, (BuffType)prm1, prm3, prm2, 0, 0, 0);
                    }
                    else if (prm1 == (int)BuffType.BuffRelieve)
                    {
                        // The relieve buff passes prm2, prm3 and prm4 and has a zero value.
                        target.AttachBuff(this.handler.Uid, this.model.id, (BuffType)prm1, 0, prm2, prm3, prm4, 0);
                    }
                    else if (prm1 == 68)    // エフェクト封印の場合
                    {
                        // 封印項目が存在する場合フラグを立てる
                        // ワザと計算する
                        bool isActive3 = AttachEffectSeal(target, this.handler.Uid, this.model.id, prm3, prm2);
                        // All six seal slots, prm3 to prm8, are attached before the results are
                        // combined, because a short-circuit || would skip the later slots once one
                        // succeeded. prm2 is the turn count for each.
                        bool isActive4 = AttachEffectSeal(target, this.handler.Uid, this.model.id, prm4, prm2);
                        bool isActive5 = AttachEffectSeal(target, this.handler.Uid, this.model.id, prm5, prm2);
                        bool isActive6 = AttachEffectSeal(target, this.handler.Uid, this.model.id, prm6, prm2);
                        bool isActive7 = AttachEffectSeal(target, this.handler.Uid, this.model.id, prm7, prm2);
                        bool isActive8 = AttachEffectSeal(target, this.handler.Uid, this.model.id, prm8, prm2);
                        // The visual seal effect is added once if any slot was attached, however
                        // many succeeded.
                        bool isActiveFlag = isActive3 || isActive4 || isActive5 || isActive6 || isActive7 || isActive8;
                        if (isActiveFlag)
                        {
                            // 封印エフェクトの付与
                            GameObject effectObj = GameFactory.Instance.CreateBuffEffect(BuffType.EffectSeal);
                            // Scale is 1.8 for large targets and 1.0 otherwise, multiplied by 4 /
                            // F_ROW; with F_ROW 5 a normal target gets 0.8.
                            var scale = (UnityUtility.isLarge(target.Size) ? 1.8f : 1.0f) * (4f / GamePlayManager.F_ROW);
                            effectObj.transform.localScale = new Vector3(scale, scale, scale);
                            target.PlayEffect(effectObj, Vector2.zero, 0, UnitController.layer1);
                        }
                    }
                    else
                    {
                        // 状態異常を付与
                        target.AttachBuff(this.handler.Uid, this.model.id, (BuffType)prm1, prm3, prm2, 0, 0, 0);
                    }
                }
            }
        }
    }

    /// <summary>
    /// エフェクト封印の付与
    /// </summary>
    /// <param name="targetUnit">付与されるユニット</param>
    /// <param name="unitId">付与するユニットのID</param>
    /// <param name="skillId">付与するスキルのID</param>
    /// <param name="effectSealId">エフェクトの種類</param>
    /// <param name="turnCount">付与ターン</param>
    /// <returns>付与可判定</returns>
    private bool AttachEffectSeal(UnitController targetUnit, int unitId, int skillId, int effectSealId, int turnCount)
    {
        // 無封印の場合は処理しない
        if (effectSealId <= 0)
        {
            // Ids of zero or below mark an empty slot, and nothing is attached.
            return false;
        }

        // Ids that SealToBuffType does not map also return false.
        BuffType bufType = SealToBuffType(effectSealId);
        if (bufType != BuffType.None)
        {
            // The result reports whether the buff was actually attached; the trailing true is the
            // extra flag this path alone passes.
            return targetUnit.AttachBuff(this.handler.Uid, this.model.id, bufType, 0, turnCount, 0, 0, 0, true);
        }
        return false;
    }

    public static BuffType SealToBuffType(int sealType)
	{
        // Maps a seal id to the buff type it seals. Ids with no case, such as 0, stay None, and
        // AttachEffectSeal then skips them.
        BuffType bufType = BuffType.None;
        switch (sealType)
		{
            case 1: // エフェクト
                bufType = BuffType.EffectSeal;
                break;
            case 9: // 回復封印
                bufType = BuffType.RegeneA;
                break;
            case 2: // ダウン封印
                bufType = BuffType.AtkDown;
                break;
            case 3: // 状態異常無効封印
                bufType = BuffType.DmgUp;
                break;
            case 4: // クリティカルダウン封印
                bufType = BuffType.CriticalDown;
                break;
            case 5: // カウンターヒット無効封印
                bufType = BuffType.Counter;
                break;
            case 23: // カウンタークロス無効封印
                bufType = BuffType.CrossCounter;
                break;
            case 6: // 無敵封印
                bufType = BuffType.Invincible;
                break;
            case 7: // 毒封印
                bufType = BuffType.Poison;
                break;
            case 8: // 麻痺封印
                bufType = BuffType.Paralysis;
                break;
            case 13: // スキル封印
                bufType = BuffType.SealSkill;
                break;
            case 10: // かため封印
                bufType = BuffType.BindSeal;
                break;
            case 11: // 弱点属性封印
                bufType = BuffType.DefDec;
                break;
            case 12: // 回避封印
                bufType = BuffType.DodgeDec;
                break;
            case 14: // 逆転矢印
                bufType = BuffType.ReverseArrow;
                break;
            case 15: // ダメージスキルカウンター封印
                bufType = BuffType.DamageSkillCounter;
                break;
            case 16: // 自動蘇生
                bufType = BuffType.Revive;
                break;
            case 19: // 連撃弱体
                bufType = BuffType.ComboWeak;
                break;
            case 20: // 回復上限値低下耐性
                bufType = BuffType.HpRcvLimitDown;
                break;
            case 21: // スキルターン停止耐性
                bufType = BuffType.SkillTurnStop;
                break;
            case 22: // 睡眠耐性
                bufType = BuffType.Sleep;
                break;
            case 24: // 自動ダメージ
                bufType = BuffType.AutoSkill_Dmg;
                break;
            case 25: // 防御無効
                bufType = BuffType.Block;
                break;
            case 26: // 連続攻撃アップ封印
                bufType = BuffType.ChainAddAttack;
                break;
            case 18: // のろいカウントダウン特性
                bufType = BuffType.Curse;
                break;
            case 17: // 溜め封印特性
                bufType = BuffType.ChargeSeal;
                break;
        }
        return bufType;
    }

    /// <summary>ソウルにより状態異常を防災処理</summary>
    /// <returns>発動したか？</returns>
    /// <param name="buffType">状態異常種別</param>
    /// <param name="targetUnit">状態異常付与対象ユニット</param>
    protected bool CheckIgnoreSoulBuff(BuffType buffType, UnitController targetUnit)
    {
        // Only these six buff types can be resisted. The type matches at most one branch, so at
        // most one roll happens, and other types return false without rolling.
        bool isEf = false;
        if (buffType == BuffType.SealSkill) {
            isEf = CalcIgnore(targetUnit, UnitSoulHelper.SoulType.SealSkillIgnore, true);
        }
        if (buffType == BuffType.CriticalDown) {
            isEf = CalcIgnore(targetUnit, UnitSoulHelper.SoulType.CriticalDownIgnore, true);
        }
        if (buffType == BuffType.AtkDown) {
            isEf = CalcIgnore(targetUnit, UnitSoulHelper.SoulType.AtkDownIgnore, true);
        }
        if (buffType == BuffType.ReverseArrow) {
            isEf = CalcIgnore(targetUnit, UnitSoulHelper.SoulType.ArrowReverseIgnore, true);
        }
        if (buffType == BuffType.Paralysis) {
            isEf = CalcIgnore(targetUnit, UnitSoulHelper.SoulType.ParalyzeIgnore, true);
        }
        if (buffType == BuffType.Poison) {
            isEf = CalcIgnore(targetUnit, UnitSoulHelper.SoulType.PoisonIgnore, true);
        }
        return isEf;
    }
    /// <summary>ソウルにより状態異常を防災処理計算</summary>
    /// <returns>発動したか？</returns>
    /// <param name="targetUnit">状態異常付与対象ユニット</param>
    /// <param name="stype">期待するソウル</param>
    protected bool CalcIgnore(UnitController targetUnit, UnitSoulHelper.SoulType stype, bool withFlash = false)
    {
        // The resist succeeds when the soul value is above a roll from Mathfx.Range on the soul
        // key; a value of 30 succeeds on any roll below 30. A successful resist can also flash the
        // soul.
        if (targetUnit.GetSoulValue(stype) > Mathfx.Range(Mathfx.Rkey.Soul, 0, 100))
        {
            if (withFlash) {
                targetUnit.FlashSoul(stype, false);
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// スタンスキル判定
    /// </summary>
    /// <returns></returns>
    protected bool IsStunType
    {
        get
        {
            // prm2 6 and 7 are the stun codes, the only two that CalcStunDamage turns into a
            // value.
            return (this.model.prm2 == 7 || this.model.prm2 == 6);	//スタン処理 check
        }
    }

    /// <summary>
    /// スタン値計算
    /// </summary>
    /// <param name="defData"></param>
    /// <returns></returns>
    protected int CalcStunDamage(ref StDefData defData)
    {
        // スタン値計算
        int damage = 0;
        // The defData argument is passed by ref but not changed.
        switch (this.model.prm2)
        {
            case 7:
                if (defData.defender != null) {
                    // prm2 7 takes prm1 percent of the defender's StunMax, truncated; prm1 25 on
                    // StunMax 90 gives 22. Without a defender the result stays 0.
                    damage = (int)(this.model.prm1 * (defData.defender.Model.StunMax / 100f));
                }
                break;
            case 6:
                // prm2 6 uses prm1 as a flat stun value, and any other code gives 0.
                damage = this.model.prm1;
                break;
        }

        return damage;
    }

    /// <summary>
    /// トラップセットのみ判定
    /// </summary>
    /// <returns></returns>
    protected bool IsTrapSetOnly
    {
        get
        {
            // Trap-only applies only to unit handlers with prm2 8; CalcDamage gives that code zero
            // damage.
            return this.handler.IsUnit && this.model.prm2 == 8;
        }
    }

    /// <summary>
    /// ダメージ計算
    /// </summary>
    /// <param name="defData">対象情報</param>
    /// <param name="isLSboot"></param>
    /// <param name="isFSboot"></param>
    /// <param name="customUser"></param>
    /// <param name="mulSkillDmgUpRate"></param>
    /// <returns>ダメージ数値</returns>
    protected Dmg CalcDamage(StDefData defData, out bool isLSboot, out bool isFSboot, UnitController customUser = null, bool mulSkillDmgUpRate = true)
    {
        // ダメージ量
        Dmg damage = new Dmg(0);

        // Both out flags stay false unless GetSkillDmgUpRate sets them.
        isLSboot = false;
        isFSboot = false;

        // Unit and skill-pillar handlers use the full prm2 table. Other handlers handle only codes
        // 0 and 1, and both return the handler's attack without any damage-up rate.
        if (this.handler.IsUnit || this.handler.IsHandlerType(SkillHandlerType.SkillPillar))
        {
            switch (this.model.prm2)
            {
                case 2:	//派生スキル（前前）
                case 3:	//派生スキル（前後）
                case 4:	//派生スキル（後後）
                case 5:	//派生スキル（後前）
                case 33:
                case 34:
                case 35:
                case 36:
                case 37:
                    // Derivation codes delegate to GetDamageDerivation, which picks the before or
                    // after half of prm1 by the stage flag.
                    damage = GetDamageDerivation(defData.isDerivation, this.model.prm2);
                    break;

                case 1:	//割合ダメージ
                case 10:	//割合ダメージ_t3_10
                case 12:	//割合ダメージ_t3_12
                case 14:	//割合ダメージ_t3_13
                case 16:	//割合ダメージ_T3_015
                case 18:	//割合ダメージ_T3_017
                case 20:	//割合ダメージ_col012キズナ
                case 22:	//割合ダメージ_col018キズナ
                case 24:	//割合ダメージ_col015n2
                case 26:	//割合ダメージ_col020キズナ
                case 28:	//割合ダメージ_col021絆1
                case 30:	//割合ダメージ_col021絆2
                case 32:	//割合ダメージ_col013キズナ
                    // Rated codes take prm1 percent of the attack with leader skill, taken from
                    // customUser when one is given. prm1 250 on an attack of 4000 gives 10000.
                    double rate = this.model.prm1 / 100.0;
                    damage = (rate * ((customUser == null) ? this.handler.AtkWithLSkill : customUser.AtkWithLSkill));
                    break;

                case 0:	//固定ダメージ
                case 9:	//固定ダメージ_t3_10
                case 11:	//固定ダメージ_t3_12
                case 13:	//固定ダメージ_t3_13
                case 15:	//固定ダメージ_T3_015
                case 17:	//固定ダメージ_T3_017
                case 19:	//固定ダメージ_col012キズナ
                case 21:	//固定ダメージ_col018キズナ
                case 23:	//固定ダメージ_col015n2
                case 25:	//固定ダメージ_col020キズナ
                case 27:	//固定ダメージ_col021絆1
                case 29:	//固定ダメージ_col021絆2
                case 31:	//固定ダメージ_col013キズナ
                    // Fixed codes use prm1 directly. Codes with no case, such as the stun codes 6
                    // and 7, leave the damage at 0.
                    damage = new Dmg(this.model.prm1);
                    break;

                case 8:	//トラップセットのみ
                    damage = new Dmg(0);
                    break;
            }

            // Passing false skips the rate, so the out flags stay false.
            if (mulSkillDmgUpRate)
            {
                // The rate multiplies rather than adds: 130 scales the damage by 1.3, and a rate
                // of 0 or below leaves it unchanged.
                int skillDamageUp = this.handler.GetSkillDmgUpRate(out isLSboot, out isFSboot);
                if (skillDamageUp > 0)
                {
                    damage = damage * (skillDamageUp / 100.0);
                }
            }
        }
        else
        {
            switch (this.model.prm2)
            {
                case 1:	//割合ダメージ
                case 0:	//固定ダメージ
                    // Both codes return the handler's attack converted through long; prm1 is not
                    // read on this path.
                    damage = new Dmg((long)handler.AtkWithLSkill.Val);
                    break;
            }
        }

        return damage;
    }

    /// <summary>
    /// Runs the derivation stage around a hit at (col, row). It acts only for skills with
    /// derivation codes, and only when this hit is the first stage. A range of 0 chooses actions
    /// from the hit direction, and a nonzero range invokes each listed action whose bit is set.
    /// </summary>
    protected void DerivationExec(GameUtility.MoveDir dir, bool isDerivation, int col, int row, int layer, UnitController defender, int range, int group = 0)
    {
        if (HasDerivation && !isDerivation)
        {
            SkillActionHandler[] attackActionHandler;
			
            // Vertical hits (T, B) derive horizontally, horizontal hits (L, R) derive vertically,
            // diagonal hits do both, and any other direction derives nothing. These run at the
            // given layer.
            if (range == 0)
            {
                switch (dir)
                {
                    case GameUtility.MoveDir.T:
                    case GameUtility.MoveDir.B:
                        attackActionHandler = new SkillActionHandler[] { new SkillActionHandler(this.HAction) };
                        break;
					
                    case GameUtility.MoveDir.L:
                    case GameUtility.MoveDir.R:
                        attackActionHandler = new SkillActionHandler[] { new SkillActionHandler(this.VAction) };
                        break;
					
                    case GameUtility.MoveDir.TL:
                    case GameUtility.MoveDir.TR:
                    case GameUtility.MoveDir.BL:
                    case GameUtility.MoveDir.BR:
                        attackActionHandler = new SkillActionHandler[] { new SkillActionHandler(this.VAction), new SkillActionHandler(this.HAction) };
                        break;
					
                    default:
                        attackActionHandler = new SkillActionHandler[0];
                        break;
					
                }
				
                int nCount = attackActionHandler.Length;
                for (int i = 0; i < nCount; i++)
                {
                    attackActionHandler[i].Invoke(col, row, layer);
                }
            }
            else
            {
                // Normal-size unit or pillar handlers take this path only when a defender is
                // given.
                bool handlerIsUnit = this.handler.IsUnit;
                bool handlerIsSkillPillar = this.handler.IsHandlerType(SkillHandlerType.SkillPillar);
                if ((handlerIsUnit || handlerIsSkillPillar)
                    && UnityUtility.isNormal(handler.Size) && (defender != null))
                {
                    // A normal-size defender gets the main action list, not the Derivation_ one.
                    if (UnityUtility.isNormal(defender.Size))
                    {
                        attackActionHandler = this.GetActionHandlerList();

                        int nCount = attackActionHandler.Length;
                        int actionLayer = layer;
                        // Homing hits use group + 1 as the layer, so each pick in
                        // ReEnqueueForHoming lands on its own layer.
                        if (isHoming)
						{
                            actionLayer = group + 1;
                        }
                        for (int i = 0; i < nCount; i++)
                        {
                            // Bit i of range selects entry i of the list. Range 6 (bits 1 and 2)
                            // runs TL and T for a player handler, and TR and T for any other
                            // handler.
                            if ((range & (1 << i)) > 0)
                            {
                                attackActionHandler[i].Invoke(col, row, actionLayer);
                            }
                        }
                    }
					else if (isHoming)
					{
                        // ターゲットに直撃していなければ攻撃しない
                        if ((col >= defender.Col) && (col <= (defender.Col + 1)) && (row >= defender.Row) && (row <= (defender.Row + 1)))
                        {
                            // A larger defender is hit only when the cell lies within the 2 by 2
                            // block starting at its Col and Row. The actions are then re-anchored
                            // at that corner and use the Derivation_ list.
                            col = defender.Col;
                            row = defender.Row;

                            attackActionHandler = this.GetDerivationActionHandlerList();
                            int nCount = attackActionHandler.Length;
                            for (int i = 0; i < nCount; i++)
                            {
                                if ((range & (1 << i)) > 0)
                                {
                                    attackActionHandler[i].Invoke(col, row, group + 1);
                                }
                            }
                        }
                    }
                    else
                    {
                        // A larger defender with a non-homing skill uses the main list at the
                        // given layer.
                        attackActionHandler = this.GetActionHandlerList();
                        int nCount = attackActionHandler.Length;
                        for (int i = 0; i < nCount; i++)
                        {
                            if ((range & (1 << i)) > 0)
                            {
                                attackActionHandler[i].Invoke(col, row, layer);
                            }
                        }
                    }
                }
                else if (this.handler.IsUnit && UnityUtility.isLarge(handler.Size) && (defender != null) && UnityUtility.isNormal(defender.Size))
                {
                    // Large unit handlers against normal-size defenders use the Derivation_ list.
                    // Large handlers facing large defenders, large handlers that are not units,
                    // and any call with a null defender do nothing when range is nonzero.
                    attackActionHandler = this.GetDerivationActionHandlerList();

                    int nCount = attackActionHandler.Length;
                    int actionLayer = layer;
                    if (isHoming)
                    {
                        actionLayer = group + 1;
                    }
                    for (int i = 0; i < nCount; i++)
                    {
                        if ((range & (1 << i)) > 0)
                        {
                            attackActionHandler[i].Invoke(col, row, actionLayer);
                        }
                    }
                }
            }
		}
    }

    /// <summary>
    /// 恵まれ状態確認
    /// </summary>
    public static bool HasSkillAttribute(SkillMasterModel checkModel)
	{
        // prm8 above zero marks an attribute override. PlaySkillCommonEffect separately treats -1
        // as no attribute.
        return (checkModel != null && (checkModel.prm8 > 0));
    }

    /// <summary>
    /// 指定した攻撃属性フラグから属性を返す
    /// </summary>
    public static GameUtility.Attr ForceSkillIdToAttr(int attrid)
	{
        // Bits are tested in a fixed order, so the lowest of 2, 4, 8 and 16 wins: 6 gives Water
        // and 12 gives Wood. Values with none of these bits, including 1 and 0, give Fire.
        return ((attrid & 2) > 0) ? GameUtility.Attr.Water :
                ((attrid & 4) > 0) ? GameUtility.Attr.Wood :
                ((attrid & 8) > 0) ? GameUtility.Attr.Holy :
                ((attrid & 16) > 0) ? GameUtility.Attr.Dark :
                GameUtility.Attr.Fire;
    }

    public static int AttrToForceAttrId(GameUtility.Attr targetAttr)
    {
        // Reverse mapping for single attributes. Anything that is not water, wood, holy or dark
        // becomes 1, so None also maps to 1, which ForceSkillIdToAttr reads back as Fire.
        return UnityUtility.isWater(targetAttr) ? 2 :
            UnityUtility.isWood(targetAttr) ? 4 :
            UnityUtility.isHoly(targetAttr) ? 8 :
            UnityUtility.isDark(targetAttr) ? 16 :
            1;
    }

    /// <summary>
    /// スキル属性を返す
    /// </summary>
    /// <param name="checkModel"></param>
    /// <returns></returns>
    public static GameUtility.Attr GetSkillAttribute(SkillMasterModel checkModel)
    {
        // Has no null check; the callers in this class test HasSkillAttribute first.
        return ForceSkillIdToAttr(checkModel.prm8);
    }

    /// <summary>
    /// 罠設置項目チェック
    /// </summary>
    /// <param name="checkTrapModel"></param>
    /// <returns></returns>
    public static bool HasTrapSkill(SkillMasterModel checkTrapModel)
    {
        // prm5 must lie between 1 and 3, the band GetTrapSkillTargetType returns, and prm6 must be
        // above 4000000. GetTrapSkill looks up prm6 as the trap skill's id.
        return (checkTrapModel != null &&
            checkTrapModel.prm5 > 0 && checkTrapModel.prm5 <= 3 &&
            checkTrapModel.prm6 > 4000000);
    }

    // 罠スキルを取得
    public static SkillMasterModel GetTrapSkill(SkillMasterModel checkTrapModel, Predicate<SkillMasterModel> validator)
	{
        // Charge skills (cid 8) hold up to six component skill ids in prm1 to prm6. The scan
        // returns the first component whose trap skill passes validator, which is the component
        // itself, not its trap skill.
        if (IsChargeSkill(checkTrapModel))
        {
            for (int idx = 1; idx <= 6; ++idx)
            {
                // GetPrm is read with positions 1 to 6, matching prm1 to prm6.
                int skillId = checkTrapModel.GetPrm(idx);
                var skill = MasterManager.Instance.GetSkill(skillId);
                if (HasTrapSkill(skill))
                {
                    var trapSkill = MasterManager.Instance.GetSkill(skill.prm6);
                    if ((validator != null) ? validator(trapSkill) : true)
                    {
                        return skill;
                    }
                }
			}
            return null;
        }
        else if (HasTrapSkill(checkTrapModel))
        {
            // A plain skill returns its trap skill when that passes; a null validator accepts any
            // trap skill.
            var trapSkill = MasterManager.Instance.GetSkill(checkTrapModel.prm6);
            if ((validator != null) ? validator(trapSkill) : true)
            {
                return trapSkill;
            }
        }
        return null;
    }

    /// <summary>
    /// ダメージ罠設置項目チェック
    /// </summary>
    /// <param name="checkTrapModel"></param>
    /// <returns></returns>
    public static bool HasDamageTrap(SkillMasterModel checkTrapModel)
	{
        // A damage trap is a trap whose skill belongs to Col004; charge skills are searched
        // through their components.
        var skillModel = GetTrapSkill(checkTrapModel, IsDamageTrapSkill);
        return (skillModel != null);
    }

    /// <summary>
    /// 回復罠設置項目チェック
    /// </summary>
    /// <param name="checkTrapModel"></param>
    /// <returns></returns>
    public static bool HasRecoveryTrap(SkillMasterModel checkTrapModel)
    {
        // A recovery trap is a trap whose skill belongs to Col001.
        var skillModel = GetTrapSkill(checkTrapModel, IsRecoveryTrapSkill);
        return (skillModel != null);
    }

    /// <summary>
    /// ためスキル判定
    /// </summary>
    /// <param name="checkTrapModel"></param>
    /// <returns></returns>
    public static bool IsChargeSkill(SkillMasterModel checkTrapModel)
    {
        // cid 8 is the charge-skill category that GetTrapSkill and ContainsHpDmgSkill unpack.
        return (checkTrapModel != null && checkTrapModel.cid == 8);
    }

    /// <summary>
    /// ダメージ罠判定
    /// </summary>
    /// <param name="checkTrapModel"></param>
    /// <returns></returns>
    public static bool IsDamageTrapSkill(SkillMasterModel checkTrapModel)
    {
        return (checkTrapModel != null && checkTrapModel.cid == (int)GameUtility.CategoryId.Col004);
    }

    /// <summary>
    /// 回復罠判定
    /// </summary>
    /// <param name="checkTrapModel"></param>
    /// <returns></returns>
    public static bool IsRecoveryTrapSkill(SkillMasterModel checkTrapModel)
    {
        return (checkTrapModel != null && checkTrapModel.cid == (int)GameUtility.CategoryId.Col001);
    }

    public static bool IsDamageOrRecoveryTrapSkill(SkillMasterModel checkTrapModel)
    {
        return (IsDamageTrapSkill(checkTrapModel) || IsRecoveryTrapSkill(checkTrapModel));
    }

    // HPスキルか
    public static bool IsHpDmgSkill(SkillMasterModel checkModel)
	{
        // HP skills are the Col007 category; AddAttackBySoulAndAwakenBonusChk gives them the
        // awaken party HP bonus.
        return checkModel != null && checkModel.cid == (int)GameUtility.CategoryId.Col007;
    }

    // HPスキルが含まれるか
    public static bool ContainsHpDmgSkill(SkillMasterModel checkSkillModel)
    {
        // Charge skills are true if any of the six component ids is an HP skill; other skills are
        // tested directly.
        if (IsChargeSkill(checkSkillModel))
        {
            for (int idx = 1; idx <= 6; ++idx)
            {
                int skillId = checkSkillModel.GetPrm(idx);
                var skill = MasterManager.Instance.GetSkill(skillId);
                if (IsHpDmgSkill(skill))
                {
                    return true;
                }
            }
            return false;
        }
        else if (IsHpDmgSkill(checkSkillModel))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 罠の対象種別を返す
    /// </summary>
    /// <returns>The trap skill target type.</returns>
    /// <param name="checkTrapModel">Check trap model.</param>
    public static FieldSkillModel.TrapType GetTrapSkillTargetType(SkillMasterModel checkTrapModel)
    {
        // prm5 is cast straight to TrapType, and a null model gives None.
        return (FieldSkillModel.TrapType)((checkTrapModel == null) ? (int)FieldSkillModel.TrapType.None : checkTrapModel.prm5);
    }
    /// <summary>
    /// 派生スキルダメージ計算用値(前)
    /// </summary>
    protected int DerivationParamBefore => GetDerivationParamBefore(this.model);
    /// <summary>
    /// The before value is the remainder modulo DerivationRate, between 0 and 99999 for
    /// non-negative prm1.
    /// </summary>
    private static int GetDerivationParamBefore(SkillMasterModel m)
    {
        return ( m.prm1 % SkillController.DerivationRate );
    }
    /// <summary>
    /// 派生スキルダメージ計算用値(後)
    /// </summary>
    protected int DerivationParamAfter => GetDerivationParamAfter(this.model);
    /// <summary>
    /// The after value is the quotient, so prm1 below 100000 has an after value of 0.
    /// </summary>
    private static int GetDerivationParamAfter(SkillMasterModel m)
    {
        return ( m.prm1 / SkillController.DerivationRate );
    }
    /// <summary>
    /// 指定された値のAtkWithLSkillの割引計算
    /// </summary>
    /// <param name="v">算出元の値</param>
    /// <returns>計算結果</returns>
    protected Dmg GetDerivationRateDamage(long v)
    {
        // The percent scales attack directly. Example:
        // v = 150 gives 1.5 times AtkWithLSkill.
        return ( v / 100.0 ) * this.handler.AtkWithLSkill;
    }
    protected bool HasDerivation
	{
        get
        {
            // prm2 2 to 5 and 33 to 37, the same codes that CalcDamage sends to
            // GetDamageDerivation.
            return ((model.prm2 >= 2 && model.prm2 <= 5) || (model.prm2 >= 33 && model.prm2 <= 37));
        }
    }


    /// <summary>
    /// トラップを設置可能ならTrue
    /// </summary>
    /// <param name="handler">スキルを使ったユニットのハンドラ</param>
    /// <param name="target">トラップを設置しようとしているユニット</param>
    /// <returns></returns>
    protected bool CanPlaceTrapTarget(ISkillHandler handler, UnitController target, UnitController userForMovingAtk = null)
    {
        // Unit handlers with the trap-on-unit option bit can place a trap anywhere.
        if (handler.IsUnit && (this.model.optionbit & GameUtility.SKILL_OPTBIT_TRAP_ONUNIT) > 0)
        {
            return true;
        }

        // Otherwise a moving attack can place a trap only on its own user's cell, and other skills
        // only on a cell with no unit (null target).
        return (userForMovingAtk != null) ? target == userForMovingAtk : target == null;
    }

    /// <summary>
    /// 派生スキルダメージ計算
    /// </summary>
    /// <param name="isDerivationAfter">AfterCondition？</param>
    /// <param name="devationType">派生の種類</param>
    /// <returns>計算結果</returns>
    protected Dmg GetDamageDerivation(bool isDerivationAfter, int devationType)
    {
        // The first stage reads the remainder of prm1 and the after stage the quotient. Percent
        // halves go through GetDerivationRateDamage, and fixed halves are used as they are. Code 3
        // with prm1 5000120 gives 120 percent of attack first and a flat 50 after. Codes not
        // listed give 0.
        Dmg d = new Dmg(0);
        switch (devationType)
		{
            case 36:	//派生スキルダメージ (Before固定＋Afterパーセント)
            case 5:
                if (isDerivationAfter)
                {
                    d = GetDerivationRateDamage(DerivationParamAfter);
                }
                else
                {
                    d = new Dmg(DerivationParamBefore);
                }
                break;
            case 35:	//派生スキルダメージ (Before固定＋After固定)
            case 4:	//派生スキルダメージ (Before固定＋After固定)
                if (isDerivationAfter)
                {
                    d = new Dmg(DerivationParamAfter);
                }
                else
                {
                    d = new Dmg(DerivationParamBefore);
                }
                break;
            case 34:	//派生スキルダメージ (Beforeパーセント＋After固定)
            case 3:	//派生スキルダメージ (Beforeパーセント＋After固定)
                if (isDerivationAfter)
                {
                    d = new Dmg(DerivationParamAfter);
                }
                else
                {
                    d = GetDerivationRateDamage(DerivationParamBefore);
                }
                break;
            case 33:	//派生スキルダメージ (Beforeパーセント＋Afterパーセント)
            case 37:	//派生スキルダメージ (Beforeパーセント＋Afterパーセント_t3_010)
            case 2:	//派生スキルダメージ (Beforeパーセント＋Afterパーセント)
                if (isDerivationAfter)
                {
                    d = GetDerivationRateDamage(DerivationParamAfter);
                }
                else
                {
                    d = GetDerivationRateDamage(DerivationParamBefore);
                }
                break;
		}
        return d;
    }

    /// <summary>
    /// Both shortcuts read model without a null check, so they need Build to have run.
    /// </summary>
    public int Id => model.id;

    public SkillKind Kind => model.kind;
    
    /// <summary>
    /// 攻撃範囲
    /// </summary>
    public int Range
    {
        get
        {
            // Skill pillars take the awakened ranged pillar's range for their stand when it is
            // nonzero, and otherwise the model's rge. The bits of the result select positions in
            // the action lists.
            if (handler.IsHandlerType(SkillHandlerType.SkillPillar))
            {
                var rge = AwakenRangedSkillPillar.GetRange(this.unitRoot, this.handler.Stand);
                if (rge != 0)
                {
                    return rge;
                }
            }
            return model.rge;
        }
    }

    /// <summary>
    /// スキル名
    /// </summary>
    public string Name => model.name;

    /// <summary>
    /// 修了処理
    /// </summary>
    public void Finish( bool resetSkillKillFlag = true )
    {
		// Col004 skills whose atkType is not a skill, soul-add skill or skill-reflect type remove
		// the unit root's standing sleep first.
		if (model.cid == (int)GameUtility.CategoryId.Col004 && !UnityUtility.isSkill(atkType) && !UnityUtility.isSoulAddSkill(atkType) && !UnityUtility.isSkillReflect(atkType))
		{
			// コマンドスキルでない場合は常設スリープ解除
			unitRoot.RemoveSleep();
		}

        // The callback is cleared after the call, so a second Finish does not call it again; only
        // Play sets it.
        if (this.finished != null)
        {
            this.finished(finishedParams);
            this.finished = null;
        }

        // 状態異常をキルアニメーション時に解除するよう変更(Mantis:7730)
        if (resetSkillKillFlag && this.unitRoot != null) {
            this.unitRoot.AllResetSkillKillFlag();
        }
    }

    /// <summary>
    /// Subclasses that override Start must call this base method, or the roots, the handler and the
    /// queues are not set up.
    /// </summary>
    protected virtual void Start()
    {
        // Walks up from this transform to the first node that has a UnitRootController on itself
        // or below it, preferring one on the node itself. If none is found, unitRoot stays null.
        if (this.unitRoot == null)
        {
            Transform root = this.transform;
            while ((root) && (root.GetComponent<UnitRootController>() == null) && (root.GetComponentInChildren<UnitRootController>() == null))
            {
                root = root.parent;
            }

            if ((root) && (root.GetComponent<UnitRootController>() != null))
            {
                this.unitRoot = root.GetComponent<UnitRootController>();
            }
            else if ((root) && (root.GetComponentInChildren<UnitRootController>() != null))
            {
                this.unitRoot = root.GetComponentInChildren<UnitRootController>();
            }
        }

        // A handler set earlier by Build is kept when this object has no ISkillHandler component.
        ISkillHandler handler = gameObject.GetComponent(typeof(ISkillHandler)) as ISkillHandler;
        if (handler != null)
        {
            this.handler = handler;
        }

		// Checks this transform, then each parent in turn. The first parent with a
		// FieldRootController on itself or below it supplies the controller.
		if ((this.fieldRoot == null) )
		{
			Transform root = this.transform;
			while ( (root != null) && (root.GetComponent<FieldRootController>() == null) )
			{
				root = root.parent;
				if ( (root != null) && (root.GetComponentInChildren<FieldRootController>() != null) )
				{
					fieldRoot = root.GetComponentInChildren<FieldRootController>();
					break;
				}
			}
			if ( (root != null) && (root.GetComponent<FieldRootController>() != null) )
			{
				fieldRoot = root.GetComponent<FieldRootController>();
			}
		}
        // Init also runs at the end of Build, and each run replaces queLayer with fresh empty
        // queues.
        Init();
    }

    private void Init()
    {
        // One queue per layer, max(F_COL, F_ROW) of them; 4 columns and 5 rows give 5 queues.
        int nSize = Mathf.Max(GamePlayManager.F_COL, GamePlayManager.F_ROW);
        this.queLayer = new Queue<StDefData>[nSize];
        for (int index = 0; index < nSize; index++)
        {
            this.queLayer[index] = new Queue<StDefData>();
        }
        // A skill attack type with the melee-damage option bit becomes Normal. This reads model,
        // so the model must be set when atkType is a skill type.
        if (UnityUtility.isSkill(atkType))
        {
            if (IsActiveOptBit(GameUtility.SKILL_OPTBIT_MELEE_DAMAGE))
            {
                atkType = GameUtility.AttackType.Normal;
            }
        }
    }

    // command optionのビットが立っているかをチェック
    public bool IsActiveOptBit(int bit)
    {
        // Any overlap counts, so a mask with several bits is true when one of them is set.
        return ((this.model.optionbit & bit) > 0);
    }  // end of IsActiveOptBit

    public bool CanForceTrap(ISkillHandler handler)
    {
        // True for a handler with the force-set-trap leader or friend skill, or for a skill with
        // the trap-on-unit bit.
        return (handler != null && handler.HasForceSetTrapLSFS) || IsActiveOptBit(GameUtility.SKILL_OPTBIT_TRAP_ONUNIT);
    }
    
    // スキルが防御無効を持っているか判定
    public bool IsIgnoreBuff
    {
        get { return (this.model.optionbit & GameUtility.SKILL_OPTBIT_IGNORE_BUFF) > 0; }
    }

    // 防御無効中のアクション実行
    protected float IgnoreBuffAction(float delayTime = 0.0f)
    {
        // Non-homing counterpart of IgnoreBuffActionForHoming. It plays the pre-effect on each
        // defender in hitCountStacks and returns the wait time, or zero when nothing played.
        float ignoreTime = 0.0f;
        if ((!isEnableHoming) && (IsIgnoreBuff) && (hitCountStacks.Keys.Count > 0))
        {
            if (this.unitRoot != null)
            {
                // For prm2 25 or 26, only the primary skill plays the effect; every other code
                // plays it for both uses.
                if ((this.model.prm2 != 25 && this.model.prm2 != 26) || (this.secondary == false))
                {
                    Dictionary<int, int>.Enumerator it = hitCountStacks.GetEnumerator();
                    while (it.MoveNext())
                    {
                        int uId = it.Current.Key;
                        UnitController defender = this.unitRoot.GetUnitController(uId);
                        if (defender != null)
                        {
                            // The Co015n2_1 variant starts a delayed coroutine timed by the field
                            // root's Co015n2 start time and leaves the returned wait at zero.
                            // Other skills play immediately and report IgnoreEffectWaitTime.
                            if (isCo015n2_1)
                            {
                                StartCoroutine(defender.PlayIgnoreBuffSkillPreEffectDelay(delayTime + fieldRoot.SkillCo015n2.IgnoreBuffEffectStartTime));
                            }
                            else
                            {
                                defender.PlayIgnoreBuffSkillPreEffect();
                                ignoreTime = IgnoreEffectWaitTime;
                            }
                        }
                    }
                }
            }
        }
        return ignoreTime;
    }

    // スキルが敵陣営の防御を破壊可能か判定
    public bool IsBarrierBreak
    {
        get { return (this.model.optionbit & GameUtility.SKILL_OPTBIT_BARRIER_BREAK) > 0; }
    }

    protected virtual void Update()
    {

    }

    /// <summary>
    /// スキルを初期化
    /// </summary>
    /// <param name="model">スキルモデルデータ</param>
    /// <param name="isAwakenSkill">覚醒スキルフラグ</param>
    /// <param name="isSecondary">セカンダリスキルフラグ</param>
    /// <param name="userHandler">スキルを使ったハンドラー</param>
    /// <param name="isNotCountUseSkill">スキル使用回数カウントをしないフラグ</param>
    public void Build(SkillMasterModel model, UnitRootController _unitRoot, bool isAwakenSkill = false, bool isSecondary = false, ISkillHandler userHandler = null, bool isNotCountUseSkill = false, GameUtility.AttackType _atkType = GameUtility.AttackType.Skill)
    {
        // Overwrites model, handler, flags and attack type on every call. The roots are filled
        // only while still null, so a root already found by Start is kept.
        this.model = model;
        this.isNotCountUseSkill = isNotCountUseSkill;
        this.handler = userHandler;
        this.secondary = isSecondary;
        this.isAwakenSkill = isAwakenSkill;
        this.atkType = _atkType;

        if ((this.unitRoot == null))
        {
            this.unitRoot = _unitRoot;
        }
		// A missing field root is taken from the unit root's GameMain.
		if ((this.fieldRoot == null) && (this.unitRoot != null))
		{
			this.fieldRoot = this.unitRoot.GameMain.FieldRoot;
		}

        Init();
    }

    /// <summary>
    /// スキルを初期化
    /// </summary>
	public void Build(SkillMasterModel model, FieldRootController _fieldRoot, bool isAwakenSkill = false, bool isSecondary = false, ISkillHandler userHandler = null, bool isNotCountUseSkill = false, GameUtility.AttackType _atkType = GameUtility.AttackType.Skill)
    {
		// Mirror of the unit-root overload: the field root is kept if already set, and the unit
		// root comes from the field root's GameMain.
		this.model = model;
        this.isNotCountUseSkill = isNotCountUseSkill;
        this.handler = userHandler;
        this.secondary = isSecondary;
        this.isAwakenSkill = isAwakenSkill;
        this.atkType = _atkType;

		if ((this.fieldRoot == null))
		{
			fieldRoot = _fieldRoot;
		}
		if ((this.unitRoot == null) && (this.fieldRoot != null))
		{
			this.unitRoot = this.fieldRoot.GameMain.UnitRoot;
		}

    	Init();
	}

    /// <summary>
    /// スキル再生
    /// </summary>
    /// <param name="m">処理終了関数</param>
    /// <param name="param">処理終了引数</param>
    public virtual void Play(Action<int[]> m, int[] param = null)
    {
        // Resolves the user unit by uid for unit handlers. For other handlers playUnit stays null,
        // which turns off the variant detection and the use count below.
        playUnit = null;
        if (this.handler != null && this.handler.IsUnit)
        {
            playUnit = this.unitRoot.GetUnitController(handler.Uid);
        }

        // 追加ダメエージ初期化
        soulAddDamage.Clear();
        // Both bonus tables start empty for each use; hitCountStacks is left as it is.
        totalDmgList.Clear();

        // The awaken skill count is sent only for awakened units on the player side, or, in battle
        // mode, for normal-size enemy units.
        if ((playUnit != null) && ((UnityUtility.isPlayer(playUnit.Stand)) || (GamePlayManager.IsBattle && (UnityUtility.isNormal(playUnit.Size) && UnityUtility.isEnemy(playUnit.Stand)))))
        {
            if (playUnit.isAwaken)
            {
                GamePlayManager.Instance.SEND_AddSkillCount(playUnit.Model, model.id);
            }
        }

        // col,kind別判定部　
        if ((this.playUnit != null) && (this.playUnit.Model.Category != GameUtility.CategoryId.None) && (this.model != null))
        {
            // Each case tests its variant checks in order and keeps the first match; when none
            // match, skillColType keeps its earlier value.
            switch (this.playUnit.Model.Category)
            {
                case GameUtility.CategoryId.Col005:	//日本刀の特別な処理
                    if (IsCo005y)
                    {
                        skillColType = SkillColType.Co005y;
                    }
                    break;
			
                // Co010r comes from recovery codes, while Co010a and Co010e come from attack
                // codes.
                case GameUtility.CategoryId.Col010:
                    if (IsCo010r)	//「絆」特別処理
                    {
                        skillColType = SkillColType.Co010r;
                    }
                    else if (IsCo010a)	//ブライトネスソード用特別処理
                    {
                        skillColType = SkillColType.Co010a;
                    }
                    else if (IsCo010e)	//終滅用特別処理
                    {
                        skillColType = SkillColType.Co010e;
                    }
                    break;
			
                // A model that meets both Co011 and Co011s cannot occur, because they need
                // different exact Range values.
                case GameUtility.CategoryId.Col011:
                    if (IsCo011)
                    {
                        skillColType = SkillColType.Co011;
                    }
                    else if (IsCo011s)
                    {
                        skillColType = SkillColType.Co011s;
                    }
                    else if (IsCo011s2)
                    {
                        skillColType = SkillColType.Co011s2;
                    }
                    break;

                case GameUtility.CategoryId.Col012:
                    if (IsCo012)
                    {
                        skillColType = SkillColType.Co012;
                    }
                    else if (IsCo012r) // col012キズナ用
                    {
                        // The secondary skill selects the second variant.
                        skillColType = this.secondary ? SkillColType.Co012r2 : SkillColType.Co012r1;
                    }
                    break;
			
                case GameUtility.CategoryId.Col013:
                    if (this.IsCo013m)
                    {
                        skillColType = SkillColType.Co013m;
                    }
					else if(this.IsCo013h)
					{
                        skillColType = SkillColType.Co013h;
                    }
					else if(this.IsCo013_Witch)
					{
						skillColType = SkillColType.Co013_Witch;
					}
                    else if (this.IsCo013kh)
                    {
                        skillColType = SkillColType.Co013kh;
                    }
                    break;

                case GameUtility.CategoryId.Col015:
                    if (this.IsCo015n)
                    {
                        skillColType = SkillColType.Co015n;
                    }
                    else if (this.IsCo015n2)
                    {
                        // The secondary skill selects variant _2, the primary _1.
                        skillColType = (this.secondary == true) ? SkillColType.Co015n2_2 : SkillColType.Co015n2_1;
                    }
                    break;

				case GameUtility.CategoryId.Col017:	//スキル発動時の演出変更
					if (this.IsCo017k)	// 「絆」の処理
					{
						skillColType = this.secondary ? SkillColType.Co017k2 : SkillColType.Co017k1;
					}
					break;

				case GameUtility.CategoryId.Col018:	//スキル発動時の演出変更
					if (this.IsCo018r)	// 「絆」の処理
					{
                        skillColType = SkillColType.Co018r;
					}
					break;

				case GameUtility.CategoryId.Col019:	//スキル発動時の演出変更
					if (this.IsCo019j)	// 神龍術の処理
					{
                        skillColType = SkillColType.Co019j;
					}
					break;

				case GameUtility.CategoryId.Col020:	//スキル発動時の演出変更
					if(this.IsCo020r)	//「絆」特別処理
					{
                        skillColType = this.secondary ? SkillColType.Co020r2 : SkillColType.Co020r1;
					}
					break;

				case GameUtility.CategoryId.Col021:	//スキル発動時の演出変更
					// IsCo021k returns 0, 1 or 2, and 0 leaves skillColType unchanged.
					int kizunaIndex = this.IsCo021k;
					if(kizunaIndex == 1)	//「絆1」特別処理
					{
                        skillColType = SkillColType.Co021k1;
					}
					else if (kizunaIndex == 2)	//「絆2」特別処理
					{
                        skillColType = SkillColType.Co021k2;
					}
					break;

                case GameUtility.CategoryId.Col022:    //スキル発動時の演出変更
                    if(this.IsCo022m)
                    {
                        skillColType = SkillColType.Co022m;
                    }
                    break; 

			}
		}

        //-----
        if( handler != null )
        {
			// Command skills take the kind from the handler's primary or secondary slot; other
			// attack types use the model's kind. That kind then indexes targets_Play.
			SkillKind skillKind = UnityUtility.isSkill( atkType ) ? ( secondary ? handler.SKind2 : handler.SKind ) : model.kind;
            
            // For example, a player handler whose kind has a true entry and no reverse bit targets
            // Player, while the same skill from an enemy handler flips to Enemy.
            bool isTarger = this.targets_Play[((int)skillKind)];
			if (IsActiveOptBit(GameUtility.SKILL_OPTBIT_REVERSE_TARGET))
			{
                isTarger = !isTarger;
			}
			if (handler.Stand != GameUtility.UnitStand.Player)//味方の場合はそのまま、敵の場合は逆
            {
                isTarger = !isTarger;
			}
            targetStand = (isTarger ? GameUtility.UnitStand.Player : GameUtility.UnitStand.Enemy);
        }

        //----------
        this.finished = m;
        // Stored so Finish can hand it to the callback.
        this.finishedParams = param;
        // Reset for each use; AllAction and Derivation_AllAction set it again when selected.
        this.isAllAction = false;

        // A fresh array, so cell marks from the previous use do not carry over into
        // CheckAndDoBuff.
        this.checkFlg = new bool[GamePlayManager.F_COL, GamePlayManager.F_ROW];

        // Clears every layer without reallocating, so this relies on Init having created the
        // queues.
        foreach (Queue<StDefData> q in this.queLayer)
        {
            q.Clear();
        }

		// Player-side uses are reported with the model's kind; this reads handler without a null
		// check.
		if (UnityUtility.isPlayer(handler.Stand))
		{
			GamePlayManager.Instance.PlayerUsedSkill(Kind);
		}

        // Use counts rise only for the primary skill of a unit, and not for Col008 models or when
        // isNotCountUseSkill is set. Awakened uses go to AwakenSkillUseCount.
        if (!secondary && playUnit != null)
        {
            // The model checked is the one GetSkillMasterModel resolves for the unit, which can
            // differ from this.model.
            SkillMasterModel smodel = GetSkillMasterModel(playUnit, isAwakenSkill);
            if (smodel != null && smodel.cid != (int)GameUtility.CategoryId.Col008 && !isNotCountUseSkill)
            {
                if (isAwakenSkill)
                {
                    ++playUnit.Model.AwakenSkillUseCount;
                }
                else
                {
                    ++playUnit.Model.SkillUseCount;
                }
            }
        }
    }

    /// <summary>
    /// ターゲット陣営かを取得
    /// </summary>
    /// <param name="stand">取得するスタンド</param>
    /// <returns>判定</returns>
    public bool IsNotTargetStand(GameUtility.UnitStand stand)
    {
        // Handlers that are neither units nor pillars treat every stand as a target and return
        // false.
        if (this.handler.IsUnit || this.handler.IsHandlerType(SkillHandlerType.SkillPillar))
        {
            return ( stand != this.targetStand );
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// トラップ設置エフェクト
    /// </summary>
    /// <param name="unitRoot">ユニットルートコントローラー</param>
    /// <param name="col">列</param>
    /// <param name="row">行</param>
    public static void PlayEffectTrapSet(UnitRootController unitRoot, int col, int row)
    {
        // Plays the show-unit effect at the cell's default field position on layer1.
        GameObject effectObj = GameFactory.Instance.CreateEffect(GameEffect.ShowUnit);
        Vector2 pos = unitRoot.FiledDefaultPos[col, row];
        effectObj.transform.localPosition = new Vector3(pos.x, pos.y, UnitController.layer1);

        EffectController effectController = effectObj.GetComponent<EffectController>();
        effectController.Play();
    }

    /// <summary>
    /// スキルモデルを取得
    /// </summary>
    /// <param name="user">スキル使用ユニット</param>
    /// <param name="isAwakenSkill">覚醒スキルフラグ</param>
    /// <param name="secondary">セカンダリスキルフラグ</param>
    /// <returns>スキルモデル</returns>
    public static SkillMasterModel GetSkillMasterModel(UnitController user, bool isAwakenSkill, bool secondary = false)
    {
        // Because && binds tighter than ||, this reads large && first turn && ((HasFirstAttack &&
        // !UsedFirstAttack) || !UsedHadesFirstAttack).
        bool largeFirstTurn = UnityUtility.isLarge(user.Size) && user.Model.IsFirstTurn && (user.HasFirstAttack && !user.UsedFirstAttack || !user.UsedHadesFirstAttack);
        SkillMasterModel smodel = null;
        // Returns null when the unit has no SkillCtl.
        if (user.SkillCtl != null)
        {
            if (UnityUtility.isLarge(user.Size))
            {
                // On a large unit's first turn, the skill comes from the current controller's id
                // through the large-skill table, and is null when that controller is missing.
                if (largeFirstTurn)
                {
                    if (secondary)
                    {
                        smodel = (user.SkillCtl2WithoutReset != null) ? MasterManager.Instance.GetLargeSkill(user.SkillCtl2.Id) : null;
                    }
                    else
                    {
                        smodel = (user.SkillCtlWithoutReset != null) ? MasterManager.Instance.GetLargeSkill(user.SkillCtl.Id) : null;
                    }
                }
                else if (user.Model.SkillInterruption != 0)
                {
                    // A nonzero SkillInterruption switches both slots to interruption ids, and the
                    // secondary slot reads SkillInterruption2.
                    smodel = MasterManager.Instance.GetLargeSkill(secondary ? user.Model.SkillInterruption2 : user.Model.SkillInterruption);
                }
                else
                {
                    smodel = MasterManager.Instance.GetLargeSkill(secondary ? user.Skill2 : user.Skill);
                }
            }
            else
            {
                // Normal-size units read the awakened ids when isAwakenSkill is set and the
                // regular ids otherwise, both from the normal skill table.
                if (isAwakenSkill)
                {
                    smodel = MasterManager.Instance.GetSkill(secondary ? user.AwakenSkill2 : user.AwakenSkill);
                }
                else
                {
                    smodel = MasterManager.Instance.GetSkill(secondary ? user.Skill2 : user.Skill);
                }
            }
        }
        return smodel;
    }

    /// <summary>
    /// 列挙型から移動スキルを返す
    /// </summary>
    /// <returns>移動スキル</returns>
    private SkillActionHandler[] GetActionHandlerList()
    {
        // Builds 18 entries whose positions match bits 0 to 17 of a range mask. Left and right
        // pairs swap for handlers that are not on the player side, so the same mask mirrors across
        // the field; bit 1 runs TLAction for a player and TRAction otherwise.
        return new SkillActionHandler[]	{	new SkillActionHandler(this.SelfAction),
													UnityUtility.isPlayer(this.handler.Stand) ? new SkillActionHandler(this.TLAction) : new SkillActionHandler(this.TRAction),
													new SkillActionHandler(this.TAction),
													UnityUtility.isPlayer(this.handler.Stand) ? new SkillActionHandler(this.TRAction) : new SkillActionHandler(this.TLAction),
													UnityUtility.isPlayer(this.handler.Stand) ? new SkillActionHandler(this.LAction) : new SkillActionHandler(this.RAction),
													UnityUtility.isPlayer(this.handler.Stand) ? new SkillActionHandler(this.RAction) : new SkillActionHandler(this.LAction),
													UnityUtility.isPlayer(this.handler.Stand) ? new SkillActionHandler(this.LBAction) : new SkillActionHandler(this.RBAction),
													new SkillActionHandler(this.BAction),
													UnityUtility.isPlayer(this.handler.Stand) ? new SkillActionHandler(this.RBAction) : new SkillActionHandler(this.LBAction),
													new SkillActionHandler(this.VAction),
													new SkillActionHandler(this.HAction),
													UnityUtility.isPlayer(this.handler.Stand) ? new SkillActionHandler(this.CLAction) : new SkillActionHandler(this.CRAction),
													UnityUtility.isPlayer(this.handler.Stand) ? new SkillActionHandler(this.CRAction) : new SkillActionHandler(this.CLAction),
													new SkillActionHandler(this.AllAction),
													UnityUtility.isPlayer(this.handler.Stand) ? new SkillActionHandler(this.HActionL3) : new SkillActionHandler(this.HActionR3),
													UnityUtility.isPlayer(this.handler.Stand) ? new SkillActionHandler(this.HActionR3) : new SkillActionHandler(this.HActionL3),
													UnityUtility.isPlayer(this.handler.Stand) ? new SkillActionHandler(this.HActionL1) : new SkillActionHandler(this.HActionR1),
													UnityUtility.isPlayer(this.handler.Stand) ? new SkillActionHandler(this.HActionR1) : new SkillActionHandler(this.HActionL1)
		};
    }

    /// <summary>
    /// アクション再生
    /// </summary>
    /// <param name="_cid">移動スキル列挙型</param>
    /// <param name="_playActDelayTime">処理終了関数</param>
    /// <param name="_param">引数</param>
    protected IEnumerator InitPlayAction(int _cid, float _playActDelayTime = 0.0f, float _param = 0.0f)
    {
        // PlayAction()発動条件 -------------------------------------
        this.m_isCmnEfc = false;

		// isAnim is captured by the callback below, which clears it to end the second wait.
		bool isAnim = true;
        // スキルエフェクト存在チェック
        SkillEffectMasterModel efcMdl = MasterManager.Instance.GetSkillEffectModel(this.model.effId);
        // Without an effect record for effId, the method goes straight to PlayActionDelay.
        if(efcMdl != null)
		{
            // スキルエフェクト有り
            this.m_isCmnEfc = true;
            // Only the primary skill of a unit waits for its animations; other handlers start the
            // effect at once.
            if (!this.secondary && this.playUnit != null)
            {
                // スキル品は再生待機
                int idleAnimationIndex = this.playUnit.UnitSpriteAnimation.BoneAnim.GetAnimationClipIndex(this.playUnit.Model.IdleAnimName);
                var wait = new WaitForEndOfFrame();
                // Waits frame by frame while the idle clip is still playing.
                while (this.playUnit.UnitSpriteAnimation.BoneAnim.IsPlaying(idleAnimationIndex))
                {
                    yield return wait;
                }

                // 戦闘待機中にモーションが3秒間止まった場合次のモーションに移行する
                isAnim = true;
                // The coroutine calls back once the idle wait ends, with 3.0 as its time argument,
                // and the callback clears isAnim.
                StartCoroutine(this.playUnit.WaitUntilIdleAnimation(3.0f, () => { isAnim = false; }));
                while(isAnim)
				{
				    yield return wait;
				}
            }

			// スキルエフェクト再生関数始動
            StartCoroutine(PlaySkillCommonEffect(efcMdl));

            // スキルエフェクト再生完了待機
            WaitForEndOfFrame frame = new WaitForEndOfFrame();
            // PlaySkillCommonEffect clears the flag at its end on every path, including unknown
            // effect types, so this loop ends once that coroutine finishes.
            while(m_isCmnEfc)
			{
				yield return frame;
			}
		}

        // 終了処理
        StartCoroutine(PlayActionDelay(_playActDelayTime, _param));
    }

    private IEnumerator PlayActionDelay(float _delayTime, float _param)
    {
        // _param is passed on to PlayAction as its delay argument.
        yield return new WaitForSeconds(_delayTime);

        this.PlayAction(_param);
    }

    /// <summary>
    /// アクション再生
    /// </summary>
    /// <param name="_delayTime">引数</param>
    protected virtual void PlayAction(float _delayTime = 0.0f)
    {
        // Starts from the handler's grid index; non-unit handlers use their own Col and Row
        // instead.
        this.unitPos = this.unitRoot.GetIndexFromUid(this.handler.Uid);

        if (!this.handler.IsUnit)
        {
            this.unitPos.col = this.handler.Col;
            this.unitPos.row = this.handler.Row;
        }

        // idによってそれぞれの処理発動（今一つ）
        SkillActionHandler[] attackActionHandler = this.GetActionHandlerList();

        int nCount = attackActionHandler.Length;
        // Runs every action selected by Range from the user's cell with option 0. Range 5 runs
        // SelfAction (bit 0) and TAction (bit 2).
        for (int i = 0; i < nCount; i++)
        {
            if ((this.Range & (1 << i)) > 0)
            {
                attackActionHandler[i].Invoke(this.unitPos.col, this.unitPos.row);
            }
        }

        // Called after all actions have run, so subclasses can act on what those actions queued.
        this.FinishPlayAction();
    }

    public static int GetAbsoRge(ISkillHandler userHandler, SkillMasterModel smodel)
    {
        // Convenience form that reads the unit, pillar and size facts from the handler.
        return GetAbsoRge(smodel, userHandler.IsUnit, userHandler.IsHandlerType(SkillHandlerType.SkillPillar), userHandler.Size);
    }
    public static int GetAbsoRge(SkillMasterModel smodel, bool isUnit, bool isSkillPillar, GameUtility.Size size)
    {
        // Handlers that are neither units nor pillars have no mask (0).
        if (!isUnit && !isSkillPillar)
        {
            return 0;
        }

        // Large sizes use absoRge. Normal sizes use absoRge5x5 when MType is 5 and absoRge4x4
        // otherwise.
        if (UnityUtility.isLarge(size))
        {
            return smodel.absoRge;
        }

        if (GamePlayManager.MType == 5) { 
            return smodel.absoRge5x5;
        }
        else
        {
            return smodel.absoRge4x4;
        }
    }

    public int AbsoRge
    {
        // Reads both handler and model, so it needs Build to have run.
        get { return GetAbsoRge(handler, model); }
    }

    /// <summary>
    /// アクション再生最後に呼ばれるメソッド
    /// </summary>
    protected virtual void FinishPlayAction()
    {
    }

    public void CheckRangeMask(int c, int r, Action callbackHit)
    {
        // Fills the static form's arguments from this instance's model, unit root and handler.
        CheckRangeMask(c, r, callbackHit, this.model, this.unitRoot, this.handler.IsUnit, this.handler.IsHandlerType( SkillHandlerType.SkillPillar ), this.handler.Stand, this.handler.Size);
    }
    public static void CheckRangeMask(int c, int r, Action callbackHit, SkillMasterModel skillModel, UnitRootController unitRoot, bool isUnit, bool isSkillPillar, GameUtility.UnitStand stand, GameUtility.Size size)
    {
        // A null model never calls the callback.
        if (skillModel == null) {
            return;
        }

        int range = 0;
        // A pillar whose stand has an awakened ranged-pillar unit skips the mask, so the range
        // stays 0.
        if (!(isSkillPillar && AwakenRangedSkillPillar.HasAwakenUnit(unitRoot, stand)))
        {
            range = GetAbsoRge(skillModel, isUnit, isSkillPillar, size);
        }
        // With a positive mask, the callback runs only when the bit at the cell's index is set;
        // mask 8 hits index 3 alone. With no mask or no unit root, every cell hits.
        if (range > 0 && unitRoot != null)
        {
            int index = unitRoot.GetIndexFromNumber(c, r);
            if ((range & (1 << index)) > 0)
            {
                if (callbackHit != null)
                    callbackHit();
            }
        }
        else
        {
            if (callbackHit != null)
                callbackHit();
        }
    }

    /// <summary>
    /// 各列挙型のメソッド
    /// </summary>
    /// <param name="col">列</param>
    /// <param name="row">行</param>
    protected virtual void SelfAction(int col, int row, int option = 0)
    {
    }

    protected virtual void TLAction(int col, int row, int option = 0)
    {
    }

    protected virtual void TAction(int col, int row, int option = 0)
    {
    }

    protected virtual void TRAction(int col, int row, int option = 0)
    {
    }

    protected virtual void LAction(int col, int row, int option = 0)
    {
    }

    protected virtual void RAction(int col, int row, int option = 0)
    {
    }

    protected virtual void LBAction(int col, int row, int option = 0)
    {
    }

    protected virtual void BAction(int col, int row, int option = 0)
    {
    }

    protected virtual void RBAction(int col, int row, int option = 0)
    {
    }

    protected virtual void VAction(int col, int row, int option = 0)
    {
    }

    protected virtual void HActionL3(int col, int row, int option = 0)
    {
    }

    protected virtual void HActionR3(int col, int row, int option = 0)
    {
    }

    protected virtual void HActionL1(int col, int row, int option = 0)
    {
    }

    protected virtual void HActionR1(int col, int row, int option = 0)
    {
    }

    protected virtual void HAction(int col, int row, int option = 0)
    {
    }

    protected virtual void CLAction(int col, int row, int option = 0)
    {
    }

    protected virtual void CRAction(int col, int row, int option = 0)
    {
    }

    /// <summary>
    /// The base only records that the all-field action was chosen. Overrides that do not call it
    /// leave isAllAction false.
    /// </summary>
    protected virtual void AllAction(int col, int row, int option = 0)
    {
        this.isAllAction = true;
    }

    /// <summary>
    /// 近接攻撃時のエフェクト
    /// </summary>
    public static IEnumerator PlayMeleeSkillEffect(GameUtility.Attr attr, Vector3 pos, int attackLayer, bool isPlaySe)
    {
        // Each attack layer lowers z by 0.1, so layer 3 gives -0.3 on both effects.
        float offsetZ = -attackLayer * 0.1f;

		// バランスをよくするため、約1セル分ずらす
        pos += new Vector3(0, -120f / GamePlayManager.F_ROW, 0);
		
        // 属性エフェクト設定
        GameObject animObj = GameFactory.Instance.CreateAnimationEffect(AnimationEffectType.MeleeSkill);
        // If the animation object or its controller is missing, no attribute animation plays, but
        // the burst below still runs.
        if (animObj != null)
        {
            AnimationController animation = animObj.GetComponent<AnimationController>();
            if (animation != null)
            {
                animObj.transform.localPosition = new Vector3(pos.x, pos.y, -770f + offsetZ);
                // The clip name comes from attr + 1, and the object is returned to the factory
                // once the clip ends.
                animation.PlayToDisable("hcounter0" + UnityUtility.NumString((int)attr + 1), () => {
                    GameFactory.Instance.DestroyAnimationEffect(animObj, AnimationEffectType.MeleeSkill);
                });
            }
            else
            {
                GameFactory.Instance.DestroyAnimationEffect(animObj, AnimationEffectType.MeleeSkill);
            }
        }

        // The burst effect follows 0.1 seconds after the attribute animation.
        yield return new WaitForSeconds(0.1f);

        // 炸裂エフェクト設定
        GameObject effObj = GameFactory.Instance.CreateEffect((GameEffect)(GameEffect.MeleeSkillFire + (int)attr));
        // The burst effect is MeleeSkillFire offset by the attribute's value, which assumes the
        // effect entries follow the attribute order.
        effObj.transform.localPosition = new Vector3(pos.x, pos.y, -775f + offsetZ);

        EffectController effect = effObj.GetComponent<EffectController>();
        if (effect != null)
        {
            effect.Play();
			// When isPlaySe is false, the effect plays without the shared melee sound.
			if(isPlaySe)
			{
				// まとめてサウンド再生
                SoundManager.Instance.PlayOneShot(GameFactory.Instance.GetStaticSe(StaticSE.MeleeSkill));
			}
        }
    }

    /// <summary>
    /// バフ効果リストを取得
    /// </summary>
    /// <returns>バフ効果リスト</returns>
    public static List<BuffType> GetBuffList()
    {
        // Built once on the first call and shared. Every caller gets the same list, so changes
        // made by one caller are seen by all later callers.
        if (m_buffList == null)
        {
            m_buffList = new List<BuffType>(71);
            m_buffList.Add(BuffType.AtkUp);
            m_buffList.Add(BuffType.DmgDown);
            m_buffList.Add(BuffType.DmgDownMelee);
            m_buffList.Add(BuffType.DmgDownSkill);
            m_buffList.Add(BuffType.DmgAttr);
            m_buffList.Add(BuffType.CriticalUp);
            m_buffList.Add(BuffType.Counter);
            m_buffList.Add(BuffType.Invincible);
            m_buffList.Add(BuffType.RegeneA);
            m_buffList.Add(BuffType.RegeneB);
            m_buffList.Add(BuffType.DefInc);
            m_buffList.Add(BuffType.DefIncMelee);
            m_buffList.Add(BuffType.DefIncSkill);
            m_buffList.Add(BuffType.DodgeInc);
            m_buffList.Add(BuffType.DodgeUp);
            m_buffList.Add(BuffType.DamageSkillCounter);
            m_buffList.Add(BuffType.AutoRevive);
            m_buffList.Add(BuffType.Revive);
            m_buffList.Add(BuffType.ComboGuard);
            m_buffList.Add(BuffType.CrossCounter);
            m_buffList.Add(BuffType.AutoSkill_Dmg);
            m_buffList.Add(BuffType.Block);
            m_buffList.Add(BuffType.ChainAddAttack);
            m_buffList.Add(BuffType.ChargeDeleteForNewDetach);
        }
        return m_buffList;
    }

    /// <summary>
    /// デバフ効果リストを取得
    /// </summary>
    /// <returns>デバフ効果リスト</returns>
    public static List<BuffType> GetDebuffList()
    {
        // Same lazy, shared pattern as GetBuffList.
        if (m_debuffList == null) {
            m_debuffList = new List<BuffType>(71);
            m_debuffList.Add(BuffType.AtkDown);
            m_debuffList.Add(BuffType.DmgUp);
            m_debuffList.Add(BuffType.DmgUpMelee);
            m_debuffList.Add(BuffType.DmgUpSkill);
            m_debuffList.Add(BuffType.CriticalDown);
            m_debuffList.Add(BuffType.Poison);
            m_debuffList.Add(BuffType.Paralysis);
            m_debuffList.Add(BuffType.DefDec);
            m_debuffList.Add(BuffType.DefDecMelee);
            m_debuffList.Add(BuffType.DefDecSkill);
            m_debuffList.Add(BuffType.DodgeDown);
            m_debuffList.Add(BuffType.DodgeDec);
            m_debuffList.Add(BuffType.SealSkill);
            m_debuffList.Add(BuffType.ReverseArrow);
            m_debuffList.Add(BuffType.Curse);
            m_debuffList.Add(BuffType.ComboWeak);
            m_debuffList.Add(BuffType.SkillTurnStop);
            m_debuffList.Add(BuffType.Sleep);
            m_debuffList.Add(BuffType.HpRcvLimitDown);
            m_debuffList.Add(BuffType.BindDeleteForNewDetach);
        }
        return m_debuffList;
    }

    /// <summary>
    /// ダメージ割合攻撃スキル判定
    /// </summary>
    /// <param name="type">攻撃スキル種別</param>
    /// <param name="isDerivationAfter">派生スキルアフター条件</param>
    /// <returns>ダメージ割合攻撃スキルならTrue</returns>
    protected bool IsRatedDmgType(AttackSkillType type, bool isDerivationAfter)
    {
        // Derivation types count as rated only for the percent half in use: RF on the first stage,
        // FR on the after stage, RR on both and FF on neither. DerivationRF with isDerivationAfter
        // true returns false, and the 22Eff variants follow the same pattern.
        return ((type == AttackSkillType.RatedDmg) ||							// 割合ダメージ
                (type == AttackSkillType.DerivationRR) ||						// 派生スキル（前前）
                (type == AttackSkillType.DerivationRF && !isDerivationAfter) ||	// 派生スキル（前後）
                (type == AttackSkillType.DerivationFR && isDerivationAfter) ||	// 派生スキル（後前）
                (type == AttackSkillType.RatedDmgExEff) ||						// 割合ダメージ(追加効果)
                (type == AttackSkillType.RatedDmg12Eff) ||						// 割合ダメージ_t3_12
                (type == AttackSkillType.RatedDmg13Eff) ||						// 割合ダメージ_t3_13
                (type == AttackSkillType.RatedDmg10Eff) ||						// 割合ダメージ_t3_10
                (type == AttackSkillType.RatedDmg15Eff) ||						// 割合ダメージ_T3_015
                (type == AttackSkillType.RatedDmg17Eff) ||						// 割合ダメージ_T3_017
                (type == AttackSkillType.RatedDmg12rEff) ||						// 割合ダメージ_col012キズナ
                (type == AttackSkillType.RatedDmg18rEff) ||						// 割合ダメージ_col018キズナ
                (type == AttackSkillType.RatedDmg20rEff) ||						// 割合ダメージ_col020キズナ
                (type == AttackSkillType.RatedDmg21k1Eff) ||					// 割合ダメージ_col021絆１
                (type == AttackSkillType.RatedDmg21k2Eff) ||					// 割合ダメージ_col021絆2
                (type == AttackSkillType.DerivationRR22Eff) ||					// 派生ダメージ_t3_022 前前
                (type == AttackSkillType.DerivationRF22Eff && !isDerivationAfter) ||// 派生ダメージ_t3_022 前後
                (type == AttackSkillType.DerivationFR22Eff && isDerivationAfter)	// 派生ダメージ_t3_022 後前
                );
    }

    public bool IsCmnEfc
    {
        get { return this.m_isCmnEfc; }
    }

    public SkillEffectType CmnEfcType
    {
        get { return this.m_cmnEfcType; }
    }

    private IEnumerator PlaySkillCommonEffect(SkillEffectMasterModel _mdl)
    {
        // Records the effect type, plays it, then destroys any object it created and clears both
        // flags. Only type 1 plays anything, and not for skill pillars.
        this.m_cmnEfcType = (SkillEffectType)_mdl.type;
        bool isPillar = handler.IsHandlerType(SkillHandlerType.SkillPillar);

        switch (_mdl.type)
        {
            case 1: // 鉄斬剣
                if (!isPillar)
                {
                    this.cmnEfcObj = GameFactory.Instance.CreateSkillEffect(SkillEffectType.IronCuttingSword);
                    SkillZantetuken zantetu = this.cmnEfcObj.GetComponent<SkillZantetuken>();

                    GameUtility.Attr attr = handler.Attr;
                    // prm8 above zero sets the attribute, -1 clears it to None, and any other
                    // value keeps the handler's attribute.
                    if (HasSkillAttribute(this.model))	//恵まれを優先して属性をいれる
                    {
                        attr = GetSkillAttribute(this.model);
                    }
                    else if (this.model != null && this.model.prm8 == -1)	//無属性
                    {
                        attr = GameUtility.Attr.None;
                    }
                    // The effect record's prm1 and prm2 are passed to the effect along with the
                    // stand and attribute.
                    zantetu.Init(this.handler.Stand, _mdl.prm1, attr, _mdl.prm2);

                    WaitForEndOfFrame waitOneFrame = new WaitForEndOfFrame();
                    // Waits frame by frame until the effect reports IsEnd.
                    while (!zantetu.IsEnd)
                    {
                        yield return waitOneFrame;
                    }
                }
                break;

            default:
                break;
        }

        // Runs on every path, so no effect object outlives the coroutine.
        if (this.cmnEfcObj != null)
        {
            GameObject.Destroy(this.cmnEfcObj);
            this.cmnEfcObj = null;
        }

        this.m_isCmnEfc = false;
        this.m_cmnEfcType = SkillEffectType.None;
    }


    protected virtual void Derivation_SelfAction(int col, int row, int option = 0)
    {
    }

    protected virtual void Derivation_TLAction(int col, int row, int option = 0)
    {
    }

    protected virtual void Derivation_TAction(int col, int row, int option = 0)
    {
    }

    protected virtual void Derivation_TRAction(int col, int row, int option = 0)
    {
    }

    protected virtual void Derivation_LAction(int col, int row, int option = 0)
    {
    }

    protected virtual void Derivation_RAction(int col, int row, int option = 0)
    {
    }

    protected virtual void Derivation_LBAction(int col, int row, int option = 0)
    {
    }

    protected virtual void Derivation_BAction(int col, int row, int option = 0)
    {
    }

    protected virtual void Derivation_RBAction(int col, int row, int option = 0)
    {
    }

    protected virtual void Derivation_VAction(int col, int row, int option = 0)
    {
    }

    protected virtual void Derivation_HActionL3(int col, int row, int option = 0)
    {
    }

    protected virtual void Derivation_HActionR3(int col, int row, int option = 0)
    {
    }

    protected virtual void Derivation_HActionL1(int col, int row, int option = 0)
    {
    }

    protected virtual void Derivation_HActionR1(int col, int row, int option = 0)
    {
    }

    protected virtual void Derivation_HAction(int col, int row, int option = 0)
    {
    }

    protected virtual void Derivation_CLAction(int col, int row, int option = 0)
    {
    }

    protected virtual void Derivation_CRAction(int col, int row, int option = 0)
    {
    }

    /// <summary>
    /// Same role as AllAction for the derivation list.
    /// </summary>
    protected virtual void Derivation_AllAction(int col, int row, int option = 0)
    {
        this.isAllAction = true;
    }

    private SkillActionHandler[] GetDerivationActionHandlerList()
    {
        // Uses the same 18 positions and player mirroring as GetActionHandlerList, but points at
        // the Derivation_ overrides, so one range mask selects matching actions in both lists.
        return new SkillActionHandler[]	{
											new SkillActionHandler(Derivation_SelfAction),
                                            UnityUtility.isPlayer(this.handler.Stand) ? new SkillActionHandler(Derivation_TLAction) : new SkillActionHandler(Derivation_TRAction),
                                            new SkillActionHandler(Derivation_TAction),
                                            UnityUtility.isPlayer(this.handler.Stand) ? new SkillActionHandler(Derivation_TRAction) : new SkillActionHandler(Derivation_TLAction),
                                            UnityUtility.isPlayer(this.handler.Stand) ? new SkillActionHandler(Derivation_LAction) : new SkillActionHandler(Derivation_RAction),
                                            UnityUtility.isPlayer(this.handler.Stand) ? new SkillActionHandler(Derivation_RAction) : new SkillActionHandler(Derivation_LAction),
                                            UnityUtility.isPlayer(this.handler.Stand) ? new SkillActionHandler(Derivation_LBAction) : new SkillActionHandler(Derivation_RBAction),
                                            new SkillActionHandler(Derivation_BAction),
                                            UnityUtility.isPlayer(this.handler.Stand) ? new SkillActionHandler(Derivation_RBAction) : new SkillActionHandler(Derivation_LBAction),
                                            new SkillActionHandler(Derivation_VAction),
                                            new SkillActionHandler(Derivation_HAction),
                                            UnityUtility.isPlayer(this.handler.Stand) ? new SkillActionHandler(Derivation_CLAction) : new SkillActionHandler(Derivation_CRAction),
                                            UnityUtility.isPlayer(this.handler.Stand) ? new SkillActionHandler(Derivation_CRAction) : new SkillActionHandler(Derivation_CLAction),
                                            new SkillActionHandler(Derivation_AllAction),
                                            UnityUtility.isPlayer(this.handler.Stand) ? new SkillActionHandler(Derivation_HActionL3) : new SkillActionHandler(Derivation_HActionR3),
                                            UnityUtility.isPlayer(this.handler.Stand) ? new SkillActionHandler(Derivation_HActionR3) : new SkillActionHandler(Derivation_HActionL3),
                                            UnityUtility.isPlayer(this.handler.Stand) ? new SkillActionHandler(Derivation_HActionL1) : new SkillActionHandler(Derivation_HActionR1),
                                            UnityUtility.isPlayer(this.handler.Stand) ? new SkillActionHandler(Derivation_HActionR1) : new SkillActionHandler(Derivation_HActionL1)
		};
    }

    public bool IsFieldObjBreak(int _col, int _row)
    {
        // An empty cell gives false.
        FieldObjController fieldObj = this.fieldRoot.GetFieldObj(_col, _row);

        if (fieldObj == null)
        {
            return false;
        }

        // Field object ids start at 1 and map to bit id - 1, so id 3 checks bit value 4 in prm6.
        int id = 1 << ((int)fieldObj.Id - 1);

        // Only models with prm5 equal to 4 can break field objects, and prm6 is read as the mask
        // of breakable ids.
        if ((model != null) && (model.prm5 == 4) && ((model.prm6 & id) > 0))
        {
            return true;
        }

        return false;
    }

    public bool IsReliefPenetration
    {
        get { return (model.optionbit & GameUtility.SKILL_OPTBIT_RELIEF_PENETRATION) > 0; }
    }


    protected float ReliefPenetrationAction(float delayTime = 0.0f)
    {
        // Returns delayTime if at least one defender started the relief-penetration coroutine, and
        // 0 otherwise.
        float reliefPenetrationTime = 0.0f;
        if (!isEnableHoming && IsReliefPenetration && (hitCountStacks.Keys.Count > 0))
        {
            // Only the primary use of a non-homing skill that has the relief-penetration bit and
            // defenders in hitCountStacks starts the coroutines.
            if ((this.unitRoot != null) && !secondary)
            {
                Dictionary<int, int>.Enumerator it = hitCountStacks.GetEnumerator();
                while (it.MoveNext())
                {
                    int uId = it.Current.Key;
                    UnitController defender = this.unitRoot.GetUnitController(uId);
                    if (defender != null)
                    {
                        // Every defender still present in the unit root gets the same delay.
                        StartCoroutine(defender.PlayReliefPenetrationDelay(delayTime));
                        reliefPenetrationTime = delayTime;
                    }
                }
            }
        }
        return reliefPenetrationTime;
    }
}
