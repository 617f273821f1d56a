/// <summary>
/// Decides whether the AI should use an HP-reversal skill for the unit with Uid skillPlayer.
/// DoAction finds that unit, checks readiness and chain type, and asks IsTarget about the primary
/// then the secondary skill. IsTarget checks kind, master data and the chain-boost gate, picks the
/// side from the reverse-target option bit, and needs at least one unit in range; during battle it
/// also compares each target's HP percentage with borderHp.
/// </summary>
public class GameAISkillHpRev : GameAISkill
{
	/// <summary>
	/// Percentage threshold, 0 to 100, against which each target's Hp/MaxHp is compared in
	/// IsTarget.
	/// </summary>
	private	int borderHp = 50; // HP比率（規定以下なら暴走される）

	public GameAISkillHpRev( UnitRootController uniRoot, FieldRootController fldRoot )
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
					if( IsTarget( col, row, units, playUnit.AwakenSkill, playUnit.AWK_SKind, playUnit.AWK_SkillRange, playUnit.Stand, skillPlayer, false, skillOrder ) ||
						IsTarget( col, row, units, playUnit.AwakenSkill2, playUnit.AWK_SKind2, playUnit.AWK_SkillRange2, playUnit.Stand, skillPlayer, true, skillOrder ) )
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
					if( IsTarget( col, row, units, playUnit.Skill, playUnit.SKind, playUnit.SkillRange, playUnit.Stand, skillPlayer, false, skillOrder ) ||
						IsTarget( col, row, units, playUnit.Skill2, playUnit.SKind2, playUnit.SkillRange2, playUnit.Stand, skillPlayer, true, skillOrder ) )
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
	private bool IsTarget( int col, int row, AIUnit[,] units, int skillId, SkillKind skillKind, int skillRange, GameUtility.UnitStand stand, int skillPlayer, bool isSecondary, int skillOrder )
	{
		if( skillId == 0 || skillKind != SkillKind.HpReverse ){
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
		// 自軍にもかけられるかもしれないので、そのチェック
		bool reverseTarget = ( skill.optionbit & GameUtility.SKILL_OPTBIT_REVERSE_TARGET ) > 0;
		if( reverseTarget ){
			stand = UnityUtility.GetReverse( stand );
		}
		// After the optional flip, stand is passed as both the user side and the target side.
		System.Collections.Generic.List<AIUnit> targetUnits = GetTargetUnit( col, row, skillRange, units, stand, stand, skillId );
		if (targetUnits == null || targetUnits.Count < 1)
		{
			return false;
		}

		// 使える時はデフォ挙動して必中チェックしない
		if ( ! GamePlayManager.IsBattle) { // AI作成時はバトル画面ではない
			return true;
		}

		for (int i = 0; i < targetUnits.Count; i++)
		{
			AIUnit targetAi = targetUnits[i];
			UnitController targetUnit = targetAi.unit;
			// Own side: true if any target is above borderHp (50) percent. Opposing side: true if
			// any target is below it, e.g. Hp 40 of MaxHp 100 gives 40 < 50. A target at exactly
			// 50 percent satisfies neither.
			if ( reverseTarget ){
				// 自分にかける場合は、borderHp以上に回復されてしまうキャラがいなければＯＫ
				if ((double)targetUnit.Hp / targetUnit.MaxHp * 100 > borderHp) {
					return true;
				}
			} else {
				// 逆（相手にかける場合は、borderより低いHPのキャラがいればＯＫ
				if ((double)targetUnit.Hp / targetUnit.MaxHp * 100 < borderHp) {
					return true;
				}
			}
		}
		return false;
	}
}
