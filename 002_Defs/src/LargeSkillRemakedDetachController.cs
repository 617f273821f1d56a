/*
 * Removes buffs from units inside a large caster's skill range. Play clears the per-unit table,
 * plays the large-skill animation unless the play is secondary, and starts InitPlayAction after
 * 0.3 s, or at once when secondary. PlayAction runs the base action and schedules the finish 1 s
 * later. Direction methods map the caster's footprint, (col,row) through (col+1,row+1), to cells.
 * DoAction filters each cell and unit, builds a buff list from Model.prm1 and the following
 * parameters, and passes it to DetachBuffList.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LargeSkillRemakedDetachController : SkillController
{
    const string TAG="LargeSkillRemakedDetachController";
    /// <summary>
    /// Uids already handled in this play. Play clears it, so a unit covering several cells loses
    /// its buffs once.
    /// </summary>
    Hashtable checkTable = new Hashtable();
    /// <summary>
    /// Play sets this to 0 for a secondary play and 0.3 s otherwise.
    /// </summary>
    float delayTime = 0.3f;

    public override void Play (System.Action<int[]> m, int[] param=null)
    {
        base.Play (m, param);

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
        base.PlayAction (0f);
        // The finish comes 1 s after the base action, whatever was detached.
        StartCoroutine (FinishAfterDelay (1f));
    }

    void DoAction (int col, int row, int selfCol, int selfRow)
    {
        // Rejects off-board cells, so offsets like col-1 or row+2 from the direction methods need
        // no check.
        if (col < 0 || GamePlayManager.F_COL <= col || row < 0 || GamePlayManager.F_ROW <= row)
        {
            return;
        }
        // The flag is set even for empty cells, so each cell is looked at once while checkFlg
        // holds.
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
        // With this Range bit set, the caster keeps its own buffs.
        if ((Range & 0x40000000) > 0 && target == this.handler)
        {
            return;
        }

        // Recording the Uid only after every filter means a rejected unit is checked again from
        // another of its cells, but an accepted one is never processed twice.
        if (checkTable.ContainsKey (target.Uid))
        {
            return;
        }

        checkTable [target.Uid] = true;

        // Starts empty with room for 64 entries. If prm1 is neither 1 nor 3, DetachBuffList
        // receives this list still empty.
        List<BuffType> bufTypeList = new List<BuffType> (64);
        if (Model.prm1 == 1)// 全解除
        {
            // The prepared list is replaced by whatever GetBuffList returns.
            bufTypeList =  GetBuffList ();
        }
        else if (Model.prm1 == 3) // 指定解除
        {
            // prm2 through prm8 are read in order, and each nonzero value is cast to BuffType
            // while zeros are skipped. With prm2 = 4, prm3 = 0, prm4 = 9 and the rest zero, the
            // list holds 4 then 9 as BuffType values.
            var buffTypes = new int[]{ Model.prm2, Model.prm3, Model.prm4, Model.prm5, Model.prm6, Model.prm7, Model.prm8 };
            for (var i = 0; i < buffTypes.Length; ++i)
            {
                if (buffTypes [i] != 0)
                {
                    bufTypeList.Add ((BuffType)buffTypes [i]);
                }
            }
        }
        // The second argument is true when the target stands on the same Stand as the handler and
        // false otherwise.
        target.DetachBuffList (bufTypeList, target.Stand == handler.Stand);
    }

    protected override void SelfAction (int col, int row, int option = 0)
    {
        DoAction (col, row, col, row);
    }

    protected override void TLAction (int col, int row, int option = 0)
    {
        // Offsets from the caster's top-left cell. With the caster at (3,4), TLAction hits (2,3),
        // TRAction hits (2,6), LBAction hits (5,3), and RAction hits (3,6) and (4,6).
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
        // Sweeps outward along col on both sides over rows row and row+1, and breaks only once
        // both sides are off the board. A side that goes out first stays out, since its column
        // only moves further away.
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
        // Same outward sweep along row, over columns col and col+1, starting at row-1 and row+2.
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
        // One-sided sweep toward row 0. With row at 0, the first step is already negative and
        // nothing is hit.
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
        // One-sided sweep past row+1, ending once the row exceeds F_ROW - 1.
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
        // First ray from (col,row) toward smaller col and row, then a ray from (col+1,row+1)
        // toward larger ones. Each ray stops at its first off-board cell.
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
        // First ray from (col,row+1) toward smaller col and larger row, then from (col+1,row)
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
        // All cells are offered, each through CheckRangeMask with a callback that runs DoAction
        // for that cell. The caster's position does not limit the scan.
        for (int c = 0; c < GamePlayManager.F_COL; c++)
        {
            for (int r = 0; r < GamePlayManager.F_ROW; r++)
            {
                CheckRangeMask (c, r, () => DoAction (c, r, col, row));
            }
        }
    }
}
