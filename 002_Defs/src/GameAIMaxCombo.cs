/*
 * Scores candidate moves by the largest combo that units of this.stand could build on a single
 * unit not of this.stand. For each such target, Search counts the adjacent attack-ready units of
 * this.stand whose range faces it and adjusts that number by the target's combo weak or guard
 * values. It returns the highest result, the summed expected damage and the number of targets hit.
 * SetUp fixes ComboMin, the lowest combo a move may have, which is 1 before SetUp runs. Both
 * DoAction overloads apply each move to a CopyUnits result and keep every move tied at the best
 * score, returning null when none qualifies.
 */
using System.Collections.Generic;
using static GameUtility;

public sealed class GameAIMaxCombo : GameAI
{
    /// <summary>
    /// A per-target tally: combo is how many neighbours can hit the target, and buffCombo is the
    /// target's adjustment, fixed when the target is first met.
    /// </summary>
    private struct ComboData
    {
        public int combo;
        public int buffCombo;
    }

    /// <summary>
    /// Holds the best score and the moves tied at it. dmg is stored with the score, while ranking
    /// uses combo and, in the GameAIResult overload, count.
    /// </summary>
    private struct ResultContainer
    {
        public List<GameAIResult> results;
        public Dmg dmg;
        public int combo;
        public int count;

        private bool isEmpty;

        public ResultContainer(Dmg dmg, int combo, int count)
        {
            this.dmg = dmg;
            this.combo = combo;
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
                c.dmg = new Dmg(0);
                c.combo = 0;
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

    /// <summary>
    /// The lowest combo a candidate needs in order to be considered.
    /// </summary>
    int ComboMin = 1;

    public GameAIMaxCombo()
        : base()
    {
    }

    public override void SetUp(bool[,] _items, FieldController[,] _fields, GameUtility.UnitStand _stand)
    {
        base.SetUp(_items, _fields, _stand);

        // A stand for which UnityUtility.isPlayer is true needs a combo of at least 2, and any
        // other stand needs 1.
        if (UnityUtility.isPlayer(_stand))
            ComboMin = 2;
        else
            ComboMin = 1;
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
                    int count = 0;
                    Search(copy, ref dmg, ref combo, ref count);
                    // Squares under ComboMin are skipped before any comparison.
                    if(combo < ComboMin)
                        continue;

                    // The first kept move must also give positive damage.
                    if (resultContainer.IsEmpty)
                    {
                        if (dmg > 0)
                        {
                            resultContainer = new ResultContainer(dmg, combo, count);
                            resultContainer.Attach(new GameAIResult(seed.unit, fi.col, fi.row, col, row));
                        }
                    }
                    else
                    {
                       // This overload ranks by combo only: an equal combo appends whatever its
                       // damage or count, a higher one replaces, and a lower one is dropped.
                       if (resultContainer.combo == combo)
                        {
                            resultContainer.Attach(new GameAIResult(seed.unit, fi.col, fi.row, col, row));
                        }
                        else if (combo > resultContainer.combo)
                        {
                            resultContainer = new ResultContainer(dmg, combo, count);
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
            AIUnit[,] copy = this.CopyUnits(units);
            MoveUnits(copy, seed.fromIndex.col, seed.fromIndex.row, seed.toIndex.col, seed.toIndex.row, seed.unit.Size);
            Dmg dmg = new Dmg(0);
            int combo = 0;
            int count = 0;
            Search(copy, ref dmg, ref combo, ref count);
            if (combo < ComboMin)
                continue;

            if (resultContainer.IsEmpty)
            {
                if (dmg > 0)
                {
                    resultContainer = new ResultContainer(dmg, combo, count);
                    resultContainer.Attach(seed);
                }
            }
            else
            {
                // Here count, the number of targets hit, breaks combo ties. For example, (combo 3,
                // 2 targets) replaces (combo 3, 1 target), and only an exact match on both
                // appends.
                if ((resultContainer.combo == combo) && (resultContainer.count == count))
                {
                    resultContainer.Attach(seed);
                }
                else if (((combo > resultContainer.combo) || ((combo == resultContainer.combo) && (count > resultContainer.count))))
                {
                    resultContainer = new ResultContainer(dmg, combo, count);
                    resultContainer.Attach(seed);
                }
            }
        }

        return resultContainer.IsEmpty ? null : resultContainer.results.ToArray();
    }

    private void Search(AIUnit[,] units, ref Dmg dmg, ref int combo, ref int count)
    {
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
        // Keyed by target Uid. No set of counted pairs is kept, so the same target and neighbour
        // met again from another cell add another combo.
        var attackerList = new Dictionary<int, ComboData>(UnityUtility.IntComparer);
        for (int col = 0; col < GamePlayManager.F_COL; ++col)
        {
            for (int row = 0; row < GamePlayManager.F_ROW; ++row)
            {
                var attacker = units[col, row];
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
                    if (range[index[n, 0], index[n, 1]] > 0)
                    {
                        // dmg sums the expected damage over every qualifying pair, across all
                        // targets.
                        dmg += unit.unit.GetExpectDmg(attackerUnit.Attr, attackerUnit.Sub1Attr, attackerUnit.Sub1AttrLv,
                                    attackerUnit.Sub2Attr, attackerUnit.Sub2AttrLv);
                        if (attackerList.ContainsKey(attackerUnit.Uid))
                        {
                            attackerList[attackerUnit.Uid] = new ComboData() { 
                                combo = attackerList[attackerUnit.Uid].combo + 1, 
                                buffCombo = attackerList[attackerUnit.Uid].buffCombo,
                            };
                        }
                        else
                        {
                            // buffCombo is read only once, when a target is first met. A weak
                            // target adds WeakCombo and a guarded one subtracts GuardCombo. Guard
                            // wins when both flags are set, because it is assigned second.
                            var buffCombo = 0;
                            if (attackerUnit.IsComboWeak)
                            {
                                buffCombo = attackerUnit.WeakCombo;
                            }

                            if (attackerUnit.IsComboGuard)
                            {
                                buffCombo = -attackerUnit.GuardCombo;
                            }

                            attackerList.Add(attackerUnit.Uid, new ComboData() { combo = 1, buffCombo = buffCombo });
                        }
                    }
                }
            }
        }
        // count is the number of distinct targets that at least one neighbour can hit.
        count = attackerList.Count;
        foreach (ComboData comboData in attackerList.Values)
        {
            // combo becomes the largest combo + buffCombo over all targets. It starts at the
            // caller's 0, so if that total is zero or negative for every target, combo stays 0.
            // For example, 3 neighbours on a target with GuardCombo 1 give 2.
            if(comboData.combo + comboData.buffCombo > combo)
                combo = comboData.combo + comboData.buffCombo;
        }
    }
}
