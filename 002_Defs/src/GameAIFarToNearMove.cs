/*
 * Moves the units whose nearest opposing unit is farthest away by path toward that unit. For each
 * seed, a Dijkstra search (InitMoveDijkstra sets it up, GetMinIndexDijkstra picks cells,
 * SearchUnitRoot relaxes neighbours) builds a predecessor map. GetMinRoot turns that map into the
 * shortest path to an opposing unit. DoAction moves the unit along that path as far as it can
 * reach and keeps only the units whose paths have the most nodes.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public sealed class GameAIFarToNearMove : GameAI
{
	public GameAIFarToNearMove() : base()
	{
	}

	/// <summary>
	/// Large units are skipped. Each queue runs from the opposing unit's cell back to the mover's
	/// own cell, so Peek() is the target and the last element is the start. The destination is the
	/// first cell, walking back from the target, that GetCanMoveArea allows. Example: the path
	/// (4,0),(3,0),(2,0),(1,0),(0,0) with (1,0) and (2,0) reachable gives a move from (0,0) to
	/// (2,0).
	/// </summary>
	public override GameAIResult[] DoAction(GameAISeed[] seeds, AIUnit[,] units)
	{
		var container = ResultContainer.Empty;

		var rootList = new List<Queue<StMove>>();
		foreach (var seed in seeds)
		{
			if (UnityUtility.isLarge(seed.unit.Size)) { continue; }

			var groupQueue = GetMinRoot(SearchUnitRoot(seed.unit, units), seed, units);
			if (groupQueue == null) { continue; }

			rootList.Add(groupQueue);
		}

		foreach (var queue in rootList)
		{
			GameAISeed rootSeed = null;
			foreach (var seed in seeds)
			{
				// Peek().unit is the searching unit, because InitMoveDijkstra stamps it into every
				// cell, so this finds the seed that produced the queue.
				if (seed.unit.Uid == queue.Peek().unit.Uid)
				{
					rootSeed = seed;
					break;
				}
			}
			if (rootSeed == null) { continue; }

			var beginMove = GameUtility.Number2.Empty;
			var endMove = GameUtility.Number2.Empty;

			var canMove = GetCanMoveArea(rootSeed.moveRange, rootSeed.unit, units, false);
			foreach (var move in queue)
			{
				if (!canMove[move.index.col, move.index.row]) { continue; }

				beginMove = new GameUtility.Number2(move.index.col, move.index.row);
				break;
			}
			if (beginMove.IsEmpty) { continue; }

			var moves = queue.ToArray();
			var len = moves.Length;
			endMove = new GameUtility.Number2(moves[len - 1].index.col, moves[len - 1].index.row);

			// A destination equal to the start means the unit would not move, so it gives no
			// result.
			if (endMove.col == beginMove.col && endMove.row == beginMove.row) { continue; }

			// A longer path replaces all kept results and an equal one is appended, so the winners
			// have the most path nodes, not the highest cost. Example: paths of 5, 7 and 7 nodes
			// keep the two 7-node moves.
			if (container.IsEmpty || len > container.len)
			{
				container = new ResultContainer(len);
				container.Attach(new GameAIResult(rootSeed.unit, endMove.col, endMove.row, beginMove.col, beginMove.row));
			}
			else if (len == container.len)
			{
				container.Attach(new GameAIResult(rootSeed.unit, endMove.col, endMove.row, beginMove.col, beginMove.row));
			}
		}

		return container.IsEmpty ? null : container.results.ToArray();
	}

	/// <summary>
	/// Same as the overload above, except the destination must be the seed's toIndex, which
	/// GetMinRoot already requires of the path. The start still comes from the searched current
	/// cell rather than from seed.fromIndex.
	/// </summary>
	public override GameAIResult[] DoAction(GameAIResult[] seeds, AIUnit[,] units)
	{
		var container = ResultContainer.Empty;

		var rootList = new List<Queue<StMove>>();
		foreach (var seed in seeds)
		{
			if (UnityUtility.isLarge(seed.unit.Size)) { continue; }

			var groupQueue = GetMinRoot(SearchUnitRoot(seed.unit, units), seed, units);
			if (groupQueue == null) { continue; }

			rootList.Add(groupQueue);
		}

		foreach (var queue in rootList)
		{
			GameAIResult rootSeed = GameAIResult.Empty;
			foreach (var seed in seeds)
			{
				if (seed.unit.Uid == queue.Peek().unit.Uid)
				{
					rootSeed = seed;
					break;
				}
			}
			if (rootSeed.IsEmpty) { continue; }

			var beginMove = GameUtility.Number2.Empty;
			var endMove = GameUtility.Number2.Empty;

			foreach (var move in queue)
			{
				if (move.index.col != rootSeed.toIndex.col || move.index.row != rootSeed.toIndex.row) { continue; }
				beginMove = new GameUtility.Number2(move.index.col, move.index.row);
				break;
			}
			if (beginMove.IsEmpty) { continue; }

			var moves = queue.ToArray();
			var len = moves.Length;
			endMove = new GameUtility.Number2(moves[len - 1].index.col, moves[len - 1].index.row);

			if (endMove.col == beginMove.col && endMove.row == beginMove.row) { continue; }

			if (container.IsEmpty || len > container.len)
			{
				container = new ResultContainer(len);
				container.Attach(new GameAIResult(rootSeed.unit, endMove.col, endMove.row, beginMove.col, beginMove.row));
			}
			else if (len == container.len)
			{
				container.Attach(new GameAIResult(rootSeed.unit, endMove.col, endMove.row, beginMove.col, beginMove.row));
			}
		}

		return container.IsEmpty ? null : container.results.ToArray();
	}

	/// <summary>
	/// Each step finalises the cheapest unfinished cell and relaxes its eight neighbours. Entering
	/// a cell costs 2, or 3 if a same-stand unit is on it. Example: from (0,0) with a friend on
	/// (1,0), (1,0) costs 3. The array is indexed in place because StMove is a struct, so a copy
	/// would leave it unchanged.
	/// </summary>
	private StMove[,] SearchUnitRoot(UnitController rootUnit, AIUnit[,] units)
	{
		var current = GetCurrentIndex(rootUnit.Uid, units);

		var stMove = new StMove[GamePlayManager.F_COL, GamePlayManager.F_ROW];
		InitMoveDijkstra(current.col, current.row, rootUnit.Stand, rootUnit.HasAbility(GameUtility.UnitAbility.Fly), rootUnit, units, ref stMove);

		while (true)
		{
			var currentIndex = GetMinIndexDijkstra(stMove);
			if (currentIndex.IsEmpty) { break; }

			var baseCost = stMove[currentIndex.col, currentIndex.row].cost;
			stMove[currentIndex.col, currentIndex.row].used = true;

			for (var col = -1; col < 2; col += 1)
			{
				for (var row = -1; row < 2; row += 1)
				{
					var calcCol = currentIndex.col + col;
					var calcRow = currentIndex.row + row;
					if (calcCol < 0 || calcRow < 0 || calcCol >= GamePlayManager.F_COL || calcRow >= GamePlayManager.F_ROW) { continue; }
					// Finished cells and blocked terrain, which is marked used at init, are never
					// updated. Opposing-unit cells do get a cost but are never expanded, so paths
					// end on them.
					if (stMove[calcCol, calcRow].used !=false) { continue; }

					// The offset is the direction, so a unit can forbid some steps; offset (0,0)
					// is the current cell, which is already used.
					if (!rootUnit.CanValidNearMove(col, row)) { continue; }

					var cost = baseCost + (stMove[calcCol, calcRow].friendUnit ? 3 : 2);

					// Cost -1 means unreached. Only a strictly cheaper cost replaces the
					// predecessor, so among equal-cost routes the first one found stays.
					if (stMove[calcCol, calcRow].cost < 0 || stMove[calcCol, calcRow].cost > cost)
					{
						stMove[calcCol, calcRow].cost = cost;
						stMove[calcCol, calcRow].beforeIndex = currentIndex;
					}
				}
			}
		}

		return stMove;
	}

	/// <summary>
	/// Follows beforeIndex from every reached opposing-unit cell back to the root, whose
	/// beforeIndex is Empty. It keeps the path with the fewest nodes among those containing a cell
	/// the unit can move to this turn; on a tie the earliest path in column-then-row order wins.
	/// Returns null if no such path exists.
	/// </summary>
	private Queue<StMove> GetMinRoot(StMove[,] stMove, GameAISeed seed, AIUnit[,] units)
	{
		Queue<StMove> queue = null;
		var canMove = GetCanMoveArea(seed.moveRange, seed.unit, units, false);

		for (var col = 0; col < GamePlayManager.F_COL; col += 1)
		{
			for (var row = 0; row < GamePlayManager.F_ROW; row += 1)
			{
				var move = stMove[col, row];

				if (!move.targetUnit || move.cost < 0) { continue; }

				var calcQueue = new Queue<StMove>();
				calcQueue.Enqueue(move);
				while (!move.beforeIndex.IsEmpty)
				{
					var before = stMove[move.beforeIndex.col, move.beforeIndex.row];
					calcQueue.Enqueue(before);

					move = before;
				}

				foreach (var node in calcQueue)
				{
					if (!canMove[node.index.col, node.index.row]) { continue; }

					if (queue == null || calcQueue.Count < queue.Count)
					{
						queue = calcQueue;
					}
				}
			}
		}

		return queue;
	}

	/// <summary>
	/// Same walk as above, but a path qualifies only if it contains seed.toIndex.
	/// </summary>
	private Queue<StMove> GetMinRoot(StMove[,] stMove, GameAIResult seed, AIUnit[,] units)
	{
		Queue<StMove> queue = null;

		for (var col = 0; col < GamePlayManager.F_COL; col += 1)
		{
			for (var row = 0; row < GamePlayManager.F_ROW; row += 1)
			{
				var move = stMove[col, row];

				if (!move.targetUnit || move.cost < 0) { continue; }

				var calcQueue = new Queue<StMove>();
				calcQueue.Enqueue(move);
				while (!move.beforeIndex.IsEmpty)
				{
					var before = stMove[move.beforeIndex.col, move.beforeIndex.row];
					calcQueue.Enqueue(before);

					move = before;
				}

				foreach (var node in calcQueue)
				{
					if (node.index.col != seed.toIndex.col || node.index.row != seed.toIndex.row) { continue; }
					if (queue == null || calcQueue.Count < queue.Count)
					{
						queue = calcQueue;
					}
				}
			}
		}

		return queue;
	}

	/// <summary>
	/// The order of checks matters. The root gets cost 0. An opposing-stand unit becomes a target
	/// even on blocked terrain. Terrain the unit cannot enter (CanFlyingMove for flyers, CanMove
	/// otherwise) is marked used, so it is never relaxed. A same-stand unit is marked friend. Every
	/// non-root cell starts at -1 with an Empty predecessor.
	/// </summary>
	private void InitMoveDijkstra(int rootCol, int rootRow, GameUtility.UnitStand stand, bool flying, UnitController unit, AIUnit[,] units, ref StMove[,] stMove)
	{
		for (var col = 0; col < GamePlayManager.F_COL; col += 1)
		{
			for (var row = 0; row < GamePlayManager.F_ROW; row += 1)
			{
				stMove[col, row].unit = unit;
				stMove[col, row].index = new GameUtility.Number2(col, row);

				if (rootCol == col && rootRow == row)
				{
					stMove[col, row].cost = 0;
					stMove[col, row].used = false;
					stMove[col, row].targetUnit = false;
					stMove[col, row].friendUnit = false;
					stMove[col, row].beforeIndex = GameUtility.Number2.Empty;
					continue;
				}

				var cell = units[col, row];
				var cellUnit = cell != null ? cell.unit : null;
				var fieldObj = fields[col, row].FieldObj;

				if (cellUnit != null && cellUnit.Stand != stand)
				{
					stMove[col, row].cost = -1;
					stMove[col, row].used = false;
					stMove[col, row].targetUnit = true;
					stMove[col, row].friendUnit = false;
					stMove[col, row].beforeIndex = GameUtility.Number2.Empty;
					continue;
				}

				if (fieldObj != null)
				{
					if ((!fieldObj.CanMove && !flying) || (!fieldObj.CanFlyingMove && flying))
					{
						stMove[col, row].cost = -1;
						stMove[col, row].used = true;
						stMove[col, row].targetUnit = false;
						stMove[col, row].friendUnit = false;
						stMove[col, row].beforeIndex = GameUtility.Number2.Empty;
						continue;
					}
				}

				if (cellUnit != null && cellUnit.Stand == stand)
				{
					stMove[col, row].cost = -1;
					stMove[col, row].used = false;
					stMove[col, row].targetUnit = false;
					stMove[col, row].friendUnit = true;
					stMove[col, row].beforeIndex = GameUtility.Number2.Empty;
					continue;
				}

				stMove[col, row].cost = -1;
				stMove[col, row].used = false;
				stMove[col, row].targetUnit = false;
				stMove[col, row].friendUnit = false;
				stMove[col, row].beforeIndex = GameUtility.Number2.Empty;
				continue;
			}
		}
	}

	/// <summary>
	/// Finds the cheapest cell that is unfinished, reached and not an opposing unit; on a tie the
	/// first in column-then-row order wins. Returns Empty when none remains, which ends the search.
	/// </summary>
	private GameUtility.Number2 GetMinIndexDijkstra(StMove[,] stMove)
	{
		var index = GameUtility.Number2.Empty;
		var minCost = int.MaxValue;

		for (var col = 0; col < GamePlayManager.F_COL; col += 1)
		{
			for (var row = 0; row < GamePlayManager.F_ROW; row += 1)
			{
				if (stMove[col, row].used) { continue; }
				if (stMove[col, row].cost <= -1) { continue; }
				if (stMove[col, row].targetUnit) { continue; }

				if (stMove[col, row].cost < minCost)
				{
					minCost = stMove[col, row].cost;
					index = new GameUtility.Number2(col, row);
				}
			}
		}

		return index;
	}

	/// <summary>
	/// Start from Empty, not default(ResultContainer). A default instance reports IsEmpty false and
	/// has a null list, and Attach needs the list the constructor creates.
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

	/// <summary>
	/// One cell of the search: used means finalised or impassable, and beforeIndex links to the
	/// previous cell on the cheapest route.
	/// </summary>
	private struct StMove
	{
		public int cost;
		public bool used;
		public bool targetUnit;
		public bool friendUnit;
		public UnitController unit;
		public GameUtility.Number2 index;
		public GameUtility.Number2 beforeIndex;
		private bool isEmpty;

		public static StMove Empty
		{
			get
			{
				var stMove = new StMove();

				stMove.cost = 0;
				stMove.used = false;
				stMove.targetUnit = false;
				stMove.friendUnit = false;
				stMove.unit = null;
				stMove.index = GameUtility.Number2.zero;
				stMove.beforeIndex = GameUtility.Number2.zero;
				stMove.isEmpty = true;

				return stMove;
			}
		}

		public bool IsEmpty { get { return isEmpty; } }
	}
}
