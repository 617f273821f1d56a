/*
 * Finds the units standing on field skills and runs those skills, then waits for every skill to
 * finish before the next step. Units of the side taking the turn are pushed onto a stack first and
 * the other side's units after them. Each unit popped gets the ability buff set, then the field
 * skills under its cells are booted. Each boot adds one to fieldSkillSemapho, and its OnSkill
 * callback takes one away. When the count is back to zero, the dead units are removed, the stomp
 * flags are reset, revive and end-check modules are queued, and the module finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 踏みつけ判定(フィールドスキル)
/// </summary>
public class GameMainStompOnFieldSkill : GameMainStompBase
{
	/// <summary>
	/// 処理中タスク数
	/// </summary>
	int fieldSkillSemapho = 0;
	/// <summary>
	/// 踏まれたフィールドスキルユニットスタック
	/// </summary>
	Stack fieldSkillStompStack = new Stack();
	
	/// <summary>
	/// 処理
	/// </summary>
	protected override void DoAction()
	{
		MakeStomperList();
		handler.RunCoroutine(DoRoutine());
	}
	
	/// <summary>
	/// コルーチン処理
	/// </summary>
	/// <returns></returns>
	IEnumerator DoRoutine()
	{
		// The stack is last-in-first-out, so the units of the side not taking the turn, pushed
		// last, are handled first.
		while (fieldSkillStompStack.Count > 0)
		{
			var unitCtrl = (UnitController)fieldSkillStompStack.Pop();
			// 踏みつけ時バフ値設定
			handler.SetAbilityBuff();
			// 踏みつけアクション開始
			StartFieldSkillAction(unitCtrl);
		}
		
		while (fieldSkillSemapho != 0) yield return null;
		
		// This only runs after every booted skill's callback has brought the counter back to zero.
		handler.UnitWaitToRun(()=>
		{
			handler.RemoveDeadUnits(false);
			handler.UnitRoot.ResetStompChkFlg();
			
			Enqueue(typeof(GameMainRevive), true);
			Enqueue(typeof(GameMainIsEnd), false);
			
			Finish();
		}
		,false
		);
	}
	
	/// <summary>
	/// 踏まれたFSユニットスタック生成
	/// </summary>
	void MakeStomperList()
	{
		// 初期化
		fieldSkillSemapho = 0;
		fieldSkillStompStack.Clear();
		
		var units = (CurrentTurn == GameUtility.UnitStand.Player) ? handler.UnitRoot.GetPlayerUnits(false, false) : handler.UnitRoot.GetEnemyUnits(false, false);
		for (int i=0; i<units.Count; ++i)
		{
			var unit = units[i];
			if (IsStompedFieldSkill(unit))
			{
				fieldSkillStompStack.Push(unit);
			}
		}
		
		// This gets the side opposite to the one read above.
		units = UnityUtility.isPlayer(CurrentTurn) ? handler.UnitRoot.GetEnemyUnits(false, false) : handler.UnitRoot.GetPlayerUnits(false, false);
		for (int i=0; i<units.Count; ++i)
		{
			var unit = units[i];
			if (IsStompedFieldSkill(unit))
			{
				fieldSkillStompStack.Push(unit);
			}
		}
	}
	
	/// <summary>
	/// 踏みつけアクション開始
	/// </summary>
	/// <param name="targetUnit"></param>
	void StartFieldSkillAction(UnitController targetUnit)
	{
		var index = handler.UnitRoot.GetIndexFromUid(targetUnit.Uid, false);
		if (!index.IsEmpty)
		{
			// A large unit covers a 2x2 block from its index; for example, index (col 3, row 5)
			// checks cols 3–4 and rows 5–6, and each cell is booted only if it passes the check.
			if (UnityUtility.isLarge(targetUnit.Size))
			{
				for (int row=0; row<2; ++row)
				{
					for (int col=0; col<2; ++col)
					{
						if (IsStompedFieldSkill(targetUnit, index.col+col, index.row+row))
						{
							BootFieldSkill(targetUnit, index.col+col, index.row+row);
						}
					}
				}
			}
			else
			{
				BootFieldSkill(targetUnit, index.col, index.row);
			}
			
			targetUnit.ResetStompChkFlg();
		}
	}
	
	/// <summary>
	/// フィールドスキル起動
	/// </summary>
	void BootFieldSkill(UnitController targetUnit, int col, int row)
	{
		var fsc = handler.FieldRoot.GetFieldSkillController(col,row);
		if (fsc != null)
		{
			bool isAwakenTargetTrap = AwakenTrapBootSelf.IsTargetTrap(targetUnit, fsc);
			if (isAwakenTargetTrap)
			{
				fsc.AwakenAtkRate = AwakenTrapBootSelf.STOME_DMG_RATE;
			}
			fsc.Uid = targetUnit.Uid;
			// The count is raised before OnSkill, so it is already counted even if the callback
			// runs at once.
			fieldSkillSemapho ++;
			
			fsc.OnSkill((param) =>
			{
				// The guard keeps the counter from going below zero.
				if (fieldSkillSemapho > 0) fieldSkillSemapho --;
				if (isAwakenTargetTrap)
				{
					// After an awakened trap runs, its attack rate goes back to 100.
					fsc.AwakenAtkRate = 100;
				}
				else if (param!=null && param.Length==2)
				{
					// A two-element param gives the col and row of another field skill, which is
					// then hidden.
					var targetFsc = handler.FieldRoot.GetFieldSkillController(param[0], param[1]);
					if (targetFsc != null) targetFsc.Hide(true);
				}
			});
		}
	}
}
