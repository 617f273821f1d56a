/*
 * Works out when a unit earns awakening bonuses, how many awakening points it drops, and how
 * counter-style damage is collected and paid back. AwakenBonusJudgeForDead and
 * AwakenBonusJudgeForTotalDamage mark bonuses on awakenBonusJudge through HitThis.
 * GetAwakenPointAction later reads those marks by category and adds the points into per-side
 * buffers. It scales the total by area and unit-count rates and drops it to the side opposite
 * Stand. Damage collectors add per-attacker totals into dictionaries keyed by uid, and
 * DoCounterSkillDamage and DoEdgeArmorDamage pay those totals back, clear them and invoke their
 * callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class UnitController : FactoryProductController, IFriendBuff, ISkillHandler, IAnimationReceiver
{
    /// <summary>
    /// Marks kill bonuses only on the first death of a unit that is not in the grave. A bonus is
    /// marked only when GetAwakenBonus returns an entry whose type equals the requested type, that
    /// is, when the bonus is configured. One kill can mark several bonuses at once, such as a 1x1
    /// kill, a combo kill and a low-HP kill.
    /// </summary>
    private void AwakenBonusJudgeForDead(ISkillHandler handler, UnitController attackerUnit, GameUtility.AttackType attackType, bool isTrample, bool isMeleeSkill, bool awakenKillBonusJudge, int totalCombo, int plusTotalCombo, int buffCombo, bool isLowHpAttackers)
    {
        // Once DeadCount has gone past 1, later deaths of the same model mark nothing here.
        if (!Grave && Dead && Model.DeadCount == 1)
        {
            // Size Normal selects the 1x1 bonus, and every other size selects the 2x2 variant.
            if (Size == GameUtility.Size.Normal)
            {
                Awaken.ActionBonusType actionBonusType = Awaken.ActionBonusType.KILL_1x1;
                if (Awaken.GetAwakenBonus(actionBonusType).type == actionBonusType)
                {
                    awakenBonusJudge.HitThis(actionBonusType, 0);
                }
            }
            else
            {
                Awaken.ActionBonusType actionBonusType = Awaken.ActionBonusType.KILL_2x2;
                if (Awaken.GetAwakenBonus(actionBonusType).type == actionBonusType)
                {
                    awakenBonusJudge.HitThis(actionBonusType, 0);
                }
            }
            // Combo kills count only outside any counter phase and never for trample damage.
            if (UnityUtility.isCombo(attackType) && unitRoot.CounterPhase == UnitRootController.CounterPhaseType.None && !isTrample)
            {
                if (Size == GameUtility.Size.Normal)
                {
                    Awaken.ActionBonusType actionBonusType = Awaken.ActionBonusType.KILL_1x1_COMBO;
                    Awaken.Bonus awakenBonus = Awaken.GetAwakenBonus(actionBonusType);
                    // The threshold adds three combo counts. For example, totalCombo 3 plus
                    // plusTotalCombo 1 plus buffCombo 1 gives 5, which meets a prm1 of 5 but not a
                    // prm1 of 6.
                    if (awakenBonus.type == actionBonusType && totalCombo + plusTotalCombo + buffCombo >= awakenBonus.prm1)
                    {
                        awakenBonusJudge.HitThis(actionBonusType, 0);
                    }
                }
                else
                {
                    Awaken.ActionBonusType actionBonusType = Awaken.ActionBonusType.KILL_2x2_COMBO;
                    Awaken.Bonus awakenBonus = Awaken.GetAwakenBonus(actionBonusType);
                    if (awakenBonus.type == actionBonusType && totalCombo + plusTotalCombo + buffCombo >= awakenBonus.prm1)
                    {
                        awakenBonusJudge.HitThis(actionBonusType, 0);
                    }
                }
            }
            // Counter and cross-counter attacks qualify directly, while a normal or combo attack
            // qualifies only during the ComboCounter phase.
            if (UnityUtility.isCounter(attackType) || UnityUtility.isCrossCounter(attackType) || (unitRoot.CounterPhase == UnitRootController.CounterPhaseType.ComboCounter && (UnityUtility.isNormal(attackType) || UnityUtility.isCombo(attackType))))
            {
                // Trample damage and the ChainAddAttack phase are excluded even when the attack
                // type qualified above.
                if (!isTrample && unitRoot.CounterPhase != UnitRootController.CounterPhaseType.ChainAddAttack)
                {
                    Awaken.ActionBonusType actionBonusType = Awaken.ActionBonusType.KILL_COUNTER;
                    if (Awaken.GetAwakenBonus(actionBonusType).type == actionBonusType)
                    {
                        awakenBonusJudge.HitThis(actionBonusType, 0);
                    }
                }
            }
            // A curse attack always qualifies, but a buff attack qualifies only when the caller
            // passed awakenKillBonusJudge.
            if (UnityUtility.isCurse(attackType) || (UnityUtility.isBuff(attackType) && awakenKillBonusJudge))
            {
                Awaken.ActionBonusType actionBonusType = Awaken.ActionBonusType.KILL_DEBUFF_DMG;
                if (Awaken.GetAwakenBonus(actionBonusType).type == actionBonusType)
                {
                    awakenBonusJudge.HitThis(actionBonusType, 0);
                }
            }
            // The outer test lets combo attacks in only when the caller flagged low-HP attackers,
            // and the inner test below repeats that rule.
            if (UnityUtility.isNormal(attackType) || (UnityUtility.isCombo(attackType) && isLowHpAttackers))
            {
                if (unitRoot.CounterPhase == UnitRootController.CounterPhaseType.None && !isTrample && !isMeleeSkill)
                {
                    Awaken.ActionBonusType actionBonusType = Awaken.ActionBonusType.KILL_ON_LOWHP;
                    Awaken.Bonus awakenBonus = Awaken.GetAwakenBonus(actionBonusType);
                    // The attacker's HP is read next, so the handler must be a unit and
                    // attackerUnit must be non-null.
                    if (awakenBonus.type == actionBonusType && handler.IsUnit && attackerUnit != null)
                    {
                        int hpPercentWithFix = SkillHelper.GetHpPercentWithFix(attackerUnit.Hp, attackerUnit.MaxHp);
                        // For combo attacks the caller's isLowHpAttackers flag decides alone. For
                        // normal attacks the attacker's HP percent must be at most prm1: with prm1
                        // 30, an HP percent of 25 marks the bonus and 31 does not.
                        if ((UnityUtility.isCombo(attackType) && isLowHpAttackers) || (UnityUtility.isNormal(attackType) && hpPercentWithFix <= awakenBonus.prm1))
                        {
                            awakenBonusJudge.HitThis(actionBonusType, 0);
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Drops awakening points to the opposite side when a large unit is hit by a chain skill. It
    /// only runs if that side has an awakened unit and the bonus has positive points.
    /// </summary>
    public void GiveAwakenBonusChainSkill()
    {
        if (!UnityUtility.isLarge(Size) || !GamePlayManager.Instance.HasAwakenUnit(UnityUtility.GetReverse(Stand)))
        {
            return;
        }
        Awaken.ActionBonusType actionBonusType = Awaken.ActionBonusType.ATK_CHAINSKILL_TO2x2;
        int awakenBonusPt = Awaken.GetAwakenBonusPt(actionBonusType);
        if (awakenBonusPt > 0)
        {
            // The points are scaled by the area rate as a percentage and truncated, then raised to
            // at least 1. For example, 10 points at rate 150 gives 15, while 1 point at rate 50
            // gives 0.5, which truncates to 0 and becomes 1.
            int dropPt = (int)(awakenBonusPt * Awaken.GetAreaRate() / 100f);
            if (dropPt <= 0)
            {
                dropPt = 1;
            }
            DropAwakenPtAction(UnityUtility.GetReverse(Stand), dropPt);
        }
    }
    /// <summary>
    /// Works like GiveAwakenBonusChainSkill for a party-HP skill, but may add the opposite side's
    /// party soul TP before scaling.
    /// </summary>
    public void GiveAwakenBonusPartyHp()
    {
        if (!UnityUtility.isLarge(Size) || !GamePlayManager.Instance.HasAwakenUnit(UnityUtility.GetReverse(Stand)))
        {
            return;
        }
        Awaken.ActionBonusType actionBonusType = Awaken.ActionBonusType.ATK_PARTYHPSKILL_TO2x2;
        int awakenBonusPt = Awaken.GetAwakenBonusPt(actionBonusType);
        if (awakenBonusPt > 0)
        {
            // Soul TP is added unless the unit is dead and not yet in the grave.
            if (!Dead || Grave)
            {
                int partySoulTP = unitRoot.GetPartySoulTP(UnityUtility.GetReverse(Stand));
                awakenBonusPt += partySoulTP;
            }
            int dropPt = (int)(awakenBonusPt * Awaken.GetAreaRate() / 100f);
            if (dropPt <= 0)
            {
                dropPt = 1;
            }
            DropAwakenPtAction(UnityUtility.GetReverse(Stand), dropPt);
        }
    }
    /// <summary>
    /// Marks damage bonuses for hits on a large unit. Zero or negative damage, and any unit that is
    /// not large, mark nothing.
    /// </summary>
    private void AwakenBonusJudgeForTotalDamage(ReceiveAttackParam prm, ISkillHandler handler, UnitController attackerUnit, GameUtility.AttackType attackType, bool isTrample, Dmg totalDamage, int stun, int optionVal)
    {
        if (totalDamage <= 0 || !UnityUtility.isLarge(Size))
        {
            return;
        }
        if (UnityUtility.isNormal(attackType) || UnityUtility.isCombo(attackType))
        {
            if (!isTrample && handler != null && handler.IsUnit)
            {
                // The attacker is looked up by the handler's uid, and the invincible bonus is
                // marked only when that unit currently has the Invincible buff.
                UnitController unitController = UnitRoot.GetUnitController(handler.Uid);
                if (unitController != null && unitController.HasBuff(BuffType.Invincible))
                {
                    Awaken.ActionBonusType actionBonusType = Awaken.ActionBonusType.ATK_INVINCIBLE_TO2x2;
                    // This check tests for positive points, not a matching type as the kill checks
                    // do.
                    int awakenBonusPt = Awaken.GetAwakenBonusPt(actionBonusType);
                    if (awakenBonusPt > 0)
                    {
                        awakenBonusJudge.HitThis(actionBonusType, 0);
                    }
                }
            }
        }
        if ((UnityUtility.isNormal(attackType) || UnityUtility.isCombo(attackType)) && !isTrample)
        {
            // Marked on every qualifying hit, passing 1 when the hit stunned and 0 otherwise.
            awakenBonusJudge.HitThis(Awaken.ActionBonusType.ATK_DAMAGE_TO2x2, (stun > 0) ? 1 : 0);
        }
    }
    public bool canFireAwakenSkillCost
    {
        get
        {
            return Model.canFireAwakenSkill;
        }
    }
    /// <summary>
    /// True only when all three hold: the model is an awaken-dash form, the game has an AwkPoint
    /// object, and the model allows the transformation.
    /// </summary>
    public bool canAwakenTrans
    {
        get
        {
            return Model.isAwakenDash && GamePlayManager.Instance.AwkPoint != null && Model.canTransAwaken;
        }
    }
    /// <summary>
    /// Returns a damage multiplier. With the awakening arrow and a qualifying attack, a config
    /// value of 120 gives 1.2. Add-knockback attacks count only when the handler is a unit, and
    /// every other case returns the neutral 1.
    /// </summary>
    private float GetAwakenArrowRate(GameUtility.AttackType attackType, bool _isAwakenArrow, bool handlerIsUnit)
    {
        if (_isAwakenArrow && (UnityUtility.isNormal(attackType) || UnityUtility.isCombo(attackType) || UnityUtility.isCounter(attackType) || (UnityUtility.isAddKnockback(attackType) && handlerIsUnit)))
        {
            return Awaken.Config.AwakenArrowAttackUpPercent / 100f;
        }
        return 1f;
    }
    /// <summary>
    /// Clears slots 0 and 1 of the four point buffers. GetAwakenPointAction indexes them by the
    /// reversed Stand cast to int, so this zeroes both sides before each calculation.
    /// </summary>
    private void ResetPtCalcBuffers()
    {
        for (int i = 0; i < 2; i++)
        {
            killPt[i] = 0;
            get2x2dmgBonusPt[i] = 0;
            killActionBonusPt[i] = 0;
            get2x2actionBonusPt[i] = 0;
        }
    }
    /// <summary>
    /// Turns the bonuses marked on awakenBonusJudge into an awakening-point drop for the opposite
    /// side. Bonus points are gathered only when is_judge_timing_of_awaken_bonuses is set. Kill
    /// points and the unit-count rate, party soul TP, and the area-rate scaling are still applied
    /// on every call that ends with points.
    /// </summary>
    private void GetAwakenPointAction(bool is_judge_timing_of_awaken_bonuses, bool isNormalAttacks, bool isTrample)
    {
        ResetPtCalcBuffers();
        int areaRate = Awaken.GetAreaRate();
        int unitsRate = 100;
        int reverseStand = (int)UnityUtility.GetReverse(Stand);
        if (is_judge_timing_of_awaken_bonuses)
        {
            // Every configured bonus is checked in config order. Kill categories add their points
            // and clear their mark. The 2x2 categories leave their mark in place here.
            for (int i = 0; i < Awaken.Config.Bonuses.Length; i++)
            {
                Awaken.Bonus bonus = Awaken.Config.Bonuses[i];
                if (awakenBonusJudge.IsHit(bonus.type))
                {
                    switch (bonus.category)
                    {
                        case Awaken.BonusCategory.KILL:
                            killPt[reverseStand] += bonus.getPt;
                            awakenBonusJudge.Reset(bonus.type);
                            break;
                        case Awaken.BonusCategory.KILL_ACTION:
                            killActionBonusPt[reverseStand] += bonus.getPt;
                            awakenBonusJudge.Reset(bonus.type);
                            break;
                        case Awaken.BonusCategory.DMG_2x2:
                            // DMG_2x2 points count only for large units hit by normal attacks.
                            if (!UnityUtility.isNotLarge(Size) && isNormalAttacks)
                            {
                                get2x2actionBonusPt[reverseStand] += bonus.getPt;
                            }
                            break;
                        case Awaken.BonusCategory.PT_MORE_GET_JUDGE_2x2:
                            // This category is rolled only for large units hit by normal attacks,
                            // and only while ATK_DAMAGE_TO2x2 is enabled.
                            if (UnityUtility.isNotLarge(Size) || !isNormalAttacks)
                            {
                                break;
                            }
                            Awaken.Bonus awakenBonus = Awaken.GetAwakenBonus(Awaken.ActionBonusType.ATK_DAMAGE_TO2x2);
                            if (awakenBonus.isEnable)
                            {
                                // The chance starts from the stored Model.AwakenPtBonusProb. A
                                // stunning hit raises both the local chance and the stored one, so
                                // the stored chance keeps growing until a successful roll resets
                                // it. For example, stored 20 plus an increment of 15 rolls against
                                // 35 and stores 35.
                                int bonusProb = Model.AwakenPtBonusProb;
                                // An m_prm1 of 1 is treated as the stun flag, matching the 1 that
                                // AwakenBonusJudgeForTotalDamage passes for stunning hits.
                                bool stunFlagged = awakenBonusJudge.m_prm1 == 1;
                                if (stunFlagged)
                                {
                                    bonusProb += awakenBonus.get2x2NoArrowAttackBonusProb;
                                    Model.AwakenPtBonusProb += awakenBonus.get2x2NoArrowAttackBonusProb;
                                }
                                // The roll compares a value from 0 up to but not including 100
                                // against bonusProb, so bonusProb works as a percentage chance. At 0 the
                                // roll never succeeds, and at 100 or more it always does.
                                if (Mathfx.Range(Mathfx.Rkey.Attacks, 0, 100) < bonusProb)
                                {
                                    int getPt = bonus.getPt;
                                    if (getPt > 0)
                                    {
                                        // This index is the same side as reverseStand.
                                        get2x2dmgBonusPt[(int)UnityUtility.GetReverse(Stand)] += getPt;
                                    }
                                    // On success the stored chance goes back to 0 through
                                    // ResetAwakenPtBonusTurnCount, provided that method's own
                                    // conditions hold.
                                    ResetAwakenPtBonusTurnCount();
                                }
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
        }
        // The unit-count rate applies only when kill points were earned on a unit that is not
        // large. Otherwise unitsRate keeps its default of 100, a neutral 100%.
        if (killPt[reverseStand] > 0 && !UnityUtility.isLarge(Size))
        {
            // For side 1 the unit count comes from the challenge floor's deck list, or else from
            // the non-zero slots of the user's active deck. For example, a deck of 12, 0, 7, 0, 3
            // counts 3.
            if (reverseStand == 1)
            {
                if (GamePlayManager.Instance.IsChallenge && !GamePlayManager.Instance.IsTrial)
                {
                    unitsRate = GamePlayManager.Instance.FloorModel.c_data.decks.Length;
                }
                else
                {
                    int[] activeDeck = UserManager.Instance.User.Deck.ActiveDeck;
                    unitsRate = 0;
                    for (int j = 0; j < activeDeck.Length; j++)
                    {
                        if (activeDeck[j] != 0)
                        {
                            unitsRate++;
                        }
                    }
                }
                unitsRate = Awaken.GetUnitsRate(unitsRate);
            }
            else
            {
                List<GameUnitModel> deadUnits = new List<GameUnitModel>();
                // For the other side, living and dead enemies are added together in a battle. GVM
                // always counts 1, and any other mode uses the area's unit list length.
                int enemyCount = unitRoot.GetEnemyUnits(false, false).Count;
                unitRoot.GetEnemyDeadUnits(deadUnits);
                enemyCount += deadUnits.Count;
                int unitsCount = GamePlayManager.IsBattle ? enemyCount : GamePlayManager.IsGVM ? 1 : GamePlayManager.Instance.Area.units.Length;
                unitsRate = Awaken.GetUnitsRate(unitsCount);
            }
        }
        // Adds all four buffers for the receiving side, so kill, kill-action, 2x2 damage and 2x2
        // chance points are dropped together.
        int totalPt = killPt[reverseStand] + get2x2dmgBonusPt[reverseStand] + killActionBonusPt[reverseStand] + get2x2actionBonusPt[reverseStand];
        if (totalPt > 0)
        {
            // For normal or trample attacks, party soul TP is added only while haveGotTPSoulBonus
            // is false, and then that flag is set. Every other attack type adds it on each call
            // without touching the flag.
            bool isNormalOrTrample = isNormalAttacks || isTrample;
            if (!isNormalOrTrample || !haveGotTPSoulBonus)
            {
                int partySoulTP = unitRoot.GetPartySoulTP(UnityUtility.GetReverse(Stand));
                totalPt += partySoulTP;
                if (isNormalOrTrample)
                {
                    haveGotTPSoulBonus = true;
                }
            }
            // Both rates are percentages, hence the division by 10000. For example, 20 points at
            // area rate 150 and units rate 80 gives 20*150*80/10000 = 24, and any result below 1
            // is raised to 1.
            int dropPt = (int)(totalPt * areaRate * unitsRate / 10000f);
            if (dropPt <= 0)
            {
                dropPt = 1;
            }
            DropAwakenPtAction(UnityUtility.GetReverse(Stand), dropPt);
        }
    }
    /// <summary>
    /// Rolls the GetTpUp soul for extra TP. Soul levels outside 1 to 99 give 0. The soul's value is
    /// the percentage chance, and a failed roll returns 0 without flashing. A successful roll
    /// flashes the soul even when the amount comes out 0.
    /// </summary>
    public int GetSoulTP()
    {
        int levelByType = soulHelper.GetLevelByType(UnitSoulHelper.SoulType.GetTpUp);
        if (levelByType <= 0 || levelByType > 99)
        {
            return 0;
        }
        int tpUpChance = soulHelper.GetValue(UnitSoulHelper.SoulType.GetTpUp);
        if (Mathfx.Range(Mathfx.Rkey.Soul, 0, 100) >= tpUpChance)
        {
            return 0;
        }
        int result = 0;
        int soulTPRarity = GetSoulTPRarity();
        // The two branches cover every rarity. At rarity 6 or more, level 99 gives 1 and lower
        // levels give a random 0 or 1. At rarity 5 or less, level 99 gives 3, levels 51 to 98 give
        // 2 and lower levels give 1.
        if (soulTPRarity >= 6)
        {
            if (levelByType == 99)
            {
                result = 1;
            }
            else
            {
                result = Mathfx.Range(Mathfx.Rkey.Soul, 0, 2);
            }
        }
        else if (soulTPRarity <= 5)
        {
            if (levelByType == 99)
            {
                result = 3;
            }
            else if (levelByType <= 98 && levelByType >= 51)
            {
                result = 2;
            }
            else
            {
                result = 1;
            }
        }
        FlashSoul(UnitSoulHelper.SoulType.GetTpUp, true);
        return result;
    }
    /// <summary>
    /// An awakened unit uses its model's rarity. Any other unit takes the rarity of the last form
    /// found by following evolution links from its Id, then that form's awaken-dash version if one
    /// exists. The walk stops after at most 10 steps, so even a chain that loops ends.
    /// </summary>
    private int GetSoulTPRarity()
    {
        MasterManager instance = MasterManager.Instance;
        int rarity = Model.Rarity;
        if (!isAwaken)
        {
            int unitId = Id;
            for (int i = 0; i < 10; i++)
            {
                UnitMasterModel evolutionUnit = instance.GetEvolutionUnit(unitId);
                if (evolutionUnit == null)
                {
                    break;
                }
                unitId = evolutionUnit.id;
                rarity = evolutionUnit.rarity;
            }
            UnitMasterModel awakenDashUnit = instance.GetAwakenDashUnit(unitId);
            if (awakenDashUnit != null)
            {
                unitId = awakenDashUnit.id;
                rarity = awakenDashUnit.rarity;
            }
        }
        return rarity;
    }
    /// <summary>
    /// Gives the master id of this unit's awakened form, or the unit's own Id when none exists.
    /// </summary>
    public int AwakenMonsterId
    {
        get
        {
            UnitMasterModel awakenUnit = MasterManager.Instance.GetAwakenUnit(Id);
            if (awakenUnit != null)
            {
                return awakenUnit.Id;
            }
            return Id;
        }
    }
    /// <summary>
    /// Carries out the step that ReplaceAwaken queued. It boosts the first skill to full only if
    /// the new skill asked for it, re-judges skill readiness, then clears the flag so the boost
    /// happens once.
    /// </summary>
    public void AwakenReservedRutin()
    {
        if (awakenAfterData.isMaxBoostSkill)
        {
            FirstSkillMaxBoost(false, true);
        }
        JudgeTskillOk(false);
        awakenAfterData.isMaxBoostSkill = false;
    }
    /// <summary>
    /// Runs on the unit that replaces beforeUnit on awakening. It takes over beforeUnit's
    /// leader-skill and buff helpers and points them at this Model, so buffs carry across. It also
    /// moves over the field item with its remaining term and the item generator, and swaps the uid
    /// the field records. It finishes by loading AwkCtrl and firing its END_REPLACEAWAKEN timing.
    /// </summary>
    public void ReplaceAwaken(UnitController beforeUnit, UnitController afterUnit)
    {
        leaderSkillHelper = beforeUnit.leaderSkillHelper;
        leaderSkillHelper.Model = Model;
        buffHelper = beforeUnit.buffHelper;
        buffHelper.Model = Model;
        friendBuff = null;
        Model.DoAwaken(beforeUnit.Model, Model, abilityHelper);
        MasterManager instance = MasterManager.Instance;
        SkillMasterModel beforeSkill = instance.GetSkill(beforeUnit.Model.Skill);
        SkillMasterModel afterSkill = instance.GetSkill(afterUnit.Model.Skill);
        // The skill counts as changed only when the new form has a positive skill id that differs
        // from the old one. A changed skill whose skillOK is First queues the full boost that
        // AwakenReservedRutin applies.
        bool skillChanged = afterUnit.Model.Skill > 0 && beforeUnit.Model.Skill != afterUnit.Model.Skill;
        awakenAfterData.isMaxBoostSkill = (skillChanged && afterSkill != null && afterSkill.skillOK == SkillMasterModel.SkillOK.First);
        if (skillChanged && afterSkill != null)
        {
            bool hasUseLimit = afterSkill.useLimit > 0;
            if (hasUseLimit && afterSkill.useLimit > 0)
            {
                afterUnit.Model.SkillUseCount = 0;
            }
        }
        if (HasAbility(Ability.BarrierSet))
        {
            SetAbilityBarrier(true);
        }
        SetAttackArrow(true);
        SetAbilityBarrierIcon();
        RefreshBuffIcon();
        // The field item is recreated with the same id and sub-target and keeps its remaining
        // turns.
        if (beforeUnit.FieldItem != null)
        {
            FieldItemUnitController fieldItem = beforeUnit.FieldItem;
            SetFieldItem(fieldItem.Id, fieldItem.SubTarget);
            FieldItem.SetTurn(fieldItem.RestTerm);
        }
        if (beforeUnit.AwkCtrl != null && beforeUnit.AwkCtrl.ItemGenerate != null)
        {
            beforeUnit.AwkCtrl.ItemGenerate.CopyAwakenFieldItemUnit(this);
        }
        fieldRoot.ReplaceUserUidForAwaken(beforeUnit.Uid, afterUnit.Uid);
        tskillok_delaytime = 0.1f;
        tskillok_effect_bootable = true;
        AwkCtrl.Load();
        AwkCtrl.ReplaceAwaken(AwakenBase.CALL_TIMING.END_REPLACEAWAKEN);
    }
    /// <summary>
    /// Zeroes the stored chance used for the 2x2 probability bonus. This happens only when
    /// ATK_DAMAGE_TO2x2 is configured and the unit is large.
    /// </summary>
    public void ResetAwakenPtBonusTurnCount()
    {
        Awaken.ActionBonusType actionBonusType = Awaken.ActionBonusType.ATK_DAMAGE_TO2x2;
        if (Awaken.GetAwakenBonus(actionBonusType).type == actionBonusType && UnityUtility.isLarge(Size))
        {
            Model.AwakenPtBonusProb = 0;
        }
    }
    /// <summary>
    /// The barrier value and icon change at once, while the break effect runs as a coroutine after
    /// the given delay.
    /// </summary>
    public void AbiBarrierBreak(float addDelay)
    {
        StartCoroutine(StartAbilityBarrierBreakEffect(0, addDelay));
        model.AbilityBarrier = 0;
        SetAbilityBarrierIcon();
    }
    /// <summary>
    /// Finds three defense values for one attack: from the leader skill, the friend leader skill
    /// and the unit's own buffs. Each starts at initDef, and for each source the first entry of
    /// buffDefs that matches the attribute and attack type wins. The flash flags are only ever set
    /// here unless relief penetration clears them.
    /// </summary>
    private void GetBufDef(GameUtility.AttackType attackType, GameUtility.Attr attr, BuffType[] buffDefs, out int lsDef, out int flsDef, out int skillDef, int initDef, bool isLeaderSkillOn, ref bool lsFlashed, ref bool fsFlashed, bool isReliefPenetration = false)
    {
        lsDef = (flsDef = (skillDef = initDef));
        for (int i = 0; i < buffDefs.Length; i++)
        {
            BuffType buffType = buffDefs[i];
            if (leaderSkillHelper.IsEnable(buffType, UnitLeaderSkillHelper.Order.Leader))
            {
                int attrMask = leaderSkillHelper.GetValue(buffType, 1);
                // A mask of 0 matches every attribute; otherwise the bit at the attribute's index
                // must be set. For example, mask 5 has bits 0 and 2, so it matches attribute index
                // 2 and fails index 1.
                if ((attrMask == 0 || (attrMask & (1 << (int)attr)) != 0) && IsTargetTypeOfAttackType(attackType, buffType))
                {
                    lsDef = leaderSkillHelper.GetValue(buffType, 0);
                    if (isLeaderSkillOn)
                    {
                        lsFlashed = true;
                    }
                    break;
                }
            }
        }
        for (int j = 0; j < buffDefs.Length; j++)
        {
            BuffType buffType = buffDefs[j];
            if (leaderSkillHelper.IsEnable(buffType, UnitLeaderSkillHelper.Order.Friend))
            {
                int fValue = leaderSkillHelper.GetFValue(buffType, 1);
                if ((fValue == 0 || (fValue & (1 << (int)attr)) != 0) && IsTargetTypeOfAttackType(attackType, buffType))
                {
                    flsDef = leaderSkillHelper.GetFValue(buffType, 0);
                    if (isLeaderSkillOn)
                    {
                        fsFlashed = true;
                    }
                    break;
                }
            }
        }
        for (int k = 0; k < buffDefs.Length; k++)
        {
            BuffType buffType = buffDefs[k];
            if (HasBuffWithIgnoreCheck(buffType))
            {
                SkillMasterModel skillMasterModel = buffHelper.GetSkillMasterModel(buffType);
                if (skillMasterModel != null)
                {
                    int slotBuffType = 0;
                    int prm3 = 0;
                    int prm4 = 0;
                    // Skills with cid 15 hold three buff slots, and the slot whose buff type
                    // matches supplies prm3 and prm4 through the large or normal controller by
                    // unit size. Other skills use their own prm3 and prm4 directly.
                    if (skillMasterModel.cid == 15)
                    {
                        for (int l = 0; l < 3; l++)
                        {
                            slotBuffType = (UnityUtility.isLarge(Size) ? LargeSkillTripleBuffController.GetBuffTypeByPrm1(l, skillMasterModel) : SkillTripleBuffController.GetBuffTypeByPrm1(l, skillMasterModel));
                            if (slotBuffType == (int)buffType)
                            {
                                if (UnityUtility.isLarge(Size))
                                {
                                    LargeSkillTripleBuffController.GetPrm3and4(l, skillMasterModel, out prm3, out prm4);
                                }
                                else
                                {
                                    SkillTripleBuffController.GetPrm3and4(l, skillMasterModel, out prm3, out prm4);
                                }
                                break;
                            }
                        }
                    }
                    else
                    {
                        prm3 = skillMasterModel.prm3;
                        prm4 = skillMasterModel.prm4;
                    }
                    int attrMask = prm4;
                    if ((attrMask == 0 || (attrMask & (1 << (int)attr)) != 0) && IsTargetTypeOfAttackType(attackType, buffType))
                    {
                        skillDef = prm3;
                        break;
                    }
                }
            }
        }
        // Under relief penetration no value may fall below initDef, and a leader or friend value
        // that is raised also loses its flash.
        if (isReliefPenetration)
        {
            if (lsDef < initDef)
            {
                lsFlashed = false;
                lsDef = initDef;
            }
            if (flsDef < initDef)
            {
                fsFlashed = false;
                flsDef = initDef;
            }
            if (skillDef < initDef)
            {
                skillDef = initDef;
            }
        }
    }
    /// <summary>
    /// Maps each damage and defense buff family to the attack group it affects. Buff types not
    /// listed return false.
    /// </summary>
    public bool IsTargetTypeOfAttackType(GameUtility.AttackType attackType, BuffType buffType)
    {
        switch (buffType)
        {
            case BuffType.DmgDown:
            case BuffType.DmgUp:
            case BuffType.DefInc:
            case BuffType.DefDec:
            case BuffType.DmgAttr:
                return IsTargetTypeOfAttackType(attackType, GameUtility.AttackMajorType.All);
            case BuffType.DmgDownMelee:
            case BuffType.DmgUpMelee:
            case BuffType.DefIncMelee:
            case BuffType.DefDecMelee:
                return IsTargetTypeOfAttackType(attackType, GameUtility.AttackMajorType.Melee);
            case BuffType.DmgDownSkill:
            case BuffType.DmgUpSkill:
            case BuffType.DefIncSkill:
            case BuffType.DefDecSkill:
                return IsTargetTypeOfAttackType(attackType, GameUtility.AttackMajorType.Skill);
        }
        return false;
    }
    /// <summary>
    /// All matches any attack. Add-knockback, gimmick and gun attacks belong to both the Melee and
    /// the Skill groups.
    /// </summary>
    public bool IsTargetTypeOfAttackType(GameUtility.AttackType attackType, GameUtility.AttackMajorType attackAttr)
    {
        if (attackAttr == GameUtility.AttackMajorType.All)
        {
            return true;
        }
        if (attackAttr == GameUtility.AttackMajorType.Melee)
        {
            if (UnityUtility.isNormal(attackType) || UnityUtility.isCombo(attackType) || UnityUtility.isCounter(attackType) || UnityUtility.isCrossCounter(attackType) || UnityUtility.isAddAttack2(attackType) || UnityUtility.isAddKnockback(attackType) || UnityUtility.isGimmick(attackType) || UnityUtility.isGun(attackType))
            {
                return true;
            }
        }
        if (attackAttr == GameUtility.AttackMajorType.Skill)
        {
            if (UnityUtility.isSkill(attackType) || UnityUtility.isSkillReflect(attackType) || UnityUtility.isCurse(attackType) || UnityUtility.isSoulAddSkill(attackType) || UnityUtility.isAddKnockback(attackType) || UnityUtility.isGimmick(attackType) || UnityUtility.isGun(attackType))
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Changes the skill turn count. While charging, only a positive count has an effect: it ends
    /// the charge and sets SkillPoint to that count instead of adding it. Otherwise the count is
    /// added, and it may be negative.
    /// </summary>
    public void AddSkillTurn(int turnCount, bool hideEfc = false)
    {
        if (model.HasSkill())
        {
            if (SkillCharging)
            {
                if (turnCount > 0)
                {
                    UnsetCharge(true);
                    SetSkill();
                    SkillPoint = turnCount;
                }
            }
            else
            {
                SkillPoint += turnCount;
            }
            // Gaining turns cancels a pending skill that is ready and not an awakening skill, and
            // hides its range when the cancel succeeds.
            if (turnCount > 0 && unitRoot != null && unitRoot.GameMain != null && SkillReady > 0)
            {
                if (!SkillReadyIsAwaken)
                {
                    if (unitRoot.GameMain.CancelSkill(Uid, false))
                    {
                        unitRoot.GameMain.HideSkillRange();
                    }
                }
            }
            if (!hideEfc)
            {
                // A negative count shows the decrease effect, while zero or a positive count shows
                // the increase effect.
                if (turnCount < 0)
                {
                    PlayEffect(GameFactory.Instance.CreateEffect(GameEffect.SkillTurnDec), Vector2.zero, 0, layer1, null);
                }
                else
                {
                    PlayEffect(GameFactory.Instance.CreateEffect(GameEffect.SkillTurnInc), Vector2.zero, 0, layer1, null);
                }
            }
        }
    }
    /// <summary>
    /// Lights the leader and friend skill indicators for StunningDmgUp, each only when its side is
    /// enabled and the attack is animated.
    /// </summary>
    public void CheckStunningAttack(bool animated)
    {
        if (leaderSkillHelper.IsEnable(BuffType.StunningDmgUp, UnitLeaderSkillHelper.Order.Leader) && animated)
        {
            model.IsLeaderSkillOn = true;
        }
        if (leaderSkillHelper.IsEnable(BuffType.StunningDmgUp, UnitLeaderSkillHelper.Order.Friend) && animated)
        {
            model.IsFriendLeaderSkillOn = true;
        }
    }
    /// <summary>
    /// Calls GetStunDmgUp with onAnim false, so reading it never turns on the skill indicators.
    /// </summary>
    private float AddStunDmg
    {
        get
        {
            return GetStunDmgUp(false);
        }
    }
    /// <summary>
    /// Adds the leader and friend StunUp values; for example, leader 10 and friend 5 give 15. With
    /// onAnim set, each enabled side also lights its indicator.
    /// </summary>
    public float GetStunDmgUp(bool onAnim)
    {
        float stunUp = 0f;
        if (leaderSkillHelper.IsEnable(BuffType.StunUp, UnitLeaderSkillHelper.Order.Leader))
        {
            if (onAnim)
            {
                model.IsLeaderSkillOn = true;
            }
            stunUp += leaderSkillHelper.GetValue(BuffType.StunUp, 0);
        }
        if (leaderSkillHelper.IsEnable(BuffType.StunUp, UnitLeaderSkillHelper.Order.Friend))
        {
            if (onAnim)
            {
                model.IsFriendLeaderSkillOn = true;
            }
            stunUp += leaderSkillHelper.GetFValue(BuffType.StunUp, 0);
        }
        return stunUp;
    }
    /// <summary>
    /// Adds combo damage to this unit's own entry in HpDrainDic. The leader and friend drain each
    /// need their own combo threshold, and they fill totaldmg and totaldmgF of the same entry. The
    /// option field keeps the latest combo count.
    /// </summary>
    private void UpdateAttackerTotalDmg(Dmg dmg, int totalComboNum, bool isCombo)
    {
        if (isCombo && dmg > 0 && HasDrainL && totalComboNum >= leaderSkillHelper.GetDrainComboNum(false))
        {
            // A missing entry yields null, so a new record is started from this hit's damage.
            SkillCounterData drainData = UnityUtility.GetValue<int, SkillCounterData>(HpDrainDic, Uid, null);
            if (drainData != null)
            {
                drainData.totaldmg = (long)(drainData.totaldmg + dmg).Val;
            }
            else
            {
                drainData = new SkillCounterData();
                drainData.totaldmg = (long)dmg.Val;
            }
            drainData.option = totalComboNum;
            HpDrainDic[Uid] = drainData;
        }
        if (isCombo && dmg > 0 && HasDrainF && totalComboNum >= leaderSkillHelper.GetDrainComboNum(true))
        {
            if (HpDrainDic.ContainsKey(Uid))
            {
                HpDrainDic[Uid].totaldmgF = (long)(HpDrainDic[Uid].totaldmgF + dmg).Val;
            }
            else
            {
                HpDrainDic[Uid] = new SkillCounterData();
                HpDrainDic[Uid].totaldmgF = (long)dmg.Val;
            }
            HpDrainDic[Uid].option = totalComboNum;
        }
    }
    /// <summary>
    /// Collects damage from unit attackers for edge armor, per attacker uid, for additional, normal
    /// and combo attacks only. The unit adds itself to unitRoot.EdgeArmorList once, so
    /// DoEdgeArmorDamage can be run for it later.
    /// </summary>
    private void SumEdgeArmorDmg(GameUtility.AttackType attackType, ISkillHandler handler, Dmg targetCounterDmg, GameUtility.Attr attr)
    {
        if (!IsEdgeArmor)
        {
            return;
        }
        if (handler == null || !handler.IsUnit)
        {
            return;
        }
        if (UnityUtility.isAddAttack(attackType) || UnityUtility.isAddAttack2(attackType) || UnityUtility.isNormal(attackType) || UnityUtility.isCombo(attackType))
        {
            SkillCounterData skillCounterData;
            if (EdgeArmorDic.TryGetValue(handler.Uid, out skillCounterData))
            {
                skillCounterData.totaldmg = (long)(skillCounterData.totaldmg + targetCounterDmg).Val;
            }
            else
            {
                skillCounterData = new SkillCounterData();
                skillCounterData.totaldmg = (long)targetCounterDmg.Val;
                EdgeArmorDic.Add(handler.Uid, skillCounterData);
            }
            if (!unitRoot.EdgeArmorList.Contains(this))
            {
                unitRoot.EdgeArmorList.Add(this);
            }
        }
    }
    /// <summary>
    /// Adds this hit to the attacker's cross-counter total, and the attribute of the latest hit
    /// replaces the stored one. Expects a non-null handler, because its Uid is read first.
    /// </summary>
    private void SumCrossCounterDmg(ISkillHandler handler, Dmg targetCounterDmg, GameUtility.Attr attr)
    {
        if (CrossCounterDic.ContainsKey(handler.Uid))
        {
            CrossCounterDic[handler.Uid].totaldmg = (long)(CrossCounterDic[handler.Uid].totaldmg + targetCounterDmg).Val;
        }
        else
        {
            CrossCounterDic[handler.Uid] = new SkillCounterData();
            CrossCounterDic[handler.Uid].totaldmg = (long)targetCounterDmg.Val;
        }
        CrossCounterDic[handler.Uid].attr = attr;
    }
    /// <summary>
    /// Counts attackers in SkillCounterDic whose units still exist and are neither dead nor in the
    /// grave.
    /// </summary>
    public int SkillDamageCounterTargetsNum
    {
        get
        {
            Dictionary<int, SkillCounterData>.Enumerator enumerator = SkillCounterDic.GetEnumerator();
            int count = 0;
            while (enumerator.MoveNext())
            {
                int key = enumerator.Current.Key;
                UnitController unitController = unitRoot.GetUnitController(key);
                if (unitController != null && !unitController.Dead && !unitController.Grave)
                {
                    count++;
                }
            }
            return count;
        }
    }
    /// <summary>
    /// Counts attackers in EdgeArmorDic whose units still exist and are neither dead nor in the
    /// grave.
    /// </summary>
    public int EdgeArmorTargetsNum
    {
        get
        {
            Dictionary<int, SkillCounterData>.Enumerator enumerator = EdgeArmorDic.GetEnumerator();
            int count = 0;
            while (enumerator.MoveNext())
            {
                int key = enumerator.Current.Key;
                UnitController unitController = unitRoot.GetUnitController(key);
                if (unitController != null && !unitController.Dead && !unitController.Grave)
                {
                    count++;
                }
            }
            return count;
        }
    }
    /// <summary>
    /// Pays back the skill damage collected from each attacker while this unit has the
    /// DamageSkillCounter buff. The callback runs once on every path. A dead, grave or
    /// multi-HP-dead unit calls it at once and returns. Otherwise the dictionary is cleared whether
    /// or not the buff is present.
    /// </summary>
    public void DoCounterSkillDamage(Action callback)
    {
        if (Dead || Grave || IsMultiHpDead)
        {
            if (callback != null)
            {
                callback();
            }
            return;
        }
        if (HasBuff(BuffType.DamageSkillCounter))
        {
            List<int>.Enumerator enumerator = new List<int>(SkillCounterDic.Keys).GetEnumerator();
            while (enumerator.MoveNext())
            {
                int attackerUid = enumerator.Current;
                int buffValue = buffHelper.GetValue<int>(BuffType.DamageSkillCounter);
                // The attacker's collected total is scaled by the percentage returned for the buff
                // value. If SkillCounterDetailReflectVal gives 30, a stored 1000 becomes 300.
                Dmg dmg = new Dmg(SkillCounterDic[attackerUid].totaldmg) * (UnitBuffHelper.SkillDamageCounterReflectVal(buffValue) / 100.0);
                UnitController unitController = unitRoot.GetUnitController(attackerUid);
                // Attackers that no longer exist, or that are dead or in the grave, receive
                // nothing.
                if (!(unitController == null) && !unitController.Dead && !unitController.Grave)
                {
                    GameUtility.Number2 loc = new GameUtility.Number2(unitController.Col, unitController.Row);
                    SkillCounterData skillCounterData = SkillCounterDic[attackerUid];
                    unitController.ReceiveSkillDamageCounter(dmg, skillCounterData.attr, unitController, loc, skillCounterData.effectLv, true, skillCounterData.isAwakenReflect, GameUtility.Attr.Fire, 0, GameUtility.Attr.Fire, 0);
                    // A target killed by the reflect is removed from every unit's SkillCounterDic.
                    // The loop may also remove it from this dictionary, so the keys are
                    // enumerated from a copy.
                    if (unitController.Dead || unitController.Grave)
                    {
                        List<UnitController> skillDmgCounterList = UnitRoot.SkillDmgCounterList;
                        if (skillDmgCounterList != null)
                        {
                            for (int i = 0; i < skillDmgCounterList.Count; i++)
                            {
                                if (skillDmgCounterList[i].SkillCounterDic != null)
                                {
                                    if (UnityUtility.GetValue<int, SkillCounterData>(skillDmgCounterList[i].SkillCounterDic, attackerUid, null) != null)
                                    {
                                        skillDmgCounterList[i].SkillCounterDic.Remove(attackerUid);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        SkillCounterDic.Clear();
        if (callback != null)
        {
            callback();
        }
    }
    /// <summary>
    /// Pays back edge-armor damage to each living attacker collected in EdgeArmorDic, then clears
    /// it and runs the callback. If this unit is dead or in the grave, the dictionary is cleared
    /// without any payback.
    /// </summary>
    public void DoEdgeArmorDamage(Action callback)
    {
        if (Dead || Grave)
        {
            EdgeArmorDic.Clear();
            if (callback != null)
            {
                callback();
            }
            return;
        }
        Dmg dmg = new Dmg(0);
        if (IsEdgeArmorLS || IsEdgeArmorFS)
        {
            Dictionary<int, SkillCounterData>.Enumerator enumerator = EdgeArmorDic.GetEnumerator();
            while (enumerator.MoveNext())
            {
                int key = enumerator.Current.Key;
                // The damage restarts at 0 for each attacker, so the leader and friend parts add
                // up separately for each target.
                dmg = new Dmg(0);
                UnitController unitController = unitRoot.GetUnitController(key);
                if (!(unitController == null) && !unitController.Dead && !unitController.Grave)
                {
                    // The target attack rate is used only when HasBadStatDmgUp is set; otherwise
                    // it stays 0 and no scaling is applied.
                    int targetAtkRef = (!HasBadStatDmgUp) ? 0 : GetTargetAtkRefLSFS(unitController);
                    if (IsEdgeArmorLS)
                    {
                        // The value at index 1 selects the mode. Mode 0 takes a percentage of this
                        // unit's AtkWithLSkill, mode 1 takes a percentage of the damage that
                        // attacker dealt, and mode 2 is a flat amount. Any other mode adds
                        // nothing.
                        int value = leaderSkillHelper.GetValue<int>(BuffType.EdgeArmor, 1);
                        if (value == 0)
                        {
                            // For example, AtkWithLSkill 2000 at 25 percent gives 500, and a
                            // target attack rate of 150 makes it 750.
                            Dmg lsDmg = AtkWithLSkill * (leaderSkillHelper.GetValue<double>(BuffType.EdgeArmor, 0) / 100.0);
                            if (targetAtkRef > 0)
                            {
                                lsDmg *= targetAtkRef / 100.0;
                            }
                            dmg += lsDmg;
                        }
                        else if (value == 1)
                        {
                            // For example, 4000 collected damage at 10 percent returns 400,
                            // truncated to a whole number by the cast.
                            dmg += (long)(EdgeArmorDic[key].totaldmg * (leaderSkillHelper.GetValue<double>(BuffType.EdgeArmor, 0) / 100.0));
                        }
                        else if (value == 2)
                        {
                            dmg += (long)leaderSkillHelper.GetValue<int>(BuffType.EdgeArmor, 0);
                        }
                    }
                    if (IsEdgeArmorFS)
                    {
                        // The friend leader skill uses the same three modes, read from its own
                        // values.
                        int fValue = leaderSkillHelper.GetFValue<int>(BuffType.EdgeArmor, 1);
                        if (fValue == 0)
                        {
                            Dmg fsDmg = AtkWithLSkill * (leaderSkillHelper.GetFValue<double>(BuffType.EdgeArmor, 0) / 100.0);
                            if (targetAtkRef > 0)
                            {
                                fsDmg *= targetAtkRef / 100.0;
                            }
                            dmg += fsDmg;
                        }
                        else if (fValue == 1)
                        {
                            dmg += (long)(EdgeArmorDic[key].totaldmg * (leaderSkillHelper.GetFValue<double>(BuffType.EdgeArmor, 0) / 100.0));
                        }
                        else if (fValue == 2)
                        {
                            dmg += (long)leaderSkillHelper.GetFValue<int>(BuffType.EdgeArmor, 0);
                        }
                    }
                    GameUtility.Number2 loc = new GameUtility.Number2(unitController.Col, unitController.Row);
                    unitController.EdgeArmorDamageCounter(dmg, GameUtility.Attr.None, unitController, loc, false, GameUtility.Attr.Fire, 0, GameUtility.Attr.Fire, 0);
                }
            }
        }
        // Cleared after every attacker has been paid, so the next round collects from zero.
        EdgeArmorDic.Clear();
        if (callback != null)
        {
            callback();
        }
    }
}
