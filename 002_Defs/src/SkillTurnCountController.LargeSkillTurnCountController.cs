/// <summary>
/// Maps each range shape of SkillTurnCountController onto the cells around a unit that covers a
/// two-by-two block, with (col, row) as the block's lowest corner and col + 1, row + 1 as its far
/// cells. Each override calls DoAction with a target cell and the unit's own (col, row). The edge
/// hooks name the cells bordering the block, the line and diagonal hooks walk outward until they
/// leave the F_COL by F_ROW board, and AllAction visits the whole board through CheckRangeMask.
/// </summary>
public class LargeSkillTurnCountController : SkillTurnCountController
{
	protected override void SelfAction(int col, int row, int option = 0)
	{
		this.DoAction(col, row, col, row);
	}

	protected override void TLAction(int col, int row, int option = 0)
	{
		this.DoAction(col - 1, row - 1, col, row);
	}

	/// <summary>
	/// Each edge hook covers the two cells along one side of the block, while corner hooks such as
	/// TLAction cover the single diagonal cell.
	/// </summary>
	protected override void TAction(int col, int row, int option = 0)
	{
		this.DoAction(col - 1, row, col, row);
		this.DoAction(col - 1, row + 1, col, row);
	}

	protected override void TRAction(int col, int row, int option = 0)
	{
		this.DoAction(col - 1, row + 2, col, row);
	}

	protected override void LAction(int col, int row, int option = 0)
	{
		this.DoAction(col, row - 1, col, row);
		this.DoAction(col + 1, row - 1, col, row);
	}

	protected override void RAction(int col, int row, int option = 0)
	{
		this.DoAction(col, row + 2, col, row);
		this.DoAction(col + 1, row + 2, col, row);
	}

	protected override void LBAction(int col, int row, int option = 0)
	{
		this.DoAction(col + 2, row - 1, col, row);
	}

	protected override void BAction(int col, int row, int option = 0)
	{
		this.DoAction(col + 2, row, col, row);
		this.DoAction(col + 2, row + 1, col, row);
	}

	protected override void RBAction(int col, int row, int option = 0)
	{
		this.DoAction(col + 2, row + 2, col, row);
	}

	/// <summary>
	/// Walks outward along columns on both sides, covering both of the block's rows. Example: col =
	/// 2 with F_COL = 6 visits columns 1 and 4, then 0 and 5, then stops at -1 and 6.
	/// </summary>
	protected override void VAction(int col, int row, int option = 0)
	{
		bool minOut = false;
		bool maxOut = false;
		for (int i = 1; ; i++)
		{
			int minCol = col - i;
			int maxCol = col + 1 + i;
			if (minCol < 0)
			{
				minOut = true;
			}
			else
			{
				this.DoAction(minCol, row, col, row);
				this.DoAction(minCol, row + 1, col, row);
			}
			if (maxCol > GamePlayManager.F_COL - 1)
			{
				maxOut = true;
			}
			else
			{
				this.DoAction(maxCol, row, col, row);
				this.DoAction(maxCol, row + 1, col, row);
			}
			// Both flags stay true once set, because minCol only falls and maxCol only rises, so the
			// loop always ends.
			if (minOut && maxOut)
			{
				break;
			}
		}
	}

	protected override void HAction(int col, int row, int option = 0)
	{
		bool minOut = false;
		bool maxOut = false;
		for (int i = 1; ; i++)
		{
			int minRow = row - i;
			int maxRow = row + 1 + i;
			if (minRow < 0)
			{
				minOut = true;
			}
			else
			{
				this.DoAction(col, minRow, col, row);
				this.DoAction(col + 1, minRow, col, row);
			}
			if (maxRow > GamePlayManager.F_ROW - 1)
			{
				maxOut = true;
			}
			else
			{
				this.DoAction(col, maxRow, col, row);
				this.DoAction(col + 1, maxRow, col, row);
			}
			if (minOut && maxOut)
			{
				break;
			}
		}
	}

	/// <summary>
	/// Only the lower-row half of HAction, starting at row - 1 and running to row 0.
	/// </summary>
	protected override void HActionL1(int col, int row, int option = 0)
	{
		bool minOut = false;
		for (int i = 1; ; i++)
		{
			int minRow = row - i;
			if (minRow < 0)
			{
				minOut = true;
			}
			else
			{
				this.DoAction(col, minRow, col, row);
				this.DoAction(col + 1, minRow, col, row);
			}
			if (minOut)
			{
				break;
			}
		}
	}

	/// <summary>
	/// Only the upper-row half of HAction, starting at row + 2 just past the block.
	/// </summary>
	protected override void HActionR1(int col, int row, int option = 0)
	{
		bool maxOut = false;
		for (int i = 1; ; i++)
		{
			int maxRow = row + 1 + i;
			if (maxRow > GamePlayManager.F_ROW - 1)
			{
				maxOut = true;
			}
			else
			{
				this.DoAction(col, maxRow, col, row);
				this.DoAction(col + 1, maxRow, col, row);
			}
			if (maxOut)
			{
				break;
			}
		}
	}

	/// <summary>
	/// Two diagonal walks start from opposite corners of the block, from (col - 1, row - 1)
	/// downward and from (col + 2, row + 2) upward. Each stops at its first off-board cell; col =
	/// 1, row = 3 gives only (0, 2) on the first walk.
	/// </summary>
	protected override void CLAction(int col, int row, int option = 0)
	{
		for (int i = 1; ; i++)
		{
			int checkCol = col - i;
			int checkRow = row - i;
			if (checkCol < 0 || checkRow < 0)
			{
				break;
			}
			this.DoAction(checkCol, checkRow, col, row);
		}
		for (int j = 1; ; j++)
		{
			int checkCol = col + 1 + j;
			int checkRow = row + 1 + j;
			if (checkCol >= GamePlayManager.F_COL || checkRow >= GamePlayManager.F_ROW)
			{
				break;
			}
			this.DoAction(checkCol, checkRow, col, row);
		}
	}

	/// <summary>
	/// The other diagonal, walking from (col - 1, row + 2) and from (col + 2, row - 1).
	/// </summary>
	protected override void CRAction(int col, int row, int option = 0)
	{
		for (int i = 1; ; i++)
		{
			int checkCol = col - i;
			int checkRow = row + 1 + i;
			if (checkCol < 0 || checkRow >= GamePlayManager.F_ROW)
			{
				break;
			}
			this.DoAction(checkCol, checkRow, col, row);
		}
		for (int j = 1; ; j++)
		{
			int checkCol = col + 1 + j;
			int checkRow = row - j;
			if (checkCol >= GamePlayManager.F_COL || checkRow < 0)
			{
				break;
			}
			this.DoAction(checkCol, checkRow, col, row);
		}
	}

	protected override void AllAction(int col, int row, int option = 0)
	{
		for (int i = 0; i < GamePlayManager.F_COL; i++)
		{
			for (int j = 0; j < GamePlayManager.F_ROW; j++)
			{
				// Every board cell, the block's own included, is passed to CheckRangeMask with a
				// callback that calls DoAction for the loop's i and j.
				this.CheckRangeMask(i, j, delegate
				{
					this.DoAction(i, j, col, row);
				});
			}
		}
	}

	private static string TAG = "LargeSkillTurnCountController";
}
