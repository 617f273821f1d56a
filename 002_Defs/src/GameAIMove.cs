/*
 * Lists every plain relocation a unit could make, with no scoring. The GameAISeed overload emits
 * one GameAIResult per square in the seed's move area other than the unit's current square. The
 * GameAIResult overload keeps only seeds whose from and to cells differ. Both return null rather
 * than an empty array when nothing is left.
 */
using System.Collections.Generic;
using static GameUtility;

public sealed class GameAIMove : GameAI
{
    public GameAIMove()
        : base()
    {
    }

    public override GameAIResult[] DoAction(GameAISeed[] seeds, AIUnit[,] units)
    {
        List<GameAIResult> results = null;
        foreach (GameAISeed seed in seeds)
        {
            Number2 fi = this.GetCurrentIndex(seed.unit.Uid, units);
            // The last argument is false here, where the scoring classes pass true.
            bool[,] area = this.GetCanMoveArea(seed.moveRange, seed.unit, units, false);
            for (int col = 0; col < GamePlayManager.F_COL; ++col)
            {
                for (int row = 0; row < GamePlayManager.F_ROW; ++row)
                {
                    if ((col == fi.col) && (row == fi.row))
                        continue;
                    if (!area[col, row])
                        continue;
                    if(results == null)
                        results = new List<GameAIResult>();
                    results.Add(new GameAIResult(seed.unit, fi.col, fi.row, col, row));
                }
            }
        }
        return (results == null) ? null : results.ToArray();
    }

    public override GameAIResult[] DoAction(GameAIResult[] seeds, AIUnit[,] units)
    {
        List<GameAIResult> results = null;
        foreach (GameAIResult seed in seeds)
        {
            if ((seed.fromIndex.col == seed.toIndex.col) && (seed.fromIndex.row == seed.toIndex.row))
                continue;
            if(results == null)
                results = new List<GameAIResult>();
            results.Add(seed);
        }
        return (results == null) ? null : results.ToArray();
    }
}
