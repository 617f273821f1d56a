/// <summary>
/// Decides whether the AI should use a MoveSelf or MoveOpposite skill for the unit with Uid
/// skillPlayer. DoAction finds the unit, checks readiness and chain type, and asks IsTarget about
/// the primary then the secondary skill. IsTarget drives the field's shared SkillMoveExecController
/// through setup, target selection, range marking and a movability query, then disposes it.
/// SetRangeField and GetActionHandlerList turn the skill's rge bit mask into calls on that
/// controller's direction handlers, with separate cached tables for player and enemy.
/// </summary>
public class GameAISkillMove : GameAISkill
{
	/// <summary>
	/// Handler tables are built on first use per side and reused afterwards; they stay bound to the
	/// SkillMoveExecController passed when they were created.
	/// </summary>
	private SkillController.SkillActionHandler[] playerActions;
	private SkillController.SkillActionHandler[] enemyActions;

	public GameAISkillMove( UnitRootController uniRoot, FieldRootController fldRoot )
	{
		unitRoot = uniRoot;
		fieldRoot = fldRoot;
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
					if( IsTarget( col, row, playUnit, playUnit.AwakenSkill, playUnit.AWK_SKind, playUnit.AWK_SkillRange, playUnit.Stand, false, skillOrder ) ||
						IsTarget( col, row, playUnit, playUnit.AwakenSkill2, playUnit.AWK_SKind2, playUnit.AWK_SkillRange2, playUnit.Stand, true, skillOrder ) )
					{
						//使える
						return true;
					}
				}
				else
				{
					// A normal skill must exist and have SkillPoint at zero before either skill is
					// tried.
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
					if( IsTarget( col, row, playUnit, playUnit.Skill, playUnit.SKind, playUnit.SkillRange, playUnit.Stand, false, skillOrder ) ||
						IsTarget( col, row, playUnit, playUnit.Skill2, playUnit.SKind2, playUnit.SkillRange2, playUnit.Stand, true, skillOrder ) )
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
	private bool IsTarget( int col, int row, UnitController playUnit, int skillId, SkillKind skillKind, int skillRange, GameUtility.UnitStand stand, bool isSecondary, int skillOrder )
	{
		if( skillId == 0 || ( skillKind != SkillKind.MoveSelf && skillKind != SkillKind.MoveOpposite ) ){
			return false;
		}
		SkillMasterModel skill = MasterManager.Instance.GetSkill( skillId );
		// The chain-boost gate applies to the secondary skill only: with chainPlus 2, skillOrder 0
		// or 1 rejects it.
		if( isSecondary )
		{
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

		// スキルの範囲（rge）は設置場所に対しての挙動であり、targetの範囲はスキル設置時点でA,B,C,Dのマスを選択できるという制度
		GameUtility.UnitStand targetStand = ((skill.optionbit & GameUtility.SKILL_OPTBIT_REVERSE_TARGET) == 0)? stand : UnityUtility.GetReverse(stand);

		//引き寄せできるかをチェックするために仮インスタンスを作って判定
		SkillMoveExecController skillMove = this.fieldRoot.SkillMove;
		bool hasTarget = false;
		// The steps run as setup, target side, range clear, range marking, then the
		// HasMoveableUnit query and Dispose; with no controller on the field the answer is false.
		if (skillMove != null )
		{
			skillMove.Setup(skill, playUnit);
			skillMove.SetTargetUnits(targetStand, true);
			skillMove.ClearRangeField();
			SetRangeField(playUnit, skill, skillMove);
			hasTarget = skillMove.HasMoveableUnit();
			skillMove.Dispose();
		}
		return hasTarget;
	}


	private void SetRangeField(UnitController playUnit, SkillMasterModel skillModel, SkillMoveExecController skillMove)
	{
		SkillController.SkillActionHandler[] actionList = GetActionHandlerList(playUnit.Stand, skillMove);
		if (actionList == null)
		{
			return;
		}

		// The loop bound is the table length, 18 handlers, so rge bits above bit 17 are ignored.
		int maxActionKind = actionList.Length;
		for (int i = 0; i < maxActionKind; i++)
		{
			// Bit i of rge selects handler i; e.g. rge 5 (bits 0 and 2) for a player calls
			// SelfAction and TAction, each from the user's column and row.
			if ((skillModel.rge & (1 << i)) > 0)
			{
				actionList[i].Invoke(playUnit.Col, playUnit.Row, 0);
			}
		}
	}


	private SkillController.SkillActionHandler[] GetActionHandlerList(GameUtility.UnitStand stand, SkillMoveExecController skillMove)
	{
		// A stand that is neither player nor enemy gets null, so SetRangeField marks nothing.
		if (UnityUtility.isPlayer(stand))
		{
			if (playerActions == null)
			{
				playerActions = new[] {
					new SkillController.SkillActionHandler(skillMove.SelfAction),
					new SkillController.SkillActionHandler(skillMove.TLAction),
					new SkillController.SkillActionHandler(skillMove.TAction),
					new SkillController.SkillActionHandler(skillMove.TRAction),
					new SkillController.SkillActionHandler(skillMove.LAction),
					new SkillController.SkillActionHandler(skillMove.RAction),
					new SkillController.SkillActionHandler(skillMove.LBAction),
					new SkillController.SkillActionHandler(skillMove.BAction),
					new SkillController.SkillActionHandler(skillMove.RBAction),
					new SkillController.SkillActionHandler(skillMove.VAction),
					new SkillController.SkillActionHandler(skillMove.HAction),
					new SkillController.SkillActionHandler(skillMove.CLAction),
					new SkillController.SkillActionHandler(skillMove.CRAction),
					new SkillController.SkillActionHandler(skillMove.AllAction),
					new SkillController.SkillActionHandler(skillMove.HActionL3),
					new SkillController.SkillActionHandler(skillMove.HActionR3),
					new SkillController.SkillActionHandler(skillMove.HActionL1),
					new SkillController.SkillActionHandler(skillMove.HActionR1),
				};
			}
			return playerActions;
		}
		else if (UnityUtility.isEnemy(stand))
		{
			if (enemyActions == null)
			{
				//方向違い
				enemyActions = new[] {
					new SkillController.SkillActionHandler(skillMove.SelfAction),
					new SkillController.SkillActionHandler(skillMove.TRAction),
					new SkillController.SkillActionHandler(skillMove.TAction),
					new SkillController.SkillActionHandler(skillMove.TLAction),
					new SkillController.SkillActionHandler(skillMove.RAction),
					new SkillController.SkillActionHandler(skillMove.LAction),
					new SkillController.SkillActionHandler(skillMove.RBAction),
					new SkillController.SkillActionHandler(skillMove.BAction),
					new SkillController.SkillActionHandler(skillMove.LBAction),
					new SkillController.SkillActionHandler(skillMove.VAction),
					new SkillController.SkillActionHandler(skillMove.HAction),
					new SkillController.SkillActionHandler(skillMove.CRAction),
					new SkillController.SkillActionHandler(skillMove.CLAction),
					new SkillController.SkillActionHandler(skillMove.AllAction),
					new SkillController.SkillActionHandler(skillMove.HActionR3),
					new SkillController.SkillActionHandler(skillMove.HActionL3),
					new SkillController.SkillActionHandler(skillMove.HActionR1),
					new SkillController.SkillActionHandler(skillMove.HActionL1),
				};
			}
			return enemyActions;
		}
		return null;
	}

}
