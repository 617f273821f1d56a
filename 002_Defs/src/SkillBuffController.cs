/*
 * Applies a buff skill over a grid of units. Play resets per-cast state, plays the caster's
 * animation unless the cast is secondary, and starts InitPlayAction after a short delay. The range
 * methods convert an origin cell into covered cells and pass each one, plus the origin, to the
 * virtual DoAction. DoAction hands all eight model parameters and the shared checkTable to
 * CheckAndDoBuff, which does the per-unit work. Because checkTable, delayTime and DoAction are
 * protected or virtual, a derived controller can keep this targeting and replace only the per-cell
 * effect.
 */
using UnityEngine;
using System.Collections;
using System;

public class SkillBuffController : SkillController 
{
	private static string TAG = "SkillBuffController";
	/// <summary>
	/// Cleared at the start of every Play and passed into each CheckAndDoBuff call, so the whole
	/// cast shares one table across all covered cells.
	/// </summary>
	protected Hashtable checkTable = new Hashtable();
	/// <summary>
	/// Set again in every Play: 0.3 for a primary cast, 0 for a secondary one.
	/// </summary>
	protected float delayTime = 0.3f;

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
	/// Each forwarding getter returns a fallback when handler is null; Attr's fallback is the
	/// integer -1 cast to the enum, while the other attribute getters use 0.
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
	/// Animation requests are dropped for secondary casts; the HP show and hide calls are forwarded
	/// in both cases.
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
		// Unlike the null-guarded wrapper, this line dereferences handler directly, so a primary
		// cast requires handler to be assigned.
		base.Play(m, param);
        checkTable.Clear();        
		if (!secondary)
		{            
			handler.PlaySkillAnimation(true);
		}
        delayTime = secondary ? 0.0f : 0.3f;

        

		StartCoroutine(InitPlayAction(model.cid, delayTime, 0));

	}

    protected override void PlayAction(float _delayTime = 0.0f)
	{
		// Whatever delay the caller passes is replaced by 0 for the base call, and a one-second
		// FinishAfterDelay coroutine is then started.
		base.PlayAction (0.0f);
		StartCoroutine(FinishAfterDelay(1.0f));

	}

	/// <summary>
	/// 效果觸發
	/// </summary>
	protected virtual void DoAction(int col, int row, int selfCol, int selfRow)
	{
		// There is no bounds or visited-cell check here: coordinates go straight to
		// CheckAndDoBuff, so off-board cells from the single-cell methods, such as col - 1 = -1,
		// reach it as they are. selfCol and selfRow are not read in this body; every range method
		// fills them with the origin so an override can use it.
		CheckAndDoBuff(col, row, 
					   model.prm1, model.prm2, model.prm3, 
					   model.prm4, model.prm5, model.prm6,
		                model.prm7, model.prm8,
					   checkTable, true);
	}

	#region implemented abstract members of SkillAbstract

	/// <summary>
	/// Selfs the action.
	/// </summary>
	protected override void SelfAction(int col, int row, int option = 0)
	{
		// The origin is passed both as the target cell and as the self cell.
		DoAction(col, row, col, row);
	}

	/// <summary>
	/// Tlaction.
	/// </summary>
	protected override void TLAction(int col, int row, int option = 0)
	{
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
		// This expands one step at a time to both sides along the col axis, excluding the origin.
		// It ends only after both the left and the right index have gone past the board edge; with
		// F_COL 3 and col 0, step 1 visits 1, step 2 visits 2, and step 3 ends the loop.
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
    /// This is the same two-sided sweep along the row axis. Its upper bound is F_ROW - 1 rather
    /// than the column limit.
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
	/// The whole board is scanned, and only cells with a row below the origin's and a column within
	/// one of col are kept. HActionR3 does the same for rows above the origin.
	/// </summary>
	protected override void HActionL3(int col, int row, int option = 0)
	{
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
	/// This narrows the band to the origin's own column: rows 0 to row - 1. HActionR1 mirrors it
	/// with rows row + 1 and up.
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
	/// Both indices shrink together and then grow together, stopping at the first off-board cell on
	/// each side. ROW carries the column value and COL the row value.
	/// </summary>
	protected override void CLAction(int col, int row, int option = 0)
	{
		int PARAM = 1;
		while(true)
		{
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
	/// The column shrinks as the row grows, and then the reverse, which gives the opposite diagonal
	/// to CLAction.
	/// </summary>
	protected override void CRAction(int col, int row, int option = 0)
	{
		int PARAM = 1;
		while(true)
		{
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
                // Each cell goes through CheckRangeMask, whose callback calls DoAction with that
                // cell and the origin.
                CheckRangeMask(c, r, () => { DoAction(c, r, col, row); });
            }
        }
    }

	#endregion
}
