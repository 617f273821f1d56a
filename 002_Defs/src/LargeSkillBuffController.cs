//*************************************************************
// 大魔法：オーラ等を張る系.
//*************************************************************
using System.Collections;

/// <summary>大魔法コントローラー.</summary>
public class LargeSkillBuffController : SkillController
{
    private static string TAG = "LargeSkillBuffController";

    /// <summary>カウントテーブル.</summary>
    protected System.Collections.Hashtable checkTable = new System.Collections.Hashtable();

    /// <summary>処理開始までのウェイト値.</summary>
    private float delayTime = 0.3f;

    /// <summary>
    /// Starts a cast. It runs the base setup and empties the shared table, then plays the
    /// large-skill animation unless the cast is secondary. InitPlayAction for model.cid starts
    /// after 0.3 seconds, or at once for a secondary cast.
    /// </summary>
    public override void Play(System.Action<int[]> m, int[] param = null)
    {
        base.Play(m, param);

        // checkTable is handed to CheckAndDoBuff on every cell. Clearing it here resets that
        // shared state for the new cast.
        this.checkTable.Clear();

        // 補助特技以外ならモーション指定.
        if (!this.secondary) this.handler.PlayLargeSkillAnimation(true);

        // 補助特技なら一瞬で処理を開始する.
        this.delayTime = (this.secondary) ? 0.0f : 0.3f;
        StartCoroutine(InitPlayAction(this.model.cid, this.delayTime));
    }
    /// <summary>
    /// The default of 0.0 lets callers omit the argument. The received value is not used, and the
    /// base always gets 0.0.
    /// </summary>
    protected override void PlayAction(float _param = 0.0f)
    {
        base.PlayAction(0.0f);
        // The finish wait is a fixed 1.0 second. Unlike LargeSkillBindArrowController, no addDelay
        // is added.
        StartCoroutine(this.FinishAfterDelay(0.5f + 0.5f));
    }

    /// <summary>
    /// Every pattern method funnels through here. This version forwards the cell, the model's prm1
    /// to prm8, the shared checkTable and true to CheckAndDoBuff. It does not read selfCol or
    /// selfRow, but because it is virtual an override receives the caster's corner cell through
    /// them. No bounds check happens before the call, so coordinates such as col - 1 when col is 0
    /// arrive as they are.
    /// </summary>
    protected virtual void DoAction(int col, int row, int selfCol, int selfRow)
    {
        CheckAndDoBuff(col, row, this.model.prm1, this.model.prm2, this.model.prm3,
            this.model.prm4, this.model.prm5, this.model.prm6, this.model.prm7, this.model.prm8,
            checkTable, true);
    }
    /// <summary>
    /// Buffs the caster's own cell, passing it both as the target and as the caster position.
    /// </summary>
    protected override void SelfAction(int col, int row, int option = 0)
    {
        DoAction(col, row, col, row);
    }
    /// <summary>
    /// Uses the same offsets as LargeSkillBindArrowController. (col, row) is one corner of a
    /// two-by-two block over col..col+1 and row..row+1, and each helper hits cells just outside it.
    /// </summary>
    protected override void TLAction(int col, int row, int option = 0)
    {
        /* TL チェック
        [ ][]
        []<>[]
           []
        */
        DoAction(col - 1, row - 1, col, row);
    }
    protected override void TAction(int col, int row, int option = 0)
    {
        /* T チェック
         []
        <>[]
         []
        */
        DoAction(col - 1, row, col, row);
        // row + 1 completes the two-cell side of the block.
        DoAction(col - 1, row + 1, col, row);
    }
    protected override void TRAction(int col, int row, int option = 0)
    {
        /* TR チェック
           []
        []<>
           []
        */
        DoAction(col - 1, row + 2, col, row);
    }
    protected override void LAction(int col, int row, int option = 0)
    {
        /* L チェック
        []<>[]
         []
        */
        DoAction(col, row - 1, col, row);
        // col + 1 completes the side above the block.
        DoAction(col + 1, row - 1, col, row);
    }
    protected override void RAction(int col, int row, int option = 0)
    {
        /* R チェック
           []
         []<>[]
        */
        DoAction(col, row + 2, col, row);
        // This is the far side of LAction, at row + 2.
        DoAction(col + 1, row + 2, col, row);
    }
    protected override void LBAction(int col, int row, int option = 0)
    {
        /* LB チェック
        []
         []<>[]
        */
        DoAction(col + 2, row - 1, col, row);
    }
    protected override void BAction(int col, int row, int option = 0)
    {
        /* B チェック
         []
        []<>
         []
        */
        DoAction(col + 2, row, col, row);
        // This is the far side of TAction, at col + 2.
        DoAction(col + 2, row + 1, col, row);
    }
    protected override void RBAction(int col, int row, int option = 0)
    {
        /* RB チェック
        [ ]
         []<>
        */
        DoAction(col + 2, row + 2, col, row);
    }
    /// <summary>
    /// Sweeps outward column by column on both sides, across rows row and row + 1, until both sides
    /// have passed the board edge. The block's own columns are never visited.
    /// </summary>
    protected override void VAction(int col, int row, int option = 0)
    {
        /* V チェック
              []
         []<>[]
              []
        */
        var isRight = false;
        var isLeft = false;
        var range = 1;

        while (true)
        {
            var leftCol = col - range;
            var rightCol = col + 1 + range;

            if (leftCol < 0)
            {
                isLeft = true;
            }
            else
            {
                DoAction(leftCol, row, col, row);
                DoAction(leftCol, row + 1, col, row);
            }

            // Example: with col 3 and F_COL 6, rightCol is 5 at range 1 and 6 at range 2. Range 2
            // sets isRight while the left side may still continue.
            if (rightCol > (GamePlayManager.F_COL - 1))
            {
                isRight = true;
            }
            else
            {
                DoAction(rightCol, row, col, row);
                DoAction(rightCol, row + 1, col, row);
            }

            if (isRight && isLeft)
            {
                break;
            }

            ++range;
        }
    }
    /// <summary>
    /// Works like VAction for rows: it visits rows above row and below row + 1, each across columns
    /// col and col + 1, until both directions are off the board.
    /// </summary>
    protected override void HAction(int col, int row, int option = 0)
    {
        /* H チェック
          []
         <><>
          []
        */
        var isBottom = false;
        var isTop = false;
        var range = 1;

        while (true)
        {
            var topRow = row - range;
            var bottomRow = row + 1 + range;

            if (topRow < 0)
            {
                isTop = true;
            }
            else
            {
                DoAction(col, topRow, col, row);
                DoAction(col + 1, topRow, col, row);
            }

            if (bottomRow > (GamePlayManager.F_ROW - 1))
            {
                isBottom = true;
            }
            else
            {
                DoAction(col, bottomRow, col, row);
                DoAction(col + 1, bottomRow, col, row);
            }

            if (isTop && isBottom)
            {
                break;
            }

            ++range;
        }
    }

    /// <summary>
    /// Covers the upward half only and stops after row 0.
    /// </summary>
    protected override void HActionL1(int col, int row, int option = 0)
    {
        /* HL チェック
         <>
          []
        */
        var isTop = false;
        var range = 1;

        while (true)
        {
            var topRow = row - range;

            if (topRow < 0)
            {
                isTop = true;
            }
            else
            {
                DoAction(col, topRow, col, row);
                DoAction(col + 1, topRow, col, row);
            }

            if (isTop)
            {
                break;
            }

            ++range;
        }
    }

    /// <summary>
    /// Covers the downward half only, from row + 2 to F_ROW - 1.
    /// </summary>
    protected override void HActionR1(int col, int row, int option = 0)
    {
        /* HR チェック
          []
         <>
        */
        var isBottom = false;
        var range = 1;

        while (true)
        {
            var bottomRow = row + 1 + range;

            if (bottomRow > (GamePlayManager.F_ROW - 1))
            {
                isBottom = true;
            }
            else
            {
                DoAction(col, bottomRow, col, row);
                DoAction(col + 1, bottomRow, col, row);
            }

            if (isBottom)
            {
                break;
            }

            ++range;
        }
    }
    /// <summary>
    /// Casts an up-left ray from (col - 1, row - 1) and a down-right ray from (col + 2, row + 2).
    /// Each ray stops at its first off-board step instead of skipping that step.
    /// </summary>
    protected override void CLAction(int col, int row, int option = 0)
    {
        /* CL チェック
        <> []
        [] []
        */
        var range = 1;

        while (true)
        {
            var leftCol = col - range;
            var topRow = row - range;

            if (leftCol < 0 || topRow < 0)
            {
                break;
            }
            DoAction(leftCol, topRow, col, row);

            ++range;
        }

        range = 1;

        while (true)
        {
            var rightCol = col + 1 + range;
            var bottomRow = row + 1 + range;

            if (rightCol >= GamePlayManager.F_COL || bottomRow >= GamePlayManager.F_ROW)
            {
                break;
            }
            DoAction(rightCol, bottomRow, col, row);

            ++range;
        }
    }
    /// <summary>
    /// Casts a down-left ray from (col - 1, row + 2) and an up-right ray from (col + 2, row - 1),
    /// with the same stop rule.
    /// </summary>
    protected override void CRAction(int col, int row, int option = 0)
    {
        /* CR チェック
        [] []
        [] <>
        */
        var range = 1;

        while (true)
        {
            var leftCol = col - range;
            var bottomRow = row + 1 + range;

            if (leftCol < 0 || bottomRow >= GamePlayManager.F_ROW)
            {
                break;
            }
            DoAction(leftCol, bottomRow, col, row);

            ++range;
        }

        range = 1;

        while (true)
        {
            var rightCol = col + 1 + range;
            var topRow = row - range;

            if (rightCol >= GamePlayManager.F_COL || topRow < 0)
            {
                break;
            }
            DoAction(rightCol, topRow, col, row);

            ++range;
        }
    }
    /// <summary>
    /// Offers every board cell to CheckRangeMask. The callback keeps the original col and row as
    /// the caster position for DoAction.
    /// </summary>
    protected override void AllAction(int col, int row, int option = 0)
    {
        for (var c = 0; c < GamePlayManager.F_COL; ++c)
        {
            for (var r = 0; r < GamePlayManager.F_ROW; ++r)
            {
                this.CheckRangeMask(c, r, () => { DoAction(c, r, col, row); });
            }
        }
    }
}
