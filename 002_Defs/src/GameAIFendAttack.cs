/*
 * Picks the moves that leave the fewest of this stand's units open to an opposing attack. Each
 * candidate move is applied to a board copy (CopyUnits, then MoveUnits), and Search counts the
 * threats that result. The lowest count wins and ties are kept. If this AI's stand is the enemy
 * side and ZanEnemyUnitCount is at most DisableCount, both overloads return null.
 */
using System.Collections.Generic;
using UnityEngine;

public sealed class GameAIFendAttack : GameAI
{
	private static readonly int DisableCount = 1;
	private static readonly int MinAttacker = 0;

	public GameAIFendAttack() : base()
	{
	}

	/// <summary>
	/// Every cell GetCanMoveArea allows is tried on its own fresh copy, so each trial starts from
	/// the real positions.
	/// </summary>
	public override GameAIResult[] DoAction(GameAISeed[] seeds, AIUnit[,] units)
	{
		if (UnityUtility.isEnemy(stand) && ZanEnemyUnitCount(units) <= DisableCount) { return null; }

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
					var attackerCount = Search(nextUnits);

					if (attackerCount < MinAttacker) { continue; }

					// A lower count replaces the kept moves; the else branch is reached only on an
					// equal count, which appends.
					if (container.IsEmpty || attackerCount < container.count)
					{
						container = new ResultContainer(attackerCount);
						container.Attach(new GameAIResult(seed.unit, pos.col, pos.row, col, row));
					}
					else if (attackerCount <= container.count)
					{
						container.Attach(new GameAIResult(seed.unit, pos.col, pos.row, col, row));
					}
				}
			}
		}
		return container.IsEmpty ? null : container.results.ToArray();
	}

	/// <summary>
	/// Scores each given move the same way without exploring other cells.
	/// </summary>
	public override GameAIResult[] DoAction(GameAIResult[] seeds, AIUnit[,] units)
	{
		if (UnityUtility.isEnemy(stand) && ZanEnemyUnitCount(units) <= DisableCount) { return null; }

		var container = ResultContainer.Empty;
		foreach (var seed in seeds)
		{
			var nextUnits = CopyUnits(units);
			MoveUnits(nextUnits, seed.fromIndex.col, seed.fromIndex.row, seed.toIndex.col, seed.toIndex.row, seed.unit.Size);
			var attackerCount = Search(nextUnits);
			if (attackerCount < MinAttacker) { continue; }

			if (container.IsEmpty || attackerCount < container.count)
			{
				container = new ResultContainer(attackerCount);
				container.Attach(seed);
			}
			else if (attackerCount <= container.count)
			{
				container.Attach(seed);
			}
		}
		return container.IsEmpty ? null : container.results.ToArray();
	}

	/// <summary>
	/// Opposing units that can attack are scanned only from cells whose index is 0. Each of the
	/// eight neighbouring cells that holds a unit of this stand adds one if the attacker's range
	/// covers that direction and GetExpectDmg is positive. posList and targetPosList are matched by
	/// position; for example, offset (-1,-1) is looked up at atkRange[2,0]. One attacker can add up
	/// to eight.
	/// </summary>
	private int Search(AIUnit[,] units)
	{
		int[,] posList = { { -1, -1 }, { -1, 0 }, { -1, 1 }, { 0, -1 }, { 0, 1 }, { 1, -1 }, { 1, 0 }, { 1, 1 } };
		int[,] targetPosList = { { 2, 0 }, { 2, 1 }, { 2, 2 }, { 1, 0 }, { 1, 2 }, { 0, 0 }, { 0, 1 }, { 0, 2 } };

		var count = 0;
		for (var col = 0; col < GamePlayManager.F_COL; col += 1)
		{
			for (var row = 0; row < GamePlayManager.F_ROW; row += 1)
			{
				var unitCell = units[col, row];

				if (unitCell == null || unitCell.index != 0) { continue; }
				if (unitCell.unit.Stand == stand || !unitCell.unit.AttackOK) { continue; }

				var unit = unitCell.unit;

				for (var i = 0; i < 8; i += 1)
				{
					var col2 = col + posList[i, 0];
					var row2 = row + posList[i, 1];

					if (!GamePlayManager.IsInArea(col2, row2)) { continue; }

					var targetCell = units[col2, row2];
					if (targetCell == null || targetCell.unit.Stand != stand) { continue; }

					var atkRange = unitCell.GetAtkRange();
					if (atkRange[targetPosList[i, 0], targetPosList[i, 1]] > 0)
					{
						var expectDmg = unit.GetExpectDmg(targetCell.unit.Attr, targetCell.unit.Sub1Attr, targetCell.unit.Sub1AttrLv, targetCell.unit.Sub2Attr, targetCell.unit.Sub2AttrLv);
						if (expectDmg.IsPlus)
						{
							count += 1;
							continue;
						}
					}
				}
			}
		}

		return count;
	}

	private struct ResultContainer
	{
		public List<GameAIResult> results;
		public int count;
		private bool isEmpty;

		public ResultContainer(int count)
		{
			this.count = count;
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
				container.count = 0;
				container.isEmpty = true;
				return container;
			}
		}

		public bool IsEmpty { get { return isEmpty; } }
	}
}
