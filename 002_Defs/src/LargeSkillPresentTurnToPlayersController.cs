/*
 * Calls SkillOk on each unit inside a large caster's skill range, except enemy units of large
 * size. Play resets the per-unit table, plays the large-skill animation unless the play is
 * secondary, and starts InitPlayAction after 0.3 s, or at once when secondary. PlayAction then
 * runs the base action and schedules the finish 0.5 s later. Each direction method turns the
 * caster's cell into target cells and hands them to DoAction. DoAction filters by board bounds, a
 * per-cell visited flag, unit state and targeting rules, and a Uid table. The offsets treat the
 * caster as covering cells (col,row) through (col+1,row+1).
 */
using System.Collections;
using UnityEngine;

public class LargeSkillPresentTurnToPlayersController : SkillController
{
    const string TAG="LargeSkillPresentTurnToPlayersController";
    /// <summary>
    /// Uids of units already given SkillOk in this play. Play clears it, so a unit found at several
    /// cells is handled once per play.
    /// </summary>
    Hashtable checkTable = new Hashtable();

    float delayTime = 0.3f;

    public override void Play (System.Action<int[]> m, int[] param=null)
    {
        base.Play (m, param);

        // Cleared before InitPlayAction starts, so Uids recorded in an earlier play do not block
        // units this time.
        checkTable.Clear ();
        if (!secondary)
        {
            handler.PlayLargeSkillAnimation (true);
        }
        delayTime = secondary ? 0 : 0.3f;
        StartCoroutine (InitPlayAction (Model.cid, delayTime));
    }

    protected override void PlayAction (float _param) // for LargeSkill
    {
        // The base action always gets 0, whatever _param holds. The finish is then scheduled 0.5 s
        // later, without waiting on the targets.
        base.PlayAction (0f);
        StartCoroutine (FinishAfterDelay (0.5f));
    }

    void DoAction (int col, int row, int selfCol, int selfRow)
    {
        // Cells off the board are dropped first, so callers can pass offsets such as col-1 or
        // row+2 without checking them.
        if (col < 0 || GamePlayManager.F_COL <= col || row < 0 || GamePlayManager.F_ROW <= row)
        {
            return;
        }
        // The flag is set before the unit lookup, so empty cells are marked too. While checkFlg
        // stays set, each cell gets past this point once.
        if (this.checkFlg [col, row])
        {
            return;
        } else
        {
            this.checkFlg [col, row] = true;
        }
        UnitController target = unitRoot.GetUnitController (col, row);
        if (target == null)
        {
            return;
        }

        // Skips dead or grave units and units on a stand this skill does not target. Also skips
        // units that fail the model's target type, target, pair and type conditions.
        if (target.Dead || target.Grave || IsNotTargetStand (target.Stand) || !GameUtility.IsTargetByTypeAttr (target.Model, Model.targetType, Model.target
            , pairCond: (GameUtility.Condition)(Model.pairCond), typeCond: (GameUtility.Condition)(Model.typeCond)))
        {
            return;
        }
        // When this bit of Range is set, the caster is excluded from its own skill.
        if ((Range & 0x40000000) > 0 && target == this.handler)
        {
            return;
        }

        // A unit already recorded from another cell does not get SkillOk again.
        if (checkTable.ContainsKey (target.Uid))
        {
            return;
        }

        // 対象が敵で大型ならば除外する
        if(UnityUtility.isEnemy(target.Stand) && UnityUtility.isLarge(target.Size))
        {
            return;
        }

        // The Uid is recorded only after every filter passes. A rejected unit is simply rejected
        // again if it is reached from another cell.
        checkTable [target.Uid] = true;

        target.SkillOk();
    }

    protected override void SelfAction (int col, int row, int option = 0)
    {
        DoAction (col, row, col, row);
    }

    protected override void TLAction (int col, int row, int option = 0)
    {
        // Corner and edge actions are offsets from the caster's top-left cell. With the caster at
        // (3,4), TLAction hits (2,3), TAction hits (2,4) and (2,5), TRAction hits (2,6), LAction
        // hits (3,3) and (4,3), and RBAction hits (5,6).
        DoAction (col-1, row-1, col, row);
    }

    protected override void TAction (int col, int row, int option = 0)
    {
        DoAction (col-1, row, col, row);
        DoAction (col-1, row+1, col, row);
    }

    protected override void TRAction (int col, int row, int option = 0)
    {
        DoAction (col-1, row+2, col, row);
    }

    protected override void LAction (int col, int row, int option = 0)
    {
        DoAction (col, row-1, col, row);
        DoAction (col+1, row-1, col, row);
    }

    protected override void RAction (int col, int row, int option = 0)
    {
        DoAction (col, row+2, col, row);
        DoAction (col+1, row+2, col, row);
    }

    protected override void LBAction (int col, int row, int option = 0)
    {
        DoAction (col+2, row-1, col, row);
    }

    protected override void BAction (int col, int row, int option = 0)
    {
        DoAction (col+2, row, col, row);
        DoAction (col+2, row+1, col, row);
    }

    protected override void RBAction (int col, int row, int option = 0)
    {
        DoAction (col+2, row+2, col, row);
    }

    protected override void VAction (int col, int row, int option = 0)
    {
        // Sweeps outward one step at a time on both sides along col, over rows row and row+1. A
        // side stops contributing once it leaves the board, and the loop ends when both sides
        // have. With F_COL at 6 and col at 2, step 1 hits columns 1 and 4 and step 2 hits 0 and 5.
        // Step 3 finds -1 and 6 both outside and breaks.
        bool isLOutside = false;
        bool isROutside = false;
        int rangeCol = 1;

        while (true)
        {
            int leftCol = col - rangeCol;
            int rightCol = (col + 1) + rangeCol;

            if (leftCol < 0)
            {
                isLOutside = true;
            }
            else
            {
                DoAction (leftCol, row, col, row);
                DoAction (leftCol, row+1, col, row);
            }

            if (rightCol > GamePlayManager.F_COL - 1)
            {
                isROutside = true;
            }
            else
            {
                DoAction (rightCol, row, col, row);
                DoAction (rightCol, row+1, col, row);
            }

            if (isLOutside && isROutside)
            {
                break;
            }
            rangeCol++;
        }
    }

    protected override void HAction (int col, int row, int option = 0)
    {
        // Same sweep as VAction, but along row over columns col and col+1, starting at rows row-1
        // and row+2.
        bool isTOutside = false;
        bool isBOutside = false;
        int rangeRow = 1;

        while (true)
        {
            int topRow = row - rangeRow;
            int bottomRow = (row + 1) + rangeRow;

            if (topRow < 0)
            {
                isTOutside = true;
            }
            else
            {
                DoAction (col, topRow, col, row);
                DoAction (col+1, topRow, col, row);
            }

            if (bottomRow > GamePlayManager.F_ROW - 1)
            {
                isBOutside = true;
            }
            else
            {
                DoAction (col, bottomRow, col, row);
                DoAction (col+1, bottomRow, col, row);
            }

            if (isTOutside && isBOutside)
            {
                break;
            }
            rangeRow++;
        }
    }
        
    protected override void HActionL1 (int col, int row, int option = 0)
    {
        // Only the side toward row 0 is swept. The loop ends at the first step whose row is
        // negative.
        bool isTOutside = false;
        int rangeRow = 1;

        while (true)
        {
            int topRow = row - rangeRow;

            if (topRow < 0)
            {
                isTOutside = true;
            }
            else
            {
                DoAction (col, topRow, col, row);
                DoAction (col+1, topRow, col, row);
            }

            if (isTOutside)
            {
                break;
            }
            rangeRow++;
        }
    }

    protected override void HActionR1 (int col, int row, int option = 0)
    {
        // Only the side past row+1 is swept, ending at the first row past F_ROW - 1. With row at
        // F_ROW - 2, nothing is hit.
        bool isBOutside = false;
        int rangeRow = 1;

        while (true)
        {
            int bottomRow = (row + 1) + rangeRow;

            if (bottomRow > GamePlayManager.F_ROW - 1)
            {
                isBOutside = true;
            }
            else
            {
                DoAction (col, bottomRow, col, row);
                DoAction (col+1, bottomRow, col, row);
            }

            if (isBOutside)
            {
                break;
            }
            rangeRow++;
        }
    }

    protected override void CLAction (int col, int row, int option = 0)
    {
        // Two diagonal rays. One starts from (col,row) toward smaller col and row, the other from
        // (col+1,row+1) toward larger ones, and each stops at its first off-board cell. With the
        // caster at (2,2), the first ray hits (1,1) then (0,0).
        int rangeStep = 1;

        while (true)
        {
            int topLeftCol = col - rangeStep;
            int topLeftRow = row - rangeStep;

            if (topLeftCol < 0 || topLeftRow < 0)
            {
                break;
            }
            DoAction (topLeftCol, topLeftRow, col, row);
            rangeStep++;
        }

        rangeStep = 1;
        while (true)
        {
            int bottomRightCol = (col + 1) + rangeStep;
            int bottomRightRow = (row + 1) + rangeStep;

            if (bottomRightCol >= GamePlayManager.F_COL || bottomRightRow >= GamePlayManager.F_ROW)
            {
                break;
            }
            DoAction (bottomRightCol, bottomRightRow, col, row);
            rangeStep++;
        }
    }

    protected override void CRAction (int col, int row, int option = 0)
    {
        // The other diagonal. One ray goes from (col,row+1) toward smaller col and larger row, so
        // step 1 is (col-1,row+2). The other goes from (col+1,row) toward larger col and smaller
        // row.
        int rangeStep = 1;

        while (true)
        {
            int topRightCol = col - rangeStep;
            int topRightRow = (row + 1) + rangeStep;

            if (topRightCol < 0 || GamePlayManager.F_ROW <= topRightRow)
            {
                break;
            }
            DoAction (topRightCol, topRightRow, col, row);
            rangeStep++;
        }

        rangeStep = 1;
        while (true)
        {
            int bottomLeftCol = (col + 1) + rangeStep;
            int bottomLeftRow = row - rangeStep;

            if (GamePlayManager.F_COL <= bottomLeftCol || bottomLeftRow < 0)
            {
                break;
            }
            DoAction (bottomLeftCol, bottomLeftRow, col, row);
            rangeStep++;
        }
    }

    protected override void AllAction (int col, int row, int option = 0) // 全対象
    {
        // Every board cell is offered through CheckRangeMask, with a callback that runs DoAction
        // for it. The caster's col and row do not narrow the scan.
        for (int c = 0; c < GamePlayManager.F_COL; c++)
        {
            for (int r = 0; r < GamePlayManager.F_ROW; r++)
            {
                CheckRangeMask (c, r, () => DoAction (c, r, col, row));
            }
        }
    }
}
