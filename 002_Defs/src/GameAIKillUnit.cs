/*
 * Scores candidate moves by how many units not of this.stand would take enough expected damage
 * from adjacent units of this.stand to meet their Hp. It keeps every move that ties for the
 * highest score. The GameAISeed overload tries each square of a seed's move area, and the
 * GameAIResult overload rescores moves that are already chosen. Either way the move is applied
 * with MoveUnits to a CopyUnits result, Search scores that grid, and ResultContainer gathers the
 * best-scoring moves. Null is returned when no move scores at least one.
 */
using System.Collections.Generic;
using static GameUtility;

public sealed class GameAIKillUnit : GameAI
{
    /// <summary>
    /// Collects the moves tied at the best score seen so far: count holds that score, and results
    /// holds the moves in the order they were found.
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

        /// <summary>
        /// Marks that no move has qualified yet. results is null here, so Attach must not be called
        /// until a constructor has replaced this value, as DoAction does before every first attach.
        /// </summary>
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

    public GameAIKillUnit()
        : base()
    {
    }

    public override GameAIResult[] DoAction(GameAISeed[] seeds, AIUnit[,] units)
    {
        ResultContainer resultContainer = ResultContainer.Empty;
        foreach (GameAISeed seed in seeds)
        {
            // fi is the seed unit's current cell and area flags the cells it may move to. Both are
            // read from the units grid as passed in.
            Number2 fi = this.GetCurrentIndex(seed.unit.Uid, units);
            bool[,] area = this.GetCanMoveArea(seed.moveRange, seed.unit, units, true);
            for (int col = 0; col < GamePlayManager.F_COL; ++col)
            {
                for (int row = 0; row < GamePlayManager.F_ROW; ++row)
                {
                    if (!area[col, row])
                        continue;
                    // The trial move is made on the CopyUnits result rather than on units, which
                    // later squares and seeds still read.
                    AIUnit[,] copy = this.CopyUnits(units);
                    MoveUnits(copy, fi.col, fi.row, col, row, seed.unit.Size);
                    int count = Search(copy);
                    // A square with no kill is skipped; the remaining squares are still tried.
                    if (count < 1)
                        continue;
                    // A strictly higher kill count discards every move gathered so far and starts
                    // a new container, an equal count appends, and a lower one is dropped. For
                    // example, scores 1, 2, 2, 1 leave the two moves that scored 2.
                    if (resultContainer.IsEmpty || count > resultContainer.count)
                    {
                        resultContainer = new ResultContainer(count);
                        resultContainer.Attach(new GameAIResult(seed.unit, fi.col, fi.row, col, row));
                    }
                    else if (count == resultContainer.count)
                    {
                        resultContainer.Attach(new GameAIResult(seed.unit, fi.col, fi.row, col, row));
                    }
                }
            }
        }
        // Null, not an empty array, signals that no move kills anything.
        return resultContainer.IsEmpty ? null : resultContainer.results.ToArray();
    }

    public override GameAIResult[] DoAction(GameAIResult[] seeds, AIUnit[,] units)
    {
        ResultContainer resultContainer = ResultContainer.Empty;
        // Each seed already names its from and to cells, so no move area is computed, and the seed
        // itself is kept rather than a new GameAIResult.
        foreach (GameAIResult seed in seeds)
        {
            AIUnit[,] copy = this.CopyUnits(units);
            MoveUnits(copy, seed.fromIndex.col, seed.fromIndex.row, seed.toIndex.col, seed.toIndex.row, seed.unit.Size);
            int count = Search(copy); ;
            // Here a zero score skips the seed; the remaining seeds are still tried.
            if (count < 1)
                continue;
            if (resultContainer.IsEmpty || count > resultContainer.count)
            {
                resultContainer = new ResultContainer(count);
                resultContainer.Attach(seed);
            }
            else if (count == resultContainer.count)
            {
                resultContainer.Attach(seed);
            }
        }
        return resultContainer.IsEmpty ? null : resultContainer.results.ToArray();
    }

    private int Search(AIUnit[,] units)
    {
        // adjacent lists the eight offsets from a target to its neighbours. For the same n, index
        // holds the cell of that neighbour's 3x3 attack range that points back at the target, with
        // [1,1] as the centre. For n = 0 the neighbour sits at (-1,-1) from the target, so the
        // target lies at (+1,+1) from it, which is range cell [2,2].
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
        // Keyed by target Uid, each value is { target Hp, summed expected damage, summed AtkCnt of
        // the hitting units, number of hitting units }.
        var attackerList = new Dictionary<int, long[]>(UnityUtility.IntComparer);
        // Each key packs the target Uid into the high 32 bits and the hitting unit's Uid into the
        // low 32 bits. The uint cast keeps a negative Uid from sign-extending over the high half.
        var countedPairs = new HashSet<long>();
        for (int col = 0; col < GamePlayManager.F_COL; ++col)
        {
            for (int row = 0; row < GamePlayManager.F_ROW; ++row)
            {
                var attacker = units[col, row];
                // attacker here holds a unit not of this.stand; it is the unit being hit, and its
                // neighbours of this.stand are the ones tested.
                if (attacker == null || (attacker.unit.Stand == this.stand))
                    continue;
                var attackerUnit = attacker.unit;
                for (int n = 0; n < 8; ++n)
                {
                    int c = col + adjacent[n, 0];
                    int r = row + adjacent[n, 1];
                    if (!GamePlayManager.IsInArea(c, r))
                        continue;
                    var unit = units[c, r];
                    if (unit == null || (unit.unit.Stand != this.stand) || (!unit.unit.AttackOK))
                        continue;
                    var range = unit.GetAtkRange();
                    // The neighbour counts only if the cell of its range facing the target is
                    // positive and this target and neighbour pair has not been added before. A
                    // pair met again from another cell holding the same Uids adds nothing.
                    if (range[index[n, 0], index[n, 1]] > 0
                        && countedPairs.Add(((long)attackerUnit.Uid << 32) | (uint)unit.unit.Uid))
                    {
                        var dmg = unit.unit.GetExpectDmg(attackerUnit.Attr, attackerUnit.Sub1Attr, attackerUnit.Sub1AttrLv,
                                    attackerUnit.Sub2Attr, attackerUnit.Sub2AttrLv);
                        if (attackerList.ContainsKey(attackerUnit.Uid))
                        {
                            long[] value = attackerList[attackerUnit.Uid];
                            value[1] = (long)(new Dmg(value[1]) + dmg).Val;
                            value[2] += unit.unit.AtkCnt;
                            value[3] += 1;
                            attackerList[attackerUnit.Uid] = value;
                        }
                        else
                        {
                            attackerList.Add(attackerUnit.Uid, new long[] { attackerUnit.Hp, (long)dmg.Val, unit.unit.AtkCnt, 1 });
                        }
                    }
                }
            }
        }

        int count = 0;
        foreach (long[] attackInfo in attackerList.Values)
        {
            Dmg dmg = new Dmg(attackInfo[1]);
            // The ComboPow multiplier, fed the summed AtkCnt, applies only when two or more units
            // hit the same target; a single hitter's damage is compared as it is. For example, one
            // hitter with 120 damage against 100 Hp counts as a kill.
            if (attackInfo[3] > 1)
                dmg *= GameUtility.ComboPow((int)attackInfo[2]);
            if (dmg >= attackInfo[0])
            {
                ++count;
            }
        }
        return count;
    }
}
