/*
 * Decides whether a unit should fire a skill that raises or lowers skill counts. DoAction finds
 * the unit owned by the skill player and checks cost, readiness and chain type. It then tries the
 * primary and then the secondary skill through IsTarget. IsTarget accepts only SkillCountUp or
 * SkillCountDown kinds, works out which side is targeted, and succeeds on the first eligible
 * target.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameAISkillTurnUp : GameAISkill
{
	public GameAISkillTurnUp(UnitRootController uniRoot, FieldRootController fldRoot)
	{
	}

	/// <summary>
	/// As with other skills, only the first unit with the skill player's Uid is judged, and any
	/// failed check ends the search with false.
	/// </summary>
	public override bool DoAction(int skillPlayer, AIUnit[,] units, bool isChain, int skillOrder, bool isAwakenSkill)
	{
		for ( int i = 0 ; i < GamePlayManager.F_COL ; ++i ) {
			for ( int j = 0 ; j < GamePlayManager.F_ROW ; ++j ) {
				AIUnit unit = units[i, j];
				if ( unit == null )
					continue;

				var uo = unit.unit;
				if ( uo.Uid != skillPlayer )
					continue;

				if ( isAwakenSkill ) {
					if ( uo.canFireAwakenSkillCost == false )
						return false;

					if ( isChain ) {
						if ( uo.AWK_SType != SkillType.Chain )
							return false;
					}
					else if ( uo.AWK_SType == SkillType.Chain )
						return false;

					// Awaken calls pass true for isAwakenSkill, which lets the user itself count
					// as a target.
					if ( IsTarget(i, j, units, uo.AwakenSkill, uo.AWK_SKind, uo.AWK_SkillRange, uo.Stand, skillPlayer, false, skillOrder, true) ||
						 IsTarget(i, j, units, uo.AwakenSkill2, uo.AWK_SKind2, uo.AWK_SkillRange2, uo.Stand, skillPlayer, true, skillOrder, true) )
						 return true;
				}
				else {
					if ( uo.Skill == 0 || uo.SkillPoint > 0 )
						return false;

					if ( isChain ) {
						if ( uo.SType != SkillType.Chain )
							return false;
					}
					else if ( uo.SType == SkillType.Chain )
						return false;

					if ( IsTarget(i, j, units, uo.Skill, uo.SKind, uo.SkillRange, uo.Stand, skillPlayer, false, skillOrder) ||
						 IsTarget(i, j, units, uo.Skill2, uo.SKind2, uo.SkillRange2, uo.Stand, skillPlayer, true, skillOrder)  )
						 return true;
				}
			}
		}

		return false;
	}

    private bool IsTarget(int col, int row, AIUnit[,] units,
                          int skillId, SkillKind skillKind, int skillRange,
                          GameUtility.UnitStand stand, int skillPlayerUid, bool isSecondary, int skillOrder, bool isAwakenSkill = false)
    {
        // No other skill kind is handled here.
        if (skillKind != SkillKind.SkillCountUp && skillKind != SkillKind.SkillCountDown)
            return false;

        SkillMasterModel sm = MasterManager.Instance.GetSkill(skillId);
        if (sm == null)
            return false;

        // The secondary skill needs a skill order of at least chainPlus. For example, chainPlus 2
        // with skillOrder 1 is rejected, while skillOrder 2 is allowed.
        if (isSecondary && (sm.chainPlus > 0 && skillOrder < sm.chainPlus))  //2ch目以降のスキルが撃てるか判定
            return false;

        GameUtility.UnitStand skStand = stand;
        // With the reverse-target bit set, targets must stand on the opposite side, while
        // GetTargetUnit still also receives the user's own stand.
        if ((sm.optionbit & GameUtility.SKILL_OPTBIT_REVERSE_TARGET) > 0) 	 // 敵味方フラグ反転
            skStand = stand.GetReverse();

        // A positive prm1 makes any valid target enough, whatever its current count.
        bool forced = sm.prm1 > 0;  //効果無しでもcdはあげる
        List<AIUnit> targetUnits = GetTargetUnit(col, row, skillRange, units, stand, skStand, skillId);

        if (targetUnits == null) return false;

        for (int i = 0; i < targetUnits.Count; ++i)
        {
            var x = targetUnits[i];

            // For normal skills the user never targets itself.
            if (isAwakenSkill == false && x.unit.Uid == skillPlayerUid) continue;

            if (x.unit.Stand != skStand) continue ;

            // A target needs a nonzero Skill and a SkillPoint of at least add. For example, a
            // chain skill passes over a target with SkillPoint 1 but accepts one with 2.
            int add = (sm.type == SkillType.Chain ? 2 : 1);

            if (forced) return true;

            if (x.unit.Skill == 0 || x.unit.SkillPoint < add) continue ;

            return true;
        }

        return false;
    }
}
