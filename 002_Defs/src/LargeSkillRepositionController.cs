/*
 * Repositions units inside a large caster's skill range through unitRoot.RepositionAction, and
 * finishes only after every repositioning has called back. Play clears the Uid table and the
 * target queue, plays the large-skill animation unless the play is secondary, and starts
 * InitPlayAction. DoAction filters each cell, lets units with knock-back ignore level 3 or more
 * play their ignore animation, and queues the rest. FinishPlayAction then starts one delayed
 * RepositionAction per queued Uid and counts completions in countingSemaphore. It calls
 * Finish(true) when the last callback arrives, or finishes after 1 s when nothing was queued.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LargeSkillRepositionController : SkillController
{
    const string TAG="LargeSkillRepositionController";
    /// <summary>
    /// Number of RepositionAction callbacks still outstanding. FinishPlayAction sets it to the
    /// queue size, and each callback decrements it.
    /// </summary>
    int countingSemaphore;
    /// <summary>
    /// Uids already considered in this play, cleared in Play.
    /// </summary>
    Hashtable checkTable = new Hashtable();
    float delayTime = 0.3f;

    /// <summary>
    /// Uids waiting to be repositioned. DoAction fills it, FinishPlayAction drains it, and Play
    /// clears it so nothing carries over from an earlier play.
    /// </summary>
    Queue<int> targetQue = new Queue<int> ();

    public override void Play (System.Action<int[]> m, int[] param=null)
    {
        base.Play (m, param);

        checkTable.Clear ();
        targetQue.Clear ();
        if (!secondary)
        {
            handler.PlayLargeSkillAnimation (true);
        }
        delayTime = secondary ? 0 : 0.3f;
        StartCoroutine (InitPlayAction (Model.cid, delayTime));
    }

    protected override void PlayAction (float _param) // for LargeSkill
    {
        // No finish is scheduled here; completion is driven from FinishPlayAction instead.
        base.PlayAction (0f);
    }

    void DoAction (int col, int row)
    {
        // Off-board cells are dropped before the visited flag is touched.
        if (col < 0 || GamePlayManager.F_COL <= col || row < 0 || GamePlayManager.F_ROW <= row)
        {
            return;
        }
        // The flag is set before the lookup, so empty cells are marked too and no cell is
        // evaluated twice while checkFlg holds.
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

        // Only dead units and units failing the model's type and attribute conditions are dropped
        // at this stage. Grave units are not checked here.
        if (target.Dead || !GameUtility.IsTargetByTypeAttr (target.Model, Model.targetType, Model.target
            , pairCond: (GameUtility.Condition)(Model.pairCond), typeCond: (GameUtility.Condition)(Model.typeCond)))
        {
            return;
        }

        if (checkTable.ContainsKey (target.Uid))
        {
            return;
        }

        // The Uid is recorded before the stand test. A unit on a non-target stand is therefore
        // still marked and is not tested again from another of its cells.
        checkTable [target.Uid] = true;

        if (IsNotTargetStand (target.Stand))
        {
            return;
        }

        // Level 3 or higher resists: the unit plays its ignore animation and gets
        // KnockBackIgnoreFlg instead of being queued. Lower levels are queued, once per unit
        // thanks to the Uid check.
        bool force = target.KnockBackIgnoreAbilityLevel >= 3;
        // ノックバックガード効を実行
        if (!force) { targetQue.Enqueue (target.Uid); }
        else {
            target.PlayKnockBackIgnoreAnim ();
            target.KnockBackIgnoreFlg = true;
        }
    }

    protected override void FinishPlayAction ()
    {
        base.FinishPlayAction ();
        // The counter is set to the full count before any coroutine starts, so every callback
        // counts down from it. With three queued Uids, the callbacks bring it to 2, 1 and 0, and
        // the third one calls Finish(true).
        countingSemaphore = targetQue.Count;
        if (countingSemaphore == 0)
        {
            // With nothing queued, no callback will ever arrive, so a timed finish is used
            // instead.
            StartCoroutine (FinishAfterDelay (1f));
        } else
        {
            // Every coroutine starts in this frame, so all RepositionAction calls begin after the
            // same 0.2 s wait; the loop leaves the queue empty.
            while (targetQue.Count > 0)
            {
                StartCoroutine (CallRepositionAction (targetQue.Dequeue ()));
            }
        }
    }

    IEnumerator CallRepositionAction (int uid)
    {
        // Only the callback that drops the shared counter below 1 finishes the skill. Earlier
        // callbacks just decrement it.
        yield return new WaitForSeconds (0.2f);
        unitRoot.RepositionAction (uid, () => { if ((--countingSemaphore) < 1) { Finish (true); } }, false);
    }

    protected override void SelfAction (int col, int row, int option = 0)
    {
        DoAction (col, row);
    }

    protected override void TLAction (int col, int row, int option = 0)
    {
        // Offsets from the caster's top-left cell, so with the caster at (3,4) this hits (2,3).
        // TAction hits (2,4) and (2,5).
        DoAction (col-1, row-1);
    }

    protected override void TAction (int col, int row, int option = 0)
    {
        DoAction (col-1, row);
        DoAction (col-1, row+1);
    }

    protected override void TRAction (int col, int row, int option = 0)
    {
        DoAction (col-1, row+2);
    }

    protected override void LAction (int col, int row, int option = 0)
    {
        DoAction (col, row-1);
        DoAction (col+1, row-1);
    }

    protected override void RAction (int col, int row, int option = 0)
    {
        DoAction (col, row+2);
        DoAction (col+1, row+2);
    }

    protected override void LBAction (int col, int row, int option = 0)
    {
        DoAction (col+2, row-1);
    }

    protected override void BAction (int col, int row, int option = 0)
    {
        DoAction (col+2, row);
        DoAction (col+2, row+1);
    }

    protected override void RBAction (int col, int row, int option = 0)
    {
        DoAction (col+2, row+2);
    }

    protected override void VAction (int col, int row, int option = 0)
    {
        // Sweeps outward along col over rows row and row+1 until both sides are off the board.
        // With F_COL at 6 and col at 2, the steps hit columns 1 and 4, then 0 and 5, then break.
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
                DoAction (leftCol, row);
                DoAction (leftCol, row+1);
            }

            if (rightCol > GamePlayManager.F_COL - 1)
            {
                isROutside = true;
            }
            else
            {
                DoAction (rightCol, row);
                DoAction (rightCol, row+1);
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
        // Same sweep along row, over columns col and col+1.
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
                DoAction (col, topRow);
                DoAction (col+1, topRow);
            }

            if (bottomRow > GamePlayManager.F_ROW - 1)
            {
                isBOutside = true;
            }
            else
            {
                DoAction (col, bottomRow);
                DoAction (col+1, bottomRow);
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
        // Sweeps only toward row 0, stopping at the first negative row.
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
                DoAction (col, topRow);
                DoAction (col+1, topRow);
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
        // Sweeps only past row+1, stopping once the row passes F_ROW - 1.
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
                DoAction (col, bottomRow);
                DoAction (col+1, bottomRow);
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
        // Two diagonal rays, from (col,row) toward smaller indexes and from (col+1,row+1) toward
        // larger ones, each stopping at its first off-board cell.
        int rangeStep = 1;

        while (true)
        {
            int topLeftCol = col - rangeStep;
            int topLeftRow = row - rangeStep;

            if (topLeftCol < 0 || topLeftRow < 0)
            {
                break;
            }
            DoAction (topLeftCol, topLeftRow);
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
            DoAction (bottomRightCol, bottomRightRow);
            rangeStep++;
        }
    }

    protected override void CRAction (int col, int row, int option = 0)
    {
        // The rays run from (col,row+1) toward smaller col and larger row, and from (col+1,row)
        // toward larger col and smaller row.
        int rangeStep = 1;

        while (true)
        {
            int topRightCol = col - rangeStep;
            int topRightRow = (row + 1) + rangeStep;

            if (topRightCol < 0 || GamePlayManager.F_ROW <= topRightRow)
            {
                break;
            }
            DoAction (topRightCol, topRightRow);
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
            DoAction (bottomLeftCol, bottomLeftRow);
            rangeStep++;
        }
    }

    protected override void AllAction (int col, int row, int option = 0) // 全対象
    {
        // Offers every board cell to CheckRangeMask, with a callback that runs DoAction on it.
        for (int c = 0; c < GamePlayManager.F_COL; c++)
        {
            for (int r = 0; r < GamePlayManager.F_ROW; r++)
            {
                CheckRangeMask (c, r, () => DoAction (c, r));
            }
        }
    }
}
