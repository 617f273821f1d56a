/*
 * Older heuristic that uses Manhattan grid distance instead of paths. SearchFarMoveUnits keeps
 * only the movable units whose nearest opposing unit is farthest away. DoAction then picks, among
 * those units, the moves that end closest to any opposing unit. All ties are kept at both stages.
 */
using System.Collections.Generic;
using UnityEngine;

public sealed class GameAIFarToNearMove_old : GameAI
{
	public GameAIFarToNearMove_old() : base()
	{
	}

	/// <summary>
	/// Each reachable cell other than the current one is scored by SearchNearMoveUnitLength, and
	/// the lowest score across all far units wins. Example: a unit at (0,0) whose nearest opposing
	/// unit is at (5,0) scores 3 for (2,0) and 5 for (1,1), so (2,0) is kept.
	/// </summary>
	public override GameAIResult[] DoAction(GameAISeed[] seeds, AIUnit[,] units)
	{
		var container = ResultContainer.Empty;

		var farSeeds = SearchFarMoveUnits(seeds, units);
		foreach (var seed in farSeeds)
		{
			var index = GetCurrentIndex(seed.unit.Uid, units);

			var canMove = GetCanMoveArea(seed.moveRange, seed.unit, units, false);
			for (var col = 0; col < GamePlayManager.F_COL; col += 1)
			{
				for (var row = 0; row < GamePlayManager.F_ROW; row += 1)
				{
					if (col == index.col && row == index.row) { continue; }
					if (!canMove[col, row]) { continue; }

					var nearLen = SearchNearMoveUnitLength(col, row, units, seed.unit.Stand);
					if (nearLen < 0) { continue; }

					if (container.IsEmpty || nearLen < container.len)
					{
						container = new ResultContainer(nearLen);
						container.Attach(new GameAIResult(seed.unit, index.col, index.row, col, row));
					}
					else if (nearLen == container.len)
					{
						container.Attach(new GameAIResult(seed.unit, index.col, index.row, col, row));
					}
				}
			}
		}

		return container.IsEmpty ? null : container.results.ToArray();
	}

	/// <summary>
	/// Works on candidate moves. The far filter measures from fromIndex and each move is scored
	/// from its toIndex. Moves from the same cell share a far score, so every candidate of the
	/// farthest units passes the filter.
	/// </summary>
	public override GameAIResult[] DoAction(GameAIResult[] seeds, AIUnit[,] units)
	{
		var container = ResultContainer.Empty;

		var farSeeds = SearchFarMoveUnits(seeds, units);
		foreach (var seed in farSeeds)
		{
			var from = seed.fromIndex;

			if (seed.toIndex.col == from.col && seed.toIndex.row == from.row) { continue; }

			var nearLen = SearchNearMoveUnitLength(seed.toIndex.col, seed.toIndex.row, units, seed.unit.Stand);
			if (nearLen < 0) { continue; }

			if (container.IsEmpty || nearLen < container.len)
			{
				container = new ResultContainer(nearLen);
				container.Attach(seed);
			}
			else if (nearLen == container.len)
			{
				container.Attach(seed);
			}
		}

		return container.IsEmpty ? null : container.results.ToArray();
	}

	/// <summary>
	/// Returns the seeds tied for the largest nearest-opposing distance. Seeds that cannot leave
	/// their cell or see no opposing unit are dropped. length starts at 0, so the first positive
	/// distance clears the list and replaces it.
	/// </summary>
	private GameAISeed[] SearchFarMoveUnits(GameAISeed[] seeds, AIUnit[,] units)
	{
		var length = 0;
		var container = new List<GameAISeed>();

		foreach (var seed in seeds)
		{
			var myPos = GetCurrentIndex(seed.unit.Uid, units);
			if (!CanMove(seed, units, myPos)) { continue; }

			var nearestLen = -1;
			for (var col = 0; col < GamePlayManager.F_COL; col += 1)
			{
				for (var row = 0; row < GamePlayManager.F_ROW; row += 1)
				{
					var unitCell = units[col, row];
					if (unitCell == null || unitCell.unit.Stand == seed.unit.Stand) { continue; }

					var len = GetLength(myPos.col, myPos.row, col, row);

					if (nearestLen < 0 || len < nearestLen) { nearestLen = len; }
				}
			}
			if (nearestLen < 0) { continue; }

			if (nearestLen > length)
			{
				container.Clear();
				container.Add(seed);
				length = nearestLen;
			}
			else if (nearestLen == length)
			{
				container.Add(seed);
			}
		}

		return container.ToArray();
	}

	/// <summary>
	/// True when GetCanMoveArea allows any cell other than cIndex.
	/// </summary>
	private bool CanMove(GameAISeed seed, AIUnit[,] units, GameUtility.Number2 cIndex)
	{
		var canMove = GetCanMoveArea(seed.moveRange, seed.unit, units, false);
		for (var col = 0; col < GamePlayManager.F_COL; col += 1)
		{
			for (var row = 0; row < GamePlayManager.F_ROW; row += 1)
			{
				if (col == cIndex.col && row == cIndex.row) { continue; }
				if (canMove[col, row]) { return true; }
			}
		}
		return false;
	}

	private GameAIResult[] SearchFarMoveUnits(GameAIResult[] seeds, AIUnit[,] units)
	{
		var length = 0;
		var container = new List<GameAIResult>();

		foreach (var seed in seeds)
		{
			var from = seed.fromIndex;

			if (!CanMove(seed)) { continue; }

			var nearestLen = -1;
			for (var col = 0; col < GamePlayManager.F_COL; col += 1)
			{
				for (var row = 0; row < GamePlayManager.F_ROW; row += 1)
				{
					var unitCell = units[col, row];
					if (unitCell == null || unitCell.unit.Stand == seed.unit.Stand) { continue; }

					var len = GetLength(from.col, from.row, col, row);

					if (nearestLen < 0 || len < nearestLen) { nearestLen = len; }
				}
			}
			if (nearestLen < 0) { continue; }

			if (nearestLen > length)
			{
				container.Clear();
				container.Add(seed);
				length = nearestLen;
			}
			else if (nearestLen == length)
			{
				container.Add(seed);
			}
		}

		return container.ToArray();
	}

	/// <summary>
	/// A result counts as movable only when toIndex differs from fromIndex.
	/// </summary>
	private bool CanMove(GameAIResult seed)
	{
		if (seed.fromIndex.col == seed.toIndex.col && seed.fromIndex.row == seed.toIndex.row) { return false; }
		return true;
	}

	/// <summary>
	/// Returns the Manhattan distance from (fCol,fRow) to the nearest cell holding a unit of
	/// another stand, or -1 when there is none. Every occupied cell is a candidate.
	/// </summary>
	private int SearchNearMoveUnitLength(int fCol, int fRow, AIUnit[,] units, GameUtility.UnitStand stand)
	{
		var nearestLen = -1;

		for (var col = 0; col < GamePlayManager.F_COL; col += 1)
		{
			for (var row = 0; row < GamePlayManager.F_ROW; row += 1)
			{
				var unitCell = units[col, row];

				if (unitCell == null || unitCell.unit.Stand == stand) { continue; }

				var len = GetLength(fCol, fRow, col, row);

				if (nearestLen < 0 || len < nearestLen)
				{
					nearestLen = len;
				}
			}
		}

		return nearestLen;
	}

	private int GetLength(int fCol, int fRow, int tCol, int tRow)
	{
		return Mathf.Abs(tCol - fCol) + Mathf.Abs(tRow - fRow);
	}

	/// <summary>
	/// Start from Empty, because default(ResultContainer) reports IsEmpty false and has a null
	/// list.
	/// </summary>
	private struct ResultContainer
	{
		public List<GameAIResult> results;
		public int len;
		private bool isEmpty;

		public ResultContainer(int len)
		{
			this.len = len;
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
				container.len = 0;
				container.isEmpty = true;
				return container;
			}
		}

		public bool IsEmpty { get { return isEmpty; } }
	}
}
