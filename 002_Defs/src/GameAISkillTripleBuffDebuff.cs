/*
 * Decides whether a unit can usefully fire its triple buff or debuff skill. DoAction scans the
 * grid for the unit whose Uid matches the skill player and checks cost, readiness and chain type.
 * It then asks IsTarget about the primary and then the secondary skill. IsTarget loads the skill
 * master and keeps only skills with cid 15. It gathers the targets and reports true as soon as any
 * of the skill's three buffs would add something to a target.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameAISkillTripleBuffDebuff : GameAISkill
{
    public GameAISkillTripleBuffDebuff(UnitRootController uniRoot, FieldRootController fldRoot)
    {
    }

    /// <summary>
    /// Only the first unit with the skill player's Uid is judged, because a failed check returns
    /// false at once instead of scanning further. True needs the primary or the secondary skill to
    /// find a target.
    /// </summary>
    public override bool DoAction(int skillPlayer, AIUnit[,] units, bool isChain, int skillOrder, bool isAwakenSkill)
    {
        for (int i = 0; i < GamePlayManager.F_COL; ++i)
        {
            for (int j = 0; j < GamePlayManager.F_ROW; ++j)
            {
                AIUnit unit = units[i, j];
                if (unit == null)
                    continue;

                var uo = unit.unit;
                if (uo.Uid != skillPlayer)
                    continue;

                if (isAwakenSkill)
                {
                    if (uo.canFireAwakenSkillCost == false)
                        return false;

                    // Chain requests accept only chain-type awaken skills and non-chain requests
                    // reject them, so each call judges one kind of skill.
                    if (isChain)
                    {
                        if (uo.AWK_SType != SkillType.Chain)
                            return false;
                    }
                    else if (uo.AWK_SType == SkillType.Chain)
                        return false;

                    if (IsTarget(i, j, units, uo, false, skillOrder, isAwakenSkill) || IsTarget(i, j, units, uo, true, skillOrder, isAwakenSkill))
                        return true;
                }
                else
                {
                    // Firing a normal skill needs a nonzero Skill id and a SkillPoint of zero or
                    // less.
                    if (uo.Skill == 0 || uo.SkillPoint > 0)
                        return false;

                    if (isChain)
                    {
                        if (uo.SType != SkillType.Chain)
                            return false;
                    }
                    else if (uo.SType == SkillType.Chain)
                        return false;

                    if (IsTarget(i, j, units, uo, false, skillOrder, isAwakenSkill) || IsTarget(i, j, units, uo, true, skillOrder, isAwakenSkill))
                        return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Picks the skill id and range from the primary or secondary slot, normal or awaken. For
    /// example, isSecondary and isAwakenSkill both true use AwakenSkill2 and AWK_SkillRange2.
    /// </summary>
    private bool IsTarget(int col, int row, AIUnit[,] units, UnitController userUnit, bool isSecondary, int skillOrder, bool isAwakenSkill)
    {
        int skillId = isSecondary ? userUnit.Skill2 : userUnit.Skill;
        int skillrange = isSecondary ? userUnit.SkillRange2 : userUnit.SkillRange;
        GameUtility.UnitStand userStand = userUnit.Stand;
        if (isAwakenSkill)
        {
            // The awaken values replace the normal ones picked above, and the primary or secondary
            // choice still applies.
            skillId = isSecondary ? userUnit.AwakenSkill2 : userUnit.AwakenSkill;
            skillrange = isSecondary ? userUnit.AWK_SkillRange2 : userUnit.AWK_SkillRange;
        }

        SkillMasterModel sm = MasterManager.Instance.GetSkill(skillId);
        if (sm == null)
            return false;
        //トリプルバフ条件
        if (sm.cid != 15)
            return false;


        //2ch目以降のスキルが撃てるか判定
        if (isSecondary && (sm.chainPlus > 0 && skillOrder < sm.chainPlus))
            return false;

        // The user's stand fills both stand arguments, and no reverse-target option is applied
        // here.
        List<AIUnit> targetUnits = GetTargetUnit(col, row, skillrange, units, userStand, userStand, skillId);

        if (targetUnits == null) return false;

        // Returns true on the first target and buff slot where the buff would add something. The
        // result is false only if no target and no slot qualifies.
        for (int i = 0; i < targetUnits.Count; ++i)
        {
            var x = targetUnits[i]; //味方ひとりにつき
            // The three buffs are read from the skill master by slot index 0, 1 and 2.
            for (int j = 0; j < 3; ++j)
            {
                //付与されるバフ
                BuffType ifEffectBT;
                // Large units read the buff type through the large-unit controller and the rest
                // use the normal one, both keyed on slot j and sm.
                if (UnityUtility.isLarge(userUnit.Size))
                {
                    ifEffectBT = (BuffType)LargeSkillTripleBuffController.GetBuffTypeByPrm1(j,sm);
                }else
                {
                    ifEffectBT = (BuffType)SkillTripleBuffController.GetBuffTypeByPrm1(j, sm);
                }
                  

                //if付与されるトリプルバフで　攻撃デバフ＆防御デバフが、付与対象に  共存していないなら付与 
                if (ifEffectBT == BuffType.DefDec || ifEffectBT == BuffType.DefDecMelee  || ifEffectBT == BuffType.DefDecSkill)
                {
                    // A target holding no member of the defense-down set makes this slot useful.
                    if (x.unit.HasBuffOr(GameUtility.BuffTypeDefDecSet) == false)
                    {
                        return true;
                    }
                }

                //攻撃バフと防御バフが重複かかり問題の例
                if (ifEffectBT == BuffType.DefInc || ifEffectBT == BuffType.DefIncMelee  || ifEffectBT == BuffType.DefIncSkill)
                {
                    // A target holding no member of the defense-up set makes this slot useful.
                    if (x.unit.HasBuffOr(GameUtility.BuffTypeDefIncSet) == false)
                    {
                        return true;
                    }   
                }
                // if攻撃バフ 付与で　付与対象に でバフなかったら
                if (ifEffectBT == BuffType.DmgUp ||ifEffectBT == BuffType.DmgUpMelee   ||ifEffectBT == BuffType.DmgUpSkill)
                {
                    // A target holding no member of the damage-up set makes this slot useful.
                    if (x.unit.HasBuffOr(GameUtility.BuffTypeDmgUpSet) == false)
                    {
                        return true;
                    }
                }
                //攻撃デバフ
                if (ifEffectBT == BuffType.DmgDown ||ifEffectBT == BuffType.DmgDownMelee    ||ifEffectBT == BuffType.DmgDownSkill)
                {
                    // A target holding no member of the damage-down set makes this slot useful.
                    if (x.unit.HasBuffOr(GameUtility.BuffTypeDmgDownSet) == false)
                    {
                        return true;
                    }
                }
                // A slot whose type is -1 is skipped. Otherwise the exact type is checked, so a
                // target that holds another member of the same group but not this type still
                // counts.
                if((int)ifEffectBT != -1)
                {
                    if (x.unit.HasBuff(ifEffectBT) == false)
                    { 
                        return true;
                    }
                }
            }//3回繰り返す
        }
           


        // No target lacked any of the granted buffs.
        return false;
    }
}
