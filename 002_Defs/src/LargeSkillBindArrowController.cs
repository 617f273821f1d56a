//*************************************************************
// 大魔法：主にバインドをかける系.
//*************************************************************
using System;
using UnityEngine;

/// <summary>特技コントローラー.</summary>
public class LargeSkillBindArrowController : SkillController
{
    /// <summary>
    /// Kept as a static field and not read anywhere in this class.
    /// </summary>
    private static string TAG = "LargeSkillBindArrowController";

    /// <summary>カウントテーブル.</summary>
    private System.Collections.Hashtable checkTable = new System.Collections.Hashtable();

    /// <summary>処理開始までのウェイト値.</summary>
    private float delayTime = 0.3f;

    /// <summary>
    /// Starts a cast. It runs the base setup, empties the per-cast unit table and then schedules
    /// InitPlayAction for model.cid after the chosen delay. The cell-pattern methods below feed
    /// board cells into DoAction.
    /// </summary>
    public override void Play(System.Action<int[]> m, int[] param = null)
    {
        base.Play(m, param);

        // The table is cleared here so that a unit bound in an earlier cast can be bound again.
        // Within one cast it holds each Uid at most once, so each unit gets a single bind.
        checkTable.Clear();

        // 補助特技以外ならモーション指定.
        if (!this.secondary) this.handler.PlayLargeSkillAnimation(true);

        // 補助特技なら一瞬で処理を開始する.
        this.delayTime = (this.secondary) ? 0.0f : 0.3f;
        // Example: a main cast waits 0.3 seconds before InitPlayAction starts, while a secondary
        // cast passes 0.0 and starts at once.
        StartCoroutine(InitPlayAction(this.model.cid, this.delayTime));
    }
    protected override void PlayAction(float _param)
    {
        base.PlayAction(0.0f);
        // The finish wait is 1.0 second plus addDelay, so an addDelay of 0.5 makes the controller
        // finish 1.5 seconds after the action.
        StartCoroutine(this.FinishAfterDelay(1.0f + this.addDelay));
    }

    /// <summary>
    /// Applies the bind to one cell. Each check returns early, so BindArrow is reached only by a
    /// unit on the board that is alive, is not a grave, matches the model's type and attribute
    /// filters, has not been handled this cast, passes the stand check and is not blocked by a seal
    /// or by CalcIgnore.
    /// </summary>
    private void DoAction(int col, int row)
    {
        // Off-board coordinates from the offset helpers are dropped here before checkFlg is
        // indexed, for example col - 1 when col is 0.
        if (col < 0 || row < 0 || GamePlayManager.F_COL <= col || GamePlayManager.F_ROW <= row) return;

        // A cell that is already marked is skipped. Patterns that reach the same cell twice
        // therefore act on it once while its flag stays set.
        if (this.checkFlg[col, row]) return;

        this.checkFlg[col, row] = true;

        // The cell is marked before the unit lookup, so empty cells are also marked and are not
        // looked up again.
        UnitController target = unitRoot.GetUnitController(col, row);

        //ユニットが居なかったとき、抜け
        if (target == null) return;

        //死体やグレイブの時は抜ける
        if (target.Dead || target.Grave) return;

        // ユニット属性が合致しているか判定.
        if (!GameUtility.IsTargetByTypeAttr(target.Model, this.model.targetType,
                this.model.target, 0, (GameUtility.Condition)this.model.pairCond, (GameUtility.Condition)this.model.typeCond)) return;

        // ターゲットリストに入っていたら無視.
        if(this.checkTable.ContainsKey(target.Uid)) return;
        // The Uid is recorded before the stand and seal checks. A unit rejected by those checks is
        // therefore not retried from another cell that returns the same unit.
        this.checkTable[target.Uid] = true;

        // 指定スタンド以外を対象にするなら無視.
        if (this.IsNotTargetStand(target.Stand)) return;

        // ignore collects the reasons to skip the bind. A seal sets it without CalcIgnore being
        // consulted.
        bool ignore = false;
        // 四散の封印による無効化チェック.
        if (target.HasSeal(BuffType.EffectSeal))
        {
            // EffectSeal is tested first, so a unit holding both seals plays only the EffectSeal
            // effect.
            target.PlayEffectSeal(BuffType.EffectSeal);
            ignore = true;
        }
        else if (target.HasSeal(BuffType.BindSeal))
        {
            target.PlayEffectSeal(BuffType.BindSeal);
            ignore = true;
        }
        // CalcIgnore is asked only when no seal has already blocked the bind.
        if (!ignore)
        {
            // バインド無視チェック.
            ignore = CalcIgnore(target, UnitSoulHelper.SoulType.BindIgnore);
        }

        if (!ignore)
        {
            // The bind length starts from prm2, while prm1 and prm3 pass to BindArrow unchanged.
            int bindTurnValue = model.prm2;
            // 設置型のパワーアップによる補正.
            if (this.handler.IsHandlerType(SkillHandlerType.Field))
            {
                var hand = this.handler as FieldSkillController;
                // An awakened field handler lengthens the bind. The count becomes prm2 +
                // AwakenTrapBootSelf.POWERUP_TURN_ADD instead of prm2 alone.
                if (hand.IsAwakenPowerUp) bindTurnValue += AwakenTrapBootSelf.POWERUP_TURN_ADD;
            }
            // The arguments go in the order prm1, prm3, then the adjusted turn count.
            target.BindArrow(model.prm1, model.prm3, bindTurnValue);
        }
    }

    /// <summary>
    /// Targets only the caster's own (col, row) cell.
    /// </summary>
    protected override void SelfAction(int col, int row, int option = 0)
    {
        DoAction(col, row);
    }
    /// <summary>
    /// The helpers treat (col, row) as the corner of a two-by-two block covering col..col+1 and
    /// row..row+1. Each helper targets cells just outside that block, and this one targets the
    /// single diagonal cell beyond (col, row).
    /// </summary>
    protected override void TLAction(int col, int row, int option = 0)
    {
        /* TL チェック
        [ ][]
        []<>[]
           []
        */
        DoAction(col - 1, row - 1);
    }
    protected override void TAction(int col, int row, int option = 0)
    {
        /* T チェック
         []
        <>[]
         []
        */
        DoAction(col - 1, row);
        // The second call covers row + 1, so the whole two-cell side of the block is checked.
        DoAction(col - 1, row + 1);
    }
    protected override void TRAction(int col, int row, int option = 0)
    {
        /* TR チェック
           []
        []<>
           []
        */
        DoAction(col - 1, row + 2);
    }
    protected override void LAction(int col, int row, int option = 0)
    {
        /* L チェック
        []<>[]
         []
        */
        DoAction(col, row - 1);
        // The second call covers col + 1, the block's other column.
        DoAction(col + 1, row - 1);
    }
    protected override void RAction(int col, int row, int option = 0)
    {
        /* R チェック
           []
         []<>[]
        */
        DoAction(col, row + 2);
        // This mirrors LAction on the far side, at row + 2.
        DoAction(col + 1, row + 2);
    }
    protected override void LBAction(int col, int row, int option = 0)
    {
        /* LB チェック
        []
         []<>[]
        */
        DoAction(col + 2, row - 1);
    }
    protected override void BAction(int col, int row, int option = 0)
    {
        /* B チェック
         []
        []<>
         []
        */
        DoAction(col + 2, row);
        // This mirrors TAction on the far side, at col + 2 for both block rows.
        DoAction(col + 2, row + 1);
    }
    protected override void RBAction(int col, int row, int option = 0)
    {
        /* RB チェック
        [ ]
         []<>
        */
        DoAction(col + 2, row + 2);
    }
    /// <summary>
    /// Sweeps outward from both sides of the block across rows row and row + 1. The block's own
    /// columns, col and col + 1, are never visited.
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
        // Example trace: if F_COL were 6 and col were 2, range 1 hits columns 1 and 4 and range 2
        // hits columns 0 and 5. Range 3 then sets both flags and the loop ends.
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
                DoAction(leftCol, row);
                DoAction(leftCol, row + 1);
            }

            // Once a side has left the board its flag stays true. That side is simply not visited
            // on later rounds while the other side keeps going.
            if (rightCol > (GamePlayManager.F_COL - 1))
            {
                isRight = true;
            }
            else
            {
                DoAction(rightCol, row);
                DoAction(rightCol, row + 1);
            }

            if (isRight && isLeft)
            {
                break;
            }

            ++range;
        }
    }
    /// <summary>
    /// Works like VAction turned to rows: it visits rows above row and below row + 1, each across
    /// columns col and col + 1.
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
                DoAction(col, topRow);
                DoAction(col + 1, topRow);
            }

            if (bottomRow > (GamePlayManager.F_ROW - 1))
            {
                isBottom = true;
            }
            else
            {
                DoAction(col, bottomRow);
                DoAction(col + 1, bottomRow);
            }

            if (isTop && isBottom)
            {
                break;
            }

            ++range;
        }
    }

    /// <summary>
    /// Covers only the upward half of HAction. It visits rows row - 1, row - 2 and so on across
    /// both block columns and stops after row 0.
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
                DoAction(col, topRow);
                DoAction(col + 1, topRow);
            }

            if (isTop)
            {
                break;
            }

            ++range;
        }
    }

    /// <summary>
    /// Covers only the downward half, from row + 2 up to F_ROW - 1.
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
                DoAction(col, bottomRow);
                DoAction(col + 1, bottomRow);
            }

            if (isBottom)
            {
                break;
            }

            ++range;
        }
    }
    /// <summary>
    /// Casts two diagonal rays, one up-left from (col - 1, row - 1) and one down-right from (col +
    /// 2, row + 2). Each ray stops at the first step where either coordinate leaves the board.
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
            DoAction(leftCol, topRow);

            ++range;
        }

        // range is reset so that the second ray starts one step beyond the opposite corner.
        range = 1;

        while (true)
        {
            var rightCol = col + 1 + range;
            var bottomRow = row + 1 + range;

            if (rightCol >= GamePlayManager.F_COL || bottomRow >= GamePlayManager.F_ROW)
            {
                break;
            }
            DoAction(rightCol, bottomRow);

            ++range;
        }
    }
    /// <summary>
    /// Casts the other diagonal pair. One ray starts at (col - 1, row + 2) with the column falling
    /// and the row rising. The other starts at (col + 2, row - 1) with the column rising and the
    /// row falling.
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
            DoAction(leftCol, bottomRow);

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
            DoAction(rightCol, topRow);

            ++range;
        }
    }
    /// <summary>
    /// Offers every board cell in turn, and col and row are not used. CheckRangeMask decides for
    /// each cell whether the DoAction callback runs.
    /// </summary>
    protected override void AllAction(int col, int row, int option = 0)
    {
        for (var c = 0; c < GamePlayManager.F_COL; ++c)
        {
            for (var r = 0; r < GamePlayManager.F_ROW; ++r)
            {
                this.CheckRangeMask(c, r, () => { DoAction(c, r); });
            }
        }
    }
}
