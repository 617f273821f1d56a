/// <summary>
/// Decides whether the AI should fire a buff-type skill for the unit whose Uid equals skillPlayer.
/// DoAction scans the grid for that unit, checks that the awakened or normal skill is ready and
/// that its chain type matches isChain, then asks IsTarget about the primary skill and, only if
/// that fails, the secondary one. IsTarget filters by kind and master data, gathers units in range
/// through GetTargetUnit, and returns true when a charge-max shortcut applies or a target still
/// lacks a buff the skill can give.
/// </summary>
public class GameAISkillBuffUp : GameAISkill
{
	public GameAISkillBuffUp( UnitRootController uniRoot, FieldRootController fldRoot )
	{
		unitRoot = uniRoot;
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
					if ( IsTarget( col, row, units, playUnit.AwakenSkill, playUnit.AWK_SKind, playUnit.AWK_SkillRange, playUnit.Stand, false, skillOrder, isAwakenSkill, playUnit ) ||
						 IsTarget( col, row, units, playUnit.AwakenSkill2, playUnit.AWK_SKind2, playUnit.AWK_SkillRange2, playUnit.Stand, true, skillOrder, isAwakenSkill, playUnit ) )
					{
						//使える
						return true;
					}
				}
				else
				{
					// A normal skill is ready only when it exists and SkillPoint has counted down
					// to zero; any remaining points mean it is still charging.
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
					if( IsTarget( col, row, units, playUnit.Skill, playUnit.SKind, playUnit.SkillRange, playUnit.Stand, false, skillOrder, isAwakenSkill, playUnit ) ||
						IsTarget( col, row, units, playUnit.Skill2, playUnit.SKind2, playUnit.SkillRange2, playUnit.Stand, true, skillOrder, isAwakenSkill, playUnit ) )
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
	private bool IsTarget( int col, int row, AIUnit[,] units, int skillId, SkillKind skillKind, int skillRange, GameUtility.UnitStand stand, bool isSecondary, int skillOrder, bool isAwakenSkill, UnitController trgUnit = null)
	{
		if( ! SkillMasterModel.IsBuffUpKind( skillKind ) ){
			return false;
		}

		SkillMasterModel skill = MasterManager.Instance.GetSkill( skillId );
		if( skill == null ){
			return false;
		}
		if( skill.cid == 15 ){ // ユニットコマンドスキルは除く
			return false;
		}

		// For the secondary skill with a chain boost, e.g. chainPlus 3: skillOrder 0, 1 or 2
		// rejects it, and 3 or more lets it through.
		if( isSecondary && skill.chainPlus > 0 )
		{
			//チェインブースト中はチェーンブーストは使わない
			if( skillOrder < skill.chainPlus )
			{
				return false;
			}
		}
		#region Fix 状態異常を解除する味方のみの範囲を設定するとメモリ不足になる問題を修正
		bool isCure = (skill.cid == 2);
		// Only cid 2 skills whose prm1 is 68 or above take the reverse path, where the option bit
		// may flip the target side; every other skill targets the user's own stand.
		bool isReverse = isCure && (skill.prm1 >= 68);

		System.Collections.Generic.List<AIUnit> targetUnits = null;
		GameUtility.UnitStand targetStand;

		// 状態異常解除の味方のみが敵の場合はここで攻撃対象を判定しない
		if (isReverse)
		{
			bool reverseTarget = (skill.optionbit & GameUtility.SKILL_OPTBIT_REVERSE_TARGET) > 0;
			targetStand = (reverseTarget) ? UnityUtility.GetReverse(stand) : stand;
		}
		else
		{
			targetStand = stand;
		}

		targetUnits = GetTargetUnit(col, row, skillRange, units, stand, targetStand, skillId);

		// A null list ends the check, but an empty list does not, so the charge-max branch below
		// can still return true with no targets.
		if (targetUnits == null)
		{
			// 攻撃対象がいない場合は条件判定をしない
			return false;
		}
		#endregion // 状態異常を解除する味方のみの範囲を設定するとメモリ不足になる問題を修正

		// Outside awakened use, a unit at full charge takes the skill when it has any target or
		// IsInChargeForceBuff holds, skipping the per-target buff checks.
		if (!isAwakenSkill && IsChargeMax(trgUnit))
		{
			if (targetUnits.Count > 0 || IsInChargeForceBuff(trgUnit))
			{
				return true;
			}
		}
		
		for( int i = 0; i < targetUnits.Count; i++ )
		{
			UnitController unit = targetUnits[i].unit;
			if( skill.cid == 2 )
			{
				bool isDel = true;
				if (isReverse)
				{
					isDel = GameUtility.IsTargetByTypeAttr(unit.Model, skill.targetType, skill.target, 0, (GameUtility.Condition)skill.pairCond, (GameUtility.Condition)skill.typeCond, false);
				}

				// The target qualifies when it passes the type filter (always, unless on the
				// reverse path) and does not already hold a fixed buff of type prm1.
				if (isDel && !unit.HasBuffFixed((BuffType)skill.prm1))
				{
					return true;
				}
			}
			else if (skill.cid == 6)
			{
				for( int n = 0; n < 2; n++ )
				{
					// Either prm4 flag is enough: a bound unit or one still charging its skill
					// makes the skill worth using.
					if (((skill.prm4 & (int)Constants.Skill.Cid6Prm4.NoneBind) > 0) && unit.HasBind)
					{
						return true;
					}

					if (((skill.prm4 & (int)Constants.Skill.Cid6Prm4.NoneCharge) > 0) && unit.SkillCharging)
					{
						return true;
					}
				}

				for( int i2 = 0; i2 < (int)BuffType.End; ++i2 )
				{
					// Buff types 0 to 31 read their flag bits from prm3 and 32 to 63 from prm6;
					// for example BuffType 35 gives idx 1 and uses prm6.
					int idx = i2 / 32;
					int prm = skill.prm3;
					if (idx == 1)
					{
						prm = skill.prm6;
					}

					// The method returns at the first group whose whole buff set the unit lacks,
					// answering with whether the skill's prm bit for that group is set.
					if( i2 == (int)BuffType.DefDec || i2 == (int)BuffType.DefDecMelee || i2 == (int)BuffType.DefDecSkill  )
					{
						if (!unit.HasBuffOr(GameUtility.BuffTypeDefDecSet))
						{
							return ((prm & (int)Constants.Skill.Cid6Prm3.DefDown ) > 0);
						}
					}
					if( i2 == (int)BuffType.DmgUp || i2 == (int)BuffType.DmgUpMelee || i2 == (int)BuffType.DmgUpSkill )
					{
						if (!unit.HasBuffOr(GameUtility.BuffTypeDmgUpSet))
						{
							return ((prm & (int)Constants.Skill.Cid6Prm3.AtkUp ) > 0);
						}
					}
					if( i2 == (int)BuffType.DefInc || i2 == (int)BuffType.DefIncMelee || i2 == (int)BuffType.DefIncSkill  )
					{
						if (!unit.HasBuffOr(GameUtility.BuffTypeDefIncSet))
						{
							return ((prm & (int)Constants.Skill.Cid6Prm3.DefUp ) > 0);
						}
					}
					if( i2 == (int)BuffType.DmgDown || i2 == (int)BuffType.DmgDownMelee || i2 == (int)BuffType.DmgDownSkill )
					{
						if (!unit.HasBuffOr(GameUtility.BuffTypeDmgDownSet))
						{
							return ((prm & (int)Constants.Skill.Cid6Prm3.AtkDown ) > 0);
						}
					}
				}
			}
		}
		return false;
	}
}
