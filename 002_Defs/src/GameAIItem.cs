/*
 * Picks the moves after which the most item cells are occupied. Each reachable destination is
 * tried on a board copy, and Search counts cells holding both a unit of any stand and an item. The
 * highest count wins and ties are kept. Null comes back when no move puts a unit on an item.
 */
using System.Collections.Generic;
using UnityEngine;


public sealed class GameAIItem : GameAI
{
	public GameAIItem() : base()
	{
	}

	public override GameAIResult[] DoAction(GameAISeed[] seeds, AIUnit[,] units)
	{
		var container = ResultContainer.Empty;
		foreach (var seed in seeds)
		{
			var pos = GetCurrentIndex(seed.unit.Uid, units);
			var canMove = GetCanMoveArea(seed.moveRange, seed.unit, units, false);
			for (var col = 0; col < GamePlayManager.F_COL; col += 1)
			{
				for (var row = 0; row < GamePlayManager.F_ROW; row += 1)
				{
					if (!canMove[col, row]) { continue; }

					var nextUnits = CopyUnits(units);
					MoveUnits(nextUnits, pos.col, pos.row, col, row, seed.unit.Size);
					var itemCount = 0;
					Search(nextUnits, ref itemCount);

					// The first kept move needs a count above zero. After that, an equal count
					// appends and a higher one replaces, so a zero count never enters.
					if(container.IsEmpty)
					{
						if (itemCount > 0)
						{
							container = new ResultContainer(itemCount);
							container.Attach(new GameAIResult(seed.unit, pos.col, pos.row, col, row));
						}
					}
					else if (container.itemCount == itemCount)
					{
						container.Attach(new GameAIResult(seed.unit, pos.col, pos.row, col, row));
					}
					else if (itemCount > container.itemCount)
					{
						container = new ResultContainer(itemCount);
						container.Attach(new GameAIResult(seed.unit, pos.col, pos.row, col, row));
					}
				}
			}
		}
		return container.IsEmpty ? null : container.results.ToArray();
	}

	/// <summary>
	/// Scores each given move the same way, each on its own board copy.
	/// </summary>
	public override GameAIResult[] DoAction(GameAIResult[] seeds, AIUnit[,] units)
	{
		var container = ResultContainer.Empty;
		foreach (var seed in seeds)
		{
			var nextUnits = CopyUnits(units);
			MoveUnits(nextUnits, seed.fromIndex.col, seed.fromIndex.row, seed.toIndex.col, seed.toIndex.row, seed.unit.Size);
			var itemCount = 0;
			Search(nextUnits, ref itemCount);

			if (container.IsEmpty)
			{
				if (itemCount > 0)
				{
					container = new ResultContainer(itemCount);
					container.Attach(seed);
				}
			}
			else if (container.itemCount == itemCount)
			{
				container.Attach(seed);
			}
			else if (itemCount > container.itemCount)
			{
				container = new ResultContainer(itemCount);
				container.Attach(seed);
			}
		}

		return container.IsEmpty ? null : container.results.ToArray();
	}

	/// <summary>
	/// Adds to itemCount, not assigns, so the caller must zero itemCount before the call.
	/// </summary>
	private void Search(AIUnit[,] units, ref int itemCount)
	{
		for (var col = 0; col < GamePlayManager.F_COL; col += 1)
		{
			for (var row = 0; row < GamePlayManager.F_ROW; row += 1)
			{
				// Any unit counts, whatever its stand.
				if (units[col, row] == null || !items[col, row]) { continue; }

				itemCount += 1;
			}
		}
	}

	/// <summary>
	/// Start from Empty, because default(ResultContainer) reports IsEmpty false and has a null
	/// list, and Attach needs the list the constructor creates.
	/// </summary>
	private struct ResultContainer
	{
		public List<GameAIResult> results;
		public int itemCount;
		private bool isEmpty;

		public ResultContainer(int itemCount)
		{
			this.itemCount = itemCount;
			results = new List<GameAIResult>(64);
			isEmpty = false;
		}

		public void Attach(GameAIResult result)
		{
			results.Add(result);
		}

		public static ResultContainer Empty
		{
			get
			{
				var container = new ResultContainer();
				container.results = null;
				container.itemCount = 0;
				container.isEmpty = true;
				return container;
			}
		}

		public bool IsEmpty { get { return isEmpty; } }
	}
}
