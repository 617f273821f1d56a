/// <summary>
/// Decides whether the AI should use a gravity skill for the unit with Uid skillPlayer. DoAction
/// finds that unit on the grid, checks readiness and chain type for the awakened or normal skill,
/// and asks IsTarget about the primary and then the secondary skill. IsTarget passes only for the
/// Gravity kind and reports true when GetTargetUnit finds at least one unit of the opposing stand
/// in range.
/// </summary>
public class GameAISkillGravity : GameAISkill
{
	public GameAISkillGravity(UnitRootController uniRoot, FieldRootController fldRoot)
	{
	}

	/// <summary>
	/// スキルを使う
	/// </summary>
	public override bool DoAction( int skillPlayer, AIUnit[,] units, bool isChain, int skillOrder, bool isAwakenSkill )
	{
		//スキル使用者を探す
		for( int col = 0; col < GamePlayManager.F_COL; col++ )
		{
			for( int row = 0; row < GamePlayManager.F_ROW; row++ )
			{
				AIUnit unit = units[col, row];
				if( unit == null ){
					continue;
				}
				UnitController playUnit = unit.unit;
				if( playUnit.Uid != skillPlayer ){
					continue;
				}

				if( isAwakenSkill )
				{
					if (playUnit.canFireAwakenSkillCost == false)
					{
						//覚醒スキル使用不可なので終わり
						return false;
					}

					if (isChain)
					{
						if (playUnit.AWK_SType != SkillType.Chain)
						{
							return false;
						}
					}
					else
					{
						if (playUnit.AWK_SType == SkillType.Chain)
						{
							return false;
						}
					}

					//スキル他
					if( IsTarget( col, row, units, playUnit.AwakenSkill, playUnit.AWK_SKind, playUnit.AWK_SkillRange, playUnit.Stand, false, skillOrder ) ||
						IsTarget( col, row, units, playUnit.AwakenSkill2, playUnit.AWK_SKind2, playUnit.AWK_SkillRange2, playUnit.Stand, true, skillOrder ) )
					{
						//使える
						return true;
					}
				}
				else
				{
					// A normal skill must exist and have SkillPoint at zero; a positive value
					// means it is still charging.
					if( playUnit.Skill == 0 || playUnit.SkillPoint > 0 ){
						return false;
					}
					if( isChain )
					{
						if( playUnit.SType != SkillType.Chain )
						{
							return false;
						}
					}
					else
					{
						if( playUnit.SType == SkillType.Chain )
						{
							return false;
						}
					}

					//スキル他
					if( IsTarget( col, row, units, playUnit.Skill, playUnit.SKind, playUnit.SkillRange, playUnit.Stand, false, skillOrder ) ||
						IsTarget( col, row, units, playUnit.Skill2, playUnit.SKind2, playUnit.SkillRange2, playUnit.Stand, true, skillOrder ) )
					{
						//使える
						return true;
					}
				}
			}
		}

		return false;
	}

	/// <summary>
	/// スキルが使えるか
	/// </summary>
	private bool IsTarget( int col, int row, AIUnit[,] units, int skillId, SkillKind skillKind, int skillRange, GameUtility.UnitStand stand, bool isSecondary, int skillOrder )
	{
		if( skillId == 0 || skillKind != SkillKind.Gravity ){
			return false;
		}
		// Only the secondary skill needs master data here, to apply the chain-boost gate: with
		// chainPlus 2, skillOrder 0 or 1 rejects it.
		if( isSecondary )
		{
			SkillMasterModel skill = MasterManager.Instance.GetSkill( skillId );
			if( skill == null ){
				return false;
			}
			if( skill.chainPlus > 0 )
			{
				//チェインブースト中はチェーンブーストは使わない
				if( skillOrder < skill.chainPlus )
				{
					return false;
				}
			}
		}
		// The target side is always the reverse of the user's stand, so only opposing units count.
		System.Collections.Generic.List<AIUnit> targetUnits = GetTargetUnit( col, row, skillRange, units, stand, UnityUtility.GetReverse( stand ), skillId );
		if( targetUnits == null || targetUnits.Count <= 0 ){
			return false;
		}
		return true;
	}
}
