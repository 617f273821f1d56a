/*
 * Applies a detach effect to units in a skill's area, with separate parameter sets for allies and
 * for units of other stands. Play clears the per-cast Uid table, animates the caster unless the
 * cast is secondary, and starts InitPlayAction after a short delay. The range methods walk the
 * covered cells and call DoAction for each one. DoAction filters cells and units, then picks prm3,
 * prm4 and prm6 for a unit on the caster's stand or prm1, prm2 and prm5 otherwise, and passes them
 * to ReceiveDetachBuff. Destroying the component calls Finish(false).
 */
using UnityEngine;
using System.Collections;
using System;

public class SkillDetachController : SkillController 
{
	private static string TAG = "SkillDetachController";
	/// <summary>
	/// Uids already processed this cast. The table is cleared in Play and written only after the
	/// stand-based parameter filters pass.
	/// </summary>
	private Hashtable checkTable = new Hashtable();
	private float delayTime = 0.3f;

	#region implemented abstract members of DispatchComponent

	public bool IsUnit
	{
		get
		{
			return false;
		}
	}

	#endregion	

	#region implemented abstract members of DispatchComponent

	public SkillKind SKind
	{
		get
		{
			return SkillKind.Atk;
		}
	}
	#endregion

	#region ISkillController

	/// <summary>
	/// DoAction compares each unit's stand with this value, which is None while handler is null.
	/// </summary>
	public GameUtility.UnitStand Stand
	{
		get
		{
            return (GameUtility.UnitStand)(handler == null ? GameUtility.UnitStand.None : handler.Stand);
		}
	}

	public int Uid
	{
		get
		{
			return handler == null ? 0 : handler.Uid;
		}
	}

	public Dmg AtkWithLSkill
	{
		get
		{
			return handler == null ? new Dmg(0) : handler.AtkWithLSkill;
		}
	}

    public GameUtility.Attr Attr
	{
		get
		{
            return (GameUtility.Attr)(handler == null ? -1 : (int)handler.Attr);
		}
	}
	public GameUtility.Attr Sub1Attr
	{
		get
		{
            return (GameUtility.Attr)(handler == null ? 0 : handler.Sub1Attr);
		}
	}

	public int Sub1AttrLv
	{
		get
		{
			return handler == null ? 0 : handler.Sub1AttrLv;
		}
	}
	public GameUtility.Attr Sub2Attr
	{
		get
		{
            return (GameUtility.Attr)(handler == null ? 0 : handler.Sub2Attr);
		}
	}

	public int Sub2AttrLv
	{
		get
		{
			return handler == null ? 0 : handler.Sub2AttrLv;
		}
	}

	public void PlaySkillAnimation(bool onEffect)
	{
		if (handler != null && !secondary)
		{
			handler.PlaySkillAnimation(onEffect);
		}
	}

	public void PlayLargeSkillAnimation(bool onEffect)
	{
		if (handler != null && !secondary)
		{
			handler.PlayLargeSkillAnimation(onEffect);
		}
	}

	public void ShowHp()
	{
		if (handler != null)
		{
			handler.ShowHp();
		}
	}

	public void HideHp()
	{
		if (handler != null)
		{
			handler.HideHp();
		}
	}

	#endregion	

	/// <summary>
	/// 發射
	/// </summary>
	public override void Play(Action<int[]> m, int[] param = null)
	{
		base.Play(m, param);
        checkTable.Clear();
		// handler must be non-null for a primary cast, since this branch calls it without the
		// guard used by PlaySkillAnimation.
		if (!secondary)
		{
			handler.PlaySkillAnimation(true);
		}
        delayTime = secondary ? 0.0f : 0.3f;
		StartCoroutine(InitPlayAction(model.cid, delayTime, 0));

	}

	protected override void PlayAction(float _delayTime)
	{
		// The caller's delay is not used: base.PlayAction always gets 0, and finishing is
		// scheduled with one second.
		base.PlayAction (0.0f);
		StartCoroutine(FinishAfterDelay(1.0f));

	}

    void OnDestroy()
    {
        // Unity calls this when the component is destroyed. Finish(false) runs then even if the
        // cast was cut short before FinishAfterDelay fired.
        Finish(false);
    }

	private void DoAction(int col, int row, int selfCol, int selfRow)
	{
        // Off-board and already visited cells are rejected first, and each visited cell is marked
        // before its unit is fetched.
        if (col < 0 || row < 0 || col >= GamePlayManager.F_COL || row >= GamePlayManager.F_ROW) return;
        if (checkFlg[col, row])
        {
            return;
        }
        checkFlg[col, row] = true;
        var unit = unitRoot.GetUnitController(col, row);
        if (unit == null) return;

        if (unit.Dead || unit.Grave || !GameUtility.IsTargetByTypeAttr(unit.Model, model.targetType, model.target, 0, (GameUtility.Condition)model.pairCond, (GameUtility.Condition)model.typeCond)) return;
        if ((Range & (int)GameUtility.SkillRange.SELF) > 0 && unit == handler) return;
        // A unit on another stand is skipped when prm1 + prm2 + prm5 is 0, and a unit on the
        // caster's stand is skipped when prm3 + prm4 + prm6 is 0. Example: prm1 = 2 and every
        // other parameter 0 lets only other-stand units through.
        if (model.prm1 + model.prm2 + model.prm5 == 0 && unit.Stand != Stand) return;
        if (model.prm3 + model.prm4 + model.prm6 == 0 && unit.Stand == Stand) return;

        // Because this check follows the stand filters, a unit skipped by them is not recorded.
        if (checkTable.ContainsKey(unit.Uid)) return;
        checkTable[unit.Uid] = true;  // 資料檢查
				
		// Continuing the example, an other-stand unit falls to the second branch and receives (2,
		// 0, 0, false). If a sum is nonzero but negative, the unit passes the filters, is recorded
		// in checkTable, and neither call is made.
		if(model.prm3 + model.prm4 + model.prm6 > 0 && Stand == unit.Stand)
		{
            unit.ReceiveDetachBuff(model.prm3, model.prm4, model.prm6, true);
		}
		else if(model.prm1 + model.prm2 + model.prm5 > 0 && Stand != unit.Stand)
		{
            // The final flag tells ReceiveDetachBuff which set was used: true for the caster's
            // stand, false for any other.
            unit.ReceiveDetachBuff(model.prm1, model.prm2, model.prm5, false);
		}
	}

	#region implemented abstract members of SkillAbstract

	/// <summary>
	/// Selfs the action.
	/// </summary>
	protected override void SelfAction(int col, int row, int option = 0)
	{
		DoAction(col, row, col, row);
	}

	/// <summary>
	/// Tlaction.
	/// </summary>
	protected override void TLAction(int col, int row, int option = 0)
	{
		// The single-cell methods offset the origin by one in col, in row or in both. Any result
		// outside the board is discarded inside DoAction.
		DoAction(col - 1, row - 1, col, row);
	}

	/// <summary>
	/// Taction.
	/// </summary>
	protected override void TAction(int col, int row, int option = 0)
	{
		DoAction(col - 1, row, col, row);
	}

	/// <summary>
	/// Traction.
	/// </summary>
	protected override void TRAction(int col, int row, int option = 0)
	{
		DoAction(col - 1, row + 1, col, row);
	}

	/// <summary>
	/// Laction.
	/// </summary>
	protected override void LAction(int col, int row, int option = 0)
	{
		DoAction(col, row - 1, col, row);
	}

	/// <summary>
	/// Raction.
	/// </summary>
	protected override void RAction(int col, int row, int option = 0)
	{
		DoAction(col, row + 1, col, row);
	}

	/// <summary>
	/// Lbaction.
	/// </summary>
	protected override void LBAction(int col, int row, int option = 0)
	{
		DoAction(col + 1, row - 1, col, row);
	}

	/// <summary>
	/// Baction.
	/// </summary>
	protected override void BAction(int col, int row, int option = 0)
	{
		DoAction(col + 1, row, col, row);
	}

	/// <summary>
	/// Rbaction.
	/// </summary>
	protected override void RBAction(int col, int row, int option = 0)
	{
		DoAction(col + 1, row + 1, col, row);
	}

	/// <summary>
	/// Vs the action.
	/// </summary>
	protected override void VAction(int col, int row, int option = 0)
	{
		// Both sides of the origin along the col axis are visited one step at a time until each
		// side has passed an edge; the origin itself is not included.
		bool FLAGLEFT = false;
		bool FLAGRIGHT = false;
		int PARAM = 1;
		while(true)
		{
			int LEFT = col - PARAM;
			int RIGHT = col + PARAM;

			if(LEFT < 0)
			{
				FLAGLEFT = true;
			}
			else
			{
				DoAction(LEFT, row, col, row);
			}

			if(RIGHT > GamePlayManager.F_COL - 1)
			{
				FLAGRIGHT = true;
			}
			else
			{
				DoAction(RIGHT, row, col, row);
			}

			if(FLAGLEFT && FLAGRIGHT)
			{
				break;
			}

			PARAM++;
		}
	}

	/// <summary>
	/// Hs the action.
	/// </summary>
	protected override void HAction(int col, int row, int option = 0)
	{
		// This does the same sweep along the row axis, bounded by 0 and F_ROW - 1.
		bool FLAGUP = false;
		bool FLAGDOWN = false;
		int PARAM = 1;
		while(true)
		{
			int UP = row - PARAM;
			int DOWN = row + PARAM;

			if(UP < 0)
			{
				FLAGUP = true;
			}
			else
			{
				DoAction(col, UP, col, row);
			}

			if(DOWN > GamePlayManager.F_ROW - 1)
			{
				FLAGDOWN = true;
			}
			else
			{
				DoAction(col, DOWN, col, row);
			}

			if(FLAGUP && FLAGDOWN)
			{
				break;
			}

			PARAM++;
		}
	}

	/// <summary>
	/// H的the action l3.
	/// </summary>
	protected override void HActionL3(int col, int row, int option = 0)
	{
		// A full-board scan keeps cells within one column of col and on rows below row. The L1 and
		// R1 variants keep only col, and the R variants use rows above row.
		for(int c = 0; c < GamePlayManager.F_COL; c++)
		{
			for(int r = 0; r < GamePlayManager.F_ROW; r++)
			{
				if(r < row && c >= col -1 && c <= col + 1)
				{
					DoAction(c, r, col, row);
				}
			}
		}
	}

	/// <summary>
	/// H的the action r3.
	/// </summary>
	protected override void HActionR3(int col, int row, int option = 0)
	{
		for(int c = 0; c < GamePlayManager.F_COL; c++)
		{
			for(int r = 0; r < GamePlayManager.F_ROW; r++)
			{
				if(r > row && c >= col -1 && c <= col + 1)
				{
					DoAction(c, r, col, row);
				}
			}
		}
	}

	/// <summary>
	/// H的the action l1.
	/// </summary>
	protected override void HActionL1(int col, int row, int option = 0)
	{
		for(int c = 0; c < GamePlayManager.F_COL; c++)
		{
			for(int r = 0; r < GamePlayManager.F_ROW; r++)
			{
				if(r < row && c == col)
				{
					DoAction(c, r, col, row);
				}
			}
		}
	}

	/// <summary>
	/// H的the action r1.
	/// </summary>
	protected override void HActionR1(int col, int row, int option = 0)
	{
		for(int c = 0; c < GamePlayManager.F_COL; c++)
		{
			for(int r = 0; r < GamePlayManager.F_ROW; r++)
			{
				if(r > row && c == col)
				{
					DoAction(c, r, col, row);
				}
			}
		}
	}

	/// <summary>
	/// Cs the action l.
	/// </summary>
	protected override void CLAction(int col, int row, int option = 0)
	{
		int PARAM = 1;
		while(true)
		{
			// ROW is the column index and COL the row index handed to DoAction. This loop moves
			// toward lower values of both, and the next one toward higher values.
			int ROW = col - PARAM;
			int COL = row - PARAM;
			if(ROW < 0 || COL < 0)
			{
				break;
			}
			DoAction(ROW, COL, col, row);
			PARAM++;
		}

		PARAM = 1;
		while(true)
		{
			int ROW = col + PARAM;
			int COL = row + PARAM;
			if(ROW >= GamePlayManager.F_COL || COL >= GamePlayManager.F_ROW)
			{
				break;
			}
			DoAction(ROW, COL, col, row);
			PARAM++;
		}
	}

	/// <summary>
	/// Cs the action r.
	/// </summary>
	protected override void CRAction(int col, int row, int option = 0)
	{
		int PARAM = 1;
		while(true)
		{
			// The column and row move in opposite directions here, covering the other diagonal
			// through the origin.
			int ROW = col - PARAM;
			int COL = row + PARAM;
			if(ROW < 0 || COL >= GamePlayManager.F_ROW)
			{
				break;
			}
			DoAction(ROW, COL, col, row);
			PARAM++;
		}
		
		PARAM = 1;
		while(true)
		{
			int ROW = col + PARAM;
			int COL = row - PARAM;
			if(ROW >= GamePlayManager.F_COL || COL < 0)
			{
				break;
			}
			DoAction(ROW, COL, col, row);
			PARAM++;
		}
	}

    protected override void AllAction(int col, int row, int option = 0)
    {
        for (int c = 0; c < GamePlayManager.F_COL; c++)
        {
            for (int r = 0; r < GamePlayManager.F_ROW; r++)
            {
                // CheckRangeMask receives each cell together with a callback that calls
                // DoAction(c, r, col, row).
                CheckRangeMask(c, r, () => { DoAction(c, r, col, row); });
            }
        }
    }

	#endregion
}
