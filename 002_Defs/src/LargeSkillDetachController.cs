//*************************************************************
// 大魔法：デタッチ系.
//*************************************************************
using System;
using System.Collections;
using UnityEngine;

/// <summary>特技コントローラー.</summary>
public class LargeSkillDetachController : SkillController
{
    private static string TAG = "LargeSkillBuffController";

    /// <summary>カウントテーブル.</summary>
    private System.Collections.Hashtable checkTable = new System.Collections.Hashtable();

    /// <summary>処理開始までのウェイト値.</summary>
    private float delayTime = 0.3f;

    /// <summary>
    /// The caster's stand, used to split allies from enemies. It is MAX when there is no
    /// handler.
    /// </summary>
    public GameUtility.UnitStand Stand
    {
        // Example: a handler whose Stand casts to some value gives that value. With no handler the
        // result is MAX, which DoAction then compares with each target's stand.
        get { return this.handler == null ? GameUtility.UnitStand.MAX : (GameUtility.UnitStand)this.handler.Stand; }
    }

    /// <summary>
    /// Uses the same start sequence as the other large-skill controllers. It runs the base setup
    /// and clears the unit table, plays the animation unless the cast is secondary, and starts
    /// InitPlayAction for model.cid after 0.3 seconds or at once.
    /// </summary>
    public override void Play(System.Action<int[]> m, int[] param = null)
    {
        base.Play(m, param);

        // Clearing the table lets a unit detached in an earlier cast be reached again. Within a
        // cast each Uid is handled once.
        this.checkTable.Clear();

        // 補助特技以外ならモーション指定.
        if (!this.secondary) this.handler.PlayLargeSkillAnimation(true);

        // 補助特技なら一瞬で処理を開始する.
        this.delayTime = (this.secondary) ? 0.0f : 0.3f;
        StartCoroutine(InitPlayAction(this.model.cid, this.delayTime));
    }
    protected override void PlayAction(float _param)
    {
        base.PlayAction(0.0f);
        // The finish wait is a fixed 1.0 second.
        StartCoroutine(this.FinishAfterDelay(0.5f + 0.5f));
    }

    /// <summary>
    /// Removes buffs from one cell's unit. After the bounds, checkFlg, dead, grave and
    /// target-filter checks, the caster is skipped when bit 0x40000000 of Range is set. prm1, prm2
    /// and prm5 are the amounts for units of another stand, and prm3, prm4 and prm6 are for the
    /// caster's own stand. A side whose sum is zero is skipped, so with all six at zero no unit is
    /// affected.
    /// </summary>
    private void DoAction(int col, int row, int selfCol, int selfRow)
    {
        if (col < 0 || row < 0 || GamePlayManager.F_COL <= col || GamePlayManager.F_ROW <= row) return;

        if (this.checkFlg[col, row]) return;

        this.checkFlg[col, row] = true;

        UnitController target = unitRoot.GetUnitController(col, row);

        //ユニットが居なかったとき、抜け
        if (target == null) return;

        //死体やグレイブの時は抜ける
        if (target.Dead || target.Grave) return;

        // ユニット属性が合致しているか判定.
        if (!GameUtility.IsTargetByTypeAttr(target.Model, this.model.targetType,
            this.model.target, 0, (GameUtility.Condition)this.model.pairCond, (GameUtility.Condition)this.model.typeCond)) return;

        // 自分自身は除く
        if (((Range & 0x40000000) > 0) && (target == this.handler)) return;

        // 敵が無い場合に自分を狙う
        if (model.prm1 + model.prm2 + model.prm5 == 0 && target.Stand != Stand) return;
        // 自分が無い場合に敵を狙う
        if (model.prm3 + model.prm4 + model.prm6 == 0 && target.Stand == Stand) return;

        // ターゲットリストに入っていたら無視.
        if (this.checkTable.ContainsKey(target.Uid)) return;
        // Unlike LargeSkillBindArrowController, the Uid is recorded only after the stand filters
        // have passed. The table therefore holds just the units that reach the detach step.
        this.checkTable[target.Uid] = true;

        // パワーデタッチ
        if ((model.prm3 + model.prm4 + model.prm6) > 0 && Stand == target.Stand)
        {
            // The own-stand branch passes prm3, prm4 and prm6 with true as the first flag.
            // Example: prm3 2, prm4 0 and prm6 0 with a same-stand target calls
            // ReceiveDetachBuff(2, 0, 0, true, true).
            target.ReceiveDetachBuff(model.prm3, model.prm4, model.prm6, true, true);
        }
        // 敵デタッチ
        else if ((model.prm1 + model.prm2 + model.prm5) > 0 && Stand != target.Stand)
        {
            // The other-stand branch passes prm1, prm2 and prm5 with false as the first flag. For
            // non-negative prm values, the earlier filters leave exactly one branch to match.
            target.ReceiveDetachBuff(model.prm1, model.prm2, model.prm5, false, true);
        }
    }

    /// <summary>
    /// Offers the caster's own cell, which DoAction can still skip through the Range bit check.
    /// </summary>
    protected override void SelfAction(int col, int row, int option = 0)
    {
        DoAction(col, row, col, row);
    }
    /// <summary>
    /// Uses the same block offsets as the other controllers, a two-by-two block over col..col+1 and
    /// row..row+1. TL, TR, LB and RB each hit the single diagonal cell outside one corner of the
    /// block.
    /// </summary>
    protected override void TLAction(int col, int row, int option = 0)
    {
        DoAction(col - 1, row - 1, col, row);
    }
    /// <summary>
    /// T and B cover the two cells beyond the block's column edges, at col - 1 and col + 2.
    /// </summary>
    protected override void TAction(int col, int row, int option = 0)
    {
        DoAction(col - 1, row, col, row);
        DoAction(col - 1, row + 1, col, row);
    }
    protected override void TRAction(int col, int row, int option = 0)
    {
        DoAction(col - 1, row + 2, col, row);
    }
    /// <summary>
    /// L and R cover the two cells beyond the block's row edges, at row - 1 and row + 2.
    /// </summary>
    protected override void LAction(int col, int row, int option = 0)
    {
        DoAction(col, row - 1, col, row);
        DoAction(col + 1, row - 1, col, row);
    }
    protected override void RAction(int col, int row, int option = 0)
    {
        DoAction(col, row + 2, col, row);
        DoAction(col + 1, row + 2, col, row);
    }
    protected override void LBAction(int col, int row, int option = 0)
    {
        DoAction(col + 2, row - 1, col, row);
    }
    protected override void BAction(int col, int row, int option = 0)
    {
        DoAction(col + 2, row, col, row);
        DoAction(col + 2, row + 1, col, row);
    }
    protected override void RBAction(int col, int row, int option = 0)
    {
        DoAction(col + 2, row + 2, col, row);
    }
    /// <summary>
    /// Sweeps columns outward on both sides, across rows row and row + 1. Each side stops being
    /// visited once it is off the board, and the loop ends when both are.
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
    /// Sweeps rows above row and below row + 1, across columns col and col + 1, until both
    /// directions are off the board.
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
    /// Covers upward rows only and stops after row 0.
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
    /// Covers downward rows only, from row + 2 to F_ROW - 1.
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
    /// Each ray ends at its first off-board step.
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
    /// Casts a down-left ray from (col - 1, row + 2) and an up-right ray from (col + 2, row - 1).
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
    /// Offers every board cell to CheckRangeMask and passes the caster's col and row through. A
    /// unit reachable from several cells is still detached once, because of checkTable.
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
