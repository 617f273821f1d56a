/*
 * Sets up and shows a battle unit on the field and tracks when it is busy or may start dying.
 * Awake caches the child components that Build and the rest of the file use, so it has to run
 * before Build. Build takes a GameUnitModel, then creates the sprite, the helpers, the HP gauge
 * and the skill controllers and restores grave, charging, barrier, hyper-regist and awaken state
 * from that model. Show then plays or skips the entrance, and ShowFinish settles the final
 * position. The bit flags in isAnimation, the queues and the gauge state feed Playing and
 * OkDoDeading, which gate turn flow and death.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class UnitController : FactoryProductController, IFriendBuff, ISkillHandler, IAnimationReceiver
{
    /// <summary>
    /// Picks the highest level first, so a unit holding Lv3 and a lower level gets the Lv3 master
    /// probability. Returns 0 when it has no level of the ability.
    /// </summary>
    private int SkillTurnStopCounterHitRate
    {
        get
        {
            if (HasAbility(Ability.SkillTurnStopAttack3))
            {
                return MasterManager.Instance.SkillTurnStopCntrProbLv3;
            }
            if (HasAbility(Ability.SkillTurnStopAttack2))
            {
                return MasterManager.Instance.SkillTurnStopCntrProbLv2;
            }
            if (HasAbility(Ability.SkillTurnStopAttack1))
            {
                return MasterManager.Instance.SkillTurnStopCntrProbLv1;
            }
            return 0;
        }
    }

    /// <summary>
    /// Checks Lv3, then Lv2, then Lv1, and returns the first matching master probability. Returns 0
    /// when the unit has no sleep-attack level.
    /// </summary>
    private int SleepCounterHitRate
    {
        get
        {
            if (HasAbility(Ability.SleepAttack3))
            {
                return MasterManager.Instance.SleepCntrProbLv3;
            }
            if (HasAbility(Ability.SleepAttack2))
            {
                return MasterManager.Instance.SleepCntrProbLv2;
            }
            if (HasAbility(Ability.SleepAttack1))
            {
                return MasterManager.Instance.SleepCntrProbLv1;
            }
            return 0;
        }
    }

    /// <summary>
    /// Checks the levels in the order Lv1, Lv2, Lv3 and returns the master probability of the first
    /// one the unit has. Returns 0 when none match.
    /// </summary>
    private int HpRcvLimitDownCounterHitRate
    {
        get
        {
            if (HasAbility(Ability.HpRcvLimitDownCounter1))
            {
                return MasterManager.Instance.HpRcvLimitDownCntrProbLv1;
            }
            if (HasAbility(Ability.HpRcvLimitDownCounter2))
            {
                return MasterManager.Instance.HpRcvLimitDownCntrProbLv2;
            }
            if (HasAbility(Ability.HpRcvLimitDownCounter3))
            {
                return MasterManager.Instance.HpRcvLimitDownCntrProbLv3;
            }
            return 0;
        }
    }

    /// <summary>
    /// While this is true, OkDoDeading stays false, so a unit that is dead still waits for the
    /// incoming homing attack before its death sequence starts.
    /// </summary>
    public bool ReceivingHomingAttack
    {
        get
        {
            return this.receivingHomingAttack;
        }
        set
        {
            this.receivingHomingAttack = value;
        }
    }

    /// <summary>
    /// This is an int, not a flag: OkDoDeading blocks death only while it equals exactly 1, so 0, 2
    /// or any other value lets death proceed.
    /// </summary>
    public int ReceivingCo017kAttack
    {
        get
        {
            return this.receivingCo017kAttack;
        }
        set
        {
            this.receivingCo017kAttack = value;
        }
    }

    public bool ReceivingCo015n2Attack
    {
        get
        {
            return this.receivingCo015n2Attack;
        }
        set
        {
            this.receivingCo015n2Attack = value;
        }
    }

    public bool ReceivingCo0020r1Attack
    {
        get
        {
            return this.receivingCo0020r1Attack;
        }
        set
        {
            this.receivingCo0020r1Attack = value;
        }
    }

    /// <summary>
    /// True while anything visible or queued is still running on this unit: the message animation,
    /// any isAnimation bit, action movement, the grave animation, queued attacks or received hits,
    /// the ready animation, a pending dead action, the HP gauge tween or a trample attack. hpGauge
    /// and receiveQue are read without null checks, so this must not be read before Build has
    /// created the gauge.
    /// </summary>
    public bool Playing
    {
        get
        {
            return (this.msgCtl != null && this.msgCtl.isAnimation) || this.isAnimation > 0 || this.ActionMoving || (this.graveController != null && this.graveController.IsAnimation) || (this.attackQue != null && this.attackQue.Count > 0) || this.isReadyAnimation || this.readyDeadAction || this.hpGauge.IsDoing || this.receiveQue.Count > 0 || this.doTrampleAttack;
        }
    }

    /// <summary>
    /// The death sequence may start only when the unit is dead and idle: no animation bits, no
    /// movement, no gauge tween and no queued hits. None of the special incoming-attack flags may
    /// be set, and the field root must report IsSkillCo013khEnd as true.
    /// </summary>
    private bool OkDoDeading
    {
        get
        {
            return this.Dead && this.isAnimation < 1 && !this.ActionMoving && !this.isReadyAnimation && !this.hpGauge.IsDoing && !this.isStopDeadAnimation && this.receiveQue.Count == 0 && !this.ReceivingHomingAttack && this.ReceivingCo017kAttack != 1 && !this.receivingCo015n2Attack && !this.ReceivingCo0020r1Attack && this.fieldRoot.IsSkillCo013khEnd();
        }
    }

    /// <summary>
    /// isAnimation is a bit mask, and this tests only the dead-animation bit, so other running
    /// animations do not affect the result.
    /// </summary>
    public bool IsDeadAnimation
    {
        get
        {
            return (this.isAnimation & isDeadAnimation) > 0;
        }
    }

    private float AttackAnimationTime
    {
        get
        {
            if (UnityUtility.isLarge(this.Size))
            {
                return 0.22f;
            }
            return 0.22f;
        }
    }

    private float AttackMoveLength
    {
        get
        {
            if (UnityUtility.isLarge(this.Size))
            {
                return 50f;
            }
            return 50f;
        }
    }

    /// <summary>
    /// Units with a transform uid always take 2 seconds. Other units take 0.6 seconds at normal
    /// size and 2 seconds at any other size.
    /// </summary>
    public float DeadAnimationTime
    {
        get
        {
            if (this.model.HasTransformUid)
            {
                return 2f;
            }
            return UnityUtility.isNormal(this.Size) ? 0.6f : 2f;
        }
    }

    public float ReviveAnimationTime
    {
        get
        {
            return 0.8f;
        }
    }

    /// <summary>
    /// Exposes the stacks directly, so callers push and pop counter text entries on the same
    /// instances this controller holds.
    /// </summary>
    public Stack CounterTextStack
    {
        get
        {
            return this.counterTextStack;
        }
    }

    public Stack ComboCounterTextStack
    {
        get
        {
            return this.comboCounterTextStack;
        }
    }

    /// <summary>
    /// Clears only the per-sequence counts. The totals (totalComboNum and the others) are set
    /// separately in Build.
    /// </summary>
    public void ResetCombo()
    {
        this.comboNum = 0;
        this.comboNumWithAvoided = 0;
    }

    /// <summary>
    /// Creates the effect only when none exists, so repeated calls keep a single instance. It is
    /// placed at the centre effect root, offset one unit along negative z.
    /// </summary>
    private void ShowChargingEffect()
    {
        if (this.effCharging == null)
        {
            this.effCharging = GameFactory.Instance.CreateEffect(GameEffect.Charging);
            this.effCharging.transform.parent = this.CenterEffectRoot.transform;
            this.effCharging.transform.localPosition = new Vector3(0f, 0f, -1f);
        }
    }

    /// <summary>
    /// Nulls the reference after returning the effect to the factory, so a later ShowChargingEffect
    /// creates a fresh one.
    /// </summary>
    private void HideChargingEffect()
    {
        if (this.effCharging != null)
        {
            GameFactory.Instance.DestroyEffect(this.effCharging);
            this.effCharging = null;
        }
    }

    /// <summary>
    /// The delay grows linearly with the attack index. For example, cnt 3 with _atkDelayTime 0.1
    /// gives 0.3 seconds.
    /// </summary>
    private float AtkDelayTime(int cnt)
    {
        return cnt * this._atkDelayTime;
    }

    /// <summary>
    /// Caches component references once per object. skillReadyObject, targetIconObject, abilityObj
    /// and HpRoot must be assigned, because they are dereferenced directly. The iron-wall, grave
    /// and field-item objects are optional, and their controllers stay null when the object is
    /// unassigned.
    /// </summary>
    private void Awake()
    {
        this.skillReadySprite = this.skillReadyObject.GetComponentInChildren<tk2dCustomSprite>();
        this.targetIcon = this.targetIconObject.GetComponent<TargetIconController>();
        this.abilityIcons = this.abilityObj.GetComponent<UnitAbilityController>();
        this.typeIcon = this.HpRoot.GetComponent<TypeIconController>();
        this.msgCtl = base.gameObject.GetComponentInChildren<UnitMsgController>();
        if (this.objIronWallTop1 != null)
        {
            this.ironWallTop1 = this.objIronWallTop1.GetComponent<IronWallController>();
        }
        if (this.objIronWallTop2 != null)
        {
            this.ironWallTop2 = this.objIronWallTop2.GetComponent<IronWallController>();
        }
        if (this.objIronWallLeft1 != null)
        {
            this.ironWallLeft1 = this.objIronWallLeft1.GetComponent<IronWallController>();
        }
        if (this.objIronWallLeft2 != null)
        {
            this.ironWallLeft2 = this.objIronWallLeft2.GetComponent<IronWallController>();
        }
        if (this.objIronWallRight1 != null)
        {
            this.ironWallRight1 = this.objIronWallRight1.GetComponent<IronWallController>();
        }
        if (this.objIronWallRight2 != null)
        {
            this.ironWallRight2 = this.objIronWallRight2.GetComponent<IronWallController>();
        }
        if (this.objIronWallBottom1 != null)
        {
            this.ironWallBottom1 = this.objIronWallBottom1.GetComponent<IronWallController>();
        }
        if (this.objIronWallBottom2 != null)
        {
            this.ironWallBottom2 = this.objIronWallBottom2.GetComponent<IronWallController>();
        }
        if (this.objIronWallLT != null)
        {
            this.ironWallLT = this.objIronWallLT.GetComponent<IronWallController>();
        }
        if (this.objIronWallRT != null)
        {
            this.ironWallRT = this.objIronWallRT.GetComponent<IronWallController>();
        }
        if (this.objIronWallLB != null)
        {
            this.ironWallLB = this.objIronWallLB.GetComponent<IronWallController>();
        }
        if (this.objIronWallRB != null)
        {
            this.ironWallRB = this.objIronWallRB.GetComponent<IronWallController>();
        }
        if (this.graveObject != null)
        {
            this.graveController = this.graveObject.GetComponent<UnitGraveController>();
        }
        if (this.fieldItemRoot != null)
        {
            this.fiuShowCtrl = this.fieldItemRoot.GetComponent<FieldItemUnitShowController>();
        }
    }

    /// <summary>
    /// Puts the unit sprite under SpriteRoot with an identity local transform and copies this
    /// object's layer, so the same cameras render it. SpriteRoot's local position is recorded as
    /// unitSpritePosition.
    /// </summary>
    private void SetSprite(GameObject sprite)
    {
        sprite.transform.parent = this.SpriteRoot.transform;
        sprite.transform.localPosition = Vector3.zero;
        sprite.transform.localScale = Vector3.one;
        sprite.layer = base.gameObject.layer;
        this.unitSprite = sprite;
        this.unitSpritePosition = this.SpriteRoot.transform.localPosition;
        this.unitSpriteAnimation = sprite.GetComponent<AnimationController>();
        // A player facing Dir 1 or an enemy facing Dir 0 is flipped. For example, a player with
        // Dir 0 is not flipped, and an enemy with Dir 0 is.
        if ((UnityUtility.isPlayer(this.Stand) && this.model.Dir == 1) || (UnityUtility.isEnemy(this.Stand) && this.model.Dir == 0))
        {
            this.unitSpriteAnimation.Flip = true;
        }
        else
        {
            this.unitSpriteAnimation.Flip = false;
        }
        // Units that appear after a transform, or awakened units, do not start their animation
        // automatically; their animation is stopped here.
        if (this.model.IsTrasnformAfterUnit || this.model.IsAwaken)
        {
            this.unitSpriteAnimation.PlayAutomatically = false;
            this.unitSpriteAnimation.Stop();
        }
        // Registers this controller so the animation's tags arrive in ReceiveMessage.
        this.unitSpriteAnimation.AttachReceiver(this);
    }

    /// <summary>
    /// Set to true by ReceiveMessage when the animation emits the "bit" tag. This file never sets
    /// it back to false; only the setter can clear it.
    /// </summary>
    public bool IsBitMoveStartTiming
    {
        get
        {
            return this.isBitMoveStartTiming;
        }
        set
        {
            this.isBitMoveStartTiming = value;
        }
    }

    /// <summary>
    /// Handles animation tags. "bit" is recorded whatever the attack state. Attack tags count only
    /// while the attack-animation bit is set and the state is still Wait, so a second atk tag
    /// during the same attack is ignored. Each accepted tag restarts attackAnimationTimer at 0, so
    /// later timing is measured from the tag.
    /// </summary>
    public void ReceiveMessage(AnimationController subject, string tag)
    {
        if (tag == "bit")
        {
            this.isBitMoveStartTiming = true;
        }
        if ((this.isAnimation & isAttackAnimation) < 1)
        {
            return;
        }
        if (this.attackAnimationState == UnitController.AttackAnimationState.Wait)
        {
            if (tag == "atk1")
            {
                this.attackAnimationTimer = 0f;
                this.attackAnimationState = UnitController.AttackAnimationState.Atk1;
                return;
            }
            if (tag == "atk2")
            {
                this.attackAnimationTimer = 0f;
                this.attackAnimationState = UnitController.AttackAnimationState.Atk2;
            }
        }
    }

    /// <summary>
    /// Returns pooled visuals to their factories, then nulls the references so a later Build starts
    /// clean. The HP gauge is destroyed with the same Stand and Size that were used to create it.
    /// </summary>
    public virtual void Dispose()
    {
        for (int i = 0; i < this.buffIconArray.Count; i++)
        {
            GameObject obj = this.buffIconArray[i];
            GameFactory.Instance.DestroyUnitStatusIcon(obj);
        }
        this.buffIconArray.Clear();
        if (this.strongIcon != null)
        {
            this.strongIcon.Stop();
            this.isShowStrongIcon = false;
            GameFactory.Instance.DestroyStrongIcon(this.strongIcon.gameObject);
            this.strongIcon = null;
        }
        UnitFactory.Instance.DestroyUnitAnim(this.unitSprite);
        this.unitSprite = null;
        GameFactory.Instance.DestroyUnitHpGauge(this.HpObject, this.Stand, this.Size);
        GameFactory.Instance.DestroyEffect(this.stunEffect);
        this.stunEffect = null;
        GameFactory.Instance.DestroyEffect(this.sleepEffect);
        this.sleepEffect = null;
        this.DisposeRockEmitters();
        this.Dispose005yEmitters();
        // showState -1 marks the unit as not shown. Show sets it to 0 for a fresh show or 1 for a
        // resumed one.
        this.showState = -1;
        this.AtkArrowInit();
        this.RemoveFieldItem();
        this.RemoveAllAwkFieldItemUnits();
        if (this.spriteHaveEffect != null)
        {
            this.spriteHaveEffect.Remove();
            this.spriteHaveEffect = null;
        }
        if (this.msgCtl != null)
        {
            this.msgCtl.Hide(false, null);
        }
        this.HpObject = null;
    }

    /// <summary>
    /// These four flags compare the HP-up leader buff for this side and for the friend side, both
    /// now and before. CheckLeaderBuff uses them to detect a buff that has just become active.
    /// </summary>
    private bool IsHpUpLeaderAlive
    {
        get
        {
            return this.leaderSkillHelper.Status.IsEnable(BuffType.HpUp);
        }
    }

    private bool IsHpUpFriendAlive
    {
        get
        {
            return this.leaderSkillHelper.FriendStatus.IsEnable(BuffType.HpUp);
        }
    }

    private bool IsHpUpLeaderBefore
    {
        get
        {
            return this.leaderSkillHelper.StatusBefore.IsEnable(BuffType.HpUp);
        }
    }

    private bool IsHpUpFriendBefore
    {
        get
        {
            return this.leaderSkillHelper.FriendStatusBefore.IsEnable(BuffType.HpUp);
        }
    }

    /// <summary>
    /// Empties both the cross-counter and edge-armor dictionaries together.
    /// </summary>
    public void ClearCounterQueue()
    {
        this.CrossCounterDic.Clear();
        this.EdgeArmorDic.Clear();
    }

    /// <summary>
    /// Rebuilds the HP gauge when an HP-up leader buff becomes newly active. Both sides active
    /// before means no change. If only the leader was active before, it rebuilds when the friend is
    /// now active. If only the friend was active before, it rebuilds when the leader is now active.
    /// If neither was, it rebuilds when either is now active. It passes isResumed true, so the
    /// gauge is set up without its initial animation flag.
    /// </summary>
    private void CheckLeaderBuff()
    {
        bool isHpUpLeaderAlive = this.IsHpUpLeaderAlive;
        bool isHpUpFriendAlive = this.IsHpUpFriendAlive;
        bool isHpUpLeaderBefore = this.IsHpUpLeaderBefore;
        bool isHpUpFriendBefore = this.IsHpUpFriendBefore;
        if (!isHpUpLeaderBefore || !isHpUpFriendBefore)
        {
            if (isHpUpLeaderBefore)
            {
                if (isHpUpFriendAlive)
                {
                    this.SetupHpGauge(true);
                }
            }
            else if (isHpUpFriendBefore)
            {
                if (isHpUpLeaderAlive)
                {
                    this.SetupHpGauge(true);
                }
            }
            else if (isHpUpLeaderAlive || isHpUpFriendAlive)
            {
                this.SetupHpGauge(true);
            }
        }
    }

    /// <summary>
    /// Only large enemies with HyperRegist hold a hyper-regist HP pool. A negative value means
    /// unset: it is seeded with MaxHp, and isReset always reseeds it. Other units have a negative
    /// value clamped to 0. The icon is redrawn in every case, and the redraw returns early when the
    /// unit lacks the ability.
    /// </summary>
    public void SetAbilityHyperRegist(bool isReset)
    {
        if (this.HasAbility(Ability.HyperRegist) && UnityUtility.isEnemy(this.Stand) && UnityUtility.isLarge(this.Size))
        {
            if (this.model.HyperRegistAbilityHp < 0L || isReset)
            {
                this.model.HyperRegistAbilityHp = this.MaxHp;
            }
        }
        else if (this.model.HyperRegistAbilityHp < 0L)
        {
            this.model.HyperRegistAbilityHp = 0L;
        }
        this.RedrawAbilityHyperRegistIcon(false, false);
    }

    /// <summary>
    /// A negative AbilityBarrier means unset and is filled with the configured maximum; isReset
    /// forces the maximum. Units without BarrierSet always get 0, and their icon is not touched.
    /// </summary>
    public void SetAbilityBarrier(bool isReset)
    {
        if (this.HasAbility(Ability.BarrierSet))
        {
            if (this.model.AbilityBarrier < 0 || isReset)
            {
                this.model.AbilityBarrier = Ability.Config.Barrier.Max;
            }
            this.SetAbilityBarrierIcon();
        }
        else
        {
            this.model.AbilityBarrier = 0;
        }
    }

    /// <summary>
    /// Threshold for break step 1. Up to 50000 MaxHp it is SkillHelper.GetHpFromPercent(98, MaxHp);
    /// above that it is MaxHp minus 10000, so MaxHp 200000 gives 190000. The result is floored at
    /// 1, so the threshold is never 0 or below.
    /// </summary>
    public long hyperRegistHpBreakStep1
    {
        get
        {
            long step1Hp = (this.MaxHp <= 50000L) ? SkillHelper.GetHpFromPercent(98, this.MaxHp) : (this.MaxHp - 10000L);
            if (step1Hp <= 0L)
            {
                return 1L;
            }
            return step1Hp;
        }
    }

    /// <summary>
    /// Threshold for break step 2, taken as SkillHelper.GetHpFromPercent(50, MaxHp).
    /// </summary>
    public long hyperRegistHpBreakStep2
    {
        get
        {
            return SkillHelper.GetHpFromPercent(50, this.MaxHp);
        }
    }

    /// <summary>
    /// Returns -1 without the ability and 0 when the pool equals MaxHp. It returns 3 when the pool
    /// is 0 or below, 2 at or below step2, 1 at or below step1, and 0 otherwise. For example, with
    /// MaxHp 200000, step1 is 190000: a pool of 195000 is step 0, and 190000 is step 1 unless it is
    /// also at or below step2.
    /// </summary>
    public int GetHyperRegistBreakStep()
    {
        if (!this.HasAbility(Ability.HyperRegist))
        {
            return -1;
        }
        if (this.MaxHp == this.Model.HyperRegistAbilityHp)
        {
            return 0;
        }
        if (this.Model.HyperRegistAbilityHp <= 0L)
        {
            return 3;
        }
        if (this.Model.HyperRegistAbilityHp <= this.hyperRegistHpBreakStep2)
        {
            return 2;
        }
        if (this.Model.HyperRegistAbilityHp <= this.hyperRegistHpBreakStep1)
        {
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// Maps the break step to the icon look. Step 0 stays white with no blink. Step 1 is gray with
    /// blink rate index 1. Steps 2 and 3 are gray with blink rate index 2. isBreakEffBootAfter
    /// overrides all of this with the darker gray and no blink. BlinkRate is indexed by blinkStep,
    /// so it needs at least three entries.
    /// </summary>
    private void RedrawAbilityHyperRegistIcon(bool isPop, bool isBreakEffBootAfter = false)
    {
        Color white = Color.white;
        int hyperRegistBreakStep = this.GetHyperRegistBreakStep();
        int blinkStep = 0;
        if (hyperRegistBreakStep < 0)
        {
            return;
        }
        if (hyperRegistBreakStep != 0)
        {
            if (hyperRegistBreakStep == 1)
            {
                white.r = (white.g = (white.b = Ability.Config.Barrier.IconColGray1));
                blinkStep = 1;
            }
            else
            {
                white.r = (white.g = (white.b = Ability.Config.Barrier.IconColGray1));
                blinkStep = 2;
            }
        }
        if (isBreakEffBootAfter)
        {
            white.r = (white.g = (white.b = Ability.Config.Barrier.IconColGray0));
            blinkStep = 0;
        }
        if (this.HasAbility(Ability.HyperRegist))
        {
            this.abilityIcons.SetColor(Ability.HyperRegist, white);
            if (blinkStep > 0 && blinkStep < 3)
            {
                this.abilityIcons.SetBlink(Ability.HyperRegist, Color.white, new Color(white.r, white.g, white.b), Ability.Config.HyperRegist.BlinkRate[blinkStep]);
            }
            else
            {
                this.abilityIcons.StopBlink(Ability.HyperRegist);
            }
            // The scale pop plays only when requested and only while the ability icon object is
            // active.
            if (isPop && this.abilityObj.activeSelf)
            {
                this.abilityIcons.SetAddScale(Ability.HyperRegist, Color.white, new Color(white.r, white.g, white.b), 2f, false, false);
            }
        }
    }

    /// <summary>
    /// AbilityBarrier 0 gives the darkest gray, and 1 gives the lighter gray with a one-second
    /// blink. Any other value, such as the configured maximum, leaves the icon white.
    /// </summary>
    private void SetAbilityBarrierIcon()
    {
        Color white = Color.white;
        switch (this.model.AbilityBarrier)
        {
            case 0:
                float gray;
                white.b = (gray = Ability.Config.Barrier.IconColGray0);
                white.g = (gray = gray);
                white.r = gray;
                break;
            case 1:
                white.b = (gray = Ability.Config.Barrier.IconColGray1);
                white.g = (gray = gray);
                white.r = gray;
                break;
        }
        // Only one barrier icon is updated; Barrier takes priority over PursuitBarrier.
        if (this.HasAbility(Ability.Barrier))
        {
            this.abilityIcons.SetColor(Ability.Barrier, white);
            if (this.model.AbilityBarrier == 1)
            {
                this.abilityIcons.SetBlink(Ability.Barrier, Color.white, new Color(white.r, white.g, white.b), 1f);
            }
            else
            {
                this.abilityIcons.StopBlink(Ability.Barrier);
            }
        }
        else if (this.HasAbility(Ability.PursuitBarrier))
        {
            this.abilityIcons.SetColor(Ability.PursuitBarrier, white);
            if (this.model.AbilityBarrier == 1)
            {
                this.abilityIcons.SetBlink(Ability.PursuitBarrier, Color.white, new Color(white.r, white.g, white.b), 1f);
            }
            else
            {
                this.abilityIcons.StopBlink(Ability.PursuitBarrier);
            }
        }
    }

    /// <summary>
    /// Waits on the cached yield instruction, then plays the guard effect. Category Col005 uses its
    /// own effect variants, and any size other than normal uses the Large variant. The icon is
    /// refreshed only after the effect starts, so a reduced barrier count shows after the hit
    /// visual.
    /// </summary>
    private IEnumerator StartAbilityBarrierGuardEffect(int index)
    {
        yield return this.waitAbiBarrierGuardEff;
        if (this.model.Category == GameUtility.CategoryId.Col005)
        {
            this.PlayEffect(GameFactory.Instance.CreateEffect((!UnityUtility.isNormal(this.Size)) ? GameEffect.Co005LargeAbilityBarrier : GameEffect.Co005AbilityBarrier), Vector2.zero, index, layer1, this.CenterEffectRoot);
        }
        else
        {
            this.PlayEffect(GameFactory.Instance.CreateEffect((!UnityUtility.isNormal(this.Size)) ? GameEffect.LargeAbilityBarrier : GameEffect.AbilityBarrier), Vector2.zero, index, layer1, this.CenterEffectRoot);
        }
        this.SetAbilityBarrierIcon();
        yield break;
    }

    /// <summary>
    /// Waits addDelay (0.3 seconds by default), plays the break effect and then waits
    /// BarrierBreakEffAfterWaitTime before refreshing the icon. This makes the icon turn gray only
    /// after the break visual.
    /// </summary>
    private IEnumerator StartAbilityBarrierBreakEffect(int index, float addDelay = 0.3f)
    {
        yield return new WaitForSeconds(addDelay);
        if (model.Category == GameUtility.CategoryId.Col005)
        {
            this.PlayEffect(GameFactory.Instance.CreateEffect((!UnityUtility.isNormal(this.Size)) ? GameEffect.Co005LargeAbilityBarrierBreak : GameEffect.Co005AbilityBarrierBreak), Vector2.zero, index, layer1, this.CenterEffectRoot);
        }
        else
        {
            this.PlayEffect(GameFactory.Instance.CreateEffect((!UnityUtility.isNormal(this.Size)) ? GameEffect.LargeAbilityBarrierBreak : GameEffect.AbilityBarrierBreak), Vector2.zero, index, layer1, this.CenterEffectRoot);
        }
        yield return new WaitForSeconds(BarrierBreakEffAfterWaitTime);
        this.SetAbilityBarrierIcon();
        yield break;
    }

    /// <summary>
    /// Reuses the generic barrier guard effect at index 0, with no Col005 variant. The visual does
    /// not depend on the unit's category.
    /// </summary>
    public void StartAbilityMeteoInvalidEffect()
    {
        this.PlayEffect(GameFactory.Instance.CreateEffect((!UnityUtility.isNormal(this.Size)) ? GameEffect.LargeAbilityBarrier : GameEffect.AbilityBarrier), Vector2.zero, 0, layer1, this.CenterEffectRoot);
    }

    /// <summary>
    /// Counts the timer down toward zero and clamps it there, so 0 always means idle. For example,
    /// 0.05 left with a delta of 0.1 gives -0.05, which is clamped to 0.
    /// </summary>
    private void AbilityWait(float deltaTime)
    {
        if (this.abilityMeteoInvalidEfcTimer != 0f)
        {
            this.abilityMeteoInvalidEfcTimer -= deltaTime;
            if (this.abilityMeteoInvalidEfcTimer < 0f)
            {
                this.abilityMeteoInvalidEfcTimer = 0f;
            }
        }
    }

    /// <summary>
    /// The support-ally effect is enabled only for large enemies in GVM or coop fortress play.
    /// </summary>
    private void SetupHpGauge(bool isResumed)
    {
        bool isSupportAllyEffect = UnityUtility.isLarge(this.Size) && (GamePlayManager.IsGVM || GamePlayManager.Instance.IsCoopFortress) && UnityUtility.isEnemy(this.Stand);
        long hp = this.Hp;
        long maxHp = this.model.MaxHp;
        // The gauge normally shows the model's MaxHp. It switches to this controller's MaxHp when
        // the two differ and either the unit is a Hades necro type with Hades counts, or it is a
        // normal-size enemy in multiplayer with an enemy HP boost other than 1.0.
        if (this.MaxHp != this.model.MaxHp && ((this.model.HadesCountsTotal > 0 && UnityUtility.isHades(this.model.NecroType)) || (GamePlayManager.Instance.IsMpMode && UnityUtility.isEnemy(this.Stand) && UnityUtility.isNormal(this.Size) && GamePlayManager.Instance.EnemyBoostHp != 1.0)))
        {
            maxHp = this.MaxHp;
        }
        // The gauge receives !isResumed, so a resumed setup skips the fresh-setup behaviour.
        this.hpGauge.Setup(this.model, hp, maxHp, this.HpRate, this.HpRateF, this.HpRateGvm, this.Stand, this.Attr, this.SubAttrArray, this.EmblemStringId, !isResumed, isSupportAllyEffect);
        // The multi-HP display is set up only for enemies in dungeons.
        if (this.IsMultiHp && GamePlayManager.IsDungeon && UnityUtility.isEnemy(this.Stand))
        {
            this.hpGauge.InitMultiHp(this.Attr, this.MultiHpNum, this.MultiHpMax, this.MaxHp);
        }
        hp = this.BlockHp;
        maxHp = this.BlockMaxHp;
        // When the unit has a block, the block gauge is shown with RemoveBlockBuff as its
        // callback. When it has none, any leftover Block buff is detached and the block gauge is
        // hidden, so the buff and the gauge stay consistent.
        if (this.HasBlock)
        {
            this.hpGauge.ShowBlock(this.BlockHp, this.BlockMaxHp, new Action<bool>(this.RemoveBlockBuff));
        }
        else
        {
            if (this.HasBuff(BuffType.Block))
            {
                this.buffHelper.Detach(BuffType.Block);
            }
            this.CheckAndHideBlockGauge();
        }
    }

    /// <summary>
    /// Returns false without touching anything when the attribute is unchanged. A None attribute
    /// reverts the model to its own attribute instead of setting None. The result comes from the
    /// gauge's own SetAttr.
    /// </summary>
    public bool SetAttr(GameUtility.Attr _attr, bool isAnimation)
    {
        if (this.Attr == _attr)
        {
            return false;
        }
        if (UnityUtility.isNone(_attr))
        {
            this.model.RevertAttr();
        }
        else
        {
            this.model.SetAttr(_attr);
        }
        return this.hpGauge.SetAttr(this.Attr, isAnimation);
    }

    /// <summary>
    /// Resets per-build state and binds the model first, because SetSprite, the helpers and the
    /// gauge all read it. The sprite and helpers are created before the HP gauge and skills, and
    /// barrier and hyper-regist seeding comes after the gauge so MaxHp is available.
    /// </summary>
    public void Build(GameUnitModel model)
    {
        this.Initialize();
        this.InitRoot();
        this.reflectSkillEffectTimer = 0f;
        this.skillSemapho = 0;
        this.isLoadedHp = false;
        this.whenRemove = null;
        this.dmgTxtDir = GameUtility.Dir.Right;
        this.model = model;
        this.SetSprite(UnitFactory.Instance.CreateUnitAnim(this.Id, true));
        this.abilityHelper = UnitAbilityHelper.Build(model);
        this.buffHelper = UnitBuffHelper.Build(model);
        this.leaderSkillHelper = UnitLeaderSkillHelper.Build(model, this.fieldRoot);
        this.soulHelper = new UnitSoulHelper();
        // A null or empty badge list skips soul setup. Otherwise, each badge's id and level are
        // passed to the soul helper in list order.
        if (model.Badges != null && model.Badges.Count > 0)
        {
            for (int i = 0; i < model.Badges.Count; i++)
            {
                BadgeModel badgeModel = model.Badges[i];
                this.soulHelper.Setup(badgeModel.id, badgeModel.lv);
            }
        }
        // The gauge prefab depends on Stand and Size. Dispose destroys it with the same pair.
        this.HpObject = GameFactory.Instance.CreateUnitHpGauge(this.Stand, this.Size);
        this.HpObject.transform.parent = this.HpRoot.transform;
        this.HpObject.transform.localPosition = Vector3.zero;
        this.hpGauge = this.HpObject.GetComponent<UnitHpGaugeController>();
        this.SetSkill();
        this.targetIcon.Build(this.HpRoot.transform.localPosition, this.Stand);
        this.abilityIcons.SetAbility(model.Ability1, model.Ability2, model.Ability3);
        this.typeIcon.SetType(this.Mtype);
        // The combo total starts from the unit's attack count. Plus and buff combo totals start at
        // 0.
        this.totalComboNum = this.AtkCnt;
        this.totalPlusComboNum = 0;
        this.totalBuffComboNum = 0;
        this.isComboAttack = false;
        this.attrCombo = 0;
        // Units that appear after a transform, and awakened units, get no attack arrow; every
        // other unit gets one at scale 1.
        if (model.IsTrasnformAfterUnit || model.IsAwaken)
        {
            this.RemoveAttackArrow(true);
        }
        else
        {
            this.SetAttackArrow(true);
            this.SetAttackArrowScale(1f);
        }
        this.unitSpriteAnimation.Play(null, null);
        this.moving = false;
        this.OffMove(false);
        this.ResetCombo();
        this.totalStun = 0;
        this.receiveQue.Clear();
        this.skillCounterDic.Clear();
        if (this.unitRoot != null)
        {
            this.unitRoot.RemoveSkillDmgCounterList(this);
            this.unitRoot.RemoveEdgeArmorList(this);
        }
        // A unit in the grave is made transparent, its sprite is deactivated and its parts are
        // hidden. It is then shown as resumed without animation before OnGrave runs.
        if (this.Grave)
        {
            this.SetColor(new Color(1f, 1f, 1f, 0f));
            UnityUtility.Deactive(this.unitSpriteAnimation.gameObject);
            this.HideParts();
            this.Show(true, false, false, false, false);
            this.OnGrave(true);
        }
        else
        {
            this.OffGrave(true);
        }
        // The charging effect mirrors the model's charging state, so a rebuilt unit that is
        // mid-charge keeps its visual.
        if (this.SkillCharging)
        {
            this.ShowChargingEffect();
        }
        else
        {
            this.HideChargingEffect();
        }
        // Passing false keeps any barrier or hyper-regist value already saved in the model; only
        // negative, unset values are seeded.
        this.SetAbilityBarrier(false);
        this.SetAbilityHyperRegist(false);
        this.eff_hyperregist_playing = null;
        // A negative TransformedHpPercent is treated as unset and becomes 100.
        if (this.Model.TransformedHpPercent < 0)
        {
            this.Model.TransformedHpPercent = 100;
        }
        this.awakenBonusJudge.Init();
        // The flag stays true while this side's awaken points are missing or below the unit's
        // awaken cost; for example, cost 5 with a count of 3 gives true. On challenge floors with
        // awkFlg above 0, a player unit also keeps it true during the first turn.
        if (UnityUtility.isPlayer(this.Stand))
        {
            if (GamePlayManager.Instance.IsChallenge && GamePlayManager.Instance.FloorModel.c_data.awkFlg > 0)
            {
                this.doNotPlayEffectAwakenOkYet = (GamePlayManager.Instance.IsFirstTurn || (GamePlayManager.Instance.playerAwakenPt == null || GamePlayManager.Instance.playerAwakenPt.m_count < (long)Model.AwakenCost));
            }
            else
            {
                this.doNotPlayEffectAwakenOkYet = (GamePlayManager.Instance.playerAwakenPt == null || GamePlayManager.Instance.playerAwakenPt.m_count < (long)Model.AwakenCost);
            }
        }
        else
        {
            this.doNotPlayEffectAwakenOkYet = (GamePlayManager.Instance.enemyAwakenPt == null || GamePlayManager.Instance.enemyAwakenPt.m_count < (long)Model.AwakenCost);
        }
        // A skill-ready state that came from an awaken chain restores its message.
        if (model.SkillReady > 0 && model.SkillReadyIsAwaken)
        {
            this.SetMsgToTpByAwakenChain(true);
        }
        this.alreadySkillKillBonusChk = false;
        if (this.isAwaken)
        {
            this.FireAwakenAura();
        }
        // A living, awakened unit that is not in the grave starts with the TP-ready effect
        // unbootable.
        if (!this.Dead && !this.Grave && this.isAwaken)
        {
            this.tskillok_effect_bootable = false;
        }
        // Clears any awaken-after data so state from a previous build does not carry over.
        this.awakenAfterData = default(UnitController.AwakenAfterData);
    }

    /// <summary>
    /// Refreshes buff icons and restores field items and field-item units, as a step separate from
    /// Build.
    /// </summary>
    public void AttachAfterBuild()
    {
        this.RefreshBuffIcon();
        this.ResumeFieldItem();
        this.ShowFieldItemUnit(true);
    }

    /// <summary>
    /// Returns an empty string when the unit has no skill or the skill has no master record;
    /// otherwise it returns the master comment.
    /// </summary>
    public string GetSkillInfo()
    {
        if (this.Skill == 0)
        {
            return string.Empty;
        }
        SkillMasterModel skill = MasterManager.Instance.GetSkill(this.Skill);
        if (skill == null)
        {
            return string.Empty;
        }
        return skill.Comment;
    }

    /// <summary>
    /// The remaining-use line is produced only for skills with a use limit above 0; unlimited
    /// skills get an empty string.
    /// </summary>
    public string GetSkillInfoOption()
    {
        if (this.Skill == 0)
        {
            return string.Empty;
        }
        SkillMasterModel skill = MasterManager.Instance.GetSkill(this.Skill);
        if (skill == null)
        {
            return string.Empty;
        }
        if (skill.useLimit > 0)
        {
            return string.Format(StringUtility.Game.Explain.EnemySkill.REST_COUNT_FORMAT, this.SkillRestUseCount);
        }
        return string.Empty;
    }

    /// <summary>
    /// Same lookup as GetSkillInfo, but for the awaken skill id.
    /// </summary>
    public string GetAwkSkillInfo()
    {
        if (this.AwakenSkill == 0)
        {
            return string.Empty;
        }
        SkillMasterModel skill = MasterManager.Instance.GetSkill(this.AwakenSkill);
        if (skill == null)
        {
            return string.Empty;
        }
        return skill.Comment;
    }

    /// <summary>
    /// Same as GetSkillInfoOption, but uses the awaken skill id and the awaken remaining count.
    /// </summary>
    public string GetAwkSkillInfoOption()
    {
        if (this.AwakenSkill == 0)
        {
            return string.Empty;
        }
        SkillMasterModel skill = MasterManager.Instance.GetSkill(this.AwakenSkill);
        if (skill == null)
        {
            return string.Empty;
        }
        if (skill.useLimit > 0)
        {
            return string.Format(StringUtility.Game.Explain.EnemySkill.REST_COUNT_FORMAT, this.AwakenSkillRestUseCount);
        }
        return string.Empty;
    }

    /// <summary>
    /// Rebuilds the skill controllers from scratch, so repeated calls, for example after a charge
    /// level-up, do not stack components. UnityEngine.Object.Destroy completes at the end of the
    /// frame, so the old component may briefly coexist with the new one.
    /// </summary>
    public virtual void SetSkill()
    {
        if (this.chainPlusObject != null)
        {
            this.chainPlusObject.SetActive(false);
        }
        if (this.skillCtl != null)
        {
            UnityEngine.Object.Destroy(this.skillCtl);
            this.skillCtl = null;
        }
        if (this.skillCtl2 != null)
        {
            UnityEngine.Object.Destroy(this.skillCtl2);
            this.skillCtl2 = null;
        }
        // No skill, or an id in the large-skill range, hides the ready icon and creates no
        // controller, not even for Skill2.
        if (this.Skill == 0 || UnityUtility.IsLargeSkillIdRange(this.Skill))
        {
            this.skillReadyObject.SetActive(false);
            return;
        }
        SkillMasterModel skill = MasterManager.Instance.GetSkill(this.Skill);
        // A missing master record returns early, which leaves the ready icon as it was and the
        // chain-plus object hidden.
        if (skill == null)
        {
            return;
        }
        // The component type comes from the master record's cid, so the concrete SkillController
        // subclass is chosen by data.
        this.skillCtl = (SkillController)base.gameObject.AddComponent(MasterManager.Instance.GetSkillComponentType(skill.cid));
        if (this.skillCtl != null)
        {
            this.skillCtl.Build(skill, this.UnitRoot, false, false, null, false, GameUtility.AttackType.Skill);
        }
        if (this.SkillReady > 0)
        {
            this.skillReadyObject.SetActive(true);
            // The sprite is selected by name from SkillReady. For example, SkillReady 2 looks up
            // "ico_skill0" followed by UnityUtility.NumString(2).
            this.skillReadySprite.spriteId = this.skillReadySprite.GetSpriteIdByName("ico_skill0" + UnityUtility.NumString(this.SkillReady));
        }
        else
        {
            this.skillReadyObject.SetActive(false);
        }
        if (this.Skill2 != 0)
        {
            SkillMasterModel skill2 = MasterManager.Instance.GetSkill(this.Skill2);
            if (skill2 != null)
            {
                this.skillCtl2 = (SkillController)base.gameObject.AddComponent(MasterManager.Instance.GetSkillComponentType(skill2.cid));
                if (this.skillCtl2 != null)
                {
                    this.skillCtl2.Build(skill2, this.UnitRoot, false, true, null, false, GameUtility.AttackType.Skill);
                }
            }
        }
        else
        {
            this.skillCtl2 = null;
        }
        // The chain-plus object is re-shown only when setup reaches this point.
        if (this.chainPlusObject != null)
        {
            this.chainPlusObject.SetActive(this.IsChainPlusReady);
        }
    }

    /// <summary>
    /// Returns false when the unit is not charging, or when charging is frozen by SkillTurnStop or
    /// sleep. Otherwise it returns true, whether or not the level rose.
    /// </summary>
    private bool ChargeCountUp()
    {
        if (!this.SkillCharging)
        {
            return false;
        }
        if (this.HasBuff(BuffType.SkillTurnStop) || this.IsSleep)
        {
            return false;
        }
        SkillMasterModel skill = MasterManager.Instance.GetSkill(this.model.SkillSrc);
        // Only skills with cid 8 advance charge levels. Each multiple of prm1 turns raises
        // ChargeLv while it is below the maximum; with prm1 2, max 3 and ChargeLv 0, turns 2, 4
        // and 6 raise it to 3, and turn 8 does nothing. prm1 must be nonzero for the modulo.
        if (skill != null && skill.cid == 8)
        {
            GameUnitModel unitModel = this.model;
            int chargeTurn = unitModel.ChargeTurn + 1;
            unitModel.ChargeTurn = chargeTurn;
            if (chargeTurn % skill.prm1 == 0 && this.model.ChargeLv + 1 < skill.GetChargeMaxLv() + 1)
            {
                this.model.ChargeLv++;
                this.model.ChargeSkill = skill.GetChargeId(this.model.ChargeLv, false);
                this.model.ChargeSkill2 = skill.GetChargeId(this.model.ChargeLv, true);
                // The charged skill ids have changed, so the skill controllers are rebuilt to
                // match.
                this.SetSkill();
                return true;
            }
        }
        return true;
    }

    /// <summary>
    /// Clears the charge on the model and restores the normal buff icons, attack arrow and effect.
    /// With the flag set, SkillPoint is refilled to SkillTurn, and SkillReady is cleared unless it
    /// came from awakening.
    /// </summary>
    public void UnsetCharge(bool withSkillPointReset = false)
    {
        this.model.ResetCharge();
        this.RefreshBuffIcon();
        this.SetAttackArrow(true);
        if (withSkillPointReset)
        {
            this.SkillPoint = this.SkillTurn;
            if (!this.SkillReadyIsAwaken)
            {
                this.SkillReady = 0;
            }
        }
        this.HideChargingEffect();
    }

    /// <summary>
    /// Hides the unit's parts and then invokes the callback at most once, synchronously.
    /// </summary>
    public virtual void Escape(Action _whenEnd)
    {
        this.HideParts();
        if (_whenEnd != null)
        {
            _whenEnd();
            _whenEnd = null;
        }
    }

    /// <summary>
    /// showState becomes 1 for a resumed show and 0 for a fresh one. Animated enemy intruders use a
    /// 0.2-second show animation, and player units always use 0.3 seconds.
    /// </summary>
    public virtual void Show(bool isResume, bool isContinue, bool animated = true, bool intruder = false, bool isAwaken = false)
    {
        this.showIntruder = intruder;
        this.isVisualTransforming = false;
        this.showState = (isResume ? 1 : 0);
        this.MoveFadeOutEnd(false);
        if (isResume && !this.Dead && !this.Grave && this.Model.IsAwaken)
        {
            this.tskillok_effect_bootable = false;
        }
        if (this.AwkCtrl != null)
        {
            this.AwkCtrl.WeakPoint.Show(isResume, false);
        }
        if (animated)
        {
            if (UnityUtility.isEnemy(this.Stand))
            {
                if (intruder)
                {
                    this.showAnimationTime = 0.2f;
                    this.showAnimationTimer = 0f;
                    this.isAnimation |= isShowAnimation;
                }
                else
                {
                    // For indir 5, the unit moves from its bit boss's position to its field slot,
                    // one z unit in front of the boss. If the boss controller is gone, it falls
                    // back to the plain indir 0 entrance.
                    if (this.indir == 5 && this.bitBossUid > 0)
                    {
                        UnitController unitController = this.unitRoot.GetUnitController(this.bitBossUid);
                        if (unitController != null)
                        {
                            this.bitMoveHelper.StartMove(unitController.GetLocalPosition(0), new Vector3(this.unitRoot.FiledDefaultPos[this.Col, this.Row].x, this.unitRoot.FiledDefaultPos[this.Col, this.Row].y, unitController.GetLocalPosition(0).z - 1f));
                        }
                        else
                        {
                            this.indir = 0;
                        }
                    }
                    if (this.indir == 0)
                    {
                        // A defined transform visual type plays the transforming entrance unless
                        // this is a continue. Otherwise the unit snaps to startPosition.
                        if (!UnityUtility.isUndefined(this.transformShowVisualType) && !isContinue)
                        {
                            this.isVisualTransforming = true;
                            this.ShowVisualTransforming();
                        }
                        else
                        {
                            base.gameObject.transform.localPosition = this.startPosition;
                            // Units returning from escape skip the show effect and aura here.
                            // Normal-size units finish showing at once, while other sizes only
                            // play the effect and aura here.
                            if (!this.model.ShowFromEscape)
                            {
                                if (UnityUtility.isNormal(this.model.Size))
                                {
                                    this.ShowFinish();
                                }
                                this.PlayShowEffect();
                                this.SetupAura(false);
                            }
                        }
                    }
                    else
                    {
                        // Enemies entering by any other indir use a 0.4-second show animation.
                        this.showAnimationTime = 0.4f;
                        this.showAnimationTimer = 0f;
                        this.isAnimation |= isShowAnimation;
                    }
                }
            }
            else
            {
                this.showAnimationTime = 0.3f;
                this.showAnimationTimer = 0f;
                this.isAnimation |= isShowAnimation;
            }
        }
        else
        {
            // Without animation, the show completes immediately and the aura is set up at once.
            this.ShowFinish();
            this.SetupAura(false);
        }
    }

    /// <summary>
    /// Clears bitBossUid so a later Show does not repeat the bit move. Player units go back to
    /// escapeStartPos when the root requests setup after an escape, and to startPosition otherwise.
    /// The color is restored to opaque white.
    /// </summary>
    protected void ShowFinish()
    {
        this.bitBossUid = 0;
        this.DefaultPosition = ((UnityUtility.isPlayer(this.Stand) && this.unitRoot.NeedToSetupPlayerAfterEscape) ? this.escapeStartPos : this.startPosition);
        this.SetColor(Color.white);
        this.showed = true;
    }
}
