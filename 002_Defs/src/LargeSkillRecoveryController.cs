/*
 * Heals units inside a large caster's skill range. Play clears the per-unit table, plays the
 * large-skill animation with false unless the play is secondary, and starts InitPlayAction after
 * 0.3 s, or at once when secondary. PlayAction runs the base action and schedules the finish 1 s
 * later. Direction methods map the caster's footprint, (col,row) through (col+1,row+1), to cells.
 * DoAction filters each cell and unit and, when the handler is not a unit, picks targets by
 * Model.prm5. RecoveryExec then heals each chosen unit by Model.prm1.
 */
using System.Collections;
using UnityEngine;

public class LargeSkillRecoveryController : SkillController
{
    const string TAG="LargeSkillRecoveryController";

    /// <summary>
    /// Wait before InitPlayAction. Play sets it to 0 for a secondary play and 0.3 s otherwise.
    /// </summary>
    float delayTime = 0.3f;
    /// <summary>
    /// Uids already considered in this play. Play clears it before targeting starts.
    /// </summary>
    Hashtable checkTable = new Hashtable();

    public override void Play (System.Action<int[]> m, int[] param=null)
    {
        base.Play (m, param);

        checkTable.Clear ();
        if (!secondary)
        {
            handler.PlayLargeSkillAnimation (false);
        }
        delayTime = secondary ? 0 : 0.3f;
        StartCoroutine (InitPlayAction (Model.cid, delayTime));
    }

    protected override void PlayAction (float _param) // for LargeSkill
    {
        base.PlayAction (0f);
        // The base action always gets 0. The finish is scheduled 1 s later, however many units
        // were healed.
        StartCoroutine (FinishAfterDelay (1f));
    }

    /// <summary>
    /// Model.prm2 = 1 selects DamageType.MaxHpPercent and any other value selects DamageType.Val;
    /// the amount is always Model.prm1. For example, prm1 = 20 with prm2 = 1 passes 20 as
    /// MaxHpPercent, while prm2 = 0 passes 20 as Val.
    /// </summary>
    void RecoveryExec (UnitController defender)
    {
        GameUtility.DamageType type = GameUtility.DamageType.Val;
        switch (Model.prm2) {
        case 1: 
            type = GameUtility.DamageType.MaxHpPercent;
            break;
        default:
            type = GameUtility.DamageType.Val;
            break;
        }
        defender.ReceiveRecovery (new Dmg (Model.prm1), type);
    }

    void DoAction (int col, int row, int selfCol, int selfRow)
    {
        // Off-board offsets from the direction methods are dropped here, so they need no checks of
        // their own.
        if (col < 0 || GamePlayManager.F_COL <= col || row < 0 || GamePlayManager.F_ROW <= row)
        {
            return;
        }
        // The visited flag is set before the lookup, so empty cells count as visited and no cell
        // is evaluated twice while the flag holds.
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

        // Dead, grave and non-target-stand units are skipped, as are units failing the model's
        // target type, target, pair and type conditions.
        if (target.Dead || target.Grave || IsNotTargetStand (target.Stand) || !GameUtility.IsTargetByTypeAttr (target.Model, Model.targetType, Model.target
            , pairCond: (GameUtility.Condition)(Model.pairCond), typeCond: (GameUtility.Condition)(Model.typeCond)))
        {
            return;
        }
        // When this bit of Range is set, the caster does not heal itself.
        if ((Range & 0x40000000) > 0 && target == this.handler)
        {
            return;
        }

        // A unit reached from a second cell is skipped, so one unit gets at most one heal per
        // play.
        if (checkTable.ContainsKey (target.Uid))
        {
            return;
        }

        // The Uid is recorded before the prm5 test. A unit rejected by that test therefore still
        // counts as handled and is not reconsidered from another of its cells.
        checkTable [target.Uid] = true;

        // When the handler is not a unit, prm5 decides who is healed. A value of 3 heals every
        // filtered target, 1 only those on the handler's Stand, and 2 only those on another Stand;
        // any other value heals nobody. When the handler is a unit, every filtered target is
        // healed.
        bool isTarget = false;
        if (!handler.IsUnit)
        {
            if (Model.prm5 == 3)
            {
                isTarget = true;
            }
            if (Model.prm5 == 1)
            {
                isTarget = handler.Stand == target.Stand;
            }
            if (Model.prm5 == 2)
            {
                isTarget = !(handler.Stand == target.Stand);
            }
        } else
        {
            isTarget = true;
        }

        if (isTarget)
        {
            RecoveryExec (target);
        }
    }

    protected override void SelfAction (int col, int row, int option = 0)
    {
        DoAction (col, row, col, row);
    }

    protected override void TLAction (int col, int row, int option = 0)
    {
        // Offsets from the caster's top-left cell. With the caster at (3,4), TLAction hits (2,3),
        // TAction hits (2,4) and (2,5), and BAction hits (5,4) and (5,5).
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

    /// <summary>
    /// Sweeps left and right of the footprint along col over rows row and row+1, until both sides
    /// are off the board. With F_COL at 5 and col at 1, step 1 hits columns 0 and 3. Step 2 hits 4
    /// on the right only, and step 3 breaks.
    /// </summary>
    protected override void VAction (int col, int row, int option = 0)
    {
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

    /// <summary>
    /// Same two-sided sweep along row, over columns col and col+1.
    /// </summary>
    protected override void HAction (int col, int row, int option = 0)
    {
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

    /// <summary>
    /// Sweeps only toward row 0, ending at the first negative row.
    /// </summary>
    protected override void HActionL1 (int col, int row, int option = 0)
    {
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

    /// <summary>
    /// Sweeps only past row+1, ending at the first row beyond F_ROW - 1.
    /// </summary>
    protected override void HActionR1 (int col, int row, int option = 0)
    {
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

    /// <summary>
    /// Each diagonal ray stops at its first off-board cell, so cells beyond that point are never
    /// tried.
    /// </summary>
    protected override void CLAction (int col, int row, int option = 0)
    {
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

    /// <summary>
    /// Rays run from (col,row+1) toward smaller col and from (col+1,row) toward larger col.
    /// </summary>
    protected override void CRAction (int col, int row, int option = 0)
    {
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

    /// <summary>
    /// Offers every board cell to CheckRangeMask, with a callback that runs DoAction on that cell.
    /// </summary>
    protected override void AllAction (int col, int row, int option = 0) // 全対象
    {
        for (int c = 0; c < GamePlayManager.F_COL; c++)
        {
            for (int r = 0; r < GamePlayManager.F_ROW; r++)
            {
                CheckRangeMask (c, r, () => DoAction (c, r, col, row));
            }
        }
    }
}
