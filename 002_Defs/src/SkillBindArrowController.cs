/*
 * Runs a bind-arrow skill over a grid of units: Play clears per-cast state, plays the caster's
 * animation unless the cast is secondary, and starts InitPlayAction after a short delay. The
 * overridden range methods (SelfAction, TLAction, VAction, AllAction and the rest) turn an origin
 * cell into the cells they cover and call DoAction for each one. DoAction skips off-board,
 * already-visited, empty and non-target cells and units already handled this cast. It then lets a
 * seal or an ignore check cancel the effect before calling BindArrow. The handler supplies the
 * caster's stand, attributes and animations.
 */
using UnityEngine;
using System.Collections;
using System;

public class SkillBindArrowController : SkillController 
{
	private static string TAG = "SkillBindArrowController";
	/// <summary>
	/// Holds the Uids of units already processed in the current cast. Play clears it, so a unit
	/// reached through several cells or range methods is bound at most once per cast.
	/// </summary>
	private Hashtable checkTable = new Hashtable();
	/// <summary>
	/// Play reassigns this on every call, 0.3 for a primary cast and 0 for a secondary one, so the
	/// initializer only matters before the first Play.
	/// </summary>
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
	/// These handler-forwarding getters fall back when handler is null: Stand to None, Uid and both
	/// attribute levels to 0, AtkWithLSkill to a new Dmg(0), Attr to the value -1 cast to
	/// GameUtility.Attr, and Sub1Attr and Sub2Attr to 0.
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

	/// <summary>
	/// Both animation wrappers do nothing for a secondary cast, while ShowHp and HideHp forward
	/// whether or not the cast is secondary.
	/// </summary>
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
		// This calls handler directly instead of the null-guarded wrapper, so a primary cast needs
		// handler to be set.
		if (!secondary)
		{
			handler.PlaySkillAnimation(true);
		}
        delayTime = secondary ? 0.0f : 0.3f;
		// The cast's effect is started from InitPlayAction, with model.cid and the delay chosen
		// above.
		StartCoroutine(InitPlayAction(model.cid, delayTime, 0));

	}

	protected override void PlayAction(float _param)
	{
		// The incoming value is ignored and the base always receives 0; the finish is then
		// scheduled through FinishAfterDelay with one second.
		base.PlayAction (0);
		StartCoroutine(FinishAfterDelay(1f));

	}

	/// <summary>
	/// Checks run in a fixed order: bounds, visited cell, empty cell, dead or grave or not a
	/// target, caster self-exclusion, duplicate Uid, stand, then seals and ignore. Only a unit that
	/// passes all of them and is not cancelled receives BindArrow.
	/// </summary>
	private void DoAction(int col, int row)
	{	
        if (col < 0 || row < 0 || col >= GamePlayManager.F_COL || row >= GamePlayManager.F_ROW) return;
        if (checkFlg[col, row])
        {
            return;
        }
        // The cell is marked before the unit lookup, so empty cells and cells whose unit is later
        // rejected are not examined again by overlapping range methods.
        checkFlg[col, row] = true;
        var unit = unitRoot.GetUnitController(col, row);
        if (unit == null)
        {
            return;
        }

        if (unit.Dead || unit.Grave || !GameUtility.IsTargetByTypeAttr(unit.Model, model.targetType, model.target, 0, (GameUtility.Condition)model.pairCond, (GameUtility.Condition)model.typeCond))
        {
            return;
        }

        // When Range has the SELF bit set, the caster's own unit is left out even if it sits
        // inside the covered area.
        if ((Range & (int)GameUtility.SkillRange.SELF) > 0 && unit == handler) return;
        if (checkTable.ContainsKey(unit.Uid)) return;
        checkTable[unit.Uid] = true;  // 資料檢查
        // The stand test runs after the Uid is recorded, so a unit rejected here stays in
        // checkTable and is skipped by every later cell of the same cast.
        if (IsNotTargetStand(unit.Stand)) return;        

        bool result = false;

        // EffectSeal is checked before BindSeal. Either seal plays its effect and cancels the bind
        // without CalcIgnore being consulted.
        if (unit.HasSeal(BuffType.EffectSeal)) 
        {
            
            unit.PlayEffectSeal(BuffType.EffectSeal);
            result = true;  // 看不到敵人 事件的也無效                        
        }
        else if (unit.HasSeal(BuffType.BindSeal))
        {

            unit.PlayEffectSeal(BuffType.BindSeal); // 沒有範圍定身                                              
            result = true;   // 定身後無法移到他處
        } 

        if (!result)
        { 
            // CalcIgnore with BindIgnore is the unit's own resistance; a true result cancels the
            // bind the same way a seal does.
            result = CalcIgnore(unit, UnitSoulHelper.SoulType.BindIgnore);              
        }

		if (!result)
		{
			// Example: with prm2 = 2 and a Field handler whose IsAwakenPowerUp is true, param
			// becomes 2 + POWERUP_TURN_ADD; otherwise it stays 2.
			int param = model.prm2;
			//判斷是不是伏兵 伏兵攻速減少觸發回數+1
			if(handler.IsHandlerType(SkillHandlerType.Field))
			{
				FieldSkillController _fieid = handler as FieldSkillController;
				if(_fieid.IsAwakenPowerUp) param += AwakenTrapBootSelf.POWERUP_TURN_ADD;
			}
			// The argument order is prm1, prm3, then the adjusted prm2 value.
			unit.BindArrow(model.prm1, model.prm3, param);			
		}
	}

	#region implemented abstract members of SkillAbstract

	/// <summary>
	/// Selfs the action.
	/// </summary>
	protected override void SelfAction(int col, int row, int option = 0)
	{
		DoAction(col, row);
	}

	/// <summary>
	/// Tlaction.
	/// </summary>
	protected override void TLAction(int col, int row, int option = 0)
	{
		// Each single-cell method shifts col and row by -1, 0 or +1 from the origin. Results that
		// land off the board are dropped by DoAction's bounds check.
		DoAction(col - 1, row - 1);
	}

	/// <summary>
	/// Taction.
	/// </summary>
	protected override void TAction(int col, int row, int option = 0)
	{
		DoAction(col - 1, row);
	}

	/// <summary>
	/// Traction.
	/// </summary>
	protected override void TRAction(int col, int row, int option = 0)
	{
		DoAction(col - 1, row + 1);
	}

	/// <summary>
	/// Laction.
	/// </summary>
	protected override void LAction(int col, int row, int option = 0)
	{
		DoAction(col, row - 1);
	}

	/// <summary>
	/// Raction.
	/// </summary>
	protected override void RAction(int col, int row, int option = 0)
	{
		DoAction(col, row + 1);
	}

	/// <summary>
	/// Lbaction.
	/// </summary>
	protected override void LBAction(int col, int row, int option = 0)
	{
		DoAction(col + 1, row - 1);
	}

	/// <summary>
	/// Baction.
	/// </summary>
	protected override void BAction(int col, int row, int option = 0)
	{
		DoAction(col + 1, row);
	}

	/// <summary>
	/// Rbaction.
	/// </summary>
	protected override void RBAction(int col, int row, int option = 0)
	{
		DoAction(col + 1, row + 1);
	}

	/// <summary>
	/// Vs the action.
	/// </summary>
	protected override void VAction(int col, int row, int option = 0)
	{
		// This walks outward along the col axis on both sides of the origin, leaving the origin
		// itself out. Each side stops adding cells once it passes an edge, and the loop ends when
		// both sides have. Example with F_COL 4 and col 1: step 1 visits 0 and 2, step 2 visits 3
		// while the left side is past the edge, and step 3 ends the loop.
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
				DoAction(LEFT, row);
			}

			if(RIGHT > GamePlayManager.F_COL - 1)
			{
				FLAGRIGHT = true;
			}
			else
			{
				DoAction(RIGHT, row);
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
				DoAction(col, UP);
			}

			if(DOWN > GamePlayManager.F_ROW - 1)
			{
				FLAGDOWN = true;
			}
			else
			{
				DoAction(col, DOWN);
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
		// This scans the whole board and keeps a band three columns wide (col - 1 to col + 1) on
		// rows below row. Columns outside the board are never reached, so with col 0 and row 2
		// only columns 0 and 1 and rows 0 and 1 are visited.
		for(int c = 0; c < GamePlayManager.F_COL; c++)
		{
			for(int r = 0; r < GamePlayManager.F_ROW; r++)
			{
				if(r < row && c >= col -1 && c <= col + 1)
				{
					DoAction(c, r);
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
					DoAction(c, r);
				}
			}
		}
	}

	/// <summary>
	/// H的the action l1.
	/// </summary>
	protected override void HActionL1(int col, int row, int option = 0)
	{
		// This keeps only the origin's column and only rows less than row; HActionR1 takes rows
		// greater than row instead.
		for(int c = 0; c < GamePlayManager.F_COL; c++)
		{
			for(int r = 0; r < GamePlayManager.F_ROW; r++)
			{
				if(r < row && c == col)
				{
					DoAction(c, r);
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
					DoAction(c, r);
				}
			}
		}
	}

	/// <summary>
	/// Cs the action l.
	/// </summary>
	protected override void CLAction(int col, int row, int option = 0)
	{
		// The variable ROW holds the column index and COL the row index passed to DoAction. The
		// first loop moves down-left in both indices and the second moves up-right, each stopping
		// at the first off-board cell. Example with col 2 and row 1: the first loop visits (1,0)
		// and then stops at (0,-1).
		int PARAM = 1;
		while(true)
		{
			int ROW = col - PARAM;
			int COL = row - PARAM;
			if(ROW < 0 || COL < 0)
			{
				break;
			}
			DoAction(ROW, COL);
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
			DoAction(ROW, COL);
			PARAM++;
		}
	}

	/// <summary>
	/// Cs the action r.
	/// </summary>
	protected override void CRAction(int col, int row, int option = 0)
	{
		// This is the other diagonal: column decreases while row increases, then the reverse. The
		// origin is excluded, as in CLAction.
		int PARAM = 1;
		while(true)
		{
			int ROW = col - PARAM;
			int COL = row + PARAM;
			if(ROW < 0 || COL >= GamePlayManager.F_ROW)
			{
				break;
			}
			DoAction(ROW, COL);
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
			DoAction(ROW, COL);
			PARAM++;
		}
	}

    /// <summary>
    /// 自有範圍
    /// </summary>
    protected override void AllAction(int col, int row, int option = 0)
    {
		// Every board cell is handed to CheckRangeMask with a callback that calls DoAction(c, r).
		for (int c = 0; c < GamePlayManager.F_COL; c++ )
        {
            for (int r = 0; r < GamePlayManager.F_ROW; r++)
            {
                CheckRangeMask(c, r, () => { DoAction(c, r); });
            }
        }
        
    }

	#endregion
}
