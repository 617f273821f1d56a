/*
 * Scores candidate moves by counting the attacks units of this.stand could make. Each pair of an
 * attack-ready unit of this.stand and a direction whose reach lands on a unit of another stand
 * adds one. Both DoAction overloads apply each move to a CopyUnits result, score it with Search,
 * and keep every move that ties for the highest count. They return null when no move scores above
 * zero.
 */
using System.Collections.Generic;
using static GameUtility;

public sealed class GameAIMaxAttacker : GameAI
{
    /// <summary>
    /// Holds the highest count so far and every move that reached it.
    /// </summary>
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
                ResultContainer c;
                c.results = null;
                c.count = 0;
                c.isEmpty = true;
                return c;
            }
        }

        public bool IsEmpty
        {
            get { return isEmpty; }
        }
    }

    public GameAIMaxAttacker()
        : base()
    {
    }

    public override GameAIResult[] DoAction(GameAISeed[] seeds, AIUnit[,] units)
    {
        ResultContainer resultContainer = ResultContainer.Empty;
        foreach (GameAISeed seed in seeds)
        {
            Number2 fi = this.GetCurrentIndex(seed.unit.Uid, units);
            bool[,] area = this.GetCanMoveArea(seed.moveRange, seed.unit, units, true);
            for (int col = 0; col < GamePlayManager.F_COL; ++col)
            {
                for (int row = 0; row < GamePlayManager.F_ROW; ++row)
                {
                    if (!area[col, row])
                        continue;
                    AIUnit[,] copy = this.CopyUnits(units);
                    MoveUnits(copy, fi.col, fi.row, col, row, seed.unit.Size);
                    int count = Search(copy);
                    // A zero count never starts the container. Once the container has started its
                    // count is at least 1, so a zero count can neither tie nor win.
                    if (resultContainer.IsEmpty)
                    {
                        if (count > 0)
                        {
                            resultContainer = new ResultContainer(count);
                            resultContainer.Attach(new GameAIResult(seed.unit, fi.col, fi.row, col, row));
                        }
                    }
                    else
                    {
                        // An equal count appends, a higher count discards the gathered moves, and
                        // a lower count is dropped.
                        if (resultContainer.count == count)
                        {
                            resultContainer.Attach(new GameAIResult(seed.unit, fi.col, fi.row, col, row));
                        }
                        else if (count > resultContainer.count)
                        {
                            resultContainer = new ResultContainer(count);
                            resultContainer.Attach(new GameAIResult(seed.unit, fi.col, fi.row, col, row));
                        }
                    }
                }
            }
        }
        return resultContainer.IsEmpty ? null : resultContainer.results.ToArray();
    }

    public override GameAIResult[] DoAction(GameAIResult[] seeds, AIUnit[,] units)
    {
        ResultContainer resultContainer = ResultContainer.Empty;
        foreach (GameAIResult seed in seeds)
        {
            // The moves named by the seeds are rescored as given, and the seed itself is kept when
            // it qualifies.
            AIUnit[,] copy = this.CopyUnits(units);
            MoveUnits(copy, seed.fromIndex.col, seed.fromIndex.row, seed.toIndex.col, seed.toIndex.row, seed.unit.Size);
            int count = Search(copy);
            if (resultContainer.IsEmpty)
            {
                if (count > 0)
                {
                    resultContainer = new ResultContainer(count);
                    resultContainer.Attach(seed);
                }
            }
            else
            {
                if (resultContainer.count == count)
                {
                    resultContainer.Attach(seed);
                }
                else if (count > resultContainer.count)
                {
                    resultContainer = new ResultContainer(count);
                    resultContainer.Attach(seed);
                }
            }
        }
        return resultContainer.IsEmpty ? null : resultContainer.results.ToArray();
    }

    private int Search(AIUnit[,] units)
    {
        int count = 0;
        for (int col = 0; col < GamePlayManager.F_COL; ++col)
        {
            for (int row = 0; row < GamePlayManager.F_ROW; ++row)
            {
                var attacker = units[col, row];
                if (attacker == null || (attacker.unit.Stand != this.stand) || (!attacker.unit.AttackOK))
                    continue;
                // atkRange[c,r] is the reach in direction (c-1, r-1), with [1,1] being the unit's
                // own cell.
                var atkRange = attacker.GetAtkRange();
                for (int c = 0; c < 3; ++c)
                {
                    for (int r = 0; r < 3; ++r)
                    {
                        if (c == 1 && r == 1)
                            continue;
                        int range = atkRange[c, r];
                        if (range < 1)
                            continue;
                        // Only the cell exactly range steps away is tested. For example, range 3
                        // in cell [0,0] from (4,4) tests (1,1).
                        int atkCol = col + (c - 1) * (range);
                        int atkRow = row + (r - 1) * (range);
                        if (!GamePlayManager.IsInArea(atkCol, atkRow))
                            continue;
                        var defender = units[atkCol, atkRow];
                        // Empty cells, cells holding units of this.stand and cells of the
                        // attacking unit itself add nothing.
                        if (defender == null || (defender.unit.Stand == this.stand) || (defender.unit.Uid == attacker.unit.Uid))
                            continue;
                        // A defender reached by two attackers, or by one attacker in two
                        // directions, counts each time.
                        ++count;
                    }
                }
            }
        }
        return count;
    }
}
