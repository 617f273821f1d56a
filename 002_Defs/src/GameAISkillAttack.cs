/*
 * Decides whether a given unit can fire an attack skill right now and would hit at least one
 * opposing unit. DoAction scans the board for the unit whose Uid equals skillPlayer and checks
 * readiness for either its awaken skill or its normal skill. It then asks IsTarget about the
 * primary and the secondary skill, and IsTarget uses the inherited GetTargetUnit against the
 * opposite side.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameAISkillAttack : GameAISkill
{
    /// <summary>
    /// The arguments are not stored. The base parameterless constructor runs, so unitRoot and
    /// fieldRoot remain null.
    /// </summary>
    public GameAISkillAttack(UnitRootController uniRoot, FieldRootController fldRoot)
    {
    }

    /// <summary>
    /// The awaken path needs canFireAwakenSkillCost; a chain request then accepts only AWK_SType 0,
    /// and a non-chain request only a nonzero value. The normal path needs a skill id and
    /// SkillPoint at or below 0, with the same rule on SType. Any failed check returns false at
    /// once. A ready unit without targets lets the scan run on to the final false.
    /// </summary>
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
                            if (this.IsTarget(col, row, units, unit.AwakenSkill, unit.AWK_SKind, unit.AWK_SkillRange, unit.Stand, false, skillOrder) || this.IsTarget(col, row, units, unit.AwakenSkill2, unit.AWK_SKind2, unit.AWK_SkillRange2, unit.Stand, true, skillOrder))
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
                            if (this.IsTarget(col, row, units, unit.Skill, unit.SKind, unit.SkillRange, unit.Stand, false, skillOrder) || this.IsTarget(col, row, units, unit.Skill2, unit.SKind2, unit.SkillRange2, unit.Stand, true, skillOrder))
                                return true;
                        }
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Secondary skills also need a skill record and, when chainPlus is positive, a skillOrder of
    /// at least chainPlus: chainPlus 2 rejects order 1 and accepts order 2.
    /// </summary>
    private bool IsTarget(int col, int row, AIUnit[,] units, int skillId, SkillKind skillKind, int skillRange, GameUtility.UnitStand stand, bool isSecondary, int skillOrder)
    {
        if (skillId == 0 || skillKind != SkillKind.Atk)
            return false;
        if (isSecondary)
        {
            SkillMasterModel skill = MasterManager.Instance.GetSkill(skillId);
            if (skill == null || skill.chainPlus > 0 && skillOrder < skill.chainPlus)
                return false;
        }
        List<AIUnit> targetUnit = this.GetTargetUnit(col, row, skillRange, units, stand, UnityUtility.GetReverse(stand), skillId);
        // GetTargetUnit returns null only when the selected handler table is missing.
        return targetUnit != null && targetUnit.Count > 0;
    }
}
