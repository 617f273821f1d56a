/*
 * Scores candidate moves by an attack count that is kept only when this.stand's side makes at
 * least as many attacks as the other side. Search counts, for a given stand, each direction of an
 * attack-ready unit of that stand whose reach lands on a unit of another stand. It is run once for
 * this.stand and once for the stand that UnityUtility.GetReverse returns. Both DoAction overloads
 * apply each move to a CopyUnits result, compute that score, and keep every move tied at the
 * highest. They return null when no move scores above zero.
 */
using System.Collections.Generic;
using static GameUtility;

public sealed class GameAIMaxAttackerOverPlayer : GameAI
{
    /// <summary>
    /// Holds the highest score so far and every move that reached it.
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

    public GameAIMaxAttackerOverPlayer()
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
                    // Both counts are taken on the same moved grid.
                    int otherCount = Search(copy, UnityUtility.GetReverse(this.stand));
                    int myCount = Search(copy, this.stand);
                    // The score is myCount only when it is at least otherCount, and 0 otherwise.
                    // For example, my 3 against other 4 gives 0 and the square is not kept, while
                    // 3 against 3 gives 3.
                    int count = 0;
                    if (myCount >= otherCount)
                    {
                        count = myCount;
                    }
                    // A zero score never starts the container, and once the container has started
                    // its count is positive, so zero scores are always dropped.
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
                        // An equal score appends, a higher score replaces the gathered moves, and
                        // a lower score is dropped.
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
            int otherCount = Search(copy, UnityUtility.GetReverse(this.stand));
            int myCount = Search(copy, this.stand);
            int count = 0;
            if (myCount >= otherCount)
            {
                count = myCount;
            }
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

    /// <summary>
    /// attackerStand picks which side attacks, and defenders are any units whose Stand differs from
    /// it.
    /// </summary>
    private int Search(AIUnit[,] units, GameUtility.UnitStand attackerStand)
    {
        int count = 0;
        for (int col = 0; col < GamePlayManager.F_COL; ++col)
        {
            for (int row = 0; row < GamePlayManager.F_ROW; ++row)
            {
                var attacker = units[col, row];
                if (attacker == null || (attacker.unit.Stand != attackerStand) || (!attacker.unit.AttackOK))
                    continue;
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
                        // Only the cell exactly range steps away in direction (c-1, r-1) is
                        // tested, not the cells in between.
                        int atkCol = col + (c - 1) * (range);
                        int atkRow = row + (r - 1) * (range);
                        if (!GamePlayManager.IsInArea(atkCol, atkRow))
                            continue;
                        var defender = units[atkCol, atkRow];
                        // Each hit counts separately, so one defender reached from two directions
                        // adds two.
                        if (defender == null || (defender.unit.Stand == attackerStand) || (defender.unit.Uid == attacker.unit.Uid))
                            continue;
                        ++count;
                    }
                }
            }
        }
        return count;
    }
}
