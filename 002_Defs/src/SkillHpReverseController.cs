/*
 * Flips the HP of each unit in the skill's range by calling ReverseHp. Each range override maps
 * the caster's cell to target cells and passes them to DoAction. DoAction checks bounds, skips
 * cells already marked in checkFlg, filters targets, and reverses each unit at most once per play
 * through checkTable, keyed by Uid. PlayAction finishes after the HP gauge's reverse animation
 * time plus 0.3 s.
 */
using UnityEngine;
using System.Collections;

// 体力表裏
public class SkillHpReverseController : SkillController
{
	/// <summary>
	/// Holds the Uids already reversed in this play and is cleared in Play. A unit that spans
	/// several cells is therefore flipped only once, even though checkFlg works per cell.
	/// </summary>
	private Hashtable checkTable = new Hashtable();
	private float delayTime = 0.3f;

	public override void Play(System.Action<int[]> m, int[] param = null)
	{
		base.Play(m, param);
		checkTable.Clear();
		if (!secondary)
		{
			handler.PlaySkillAnimation(true);
		}
		delayTime = secondary ? 0.0f : 0.3f;
		// Here delayTime is passed to InitPlayAction rather than added per hit.
		StartCoroutine(InitPlayAction(model.cid, delayTime, 0.0f));
	}

	#region protected functions

	#region override

	protected override void PlayAction(float _param)
	{
		base.PlayAction(0.0f);

		// The finish time comes only from the gauge animation, however many units were reversed.
		StartCoroutine(FinishAfterDelay(UnitHpGaugeController.ReverseAnimTime + 0.3f));
	}

	// 体力表裏
	private void DoAction(int col, int row, int selfCol, int selfRow)
	{
		if(col < 0 || row < 0 || col >= GamePlayManager.F_COL || row >= GamePlayManager.F_ROW)
		{
			return;
		}
		if(checkFlg[col, row])
		{
			return;
		}
		// The cell is marked before the target checks, so a cell whose unit fails them is not
		// checked again in the same play.
		checkFlg[col, row] = true;
		UnitController unit = unitRoot.GetUnitController(col, row);
		if(unit == null)
			return;

		// ターゲットチェック
		if (unit.Dead || unit.Grave || IsNotTargetStand(unit.Stand) || !GameUtility.IsTargetByTypeAttr(unit.Model, model.targetType, model.target, 0, (GameUtility.Condition)model.pairCond, (GameUtility.Condition)model.typeCond))
		{
			return;
		}
		// The bit 30 self check applies here whether or not the caster is a unit.
		if ((Range & 1073741824) > 0 && unit == handler)
		{
			return;
		}

		// ループ回避
		if(GamePlayManager.IsGVM && UnityUtility.isEnemy(unit.Stand) && UnityUtility.isLarge(unit.Size))
		{
			return;
		}

		if(checkTable.ContainsKey(unit.Uid))
		{
			return;
		}
		checkTable[unit.Uid] = true;

		unit.ReverseHp();
	}

	protected override void SelfAction(int col, int row, int option = 0)
	{
		DoAction(col, row, col, row);
	}
	protected override void TLAction(int col, int row, int option = 0)
	{
		DoAction(col - 1, row - 1, col, row);
	}
	protected override void TAction(int col, int row, int option = 0)
	{
		DoAction(col - 1, row, col, row);
	}
	protected override void TRAction(int col, int row, int option = 0)
	{
		DoAction(col - 1, row + 1, col, row);
	}
	protected override void LAction(int col, int row, int option = 0)
	{
		DoAction(col, row - 1, col, row);
	}
	protected override void RAction(int col, int row, int option = 0)
	{
		DoAction(col, row + 1, col, row);
	}
	protected override void LBAction(int col, int row, int option = 0)
	{
		DoAction(col + 1, row - 1, col, row);
	}
	protected override void BAction(int col, int row, int option = 0)
	{
		DoAction(col + 1, row, col, row);
	}
	protected override void RBAction(int col, int row, int option = 0)
	{
		DoAction(col + 1, row + 1, col, row);
	}
	/// <summary>
	/// Walks outward along the column until both sides pass the edge. There are no layers, so every
	/// cell is handled at once in walk order.
	/// </summary>
	protected override void VAction(int col, int row, int option = 0)
	{
		bool tFlg = false;
		bool bFlg = false;
		for(int i = 1; ; ++i)
		{
			int t = col - i;
			int b = col + i;
			if(t < 0)
			{
				tFlg = true;
			}
			else
			{
				DoAction(t, row, col, row);
			}
			
			if(b > GamePlayManager.F_COL - 1)
			{
				bFlg = true;
			}
			else
			{
				DoAction(b, row, col, row);
			}
			
			if(tFlg && bFlg)
			{
				break;
			}
		}
	}
	protected override void HAction(int col, int row, int option = 0)
	{
		bool lFlg = false;
		bool rFlg = false;
		for(int i = 1; ; ++i)
		{
			int l = row - i;
			int r = row + i;
			if(l < 0)
			{
				lFlg = true;
			}
			else
			{
				DoAction(col, l, col, row);
			}
			
			if(r > GamePlayManager.F_ROW - 1)
			{
				rFlg = true;
			}
			else
			{
				DoAction(col, r, col, row);
			}
			
			if(lFlg && rFlg)
			{
				break;
			}
		}
	}
	/// <summary>
	/// Covers cells left of row in columns col-1 to col+1, acted on in scan order.
	/// </summary>
	protected override void HActionL3(int col, int row, int option = 0)
	{
		for(int c = 0; c < GamePlayManager.F_COL; ++c)
		{
			for (int r = 0; r < GamePlayManager.F_ROW; ++r)
			{
				if(r < row && c >= col - 1 && c <= col + 1)
				{
					DoAction(c, r, col, row);
				}
			}
		}
	}
	protected override void HActionR3(int col, int row, int option = 0)
	{
		for (int c = 0; c < GamePlayManager.F_COL; ++c)
		{
			for (int r = 0; r < GamePlayManager.F_ROW; ++r)
			{
				if (r > row && c >= col - 1 && c <= col + 1)
				{
					DoAction(c, r, col, row);
				}
			}
		}
	}
	protected override void HActionL1(int col, int row, int option = 0)
	{
		for (int c = 0; c < GamePlayManager.F_COL; ++c)
		{
			for (int r = 0; r < GamePlayManager.F_ROW; ++r)
			{
				if (r < row && c == col)
				{
					DoAction(c, r, col, row);
				}
			}
		}
	}
	protected override void HActionR1(int col, int row, int option = 0)
	{
		for (int c = 0; c < GamePlayManager.F_COL; ++c)
		{
			for (int r = 0; r < GamePlayManager.F_ROW; ++r)
			{
				if (r > row && c == col)
				{
					DoAction(c, r, col, row);
				}
			}
		}
	}
	protected override void CLAction(int col, int row, int option = 0)
	{
		for(int i = 1; ; ++i)
		{
			int c = col - i;
			int r = row - i;
			if(c < 0 || r < 0)
			{
				break;
			}
			DoAction(c, r, col, row);
		}

		for(int i = 1; ; ++i)
		{
			int c = col + i;
			int r = row + i;
			if(c >= GamePlayManager.F_COL || r >= GamePlayManager.F_ROW)
			{
				break;
			}
			DoAction(c, r, col, row);
		}
	}
	protected override void CRAction(int col, int row, int option = 0)
	{
		for(int i = 1; ; ++i)
		{
			int c = col - i;
			int r = row + i;
			if(c < 0 || r >= GamePlayManager.F_ROW)
			{
				break;
			}
			DoAction(c, r, col, row);
		}

		for(int i = 1; ; ++i)
		{
			int c = col + i;
			int r = row - i;
			if(c >= GamePlayManager.F_COL || r < 0)
			{
				break;
			}
			DoAction(c, r, col, row);
		}
	}

	/// <summary>
	/// There is no base.AllAction call here; every cell that CheckRangeMask accepts goes straight
	/// to DoAction.
	/// </summary>
	protected override void AllAction(int col, int row, int option = 0) {

		for(int c = 0; c < GamePlayManager.F_COL; ++c)
		{
			for (int r = 0; r < GamePlayManager.F_ROW; ++r)
			{
				CheckRangeMask(c, r, () => {
					DoAction(c, r, col, row);
				});
			}
		}
	}
	#endregion override

	#endregion protected functions

	private static string TAG = "SkillHpReverseController";
}
