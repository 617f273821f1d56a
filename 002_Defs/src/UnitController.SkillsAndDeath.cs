/*
 * Computes this unit's defence, tracks its normal, awaken and auto skills, and handles death,
 * revival, graves and drops, with most state held in Model. Defence is built in layers: GetDef
 * adds soul, buff and ability modifiers, and GetFinalDef adds item defence on top; the counter
 * versions leave out the cross-counter curse share and the flash flags. The skill properties take
 * their master data from the awaken skill while doingAwakenSkill is set, from the auto-skill
 * controller while doingAutoSkill is set, and otherwise from SkillController.GetSkillMasterModel.
 * SetAwakenSkill and SetAutoSkill rebuild their controllers before OnSkill runs, and DoDead drives
 * the Dead setter, grave state and death counters.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using UnityEngine;

public partial class UnitController : FactoryProductController, IFriendBuff, ISkillHandler, IAnimationReceiver
{
    //ダメージ計算付けに使う関数
    private int GetDef(GameUtility.AttackType attackType, GameUtility.Attr attr, ref bool lsFlashed, ref bool fsFlashed)
    {
        // Starts from Model.Def plus the DefUp soul value. Every later step adds to or subtracts
        // from this running total.
        int retAtk = Model.Def + soulHelper.GetValue(UnitSoulHelper.SoulType.DefUp);
        int buff, pass, curse;
        //付与された防御力の変化を反映、Dec系が高いを優先
        GetBufDef(attackType, attr, GameUtility.BuffTypeDefIncSet, out buff, out pass, out curse, 0, true, ref lsFlashed, ref fsFlashed);
        // The increase call reports buff, pass and curse separately, and here all three raise
        // defence. GetDefForCounter handles the curse share differently.
        retAtk += buff + pass + curse;
        // The same out variables are reused for the decrease set, so the increase parts must be
        // added before this call overwrites them. Both calls take the flash flags by ref, so
        // either call can change them for the caller.
        GetBufDef(attackType, attr, GameUtility.BuffTypeDefDecSet, out buff, out pass, out curse, 0, true, ref lsFlashed, ref fsFlashed);
        retAtk -= buff + pass + curse;

        //アビリティの効果を反映
        retAtk += AbDef;

        // Example: Def 100, soul 10, increases 20+0+5, decreases 15+0+0 and AbDef 3 give
        // 100+10+25-15+3 = 123.
        return retAtk;
    }
    /// <summary>
    /// Counter-attack version of GetDef, with three differences. The flash flags are local and
    /// discarded, the flag passed to GetBufDef is false instead of true, and AbDef is never added.
    /// The curse share of the increase set only counts when the CrossCounter buff is absent.
    /// </summary>
    private int GetDefForCounter(GameUtility.AttackType attackType, GameUtility.Attr attr)
    {
        int retAtk = Model.Def + soulHelper.GetValue(UnitSoulHelper.SoulType.DefUp);
        int buff, pass, curse;
        bool lsFlashed = false;
        bool fsFlashed = false;
        //付与された防御力の変化を反映、Dec系が高いを優先
        GetBufDef(attackType, attr, GameUtility.BuffTypeDefIncSet, out buff, out pass, out curse, 0, false, ref lsFlashed, ref fsFlashed);
        retAtk += buff + pass;
        // ★カウンター限定バフ対応
        if (!HasBuff(BuffType.CrossCounter))
        {
            // With CrossCounter present, the curse share of the increase is dropped: buff 20, pass
            // 0 and curse 5 add 20 instead of 25. Decreases below still subtract all three parts.
            retAtk += curse;
        }
        GetBufDef(attackType, attr, GameUtility.BuffTypeDefDecSet, out buff, out pass, out curse, 0, false, ref lsFlashed, ref fsFlashed);
        retAtk -= buff + pass + curse;

        return retAtk;
    }

    //ダメージ計算付けに使う関数
    private int GetFinalDef(GameUtility.AttackType attackType, GameUtility.Attr attr, ref bool lsFlashed, ref bool fsFlashed)
    {
        // Item defence DefFItem is added after GetDef, so any flash flags set during the buff
        // lookups still reach the caller through the refs.
        int def = GetDef(attackType, attr, ref lsFlashed, ref fsFlashed);

        //アイテムの効果を反映
        def += DefFItem;

        return def;
    }

    //ダメージ計算付けに使う関数
    private int GetFinalDefForCounter(GameUtility.AttackType attackType, GameUtility.Attr attr)
    {
        // Counters use the same layering, so item defence applies here even though
        // GetDefForCounter leaves out AbDef.
        int def = GetDefForCounter(attackType, attr);

        //アイテムの効果を反映
        def += DefFItem;

        return def;
    }

    /// <summary>
    /// ユニットのサイズ
    /// </summary>
    public GameUtility.Size Size { get { return Model.Size; } }
    private int[,] BindRge { get { return Model.BindRge; } }
    private int[,] LongBindRge { get { return Model.LongBindRge; } }
    public bool HasBind { get { return Model.HasBind; } }

    /// <summary>
    /// ターン行動の可否
    /// </summary>
    private int TurnSequence
    {
        // DoRevive writes 0 here when the unit revives on its own side and 2 when it revives for
        // another side. The value is stored in Model.
        get { return Model.TurnSequence; }
        set { Model.TurnSequence = value; }
    }

    /// <summary>
    /// プレイヤーのリーダー
    /// </summary>
    public bool Leader
    {
        get { return Model.Leader; }
    }

    /// <summary>
    /// プレイヤーのフレンド
    /// </summary>
    public bool Friend
    {
        get { return Model.Friend; }
    }

    /// <summary>
    /// ゲーム中最初のターンである
    /// </summary>
    private bool IsFirstTurn
    {
        get { return Model.IsFirstTurn; }
        set { Model.IsFirstTurn = value; }
    }

    /// <summary>
    /// ユニット勢力
    /// </summary>
    public GameUtility.UnitStand Stand { get { return Model.Stand; } }

    /// <summary>
    /// ユニットの並び順
    /// </summary>
    public int Index { get { return Model.Index; } }

    /// <summary>
    /// ユニットの並び番号
    /// </summary>
    public int StartingPosition { get { return Model.StartingPosition; } }

    /// <summary>
    /// 強敵である
    /// </summary>
    public bool Strong
    {
        get
        {
            // Player-side units are never reported as strong, whatever their attack.
            if (true == UnityUtility.isPlayer(Stand))
            {
                return false;
            }

            // A unit is strong when its total attack (AtkWithLSkill times AtkCnt, converted to
            // long) reaches the player's average max HP times strongPercent. For example, if that
            // product is 500, an attack of 250 with 2 hits gives 500 and counts as strong.
            int playerMaxHp = GamePlayManager.Instance.Player.AverageMaxHp;
            long unitMaxAtk = (long)(AtkWithLSkill * AtkCnt).Val;

            return unitMaxAtk >= (playerMaxHp * GameManager.Instance.strongPercent) ? true : false;
        }
    }

    /// <summary>
    /// 攻撃範囲
    /// </summary>
    public int[,] AtkRange
    {
        get { return Model.ValidAtkRge; }
    }

    /// <summary>
    /// 攻撃範囲
    /// index 0:上1:左2:下3:右
    /// </summary>
    public int[,] GetAtkRange(int index)
    {
        // Normal-size units return their full valid attack grid; only other sizes are split into
        // per-index views.
        if (UnityUtility.isNormal(Size))
        {
            return Model.ValidAtkRge;
        }

        // Each index keeps one corner of the 3x3 grid and its two edge neighbours, and zeroes
        // everything else including the centre. Index 0 keeps [0,0],[0,1],[1,0]; index 1 keeps
        // [0,1],[0,2],[1,2]; index 2 keeps [1,0],[2,0],[2,1]; index 3 keeps [1,2],[2,1],[2,2]. The
        // model grid must therefore be at least 3x3 for these units.
        int[,] MyAtkRange = Model.ValidAtkRge;

        if (0 == index)
        {
            // The same temp_GetAtkRange object is filled and returned for every index. A caller
            // that needs two directions at once must copy the first result before asking for the
            // second.
            temp_GetAtkRange[0, 0] = MyAtkRange[0, 0];
            temp_GetAtkRange[0, 1] = MyAtkRange[0, 1];
            temp_GetAtkRange[0, 2] = 0;
            temp_GetAtkRange[1, 0] = MyAtkRange[1, 0];
            temp_GetAtkRange[1, 1] = 0;
            temp_GetAtkRange[1, 2] = 0;
            temp_GetAtkRange[2, 0] = 0;
            temp_GetAtkRange[2, 1] = 0;
            temp_GetAtkRange[2, 2] = 0;

            return temp_GetAtkRange;
        }
        else if (1 == index)
        {
            temp_GetAtkRange[0, 0] = 0;
            temp_GetAtkRange[0, 1] = MyAtkRange[0, 1];
            temp_GetAtkRange[0, 2] = MyAtkRange[0, 2];
            temp_GetAtkRange[1, 0] = 0;
            temp_GetAtkRange[1, 1] = 0;
            temp_GetAtkRange[1, 2] = MyAtkRange[1, 2];
            temp_GetAtkRange[2, 0] = 0;
            temp_GetAtkRange[2, 1] = 0;
            temp_GetAtkRange[2, 2] = 0;

            return temp_GetAtkRange;
        }
        else if (2 == index)
        {
            temp_GetAtkRange[0, 0] = 0;
            temp_GetAtkRange[0, 1] = 0;
            temp_GetAtkRange[0, 2] = 0;
            temp_GetAtkRange[1, 0] = MyAtkRange[1, 0];
            temp_GetAtkRange[1, 1] = 0;
            temp_GetAtkRange[1, 2] = 0;
            temp_GetAtkRange[2, 0] = MyAtkRange[2, 0];
            temp_GetAtkRange[2, 1] = MyAtkRange[2, 1];
            temp_GetAtkRange[2, 2] = 0;

            return temp_GetAtkRange;
        }
        else if (3 == index)
        {
            temp_GetAtkRange[0, 0] = 0;
            temp_GetAtkRange[0, 1] = 0;
            temp_GetAtkRange[0, 2] = 0;
            temp_GetAtkRange[1, 0] = 0;
            temp_GetAtkRange[1, 1] = 0;
            temp_GetAtkRange[1, 2] = MyAtkRange[1, 2];
            temp_GetAtkRange[2, 0] = 0;
            temp_GetAtkRange[2, 1] = MyAtkRange[2, 1];
            temp_GetAtkRange[2, 2] = MyAtkRange[2, 2];

            return temp_GetAtkRange;
        }
        else
        {
            // Any index outside 0-3 returns null for non-normal sizes, so callers must check
            // before indexing.
            return null;
        }
    }


    /// <summary>
    /// 移動範囲
    /// </summary>
    public int[,] MvRge
    {
        get { return Model.MvRge; }
    }

    public int[,] ValidMvRge
    {
        get { return Model.ValidMvRge; }
    }

    public int[,] ValidMvRgeWithoutBind
    {
        get { return Model.ValidMvRgeWithoutBind; }
    }

    public bool HasMvRge { get { return Model.HasMvRge; } }

    /// <summary>
    /// 体力を回復する
    /// </summary>
    public void ReverseHp()
    {
        // Dead units and graves are never healed.
        if (Dead || Grave)
        {
            return;
        }

        // With HpRecoveryAtkUp and HP at 50 percent or more by GetHpPercentWithFix, the method
        // starts BootHyperRegist for hpRecoveryAtkUpEffectTime and returns without healing. At 49
        // percent, healing goes ahead as usual.
        if (HasAbility((int)GameUtility.Abilitys.HpRecoveryAtkUp))
        {
            int percent = SkillHelper.GetHpPercentWithFix(Hp, MaxHp);

            if (percent >= 50)
            {
                BootHyperRegist(hpRecoveryAtkUpEffectTime);
                return;
            }
        }

        // revs is the missing HP. When the unit is already full it is forced to 1, so MaxHp 500
        // with Hp 500 passes 1 to the gauge rather than 0.
        long revs = MaxHp - Hp;
        if (revs <= 0)
        {
            revs = 1;
        }

        unitRoot.ReservePlayHpRev();
        ShowHp();

        // Hp is only written inside the gauge callback with the value the animation reports. When
        // that happens depends on StartReverseAnimation.
        hpGauge.StartReverseAnimation(revs, (long rev_hp) =>
        {
            Hp = rev_hp;
        });

        long recovery_hp = revs - Hp;
        AddRecoveredHp((int)recovery_hp, 1.0f);
    }


    /// <summary>
    /// スキル
    /// </summary>
    public virtual int Skill
    {
        get { return Model.CurrentSkill; }
    }

    /// <summary>
    /// スキルタイプ
    /// </summary>
    public SkillType SType
    {
        get
        {
            // Chain is the fallback when the current skill has no master record.
            SkillMasterModel SkillMasterModelInfo = SkillController.GetSkillMasterModel(this, false, false);
            if (SkillMasterModelInfo == null)
            {
                return SkillType.Chain;
            }
            return SkillMasterModelInfo.type;
        }
    }

    /// <summary>
    /// SkillCtl を取得（このプロパティは、小数スキルも大型スキルも、取得結果は変わらない動きとなっている）
    /// </summary>
    public SkillController SkillCtl
    {
        get
        {
            // Built lazily: the first read calls the virtual SetCurrentSkillController, which does
            // nothing here. skillCtl therefore stays null unless an override assigns it.
            if (skillCtl == null)
            {
                SetCurrentSkillController();
            }
            return skillCtl;
        }
    }

    /// <summary>
    /// 設定したスキルから SkillController を決定・設定する
    /// </summary>
    protected virtual void SetCurrentSkillController()
    {
        // 実装無し。
    }

    public SkillKind SKind
    {
        get
        {
            // Priority is the awaken skill first, then the auto-skill controller's model, then the
            // unit's current skill. A missing auto-skill controller or master record yields Atk.
            if (doingAwakenSkill)
            {
                return AWK_SKind;
            }

            SkillMasterModel SkillMasterModelInfo = (doingAutoSkill ? (autoSkillCtl != null ? autoSkillCtl.Model : null) : SkillController.GetSkillMasterModel(this, false, false));
            if (SkillMasterModelInfo == null)
            {
                return SkillKind.Atk;
            }
            return SkillMasterModelInfo.kind;
        }
    }

    public int SkillRange
    {
        get
        {
            // Follows the same priority as SKind, with 0 as the fallback range. An awaken skill
            // with no master record also ends at 0 through AWK_SkillRange.
            SkillMasterModel SkillMasterModelInfo = null;
            if (doingAwakenSkill == true)
            {
                return AWK_SkillRange;
            }
            else if (doingAutoSkill == true)
            {
                if (autoSkillCtl != null)
                {
                    SkillMasterModelInfo = autoSkillCtl.Model;
                }
            }
            else
            {
                SkillMasterModelInfo = SkillController.GetSkillMasterModel(this, false, false);
            }

            if (SkillMasterModelInfo == null)
            {
                return 0;
            }
            return SkillMasterModelInfo.rge;
        }
    }

    /// <summary>
    /// Returns the cached controllers as they are, without the lazy setup SkillCtl and SkillCtl2
    /// perform, so either may be null.
    /// </summary>
    public SkillController SkillCtlWithoutReset
    {
        get
        {
            return skillCtl;
        }
    }

    public SkillController SkillCtl2WithoutReset
    {
        get
        {
            return skillCtl2;
        }
    }



    /// <summary>
    /// スキル2
    /// </summary>
    public virtual int Skill2
    {
        get { return Model.CurrentSkill2; }
    }

    /// <summary>
    /// スキルタイプ2
    /// </summary>
    public SkillType SType2
    {
        get
        {
            // Same lookup as SType, but the last argument is true, which selects the second
            // skill's master record. Chain is the fallback.
            SkillMasterModel SkillMasterModelInfo = SkillController.GetSkillMasterModel(this, false, true);
            if (SkillMasterModelInfo == null)
            {
                return SkillType.Chain;
            }
            return SkillMasterModelInfo.type;
        }
    }

    /// <summary>
    /// SkillCtl
    /// </summary>
    public SkillController SkillCtl2
    {
        get
        {
            // Same lazy pattern as SkillCtl: the base SetCurrentSkillController2 is empty, so this
            // stays null unless an override assigns skillCtl2.
            if (skillCtl2 == null)
            {
                SetCurrentSkillController2();
            }
            return skillCtl2;
        }
    }

    /// <summary>
    /// 設定したスキルから SkillController を決定・設定する
    /// </summary>
    protected virtual void SetCurrentSkillController2()
    {
        // 実装無し。
    }

    public SkillKind SKind2
    {
        get
        {
            if (doingAwakenSkill)
            {
                return AWK_SKind2;
            }

            // During an auto skill this reads autoSkillCtl2, which SetAutoSkill sets to null.
            // After SetAutoSkill it therefore yields Atk while doingAutoSkill is set.
            SkillMasterModel SkillMasterModelInfo = (doingAutoSkill ? (autoSkillCtl2 != null ? autoSkillCtl2.Model : null) : SkillController.GetSkillMasterModel(this, false, true));
            if (SkillMasterModelInfo == null)
            {
                return SkillKind.Atk;
            }
            return SkillMasterModelInfo.kind;
        }
    }

    public int SkillRange2
    {
        get
        {
            if (doingAwakenSkill)
            {
                return AWK_SkillRange2;
            }

            // For the same reason, the second skill's range is 0 during an auto skill set up by
            // SetAutoSkill.
            SkillMasterModel SkillMasterModelInfo = (doingAutoSkill ? (autoSkillCtl2 != null ? autoSkillCtl2.Model : null) : SkillController.GetSkillMasterModel(this, false, true));
            if (SkillMasterModelInfo == null)
            {
                return 0;
            }
            return SkillMasterModelInfo.rge;
        }
    }

    //　ここから覚醒スキル

    public int AwakenSkill
    {
        get { return Model.AwakenSkill1; }
    }
    public int AwakenSkill2
    {
        get { return Model.AwakenSkill2; }
    }

    /// <summary>
    /// These return the fields as they are; they are only filled by SetAwakenSkill and are null
    /// before it runs.
    /// </summary>
    public SkillController AwakenSkillCtl
    {
        get
        {
            return awakenSkillCtl;
        }
    }
    public SkillController AwakenSkillCtl2
    {
        get
        {
            return awakenSkillCtl2;
        }
    }
    public SkillType AWK_SType
    {
        get
        {
            // Awaken skills are looked up by Model.AwakenSkill1 through GetSkill, never through
            // the large-skill table, whatever the unit's size.
            SkillMasterModel SkillMasterModelInfo = MasterManager.Instance.GetSkill(Model.AwakenSkill1);
            if (SkillMasterModelInfo == null)
            {
                return SkillType.Chain;
            }
            return SkillMasterModelInfo.type;
        }
    }
    public SkillKind AWK_SKind
    {
        get
        {
            SkillMasterModel SkillMasterModelInfo = MasterManager.Instance.GetSkill(Model.AwakenSkill1);
            if (SkillMasterModelInfo == null)
            {
                return SkillKind.Atk;
            }
            return SkillMasterModelInfo.kind;
        }
    }
    public int AWK_SkillRange
    {
        get
        {
            SkillMasterModel SkillMasterModelInfo = MasterManager.Instance.GetSkill(Model.AwakenSkill1);
            if (SkillMasterModelInfo == null)
            {
                return 0;
            }
            return SkillMasterModelInfo.rge;
        }
    }
    public SkillKind AWK_SKind2
    {
        get
        {
            SkillMasterModel SkillMasterModelInfo = MasterManager.Instance.GetSkill(Model.AwakenSkill2);
            if (SkillMasterModelInfo == null)
            {
                return SkillKind.Atk;
            }
            return SkillMasterModelInfo.kind;
        }
    }
    public int AWK_SkillRange2
    {
        get
        {
            SkillMasterModel SkillMasterModelInfo = MasterManager.Instance.GetSkill(Model.AwakenSkill2);
            if (SkillMasterModelInfo == null)
            {
                return 0;
            }
            return SkillMasterModelInfo.rge;
        }
    }
    /// <summary>
    /// Spends awaken points for one awaken-skill use from the shared pool GamePlayManager.AwkPoint,
    /// indexed by the unit's side.
    /// </summary>
    private void ConsumeTPbyAwakenSkill()
    {
        int consumePt = 0;

        // A pending temporary chain cost is cleared instead of charging the pool, so that use
        // spends nothing.
        if (Model.AwakenChainSkillTempConsumePt > 0)
        {
            Model.AwakenChainSkillTempConsumePt = 0;
        }
        else
        {
            consumePt = Model.AwakenSkillConsumePt;
            // If the pool cannot cover the cost, it is set to 0, only the model's display is
            // resynced, and the counter objects are not sent AddCount. For example, pool 3 with
            // cost 5 leaves 0.
            if (GamePlayManager.Instance.AwkPoint[(int)Stand] - consumePt < 0)
            {
                GamePlayManager.Instance.AwkPoint[(int)Stand] = 0;
                Model.SyncAwakenPtDisplay();
                return;
            }
            // Normal path: pool 10 with cost 4 leaves 6, and the matching side's counter object
            // receives AddCount(-4, true) when it exists.
            GamePlayManager.Instance.AwkPoint[(int)Stand] -= consumePt;

            if (UnityUtility.isPlayer(Stand) && GamePlayManager.Instance.playerAwakenPt != null)
            {
                GamePlayManager.Instance.playerAwakenPt.AddCount(-consumePt, true);
            }
            else if (UnityUtility.isEnemy(Stand) && GamePlayManager.Instance.enemyAwakenPt != null)
            {
                GamePlayManager.Instance.enemyAwakenPt.AddCount(-consumePt, true);
            }
        }
    }
    private void SetAwakenSkill()
    {
        // Old awaken controller components are destroyed before new ones are added, so each use
        // builds fresh controllers.
        if (awakenSkillCtl != null)
        {
            GameObject.Destroy(awakenSkillCtl);
            awakenSkillCtl = null;
        }
        if (awakenSkillCtl2 != null)
        {
            GameObject.Destroy(awakenSkillCtl2);
            awakenSkillCtl2 = null;
        }

        SkillMasterModel curSkillMasterModel = MasterManager.Instance.GetSkill(Model.AwakenSkill1); //覚醒スキルだけは大型でも関係ない
        // Points are spent before JudgeTskillOk(true) runs, so the check sees the pool after
        // spending. If it fails, tskillok_effect_bootable is re-armed so the ready effect can play
        // once points suffice again.
        ConsumeTPbyAwakenSkill();
        if (false == JudgeTskillOk(true))
        {
            tskillok_effect_bootable = true;
        }
        // Model.AwakenSkill1 must resolve to a master record, because its cid is read without a
        // null check.
        awakenSkillCtl = (SkillController)gameObject.AddComponent(MasterManager.Instance.GetSkillComponentType(curSkillMasterModel.cid));
        if (awakenSkillCtl != null)
        {
            awakenSkillCtl.Build(curSkillMasterModel, UnitRoot, true, false, this, false, GameUtility.AttackType.Skill);
        }
        //▲小型スキルで使っても大型スキルで使っても、スキルの見た目は小型を使う

        //▼SkillController2 関係の初期化
        if (Model.HasAwakenSkill2())
        {
            curSkillMasterModel = MasterManager.Instance.GetSkill(Model.AwakenSkill2);
            if (curSkillMasterModel != null)
            {
                awakenSkillCtl2 = (SkillController)gameObject.AddComponent(MasterManager.Instance.GetSkillComponentType(curSkillMasterModel.cid));

                if (awakenSkillCtl2 != null)
                {
                    awakenSkillCtl2.Build(curSkillMasterModel, UnitRoot, true, true, this, true, GameUtility.AttackType.Skill);
                }
            }
        }

        //スキル使用後はチェインプラスオブジェクトをトグルする
        if (chainPlusObject != null)
        {
            // The chain-plus marker is refreshed after the controllers change, because
            // IsChainPlusReady reads awakenSkillCtl2.
            chainPlusObject.SetActive(IsChainPlusReady);
        }

        // Set last, after both controllers exist. From here on, SKind, SkillRange and their
        // second-skill forms report the awaken skill's data.
        doingAwakenSkill = true;
    }
    public void OnAwakenSkill(Action<UnitController> m)
    {
        // Setup must come first so the controllers and doingAwakenSkill are in place when OnSkill
        // runs.
        SetAwakenSkill();
        OnSkill(m);
    }



    /// <summary>
    /// ■オートスキル（開始）
    /// </summary>
    private void SetAutoSkill()
    {
        if (autoSkillCtl != null)
        {
            GameObject.Destroy(autoSkillCtl);
            autoSkillCtl = null;
        }
        //▼SkillController2 関係の初期化
        if (autoSkillCtl2 != null)
        {
            GameObject.Destroy(autoSkillCtl2);
            autoSkillCtl2 = null;
        }

        // ダメージ用オートスキルID取得。
        int skillid = buffHelper.GetValue<int>(BuffType.AutoSkill_Dmg);
        // The damage auto-skill id is read from the AutoSkill_Dmg buff. An id of 0, or one in the
        // large-skill range, returns here after the old controllers were already destroyed, and
        // doingAutoSkill is left unchanged.
        if (skillid == 0 || UnityUtility.IsLargeSkillIdRange(skillid))
        {
            return;
        }

        // Only ids outside the large range reach this lookup. The record must exist, since its cid
        // is read directly.
        SkillMasterModel curSkillMasterModel = MasterManager.Instance.GetSkill(skillid);

        autoSkillCtl = (SkillController)gameObject.AddComponent(MasterManager.Instance.GetSkillComponentType(curSkillMasterModel.cid));
        if (autoSkillCtl != null)
        {
            autoSkillCtl.Build(curSkillMasterModel, UnitRoot, false, false, this, true, GameUtility.AttackType.Skill);
        }

        // Auto skills get no second controller, which makes SKind2 and SkillRange2 fall back while
        // doingAutoSkill is set.
        autoSkillCtl2 = null;

        doingAutoSkill = true;
    }

    /// <summary>
    /// ■一旦、フラグクリア用を強制ロック
    /// </summary>
    public void LockAutoSkillFlags()
    {
        // This and ClearAutoSkillFlags only touch buffHelper when the unit has the AutoSkill_Dmg
        // buff; otherwise both do nothing.
        if (true == HasBuff(BuffType.AutoSkill_Dmg))
        {
            buffHelper.LockClearForAutoSkills();
        }
    }

    /// <summary>
    /// ■フラグクリア用を通常モードに戻す
    /// </summary>
    public void ClearAutoSkillFlags()
    {
        if (true == HasBuff(BuffType.AutoSkill_Dmg))
        {
            buffHelper.FlagClearForAutoSkills();
        }
    }

    /// <summary>
    /// ■オートスキル（終了）
    /// </summary>
    /// <param name="m"></param>
    public void OnAutoSkill(Action<UnitController> m)
    {
        // OnSkill is called even when SetAutoSkill returned early without building a controller.
        SetAutoSkill();
        OnSkill(m);
    }

    /// <summary>
    /// オートスキルの増減判定用フラグ管理（出現ターンをカウント）
    /// </summary>
    private void PopAutoSkillBuffIcon()
    {
        // buffIconArray may be null or hold null entries. Each remaining icon that has a
        // UnitStatusIconController starts its AutoSkill pop.
        if (buffIconArray == null)
        {
            return;
        }

        for (int i = 0; i < buffIconArray.Count; i++)
        {
            GameObject Obj = buffIconArray[i];
            if (Obj == null)
            {
                continue;
            }

            UnitStatusIconController IconController = Obj.GetComponent<UnitStatusIconController>();
            if (IconController != null)
            {
                IconController.StartPop(BuffTypeOnlyIcon.AutoSkill);
            }
        }
    }


    /// <summary>
    /// オートスキルの増減判定用フラグ管理（ターン処理）
    /// </summary>
    public void UpdateAutoSkillBuffTurn()
    {
        if (true == CanFireAutoSkill)
        {
            // ターン加算
            buffHelper.IncOpt(BuffType.AutoSkill_Dmg);

            // The buff's Opt2 value picks the probability table row. Its Opt value minus 1 picks
            // the column.
            int buffLv = buffHelper.GetOpt2<int>(BuffType.AutoSkill_Dmg);
            int buffTurn = buffHelper.GetOpt<int>(BuffType.AutoSkill_Dmg) - 1; // ※SetOpt したときの +1 のため、ここで -1 調整しておく。

            // インデックスオーバー対応。
            if (buffLv < 0 || buffLv >= probTbl_UpdateAutoSkillBuffTurn.GetLength(0))
            {
                // A row outside the table skips the removal roll this turn, and the buff stays
                // attached.
                return; // 異常事態なので、以下スルー
            }
            // Turns past the last column clamp to it, so the last column's chance applies from
            // then on. With 5 columns, turn 7 uses column 4.
            if (buffTurn >= probTbl_UpdateAutoSkillBuffTurn.GetLength(1))
            {
                buffTurn = probTbl_UpdateAutoSkillBuffTurn.GetLength(1) - 1;
            }
            if (buffTurn < 0)
            {
                return; // 異常事態なので、以下スルー
            }

            // rand is 0-99, so prob 30 removes the buff when rand is 0-29, a 30 percent chance.
            // Prob 0 never removes it and prob 100 always does.
            int prob = probTbl_UpdateAutoSkillBuffTurn[buffLv, buffTurn];
            int rand = Mathfx.Range(Mathfx.Rkey.Skill, 0, 100); // 0～99

            if (rand < prob)
            {
                // The icons are refreshed right after detaching so the removed buff no longer
                // shows.
                buffHelper.Detach(BuffType.AutoSkill_Dmg);
                RefreshBuffIcon();
            }
        }
    }


    /// <summary>
    /// スキルポイント
    /// </summary>
    public int SkillTurn
    {
        get { return Model.SkillTurn; }
    }

    public int SkillPoint
    {
        get
        {
            return Model.SkillPoint;
        }
        set
        {
            // tmp keeps the previous points, so the transition to 0 can be detected after the
            // clamp.
            int tmp = Model.SkillPoint;

            // Normal-size units read their skill through GetSkill and other sizes through
            // GetLargeSkill. With no record, the write is ignored entirely.
            SkillMasterModel curSkillMasterModel = (UnityUtility.isNormal(Model.Size)) ? MasterManager.Instance.GetSkill(Model.Skill) : MasterManager.Instance.GetLargeSkill(Model.Skill);

            if (curSkillMasterModel != null)
            {
                // Writes are also ignored once a use limit exists and SkillUseCount has reached
                // it. A useLimit of 0 or below means unlimited.
                if (curSkillMasterModel.useLimit <= 0 || Model.SkillUseCount < curSkillMasterModel.useLimit)
                {
                    // The stored value is clamped to 0..99, so 120 stores 99 and -3 stores 0.
                    if (value > 99)
                    {
                        Model.SkillPoint = 99;
                    }
                    else if (value < 0)
                    {
                        Model.SkillPoint = 0;
                    }
                    else
                    {
                        Model.SkillPoint = value;
                    }

                    // The ready effect plays only on a change from a positive value to 0 while not
                    // charging, and for enemies only when IsEnemyUseSkill is true. Writing 0 when
                    // the value is already 0 plays nothing.
                    if (SkillCharging == false &&
                        Model.SkillPoint == 0    &&
                        tmp > 0)
                    {
                        if (GamePlayManager.Instance.IsEnemyUseSkill == true ||
                            UnityUtility.isPlayer(Stand)                    == true)
                        {
                            StartCoroutine(PlaySkillOkEffect(skillOkDelayTime));
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns whether the awaken skill is usable now. The unit must be alive, not a grave and
    /// awakened, and must have a nonzero AwakenSkill with a master record, a positive cost no
    /// larger than its side's m_count, and a passed count-limit check. Unless skipFlagAccess is
    /// true, success plays the ready effect once and disarms tskillok_effect_bootable, and failure
    /// re-arms it. The effect therefore repeats only after a period of unavailability.
    /// </summary>
    private bool JudgeTskillOk(bool skipFlagAccess = false)
    {
        bool result = false;

        if (Dead == false &&
            Grave == false &&
            Model.IsAwaken)
        {
            if (AwakenSkill != 0)
            {
                AwakenPtController apt = UnityUtility.isPlayer(Stand) ? GamePlayManager.Instance.playerAwakenPt : GamePlayManager.Instance.enemyAwakenPt;
                if (apt != null)
                {
                    int reqMax = Model.AwakenSkillConsumePt;

                    SkillMasterModel skillMasterModelInfo = MasterManager.Instance.GetSkill(AwakenSkill);
                    // Skills without a count limit pass this part without calling
                    // CanCountLimitSkill.
                    bool countLimitJudge = (skillMasterModelInfo != null && HasCountLimitSkill(skillMasterModelInfo)) ? CanCountLimitSkill(skillMasterModelInfo, true) : true;

                    // With cost 5, m_count 4 fails and m_count 5 passes. A cost of 0 always fails,
                    // because reqMax must be positive.
                    if (skillMasterModelInfo != null && reqMax > 0 && reqMax <= apt.m_count && countLimitJudge)
                    {
                        if (skipFlagAccess == false)
                        {
                            if (tskillok_effect_bootable)
                            {
                                StartCoroutine(PlayTSkillOkEffect(tskillok_delaytime));
                            }
                            tskillok_effect_bootable = false;
                        }
                        result = true;
                    }
                }
            }
        }

        if (result == false)
        {
            if (skipFlagAccess == false)
            {
                tskillok_effect_bootable = true;
            }
        }

        return result;
    }

    private IEnumerator PlaySkillOkEffect(float delayTime)
    {
        // Adds this delay plus 0.5 seconds to tskillok_delaytime. A TSkill-ready effect started
        // while this one waits is delayed past this text, and the value returns to 0 once the text
        // is shown.
        tskillok_delaytime += delayTime + 0.5f;
        yield return new WaitForSeconds(delayTime);

        GameObject textObj = GameFactory.Instance.CreateGameText(GameText.CollectSkill);
        SetText(textObj, Vector2.zero, 0, layer1);
        CollectSkillController collectText = textObj.GetComponent<CollectSkillController>();
        collectText.Show();

        tskillok_delaytime = 0;
    }

    private IEnumerator PlayTSkillOkEffect(float delayTime)
    {
        yield return new WaitForSeconds(delayTime);

        GameObject textObj = GameFactory.Instance.CreateGameText(GameText.CollectTSkill);
        SetText(textObj, Vector2.zero, 0, layer1);
        CollectSkillController collectText = textObj.GetComponent<CollectSkillController>();
        collectText.Show();

        // Resetting to 0 clears any delay built up by PlaySkillOkEffect or set by DoRevive.
        tskillok_delaytime = 0;
    }

    private void PlayAwakenOKWithCheck()
    {
        // Plays once per arming: doNotPlayEffectAwakenOkYet is cleared here and must be set true
        // again before the effect can replay.
        if (true == doNotPlayEffectAwakenOkYet && true == canAwakenTrans)
        {
            doNotPlayEffectAwakenOkYet = false;
            StartCoroutine(PlayAwakenOkEffect(awakenOkDelayTime));
        }
    }

    private IEnumerator PlayAwakenOkEffect(float delayTime)
    {
        yield return new WaitForSeconds(delayTime);

        PlayEffect(GameFactory.Instance.CreateEffect(GameEffect.AwakenOk), Vector2.zero, 0, layer5);

        GameObject textObj = GameFactory.Instance.CreateGameText(GameText.AwakenOk);
        SetText(textObj, Vector2.zero, 0, layer1);
        CollectSkillController collectText = textObj.GetComponent<CollectSkillController>();
        collectText.Show();
    }

    public int SkillReady
    {
        get { return Model.SkillReady; }
        set
        {
            // Writing the same value returns early, so the icon animation does not restart for an
            // unchanged count.
            if (Model.SkillReady == value) return;

            Model.SkillReady = value;
            if (value == 0)
            {
                skillReadyObject.SetActive(false);
            }
            else
            {
                skillReadyObject.SetActive(true);
                // The sprite is chosen by a name built from the count, and the icon animation
                // timer restarts from 0.
                skillReadySprite.spriteId = skillReadySprite.GetSpriteIdByName("ico_skill0" + UnityUtility.NumString(value));
                skillReadyIconAnimationTimer = 0f;
                isSkillReadyIconAnimation = true;
            }

            //スキル発動準備完了後はチェインプラスオブジェクトをトグルする
            if (chainPlusObject != null)
            {
                // The chain-plus marker depends on SkillReady, so it is refreshed on every change,
                // including a change to 0.
                chainPlusObject.SetActive(IsChainPlusReady);
            }
        }
    }

    public bool SkillReadyIsAwaken
    {
        get { return Model.SkillReadyIsAwaken; }
        set { Model.SkillReadyIsAwaken = value; }
    }

    public bool IsChainPlusReady
    {
        get
        {
            // When the ready count belongs to an awaken skill, the threshold comes from
            // awakenSkillCtl2, or from AwakenSkill2's master record if that controller is null.
            // Otherwise skillCtl2 is used. A threshold of 3 is met with SkillReady 4 but not with
            // SkillReady 2.
            if (Model.SkillReady > 0 && SkillReadyIsAwaken)  //覚醒スキルの数値で判断
            {
                if (awakenSkillCtl2 != null)
                {
                    return awakenSkillCtl2.IsChainPlus && awakenSkillCtl2.ChainPlus <= Model.SkillReady;
                }
                else
                {
                    SkillMasterModel chk1 = MasterManager.Instance.GetSkill(AwakenSkill2);
                    return (chk1 != null && chk1.chainPlus > 0 && chk1.chainPlus <= Model.SkillReady);
                }
            }
            else if (skillCtl2 != null && Model.SkillReady > 0)//通常スキルの数値で判断
            {
                return skillCtl2.IsChainPlus && skillCtl2.ChainPlus <= Model.SkillReady;
            }
            // Also false when SkillReady is 0, or when neither awaken readiness nor a second
            // normal controller applies.
            return false;
        }
    }

    /// <summary>
    /// ドロップコイン
    /// </summary>
    private int UnitCoin
    {
        // Coin and experience scale with level, so CoinUp 5 at Lv 10 reads as 50. The setters
        // store the per-level rate, so reading back does not return the written value.
        get { return Model.CoinUp * Model.Lv; }
        set { Model.CoinUp = value; }
    }

    /// <summary>
    /// 獲得経験値
    /// </summary>
    private int UnitExp
    {
        get { return Model.ExpUp * Model.Lv; }
        set { Model.ExpUp = value; }
    }

    /// <summary>
    /// 戦闘不能状態である
    /// </summary>
    public bool Dead
    {
        get { return Model.Dead; }

        private set
        {
            // Writes that do not change the value are ignored, so the death and revive side
            // effects run once per transition.
            if (Model.Dead == value)
            {
                return;
            }


            // In the tutorial, a lethal write on a unit without revive goes to whenDead when that
            // callback is set, and Model.Dead stays false.
            if (GameManager.Instance.IsPlayTutorial && value && !HasRevive)
            {
                if (null != whenDead)
                {
                    //  死亡直前だった
                    whenDead(this);
                    return;
                }
            }


            Model.Dead = value;

            if (Model.Dead)
            {
                // Entering death collects drops, arms readyDeadAction and clears the semaphore and
                // hit-move state. Leaving death only disarms readyDeadAction.
                DeadGetItem();
                readyDeadAction = true;
                skillSemapho = 0;
                IsHitMove = false;
            }
            else
            {
                readyDeadAction = false;
            }
        }
    }

    /// <summary>
    /// 死亡経過ターンを加算
    /// </summary>
    public void AddDeadTurn()
    {
        Model.AddDeadTurn();
    }

    /// <summary>
    /// 戦闘不能キャラを別勢力で蘇生させる
    /// </summary>
    public void DoRevive(GameUtility.UnitStand _stand, bool isBuffReviveEnabled, bool isResumeRutin = false)
    {
        // Without buff revive, HasReviveFS is checked before HasReviveLS, so at most one countdown
        // call is made.
        if (false == isBuffReviveEnabled)
        {
            if (true == HasReviveFS)
            {
                RevivalCountDown(true);
            }
            else if (true == HasReviveLS)
            {
                RevivalCountDown(false);
            }
        }
        // Reviving on the unit's own side writes 0, and reviving for any other side writes 2.
        if (Stand == _stand)
        {
            TurnSequence = 0;
        }
        else
        {
            TurnSequence = 2;
        }

        // All buff bits are detached before the ability barrier is applied and the revive is
        // shown.
        DetachBuff(BuffBitFlagHelper.AllBitsArray);
        SetAbilityBarrier(true);
        ShowRevive(isResumeRutin);

        if (AwkCtrl != null)
        {
            AwkCtrl.Revive(AwakenBase.CALL_TIMING.END_REVIVE);
        }

        // The 0.5 second delay makes a TSkill-ready effect started by the check below play after
        // the revive begins.
        tskillok_delaytime = 0.5f;
        JudgeTskillOk();
        PlayAwakenOKWithCheck();
    }

    /// <summary>
    /// 戦闘不能状態に遷移させる
    /// </summary>
    public void DoDead(bool isDeadEvent = false)
    {
        // Multi-HP units only die when no HP bars remain and no last-bar skill is pending, unless
        // isDeadEvent forces it. For example, MultiHpNum 1 returns without any change.
        if (IsMultiHp)
        {
            if (MultiHpNum > 0 || (MultiHpNum == 0 && HasMultiHpLastSkill))
            {
                if (isDeadEvent == false)
                {
                    return;
                }
            }
        }

        // The Dead setter collects drops and resets action state before the grave and counter
        // updates below.
        Dead = true;

        ResetStompChkFlg();

        Model.SetLastIndex(Col, Row);

        Model.DeadTurn = 0;
        HideStrongIcon();

        // Only a unit that is not already a grave is updated here. With revive available and no
        // dead event it becomes a grave; otherwise DeadCount rises unless the death counts as an
        // escape.
        if (Grave == false)
        {
            if (isDeadEvent == false &&
                HasRevive == true)
            {
                Grave = true;
            }
            else
            {
                if (Model.DeadToEscape == false)
                {
                    Model.DeadCount++;
                }
            }
        }

        UnsetCharge(false);
        SetSkill();

        if (unitRoot != null && unitRoot.GameMain != null)
        {
            // Any skill this unit had in progress is cancelled, and the range display is hidden
            // only if a skill was active.
            bool isSkillActive = unitRoot.GameMain.CancelSkill(Uid, false);
            if (isSkillActive)
            {
                unitRoot.GameMain.HideSkillRange();
            }
        }

        if (hpGauge)
        {
            hpGauge.HpTxtCtrl.Show(false);
        }

        DoDeadSharedRutin();

        KnockBackIgnoreFlg = false;
        fieldRoot.UpdateLavaDamageUid();
        // In coop fortress mode, the death of the large enemy whose Id matches FortressBossMid
        // marks the fortress boss as dead.
        if (GamePlayManager.Instance.IsCoopFortress &&
            true == UnityUtility.isEnemy(Stand) && UnityUtility.isLarge(Size) &&
            Id == (int)GamePlayManager.Instance.FortressBossMid)
        {
            GamePlayManager.Instance.IsFortressBossDead = true;
        }

        Model.AwkSkillPillarLv = 0;


    }

    /// <summary>
    /// Cleanup shared by death paths: resets the hades counts, then notifies the awaken controller
    /// with END_DEAD when one exists.
    /// </summary>
    private void DoDeadSharedRutin()
    {
        Model.ResetHadesCounts();

        if (AwkCtrl != null)
        {
            AwkCtrl.Dead(AwakenBase.CALL_TIMING.END_DEAD);
        }
    }

    /// <summary>
    /// 墓の上に墓石を乗せる
    /// </summary>
    public void OnGrave(bool soon)
    {
        // Does nothing without graveController. graveObject is activated only when it is present,
        // before setup and show.
        if (graveController != null)
        {
            if (graveObject != null)
            {
                UnityUtility.Active(graveObject);
            }
            graveController.Setup(Stand);
            graveController.Show(soon);
        }
    }

    public bool IsOnGrave
    {
        get
        {
            // True only when the unit is dead, marked as a grave, and the grave controller reports
            // the stone as shown.
            return Dead && Grave && null != graveController && graveController.IsShown;
        }
    }

    /// <summary>
    /// 戦闘不能状態後に墓になったことを覚えておくフラグ
    /// </summary>
    public bool Grave
    {
        get { return Model.Grave; }
        set
        {
            Model.Grave = value;
        }
    }

    public void BreakDown(float delay)
    {
        // MonoBehaviour.Invoke calls the method by its string name after delay seconds, so
        // renaming SetDead breaks this without a compile error.
        Invoke("SetDead", delay);
    }

    /// <summary>
    /// ドロップアイテムを取得する
    /// </summary>
    private void DeadGetItem()
    {
        // 通常敵ならドロップアイテムの処理をする
        if (GamePlayManager.IsDungeon == false
           || UnityUtility.isEnemy(Stand) == false
           || HasBuff(BuffType.Revive) == true
           || (UnityUtility.isLarge(Size) && Model.HasTransformUid && Model.IsLivingTransform == false))
        {
            // Drops are skipped outside dungeons, for non-enemies, for units with a Revive buff,
            // and for large transformed units whose transform is no longer living. That last case
            // also deletes the model's pending drop item.
            if ((UnityUtility.isLarge(Size) && Model.HasTransformUid && Model.IsLivingTransform == false))
            {
                Model.DropItemDelete();
            }

            return; // キャラのドロップアイテム判定は、通常キャラのみ。以下スルー。
        }

        // 獲得経験値の計上
        if (UnitExp > 0)
        {
            GamePlayManager.Instance.AddTotalExp(UnitExp);
        }

        // 獲得コインの計上
        if (UnitCoin > 0)
        {
            GamePlayManager.Instance.AddUnitCoin(UnitCoin);
        }

        // ドロップアイテムの計上
        if (Model.HasAward())
        {
            // Pawn drops map to a pawn index by their offset from Pawn01, so Pawn03 gives index 2.
            // The first badge id is passed when the model has one, and 0 otherwise.
            GameUtility.DropItem drop = GetDropItem();
            switch (drop)
            {
                case GameUtility.DropItem.Coin:
                    GamePlayManager.Instance.AddTreasureCoin(Model.ANum);
                    break;
                case GameUtility.DropItem.Ticket:
                    GamePlayManager.Instance.AddTotalTicket(Model.ANum);
                    break;

                case GameUtility.DropItem.Pawn01:
                case GameUtility.DropItem.Pawn02:
                case GameUtility.DropItem.Pawn03:
                case GameUtility.DropItem.Pawn04:
                    //coopコイン
                    GamePlayManager.Instance.AddPawn((int)drop - (int)GameUtility.DropItem.Pawn01, Model.HasABadge ? Model.ABadges[0].id : 0);
                    break;
                default:
                    // 設定なし
                    break;
            }
        }
    }


    public static GameUtility.DropItem NumberOfAddPawnToEnum(int number)
    {
        // Reverses that offset, so 0 gives Pawn01 and 3 gives Pawn04. The number is not
        // range-checked.
        return (GameUtility.DropItem)(number + (int)GameUtility.DropItem.Pawn01);
    }

    public FieldItemUnitController FieldItem
    {
        get { return Model.FieldItem; }
        set { Model.FieldItem = value; }
    }

    /// <summary>
    /// コンボ
    /// </summary>
    public void SetComboCount(int count, bool isCombo, int buffCombo)
    {
        // isCombo is stored directly, while both counts go through setters that ignore unchanged
        // values.
        this.isCombo = isCombo;
        ComboCount = count;
        BuffComboCount = buffCombo;
    }

    private int ComboCount
    {
        get { return comboCount; }
        set
        {
            if (comboCount == value)
            {
                return;
            }

            comboCount = value;

            // A negative count is stored as 0, so -2 becomes 0.
            if (comboCount < 0)
            {
                comboCount = 0;
            }
        }
    }
    private int BuffComboCount
    {
        get { return buffComboCount; }
        set
        {
            if (buffComboCount == value)
            {
                return;
            }

            buffComboCount = value;

            if (buffComboCount < 0)
            {
                buffComboCount = 0;
            }
        }
    }

    public float HideComboCount(bool animated)
    {
        // Returns the hide animation's length so callers can wait for it. Without animation, or
        // with no combo, the count is cleared and 0 is returned.
        if (animated && ComboCount > 0)
        {
            targetIcon.StartHide();
            ComboCount = 0;
            return targetIcon.HideAnimtationTime;
        }

        ComboCount = 0;
        return 0;
    }

    public void SetComboAction(int count, int buffCombo, bool isPlus)
    {
        targetIcon.SetComboAction(count, buffCombo, isPlus, Size);
    }

    /// <summary>
    /// 基本位置
    /// </summary>
    public Vector3 DefaultPosition
    {
        get
        {
            return defaultPosition;
        }

        set
        {
            // Setting also moves the transform immediately, so defaultPosition and the shown
            // position stay in step.
            gameObject.transform.localPosition = value;
            defaultPosition = value;
        }
    }

    /// <summary>
    /// 移動中
    /// </summary>
    public bool Moving
    {
        get
        {
            return moving;
        }

        set
        {
            moving = value;

            // Attack arrows scale to 1.2 while moving and return to 1.0 when the unit stops.
            if (moving)
            {
                SetAttackArrowScale(1.2f);
            }
            else
            {
                SetAttackArrowScale(1.0f);
            }
        }
    }

    /// <summary>
    /// ワールドポジション
    /// </summary>
    public Vector3 WorldPosition
    {
        get
        {
            return Root.transform.position;
        }
    }

    /// <summary>
    /// ユニットスプライトアニメーション
    /// </summary>
    public AnimationController UnitSpriteAnimation
    {
        get
        {
            return unitSpriteAnimation;
        }
    }

    /// <summary>
    /// コンボ数
    /// </summary>
    private int ComboNum
    {
        // The total combo is the sum of the normal, plus and buff combo totals.
        get { return totalComboNum + totalPlusComboNum + totalBuffComboNum; }
    }

    /// <summary>
    /// 強打発動率
    /// </summary>
    private double TrampleRate
    {
        get
        {
            // The strongest owned ability wins: TrampleUp2 gives 0.9, TrampleUp or
            // TrampleKillerBonus gives 0.7, and otherwise the rate is 0.5.
            if (HasAbility((int)GameUtility.Abilitys.TrampleUp2))
            {
                return 0.9f;
            }
            else if (HasAbility((int)GameUtility.Abilitys.TrampleUp) || HasAbility((int)GameUtility.Abilitys.TrampleKillerBonus))
            {
                return 0.7f;
            }

            return 0.5;
        }
    }

    /// <summary>
    /// 回避アップ確率
    /// </summary>
    private int DodgeUpRate
    {
        get
        {
            int result = 0;

            // The highest owned tier wins, giving 30, 20 or 10, and 0 with none of these
            // abilities.
            if (HasAbility((int)GameUtility.Abilitys.DodgeUp3) || HasAbility((int)GameUtility.Abilitys.DodgeUp_H3))
            {
                result = 30;
            }
            else if (HasAbility((int)GameUtility.Abilitys.DodgeUp2) || HasAbility((int)GameUtility.Abilitys.DodgeUp_H2) || HasAbility((int)GameUtility.Abilitys.BodyDodgeUp))
            {
                result = 20;
            }
            else if (HasAbility((int)GameUtility.Abilitys.DodgeUp) || HasAbility((int)GameUtility.Abilitys.DodgeUp_H))
            {
                result = 10;
            }

            return result;
        }
    }

    /// <summary>
    /// 自分にかかったのろいダメージを反撃する確率
    /// </summary>
    public int CurseCounterHitRate
    {
        get
        {
            // Checked in priority order, CurseHardUp gives 35, CurseUp 25 and CurseClock 15, and 0
            // with none of them.
            if (HasAbility((int)GameUtility.Abilitys.CurseHardUp))
            {
                return 35;
            }
            else if (HasAbility((int)GameUtility.Abilitys.CurseUp))
            {
                return 25;
            }
            else if (HasAbility((int)GameUtility.Abilitys.CurseClock))
            {
                return 15;
            }

            return 0;
        }
    }
}
