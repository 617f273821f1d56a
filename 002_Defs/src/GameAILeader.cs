/*
 * Scores candidate moves by how hard units of this.stand could hit the first leader not of
 * this.stand found on the grid. combo is how many adjacent units of this.stand have that leader in
 * their attack range, and dmg sums their expected damage. Both DoAction overloads apply each move
 * to a CopyUnits result and let Search fill dmg and combo through ref parameters. They keep every
 * move that ties for the best pair, compared by combo first and dmg second. Null is returned when
 * no move gives any damage or combo.
 */
using System.Collections.Generic;
using static GameUtility;

public sealed class GameAILeader : GameAI
{
    /// <summary>
    /// Holds the best (dmg, combo) pair found so far and the moves that match it exactly.
    /// </summary>
    private struct ResultContainer
    {
        public List<GameAIResult> results;
        public Dmg dmg;
        public int combo;

        private bool isEmpty;

        public ResultContainer(Dmg dmg, int combo)
        {
            this.dmg = dmg;
            this.combo = combo;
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
                c.dmg = new Dmg(0);
                c.combo = 0;
                c.isEmpty = true;
                return c;
            }
        }

        public bool IsEmpty
        {
            get { return isEmpty; }
        }
    }

    public GameAILeader()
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
                    Dmg dmg = new Dmg(0);
                    int combo = 0;
                    Search(copy, ref dmg, ref combo);
                    // The first qualifying move must give some damage or combo, so a zero result
                    // never starts the container.
                    if (resultContainer.IsEmpty)
                    {
                        if ((dmg > 0) || (combo > 0))
                        {
                            resultContainer = new ResultContainer(dmg, combo);
                            resultContainer.Attach(new GameAIResult(seed.unit, fi.col, fi.row, col, row));
                        }
                    }
                    else if ((resultContainer.combo == combo) && (resultContainer.dmg == dmg))
                    {
                        resultContainer.Attach(new GameAIResult(seed.unit, fi.col, fi.row, col, row));
                    }
                    else if (((combo > resultContainer.combo) || ((combo == resultContainer.combo) && (dmg > resultContainer.dmg))))
                    {
                        resultContainer = new ResultContainer(dmg, combo);
                        resultContainer.Attach(new GameAIResult(seed.unit, fi.col, fi.row, col, row));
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
            Dmg dmg = new Dmg(0);
            int combo = 0;
            Search(copy, ref dmg, ref combo);
            if (resultContainer.IsEmpty)
            {
                if ((dmg > 0) || (combo > 0))
                {
                    resultContainer = new ResultContainer(dmg, combo);
                    resultContainer.Attach(seed);
                }
            }
            else if ((resultContainer.combo == combo) && (resultContainer.dmg == dmg))
            {
                resultContainer.Attach(seed);
            }
            else if (((combo > resultContainer.combo) || ((combo == resultContainer.combo) && (dmg > resultContainer.dmg))))
            {
                resultContainer = new ResultContainer(dmg, combo);
                resultContainer.Attach(seed);
            }
        }
        return resultContainer.IsEmpty ? null : resultContainer.results.ToArray();
    }

    private void Search(AIUnit[,] units, ref Dmg dmg, ref int combo)
    {
        // The scan runs column by column, then row by row, and stops at the first cell whose unit
        // has index 0, a stand other than this.stand and Leader set. Cells with a nonzero index
        // are skipped, so a unit is matched only through its index 0 cell.
        Number2 leader = Number2.Empty;
        // The break below only leaves the row loop; this leader.IsEmpty test is what ends the
        // column loop once a leader is found.
        for (int col = 0; col < GamePlayManager.F_COL && leader.IsEmpty; ++col)
        {
            for (int row = 0; row < GamePlayManager.F_ROW; ++row)
            {
                var attacker = units[col, row];
                if (attacker == null || (attacker.index != 0))
                    continue;
                if ((attacker.unit.Stand != this.stand) && attacker.unit.Leader)
                {
                    leader = new Number2(col, row);
                    break;
                }
            }
        }
        // With no such leader, dmg and combo keep the zero values the caller passed in.
        if (leader.IsEmpty)
            return; ;

        // index[n] is the cell of the neighbour's 3x3 range that faces the leader; for n = 0 the
        // neighbour is at (-1,-1), so the facing cell is [2,2].
        int[,] adjacent = {
            { -1, -1 }, { -1, 0 }, { -1, 1 },
            { 0, -1 }, { 0, 1 },
            { 1, -1 }, { 1, 0 }, { 1, 1 }, 
        };
        int[,] index = {
            { 2, 2 }, { 2, 1 }, { 2, 0 },
            { 1, 2 }, { 1, 0 },
            { 0, 2 }, { 0, 1 }, { 0, 0 },
        };
        var attackerUnit = units[leader.col, leader.row].unit;
        for (int n = 0; n < 8; ++n)
        {
            int c = leader.col + adjacent[n, 0];
            int r = leader.row + adjacent[n, 1];
            if (!GamePlayManager.IsInArea(c, r))
                continue;
            var unit = units[c, r];
            if (unit == null || (unit.unit.Stand != this.stand) || (!unit.unit.AttackOK))
                continue;
            var range = unit.GetAtkRange();
            // Every qualifying neighbour adds its expected damage against the leader's Attr and
            // sub attributes, plus one combo. No multiplier is applied here.
            if (range[index[n, 0], index[n, 1]] > 0)
            {
                dmg += unit.unit.GetExpectDmg(attackerUnit.Attr, attackerUnit.Sub1Attr, attackerUnit.Sub1AttrLv,
                            attackerUnit.Sub2Attr, attackerUnit.Sub2AttrLv);
                ++combo;
            }
        }
    }
}
