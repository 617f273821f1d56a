/// <summary>
/// Decides whether the AI should use a moving-attack skill for the unit with Uid skillPlayer.
/// DoAction finds the unit, checks readiness and chain type, and calls IsUsable for the primary
/// then the secondary skill. IsUsable gathers same-stand units in range, and GetHitUnit traces each
/// one's straight path with CalcAttackPath, collecting the Uids of opposing units it crosses into a
/// shared list; the skill is usable when that list is not empty.
/// </summary>
public class GameAISkillMovingAttack : GameAISkill
{
	private SkillMovingAttackHelper	helper;
	/// <summary>
	/// Reused across calls: GetHitUnit clears and returns this same instance, so its contents are
	/// only valid until the next call.
	/// </summary>
	private System.Collections.Generic.List<int> list_hitUnits = new System.Collections.Generic.List<int>(25); // 攻撃対象のユニットID

	public GameAISkillMovingAttack( UnitRootController uniRoot, FieldRootController fldRoot )
	{
		unitRoot = uniRoot;
		fieldRoot = fldRoot;

		helper = new SkillMovingAttackHelper( unitRoot, fieldRoot );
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

					if ( IsUsable( col, row, units, playUnit.AwakenSkill, playUnit.AWK_SKind, playUnit.AWK_SkillRange, playUnit.Stand, false, skillOrder ) ||
						 IsUsable( col, row, units, playUnit.AwakenSkill2, playUnit.AWK_SKind2, playUnit.AWK_SkillRange2, playUnit.Stand, true, skillOrder) )
					{
						//使える
						return true;
					}
				}
				else
				{
					// A normal skill must exist and have SkillPoint at zero.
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

					if( IsUsable( col, row, units, playUnit.Skill, playUnit.SKind, playUnit.SkillRange, playUnit.Stand, false, skillOrder ) ||
						IsUsable( col, row, units, playUnit.Skill2, playUnit.SKind2, playUnit.SkillRange2, playUnit.Stand, true, skillOrder ) )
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
	private bool IsUsable( int col, int row, AIUnit[,] units, int skillId, SkillKind skillKind, int skillRange, GameUtility.UnitStand stand, bool isSecondary, int skillOrder )
	{
		if( skillId == 0 || skillKind != SkillKind.MovingAttack ){
			return false;
		}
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
		//範囲内にターゲットがいるか
		System.Collections.Generic.List<AIUnit> targetUnits = GetTargetUnit( col, row, skillRange, units, stand, stand, skillId );
		if( targetUnits == null || targetUnits.Count == 0 ){
			return false;
		}

		//当たるユニットがいるか
		System.Collections.Generic.List<int> hitUnits = GetHitUnit( units, targetUnits, skillId, isSecondary );
		return hitUnits.Count > 0;
	}

	/// <summary>
	/// 当たるユニットを取得する
	/// </summary>
	private System.Collections.Generic.List<int> GetHitUnit( AIUnit[,] units, System.Collections.Generic.List<AIUnit> users, int skillId, bool isSecondary )
	{
		list_hitUnits.Clear ();

		SkillMasterModel skill = MasterManager.Instance.GetSkill( skillId );
		// Only cid 10 skills produce paths; for any other cid, or no master entry, the cleared
		// list comes back empty and IsUsable returns false.
		if( skill != null && skill.cid == 10 ){
			for( int i = 0; i < users.Count; i++ ){
				CalcAttackPath( units, users[i].unit, helper.GetMoveDir( skill, users[i].unit.Size ), list_hitUnits );
			}
		}
		return list_hitUnits;
	}

	/// <summary>
	/// 移動攻撃の当たる範囲を計算する
	/// </summary>
	private void CalcAttackPath( AIUnit[,] aiunits, UnitController unit, int dir, System.Collections.Generic.List<int> hitList )
	{
		int CheckIdx = 0;
		const int CheckMax = 25;	// 5x5
		int	y	= unit.Col;
		int x	= unit.Row;

		// The unit's grid position is looked up by Uid rather than taken from Col and Row; setting
		// both indices to their limits and breaking exits both loops at once.
		for( int i = 0; i < GamePlayManager.F_COL; ++i )
		{
			for( int j = 0; j < GamePlayManager.F_ROW; ++j )
			{
				AIUnit	aiunit	= aiunits[i,j];
				if( aiunit == null ) continue;

				UnitController	convunit	=aiunit.unit;
				if( convunit.Uid == unit.Uid )
				{
					y	= i;
					x	= j;
					i	= GamePlayManager.F_COL;
					j	= GamePlayManager.F_ROW;
					break;
				}
			}
		}

		//次のマスから見ていく
		y += helper.GetMoveDirY( unit.Stand, dir );
		x += helper.GetMoveDirX( unit.Stand, dir );
		// Walking starts one cell past the unit and stops on leaving the stage, at a terminal
		// cell, or after 25 steps.
		while( helper.InStage( y, x ) && CheckIdx < CheckMax )
		{
			if( helper.IsTerminal( unit, y, x, fieldRoot ) )
			{
				break;
			}

			UnitController	tOccUnit	= ( aiunits[y,x] == null )? null : aiunits[y,x].unit;
			// Only units of the other stand count, with positive Uids, each added once; e.g. two
			// users whose paths cross the same enemy still yield one entry.
			if (tOccUnit != null && tOccUnit.Stand != unit.Stand)
			{
				UnitController tOccUnit2 = (aiunits[y, x] == null) ? null : aiunits[y, x].unit;
				if (tOccUnit2 != null)
				{
					int pDelUid = tOccUnit2.Uid;
					if (pDelUid > 0 && !hitList.Contains(pDelUid))
					{
						hitList.Add(pDelUid);
					}
				}
			}

			y += helper.GetMoveDirY( unit.Stand, dir );
			x += helper.GetMoveDirX( unit.Stand, dir );
			CheckIdx++;
		}
	}
}
