/*
 * Adds model.prm1 skill turns to units picked by range-shape methods. Play clears the record of
 * affected units and animates the caster unless secondary. It then starts InitPlayAction, and
 * PlayAction finishes the skill 1.25 s later. Every shape method maps the caster's cell to target
 * cells and passes them to DoAction. DoAction filters by bounds, visited cells, unit state, side,
 * target type and conditions, and whether the unit has a skill, and gives each Uid at most one
 * bonus per play.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class SkillTurnCountController : SkillController {
#region static

	private static string TAG = "SkillTurnCountController";

#endregion
#region member

	private List<int> checkTable = new List<int>();
	/// <summary>
	/// 0.3 s before InitPlayAction on a primary play; Play sets 0 for a secondary one.
	/// </summary>
	private float delayTime = 0.3f;

	public bool IsUnit { get { return false; } }
	public SkillKind SKind { get { return SkillKind.Atk; } }
	/// <summary>
	/// Without a handler these report neutral values: stand MAX, Uid 0, zero damage and no
	/// attributes.
	/// </summary>
	public GameUtility.UnitStand Stand { get { return handler == null ? GameUtility.UnitStand.MAX : handler.Stand; } }
	public int Uid { get { return handler == null ? 0 : handler.Uid; } }
	public Dmg AtkWithLSkill { get { return handler == null ? new Dmg(0) : handler.AtkWithLSkill; } }
	public GameUtility.Attr Attr { get { return handler == null ? GameUtility.Attr.None : handler.Attr; } }
	public GameUtility.Attr Sub1Attr { get { return handler == null ? 0 : handler.Sub1Attr; } }
	public int Sub1AttrLv { get { return handler == null ? 0 : handler.Sub1AttrLv; } }
	public GameUtility.Attr Sub2Attr { get { return handler == null ? 0 : handler.Sub2Attr; } }
	public int Sub2AttrLv { get { return handler == null ? 0 : handler.Sub2AttrLv; } }

	/// <summary>
	/// Only a primary play animates the caster.
	/// </summary>
	public void PlaySkillAnimation(bool onEffect) {
		if(handler != null && !secondary) {
			handler.PlaySkillAnimation(onEffect);
		}
	}

	public void PlayLargeSkillAnimation(bool onEffect) {
		if(handler != null && !secondary) {
			handler.PlayLargeSkillAnimation(onEffect);
		}
	}

	public void ShowHp() {
		if(handler != null) {
			handler.ShowHp();
		}
	}

	public void HideHp() {
		if(handler != null) {
			handler.HideHp();
		}
	}

#endregion

	public override void Play(Action<int[]> m, int[] param = null) {
		base.Play(m, param);
		checkTable.Clear();
		if(!secondary) {
			handler.PlaySkillAnimation(true);
		}
		delayTime = secondary ? 0.0f : 0.3f;
		StartCoroutine(InitPlayAction(model.cid, delayTime, 0.0f));
	}

	protected override void PlayAction(float _param) {
		base.PlayAction(0.0f);
		StartCoroutine(FinishAfterDelay(1.25f));
	}

	/// <summary>
	/// A controller destroyed mid-play still runs Finish.
	/// </summary>
	private void OnDestroy() {
		Finish(false);
	}

	protected void DoAction(int col, int row, int selfCol, int selfRow) {
		// Off-field cells are ignored, so shape methods may pass coordinates such as col - 1 at
		// the edge.
		if(col < 0 || row < 0 || col >= GamePlayManager.F_COL || row >= GamePlayManager.F_ROW) {
			return;
		}
		// checkFlg marks visited cells, so a cell reached twice is handled once.
		if(checkFlg[col, row]) {
			return;
		}
		checkFlg[col, row] = true;
		UnitController targetUnit = unitRoot.GetUnitController(col, row);
		if(targetUnit == null) {
			return;
		}
		if(targetUnit.Dead || targetUnit.Grave || IsNotTargetStand(targetUnit.Stand) || !GameUtility.IsTargetByTypeAttr(targetUnit.Model, model.targetType, model.target, 0, (GameUtility.Condition) model.pairCond, (GameUtility.Condition) model.typeCond)) {
			return;
		}
		// 複数回ターゲットにならないようにチェック
		if((Range & 0x40000000) > 0 && targetUnit == handler) {
			return;
		}
		// スキルを持っていない敵には効果がない
		if(!targetUnit.Model.HasSkill()) {
			return;
		}
		// Skips a unit already in checkTable, even when it is reached through another cell.
		if(checkTable.Exists(delegate (int uid) {
			return uid == targetUnit.Uid;
		})) {
			return;
		}
		checkTable.Add(targetUnit.Uid);
		targetUnit.AddSkillTurn(model.prm1);
	}

	protected override void SelfAction(int col, int row, int option = 0) {
		DoAction(col, row, col, row);
	}
	/// <summary>
	/// The eight neighbour helpers shift col and row by one: TL is (col-1, row-1), T (col-1, row),
	/// R (col, row+1), RB (col+1, row+1), and so on.
	/// </summary>
	protected override void TLAction(int col, int row, int option = 0) {
		DoAction(col - 1, row - 1, col, row);
	}

	protected override void TAction(int col, int row, int option = 0) {
		DoAction(col - 1, row, col, row);
	}

	protected override void TRAction(int col, int row, int option = 0) {
		DoAction(col - 1, row + 1, col, row);
	}

	protected override void LAction(int col, int row, int option = 0) {
		DoAction(col, row - 1, col, row);
	}

	protected override void RAction(int col, int row, int option = 0) {
		DoAction(col, row + 1, col, row);
	}

	protected override void LBAction(int col, int row, int option = 0) {
		DoAction(col + 1, row - 1, col, row);
	}

	protected override void BAction(int col, int row, int option = 0) {
		DoAction(col + 1, row, col, row);
	}

	protected override void RBAction(int col, int row, int option = 0) {
		DoAction(col + 1, row + 1, col, row);
	}

	/// <summary>
	/// Walks outward along the row through columns col-i and col+i until both pass the field edges.
	/// From col 2 with F_COL 5, it visits 1 and 3, then 0 and 4, then stops at i = 3.
	/// </summary>
	protected override void VAction(int col, int row, int option = 0) {
		bool minob = false;
		bool maxob = false;
		for(int i = 1; ; i++) {
			int mincol = col - i;
			int maxcol = col + i;
			if(mincol < 0) {
				minob = true;
			} else {
				DoAction(mincol, row, col, row);
			}
			if(maxcol > GamePlayManager.F_COL - 1) {
				maxob = true;
			} else {
				DoAction(maxcol, row, col, row);
			}
			if(minob && maxob) {
				break;
			}
		}
	}

	/// <summary>
	/// The same walk through rows within column col.
	/// </summary>
	protected override void HAction(int col, int row, int option = 0) {
		bool minob = false;
		bool maxob = false;
		for(int i = 1; ; i++) {
			int minrow = row - i;
			int maxrow = row + i;
			if(minrow < 0) {
				minob = true;
			} else {
				DoAction(col, minrow, col, row);
			}
			if(maxrow > GamePlayManager.F_ROW - 1) {
				maxob = true;
			} else {
				DoAction(col, maxrow, col, row);
			}
			if(minob && maxob) {
				break;
			}
		}
	}

	/// <summary>
	/// Targets cells in columns col-1 to col+1 whose row is below row; HActionR3 mirrors this with
	/// rows above.
	/// </summary>
	protected override void HActionL3(int col, int row, int option = 0) {
		for(int i = 0; i < GamePlayManager.F_COL; i++) {
			for(int j = 0; j < GamePlayManager.F_ROW; j++) {
				if(j < row && i >= col - 1 && i <= col + 1) {
					DoAction(i, j, col, row);
				}
			}
		}
	}

	protected override void HActionR3(int col, int row, int option = 0) {
		for(int i = 0; i < GamePlayManager.F_COL; i++) {
			for(int j = 0; j < GamePlayManager.F_ROW; j++) {
				if(j > row && i >= col - 1 && i <= col + 1) {
					DoAction(i, j, col, row);
				}
			}
		}
	}

	/// <summary>
	/// The L1 and R1 variants keep column col only.
	/// </summary>
	protected override void HActionL1(int col, int row, int option = 0) {
		for(int i = 0; i < GamePlayManager.F_COL; i++) {
			for(int j = 0; j < GamePlayManager.F_ROW; j++) {
				if(j < row && i == col) {
					DoAction(i, j, col, row);
				}
			}
		}
	}

	protected override void HActionR1(int col, int row, int option = 0) {
		for(int i = 0; i < GamePlayManager.F_COL; i++) {
			for(int j = 0; j < GamePlayManager.F_ROW; j++) {
				if(j > row && i == col) {
					DoAction(i, j, col, row);
				}
			}
		}
	}

	/// <summary>
	/// Walks the diagonal where col and row change together, outward both ways until an index
	/// leaves the field; from (2,2) on a 5 × 5 field it visits (1,1), (0,0), (3,3), (4,4).
	/// </summary>
	protected override void CLAction(int col, int row, int option = 0) {
		for(int i = 1; ; i++) {
			int checkCol = col - i;
			int checkRow = row - i;
			if(checkCol < 0 || checkRow < 0) {
				break;
			}
			DoAction(checkCol, checkRow, col, row);
		}
		for(int i = 1; ; i++) {
			int checkCol = col + i;
			int checkRow = row + i;
			if(checkCol >= GamePlayManager.F_COL || checkRow >= GamePlayManager.F_ROW) {
				break;
			}
			DoAction(checkCol, checkRow, col, row);
		}
	}

	/// <summary>
	/// The opposite diagonal: from (2,2) it visits (1,3), (0,4), (3,1), (4,0) where the field
	/// allows.
	/// </summary>
	protected override void CRAction(int col, int row, int option = 0) {
		for(int i = 1; ; i++) {
			int checkCol = col - i;
			int checkRow = row + i;
			if(checkCol < 0 || checkRow >= GamePlayManager.F_ROW) {
				break;
			}
			DoAction(checkCol, checkRow, col, row);
		}
		for(int i = 1; ; i++) {
			int checkCol = col + i;
			int checkRow = row - i;
			if(checkCol >= GamePlayManager.F_COL || checkRow < 0) {
				break;
			}
			DoAction(checkCol, checkRow, col, row);
		}
	}

	/// <summary>
	/// tmpI and tmpJ give each delegate its own copy, because a C# for-loop variable is shared
	/// across iterations; CheckRangeMask decides whether each cell is acted on.
	/// </summary>
	protected override void AllAction(int col, int row, int option = 0) {
		for(int i = 0; i < GamePlayManager.F_COL; i++) {
			for(int j = 0; j < GamePlayManager.F_ROW; j++) {
				int tmpI = i;
				int tmpJ = j;
				CheckRangeMask(tmpI, tmpJ, delegate() {
					DoAction(tmpI, tmpJ, col, row);
				});
			}
		}
	}


}
