/*
 * Decides whether a unit should fire a skill of kind BuffDown. DoAction uses the same caster
 * lookup and readiness rules as the other skill checks and passes the caster itself to IsTarget.
 * IsTarget resolves the skill record and picks the side to search. It returns true either through
 * a full-charge shortcut or when a unit in range meets the condition for the skill's cid (2 or 6).
 * IsSealOk supports the seal case of cid 2.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameAISkillBuffDown : GameAISkill
{
    /// <summary>
    /// Only unitRoot is kept, because IsInChargeForceBuff reads it; fieldRoot stays null.
    /// </summary>
    public GameAISkillBuffDown(UnitRootController uniRoot, FieldRootController fldRoot)
    {
        this.unitRoot = uniRoot;
    }

    public override bool DoAction(int skillPlayer, AIUnit[,] units, bool isChain, int skillOrder, bool isAwakenSkill)
    {
        for (int col = 0; col < GamePlayManager.F_COL; ++col)
        {
            for (int row = 0; row < GamePlayManager.F_ROW; ++row)
            {
                AIUnit aiUnit = units[col, row];
                if (aiUnit != null)
                {
                    UnitController unit = aiUnit.unit;
                    if (unit.Uid == skillPlayer)
                    {
                        if (isAwakenSkill)
                        {
                            if (!unit.canFireAwakenSkillCost)
                                return false;
                            if (isChain)
                            {
                                if (unit.AWK_SType != 0)
                                    return false;
                            }
                            else if (unit.AWK_SType == 0)
                                return false;
                            // The caster is passed as trgUnit so that IsTarget can test its charge
                            // state.
                            if (this.IsTarget(col, row, units, unit.AwakenSkill, unit.AWK_SKind, unit.AWK_SkillRange, unit.Stand, false, skillOrder, isAwakenSkill, unit) || this.IsTarget(col, row, units, unit.AwakenSkill2, unit.AWK_SKind2, unit.AWK_SkillRange2, unit.Stand, true, skillOrder, isAwakenSkill, unit))
                                return true;
                        }
                        else
                        {
                            if (unit.Skill == 0 || unit.SkillPoint > 0)
                                return false;
                            if (isChain)
                            {
                                if (unit.SType != 0)
                                    return false;
                            }
                            else if (unit.SType == 0)
                                return false;
                            if (this.IsTarget(col, row, units, unit.Skill, unit.SKind, unit.SkillRange, unit.Stand, false, skillOrder, isAwakenSkill, unit) || this.IsTarget(col, row, units, unit.Skill2, unit.SKind2, unit.SkillRange2, unit.Stand, true, skillOrder, isAwakenSkill, unit))
                                return true;
                        }
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Unlike the other checks, the skill record is fetched for primary skills too. A missing
    /// record or cid 15 always rejects the skill.
    /// </summary>
    private bool IsTarget(int col, int row, AIUnit[,] units, int skillId, SkillKind skillKind, int skillRange, GameUtility.UnitStand stand, bool isSecondary, int skillOrder, bool isAwakenSkill, UnitController trgUnit = null)
    {
        if (skillKind != SkillKind.BuffDown)
            return false;
        SkillMasterModel skill = MasterManager.Instance.GetSkill(skillId);
        if (skill == null || skill.cid == 15 || (isSecondary && skill.chainPlus > 0 && skillOrder < skill.chainPlus))
            return false;
        // For cid 2 with prm1 of 68 or above, the target side follows the reverse-target option
        // bit: set means the caster's own side, clear means the opposite side. Every other case
        // searches the opposite side.
        bool flag1 = skill.cid == 2 && skill.prm1 >= 68;
        GameUtility.UnitStand trgStand;
        if (flag1)
        {
            bool reverseTarget = (skill.optionbit & GameUtility.SKILL_OPTBIT_REVERSE_TARGET) > 0;
            trgStand = !reverseTarget ? UnityUtility.GetReverse(stand) : stand;
        }
        else
            trgStand = UnityUtility.GetReverse(stand);
        List<AIUnit> targetUnit = this.GetTargetUnit(col, row, skillRange, units, stand, trgStand, skillId);
        if (targetUnit == null)
            return false;
        // Normal skills from a fully charged caster fire when anything is in range. With nothing
        // in range, they still fire when IsInChargeForceBuff holds for the caster.
        if (!isAwakenSkill && this.IsChargeMax(trgUnit) && (targetUnit.Count > 0 || this.IsInChargeForceBuff(trgUnit)))
            return true;
        for (int index = 0; index < targetUnit.Count; ++index)
        {
            UnitController unit = targetUnit[index].unit;
            // Under cid 2, a target counts when it passes the type and attribute filter (applied
            // only when flag1 is set). For an ordinary buff type it must also not have that buff
            // fixed. For EffectSeal it must not hold the EffectSeal seal, and at least one of prm3
            // to prm8 must name a seal it lacks.
            if (skill.cid == 2)
            {
                bool isTarget = true;
                if (flag1)
                    isTarget = GameUtility.IsTargetByTypeAttr(unit.Model, skill.targetType, skill.target, 0, (GameUtility.Condition)skill.pairCond, (GameUtility.Condition)skill.typeCond, false);
                if (isTarget && (skill.prm1 != (int)BuffType.EffectSeal ? !unit.HasBuffFixed((BuffType)skill.prm1) : !unit.HasSeal(BuffType.EffectSeal) && (this.IsSealOk(unit, skill.prm3) || this.IsSealOk(unit, skill.prm4) || this.IsSealOk(unit, skill.prm5) || this.IsSealOk(unit, skill.prm6) || this.IsSealOk(unit, skill.prm7) || this.IsSealOk(unit, skill.prm8))))
                    return true;
            }
            if (skill.cid == 6)
            {
                // Bit 1 of prm2 matches a bound target and bit 2 matches a charging one.
                for (int index1 = 0; index1 < 2; ++index1)
                {
                    if ((skill.prm2 & 1) > 0 && unit.HasBind)
                        return true;
                    if ((skill.prm2 & 2) > 0 && unit.SkillCharging)
                        return true;
                }
                // Buff indices 0 to 31 read their mask from prm1 and 32 to 63 from prm5. The scan
                // runs upward, so the first group whose set the target holds nothing of decides
                // the whole result and ends IsTarget: index 2 tests bit value 4, index 3 bit 8,
                // index 20 bit 1048576 and index 21 bit 2097152. A target holding something from
                // every set is passed over for the next one.
                for (int index1 = 0; index1 < (int)BuffType.End; ++index1)
                {
                    int index2 = index1 / 32;
                    int buffBits = skill.prm1;
                    if (index2 == 1)
                        buffBits = skill.prm5;
                    if (index1 == 21 || index1 == 56 || index1 == 58)
                    {
                        if (!unit.HasBuffOr(GameUtility.BuffTypeDefDecSet))
                            return (buffBits & 2097152) > 0;
                    }
                    if (index1 == 3 || index1 == 52 || index1 == 54)
                    {
                        if (!unit.HasBuffOr(GameUtility.BuffTypeDmgUpSet))
                            return (buffBits & 8) > 0;
                    }
                    if (index1 == 20 || index1 == 55 || index1 == 57)
                    {
                        if (!unit.HasBuffOr(GameUtility.BuffTypeDefIncSet))
                            return (buffBits & 1048576) > 0;
                    }
                    if ((index1 == 2 || index1 == 51 || index1 == 53) && !unit.HasBuffOr(GameUtility.BuffTypeDmgDownSet))
                        return (buffBits & 4) > 0;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Maps one seal id from prm3 to prm8 to a buff type. Ids at or below 0, and ids that map to
    /// None, never count; otherwise the result is true when the target does not already hold that
    /// seal.
    /// </summary>
    private bool IsSealOk(UnitController targetUnit, int effectSealId)
    {
        if (effectSealId <= 0)
            return false;
        BuffType buffType = SkillController.SealToBuffType(effectSealId);
        return buffType != BuffType.None && !targetUnit.HasSeal(buffType);
    }
}
