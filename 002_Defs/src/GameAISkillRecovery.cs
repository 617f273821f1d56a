/// <summary>
/// Decides whether the AI should use a recovery skill for the unit with Uid skillPlayer. DoAction
/// finds the unit, checks readiness and chain type, and calls IsTarget for the primary then the
/// secondary skill. IsTarget checks kind, master data and the chain-boost gate, gathers units in
/// range on the chosen side, and then tries several HP tests against the thresholds below, any one
/// of which is enough; a poison check comes last.
/// </summary>
public class GameAISkillRecovery : GameAISkill
{
	/// <summary>
	/// Thresholds are percentages compared after truncation to int, so a leader at 79.9 percent
	/// counts as 79 and is below leaderHp.
	/// </summary>
	private	int leaderHp = 80; // リーダー、HP比率（規定以下なら回復する）
	private	int TeamHp = 60; // 味方全体、HP比率（規定以下なら回復する）
	private	int selfHp = 50; // 自分、HP比率（規定以下なら回復する）
	private	int mostHp = 40; // 対象全体で最小の人、HP比率（規定以下なら回復する）

	public GameAISkillRecovery(UnitRootController uniRoot, FieldRootController fldRoot)
	{
	}

	/// <summary>
	/// スキルを使う
	/// </summary>
	override public bool DoAction( int skillPlayer, AIUnit[,] units, bool isChain, int skillOrder, bool isAwakenSkill )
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
					if( IsTarget(col, row, units, playUnit.AwakenSkill, playUnit.AWK_SKind, playUnit.AWK_SkillRange, playUnit.Stand, skillPlayer, false, skillOrder, isAwakenSkill, playUnit) ||
						IsTarget(col, row, units, playUnit.AwakenSkill2, playUnit.AWK_SKind2, playUnit.AWK_SkillRange2, playUnit.Stand, skillPlayer, true, skillOrder, isAwakenSkill, playUnit) )
					{
						//使える
						return true;
					}
				}
				else
				{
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
					if( IsTarget(col, row, units, playUnit.Skill, playUnit.SKind, playUnit.SkillRange, playUnit.Stand, skillPlayer, false, skillOrder, isAwakenSkill, playUnit) ||
						IsTarget(col, row, units, playUnit.Skill2, playUnit.SKind2, playUnit.SkillRange2, playUnit.Stand, skillPlayer, true, skillOrder, isAwakenSkill, playUnit) )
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
	private bool IsTarget(int col, int row, AIUnit[,] units, int skillId, SkillKind skillKind, int skillRange, GameUtility.UnitStand stand, int skillPlayer, bool isSecondary, int skillOrder, bool isAwakenSkill, UnitController trgUnit = null )
	{
		if( skillId == 0 || skillKind != SkillKind.Recovery ){
			return false;
		}
		SkillMasterModel skill = MasterManager.Instance.GetSkill( skillId );
		if( skill == null ){
			return false;
		}
		if( isSecondary && skill.chainPlus > 0 )
		{
			//チェインブースト中はチェーンブーストは使わない
			if( skillOrder < skill.chainPlus )
			{
				return false;
			}
		}
		GameUtility.UnitStand targetStand = stand;
		bool reverseTarget = ( skill.optionbit & GameUtility.SKILL_OPTBIT_REVERSE_TARGET ) > 0;
		if( reverseTarget ){
			// A stand other than Player or Enemy cannot be reversed, so the skill is rejected.
			if( stand == GameUtility.UnitStand.Player ){
				targetStand = GameUtility.UnitStand.Enemy;
			}else if( stand == GameUtility.UnitStand.Enemy ){
				targetStand = GameUtility.UnitStand.Player;
			}else{
				return false;
			}
		}
		System.Collections.Generic.List<AIUnit> targetUnits = GetTargetUnit( col, row, skillRange, units, stand, targetStand, skillId );
		if( targetUnits == null || targetUnits.Count < 1 ){
			return false;
		}

		// Outside awakened use, a full charge makes the skill usable whenever a target exists,
		// before any HP test.
		if (!isAwakenSkill && IsChargeMax(trgUnit))
		{
			if (targetUnits.Count > 0 || IsInChargeForceBuff(trgUnit))
			{
				return true;
			}
		}

		// HP条件
		{
			// リーダー
			for( int i = 0; i < targetUnits.Count; i++ ){
				AIUnit targetAi = targetUnits[i];
				// The leader is the target whose index is 0.
				if( targetAi.index != 0 ){
					continue;
				}
				UnitController targetUnit = targetAi.unit;
				if( (int)((double)targetUnit.Hp / targetUnit.MaxHp * 100) < leaderHp ){
					return true;
				}
			}
		}
		{
			// 味方全体HP
			double totalHp = 0;
			for( int i = 0; i < targetUnits.Count; i++ ){
				AIUnit targetAi = targetUnits[i];
				UnitController targetUnit = targetAi.unit;
				totalHp += (double)targetUnit.Hp / targetUnit.MaxHp * 100;
			}
			// Average of the targets' percentages; e.g. 70 and 40 average 55, below TeamHp 60, so
			// the skill is used.
			if( (int)(totalHp / targetUnits.Count) < TeamHp ){
				return true;
			}
		}
		{
			// 自分
			for( int i = 0; i < targetUnits.Count; i++ ){
				AIUnit targetAi = targetUnits[i];
				// The self test matches the target whose Uid is the skill user's, compared with
				// selfHp.
				if( targetAi.unit.Uid != skillPlayer ){
					continue;
				}
				UnitController targetUnit = targetAi.unit;
				if( (int)((double)targetUnit.Hp / targetUnit.MaxHp * 100) < selfHp ){
					return true;
				}
			}
		}
		{
			// Starts at 100 so any target below full HP lowers it; e.g. one target at 39.5 percent
			// truncates to 39, below mostHp 40.
			double lowHp = 100;
			for( int i = 0; i < targetUnits.Count; i++ ){
				AIUnit targetAi = targetUnits[i];
				UnitController targetUnit = targetAi.unit;
				double hp = (double)targetUnit.Hp / targetUnit.MaxHp * 100;
				if( lowHp > hp ){
					lowHp = hp;
				}
			}
			if( (int)lowHp < mostHp ){
				return true;
			}
		}
		{
			// 状態異常ポイズン回復
			if( skill.prm3 == 1 ){
				for( int i = 0; i < targetUnits.Count; i++ ){
					AIUnit targetAi = targetUnits[i];
					UnitController targetUnit = targetAi.unit;
					
					if( targetUnit.HasBuff( BuffType.Poison ) ){		// ポイズンが付いてる場合は最優先で回復する
						return true;
					}
				}
			}
		}
		return false;
	}
}
