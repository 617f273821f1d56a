/*
 * Scores candidate moves by the lowest Hp among units not of this.stand that an attack-ready unit
 * of this.stand could reach. It prefers the lowest Hp, then the most hits on units at that Hp.
 * Both DoAction overloads apply each move to a CopyUnits result and call Search, which returns the
 * hit count and writes the lowest Hp through a ref parameter. The moves are gathered in
 * ResultContainer and returned together, or null is returned when no move reaches anyone.
 */
using System.Collections.Generic;
using static GameUtility;

public sealed class GameAILowHp : GameAI
{
    /// <summary>
    /// Holds the best (lowHp, count) pair and the moves that reach it.
    /// </summary>
    private struct ResultContainer
    {
        public List<GameAIResult> results;
        public int count;
        public long lowHp;

        private bool isEmpty;

        public ResultContainer(int count, long lowHp)
        {
            this.count = count;
            this.lowHp = lowHp;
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
                c.lowHp = 0;
                c.isEmpty = true;
                return c;
            }
        }

        public bool IsEmpty
        {
            get { return isEmpty; }
        }
    }

    public GameAILowHp()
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
                    // lowHp starts at 0, which Search reads as meaning nothing has been found yet.
                    long lowHp = 0;
                    int count = Search(copy, ref lowHp);
                    // count is 0 when nothing is in reach, and such squares are not considered.
                    if (0 < count)
                    {
                        // A lower Hp wins regardless of count. A higher lowHp is dropped. For
                        // example, (Hp 30, 1 hit) replaces (Hp 40, 3 hits), and (Hp 30, 2 hits)
                        // then replaces that.
                        if (resultContainer.IsEmpty || lowHp < resultContainer.lowHp)
                        {
                            resultContainer = new ResultContainer(count, lowHp);
                            resultContainer.Attach(new GameAIResult(seed.unit, fi.col, fi.row, col, row));
                        }
                        else if(resultContainer.lowHp >= lowHp)
                        { 
                            if(resultContainer.count == count)
                            {
                                resultContainer.Attach(new GameAIResult(seed.unit, fi.col, fi.row, col, row));
                            }
                            else if (count > resultContainer.count)
                            {
                                resultContainer = new ResultContainer(count, lowHp);
                                resultContainer.Attach(new GameAIResult(seed.unit, fi.col, fi.row, col, row));
                            }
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
            long lowHp = 0;
            int count = Search(copy, ref lowHp);
            if (0 < count)
            { 
                if (resultContainer.IsEmpty || lowHp < resultContainer.lowHp)
                {
                    resultContainer = new ResultContainer(count, lowHp);
                    resultContainer.Attach(seed);
                }
                else if (resultContainer.lowHp >= lowHp)
                { 
                    if(resultContainer.count == count)
                    {
                        resultContainer.Attach(seed);
                    }
                    else if (count > resultContainer.count)
                    {
                        resultContainer = new ResultContainer(count, lowHp);
                        resultContainer.Attach(seed);
                    }
                }
            }
        }
        return resultContainer.IsEmpty ? null : resultContainer.results.ToArray();
    }

    private int Search(AIUnit[,] units, ref long lowHp)
    {
        int count = 0;
        for (int col = 0; col < GamePlayManager.F_COL; ++col)
        {
            for (int row = 0; row < GamePlayManager.F_ROW; ++row)
            {
                var attacker = units[col, row];
                if (attacker == null || (attacker.unit.Stand != this.stand) || (!attacker.unit.AttackOK))
                    continue;
                // Cell [c,r] of the 3x3 range gives the reach in direction (c-1, r-1); [1,1] is
                // the unit's own cell and is skipped.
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
                        // Only the single cell exactly range steps away is examined, not the cells
                        // in between. For example, range 2 in cell [2,1] from (3,4) checks (5,4).
                        int atkCol = col + (c - 1) * (range);
                        int atkRow = row + (r - 1) * (range);
                        if (!GamePlayManager.IsInArea(atkCol, atkRow))
                            continue;
                        var defender = units[atkCol, atkRow];
                        // The Uid test leaves out a cell that belongs to the same unit as the one
                        // attacking.
                        if (defender == null || (defender.unit.Stand == this.stand) || (defender.unit.Uid == attacker.unit.Uid))
                            continue;
                        // A positive lowHp means a target is already recorded. A lower Hp resets
                        // the count to 1, and a matching Hp adds one. For Hp values 40, 25, 25 met
                        // in that order, the result is count 2 and lowHp 25. The same defender
                        // reached by two attackers counts twice.
                        if (0L < lowHp)
                        {
                            if (defender.unit.Hp < lowHp)
                            {
                                count = 1;
                                lowHp = defender.unit.Hp;
                            }
                            else if (defender.unit.Hp == lowHp)
                            {
                                count += 1;
                                lowHp = defender.unit.Hp;
                            }
                        }
                        else
                        {
                            // While lowHp is still 0, the first target sets both values.
                            count = 1;
                            lowHp = defender.unit.Hp;
                        }
                    }
                }
            }
        }
        return count;
    }
}
