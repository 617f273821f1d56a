/*
 * Provides the shared target search used by the AI skill checks. A subclass's DoAction decides
 * whether a unit may fire a skill, then calls GetTargetUnit with the skill's range bitmask.
 * GetTargetUnit picks one of two handler tables by the caster's side and runs the handler for each
 * set bit. It merges the hits that stand on the wanted side into one list with no repeated Uid.
 * Every handler clears and refills one shared buffer, and GetTargetUnit returns another shared
 * buffer, so a result is overwritten by the next call and must be read before it. Two further
 * helpers report charge state, reading unit lists from the unit root.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class GameAISkill
{
    /// <summary>
    /// Read by IsInChargeForceBuff. Only the two-argument constructor, or a subclass that assigns
    /// it, sets this field; the parameterless constructor leaves it null.
    /// </summary>
    protected UnitRootController unitRoot;
    protected FieldRootController fieldRoot;
    /// <summary>
    /// Range handlers used when the caster is on the player side, indexed by bit position in the
    /// range mask.
    /// </summary>
    private GameAISkill.SkillRangeHandler[] actions_p;
    /// <summary>
    /// Enemy-side table with the same shape but every left/right pair swapped (TL/TR, L/R, LB/RB,
    /// CL/CR, L3/R3, L1/R1). The same mask bit seen from the other side of the board therefore
    /// selects the mirrored cells.
    /// </summary>
    private GameAISkill.SkillRangeHandler[] actions_e;
    private Dictionary<int, AIUnit> dic = new Dictionary<int, AIUnit>(32, UnityUtility.IntComparer);
    /// <summary>
    /// Holds the list a handler just returned. The assignment in GetTargetUnit makes it point at
    /// ret_targets_list, so removals made through it edit that shared buffer.
    /// </summary>
    private List<AIUnit> targets_list = new List<AIUnit>(32);
    /// <summary>
    /// The list GetTargetUnit returns. It is reused, so callers see it cleared and refilled on
    /// their next call.
    /// </summary>
    private List<AIUnit> ret_GetTargetUnit = new List<AIUnit>(32);
    /// <summary>
    /// Uids already accepted during the current GetTargetUnit call, so a unit reached by two
    /// handlers is added once.
    /// </summary>
    private List<int> checked_uid_list = new List<int>(32);
    /// <summary>
    /// Output buffer shared by every range handler; each handler clears it first.
    /// </summary>
    private List<AIUnit> ret_targets_list = new List<AIUnit>(32);

    public abstract bool DoAction(int skillPlayer, AIUnit[,] units, bool isChain, int skillOrder, bool isAwakenSkill);

    /// <summary>
    /// The subclass constructors shown chain here implicitly. The tables are built, but unitRoot
    /// and fieldRoot stay null unless the subclass sets them.
    /// </summary>
    public GameAISkill()
    {
        this.ValidateAction();
    }

    public GameAISkill(UnitRootController uniRoot, FieldRootController fldRoot)
    {
        this.unitRoot = uniRoot;
        this.fieldRoot = fldRoot;
        this.ValidateAction();
    }

    /// <summary>
    /// Builds both tables lazily, so calling it again from GetTargetUnit costs only two null
    /// checks. Both tables have 19 entries and entry 18 is null, so bit 18 of a range mask selects
    /// nothing.
    /// </summary>
    private void ValidateAction()
    {
        if (this.actions_p == null)
        {
            this.actions_p = new GameAISkill.SkillRangeHandler[19]
            {
        new GameAISkill.SkillRangeHandler(this.SkillRange4Self),
        new GameAISkill.SkillRangeHandler(this.SkillRange4TL),
        new GameAISkill.SkillRangeHandler(this.SkillRange4T),
        new GameAISkill.SkillRangeHandler(this.SkillRange4TR),
        new GameAISkill.SkillRangeHandler(this.SkillRange4L),
        new GameAISkill.SkillRangeHandler(this.SkillRange4R),
        new GameAISkill.SkillRangeHandler(this.SkillRange4LB),
        new GameAISkill.SkillRangeHandler(this.SkillRange4B),
        new GameAISkill.SkillRangeHandler(this.SkillRange4RB),
        new GameAISkill.SkillRangeHandler(this.SkillRange4V),
        new GameAISkill.SkillRangeHandler(this.SkillRange4H),
        new GameAISkill.SkillRangeHandler(this.SkillRange4CL),
        new GameAISkill.SkillRangeHandler(this.SkillRange4CR),
        new GameAISkill.SkillRangeHandler(this.SkillRange4ALL),
        new GameAISkill.SkillRangeHandler(this.SkillRangeL3),
        new GameAISkill.SkillRangeHandler(this.SkillRangeR3),
        new GameAISkill.SkillRangeHandler(this.SkillRangeL1),
        new GameAISkill.SkillRangeHandler(this.SkillRangeR1),
        null
            };
        }
        if (this.actions_e != null)
            return;
        this.actions_e = new GameAISkill.SkillRangeHandler[19]
        {
      new GameAISkill.SkillRangeHandler(this.SkillRange4Self),
      new GameAISkill.SkillRangeHandler(this.SkillRange4TR),
      new GameAISkill.SkillRangeHandler(this.SkillRange4T),
      new GameAISkill.SkillRangeHandler(this.SkillRange4TL),
      new GameAISkill.SkillRangeHandler(this.SkillRange4R),
      new GameAISkill.SkillRangeHandler(this.SkillRange4L),
      new GameAISkill.SkillRangeHandler(this.SkillRange4RB),
      new GameAISkill.SkillRangeHandler(this.SkillRange4B),
      new GameAISkill.SkillRangeHandler(this.SkillRange4LB),
      new GameAISkill.SkillRangeHandler(this.SkillRange4V),
      new GameAISkill.SkillRangeHandler(this.SkillRange4H),
      new GameAISkill.SkillRangeHandler(this.SkillRange4CR),
      new GameAISkill.SkillRangeHandler(this.SkillRange4CL),
      new GameAISkill.SkillRangeHandler(this.SkillRange4ALL),
      new GameAISkill.SkillRangeHandler(this.SkillRangeR3),
      new GameAISkill.SkillRangeHandler(this.SkillRangeL3),
      new GameAISkill.SkillRangeHandler(this.SkillRangeR1),
      new GameAISkill.SkillRangeHandler(this.SkillRangeL1),
      null
        };
    }

    /// <summary>
    /// Returns the units of side targetStand covered by range mask rge around (col, row). Bits 0 to
    /// 18 choose handlers from the caster's table, and bit 30 (1073741824) is passed to every
    /// handler as ignoreSelf. For example, rge = 6 on the player table runs SkillRange4TL and
    /// SkillRange4T, and a unit reached by both appears once.
    /// </summary>
    protected List<AIUnit> GetTargetUnit(int col, int row, int rge, AIUnit[,] units, GameUtility.UnitStand onSkillUnitStand, GameUtility.UnitStand targetStand, int skillId)
    {
        // Resets every per-call buffer; otherwise Uids left from an earlier call would block
        // targets in this one.
        this.dic.Clear();
        this.targets_list.Clear();
        this.checked_uid_list.Clear();
        this.ret_GetTargetUnit.Clear();
        this.ValidateAction();
        // The caster's side, not the target's, decides the table, so left and right are mirrored
        // for enemy casters.
        GameAISkill.SkillRangeHandler[] skillRangeHandlerArray = UnityUtility.isPlayer(onSkillUnitStand) ? this.actions_p : this.actions_e;
        if (skillRangeHandlerArray == null)
            return null;
        int length = skillRangeHandlerArray.Length;
        for (int index = 0; index < length; ++index)
        {
            // 1 << index selects handler number index. A mask holding only bit 30 sets no handler
            // bit and gives an empty result.
            if ((rge & 1 << index) > 0)
            {
                GameAISkill.SkillRangeHandler skillRangeHandler = skillRangeHandlerArray[index];
                if (skillRangeHandler != null)
                {
                    // The handler's shared buffer is filtered in place below, before the next
                    // handler clears it.
                    this.targets_list = skillRangeHandler(col, row, units, (rge & 1073741824) > 0, skillId);
                    // Walking backward keeps RemoveAt from shifting entries not yet visited. As a
                    // result, hits from one handler are appended in reverse order.
                    for (int index1 = this.targets_list.Count - 1; index1 >= 0; --index1)
                    {
                        // Units of the wrong side, and Uids already taken from an earlier handler,
                        // are removed rather than merged.
                        if (this.targets_list[index1].unit.Stand != targetStand)
                            this.targets_list.RemoveAt(index1);
                        else if (this.checked_uid_list.Contains(this.targets_list[index1].unit.Uid))
                        {
                            this.targets_list.RemoveAt(index1);
                        }
                        else
                        {
                            this.ret_GetTargetUnit.Add(this.targets_list[index1]);
                            this.checked_uid_list.Add(this.targets_list[index1].unit.Uid);
                        }
                    }
                }
            }
        }
        return this.ret_GetTargetUnit;
    }

    /// <summary>
    /// Returns the caster's own cell, or an empty list when ignoreSelf is set.
    /// </summary>
    private List<AIUnit> SkillRange4Self(int col, int row, AIUnit[,] units, bool ignoreSelf, int skillId)
    {
        this.ret_targets_list.Clear();
        if (ignoreSelf)
            return this.ret_targets_list;
        this.ret_targets_list.Add(units[col, row]);
        return this.ret_targets_list;
    }

    /// <summary>
    /// In the single-cell handlers the column index is the vertical axis (T is col - 1, B is col +
    /// 1) and the row index is the horizontal one (L is row - 1, R is row + 1). Each adds its one
    /// cell only when IsInArea accepts it and it is occupied; this one checks (col - 1, row - 1).
    /// </summary>
    private List<AIUnit> SkillRange4TL(int col, int row, AIUnit[,] units, bool ignoreSelf, int skillId)
    {
        this.ret_targets_list.Clear();
        int targetCol = col - 1;
        int targetRow = row - 1;
        if (GamePlayManager.IsInArea(targetCol, targetRow) && units[targetCol, targetRow] != null)
            this.ret_targets_list.Add(units[targetCol, targetRow]);
        return this.ret_targets_list;
    }

    /// <summary>
    /// Cell directly above: (col - 1, row).
    /// </summary>
    private List<AIUnit> SkillRange4T(int col, int row, AIUnit[,] units, bool ignoreSelf, int skillId)
    {
        this.ret_targets_list.Clear();
        int targetCol = col - 1;
        int targetRow = row;
        if (GamePlayManager.IsInArea(targetCol, targetRow) && units[targetCol, targetRow] != null)
            this.ret_targets_list.Add(units[targetCol, targetRow]);
        return this.ret_targets_list;
    }

    /// <summary>
    /// Cell up and to the right: (col - 1, row + 1).
    /// </summary>
    private List<AIUnit> SkillRange4TR(int col, int row, AIUnit[,] units, bool ignoreSelf, int skillId)
    {
        this.ret_targets_list.Clear();
        int targetCol = col - 1;
        int targetRow = row + 1;
        if (GamePlayManager.IsInArea(targetCol, targetRow) && units[targetCol, targetRow] != null)
            this.ret_targets_list.Add(units[targetCol, targetRow]);
        return this.ret_targets_list;
    }

    /// <summary>
    /// Cell to the left: (col, row - 1).
    /// </summary>
    private List<AIUnit> SkillRange4L(int col, int row, AIUnit[,] units, bool ignoreSelf, int skillId)
    {
        this.ret_targets_list.Clear();
        int targetCol = col;
        int targetRow = row - 1;
        if (GamePlayManager.IsInArea(targetCol, targetRow) && units[targetCol, targetRow] != null)
            this.ret_targets_list.Add(units[targetCol, targetRow]);
        return this.ret_targets_list;
    }

    /// <summary>
    /// Cell to the right: (col, row + 1).
    /// </summary>
    private List<AIUnit> SkillRange4R(int col, int row, AIUnit[,] units, bool ignoreSelf, int skillId)
    {
        this.ret_targets_list.Clear();
        int targetCol = col;
        int targetRow = row + 1;
        if (GamePlayManager.IsInArea(targetCol, targetRow) && units[targetCol, targetRow] != null)
            this.ret_targets_list.Add(units[targetCol, targetRow]);
        return this.ret_targets_list;
    }

    /// <summary>
    /// Cell down and to the left: (col + 1, row - 1).
    /// </summary>
    private List<AIUnit> SkillRange4LB(int col, int row, AIUnit[,] units, bool ignoreSelf, int skillId)
    {
        this.ret_targets_list.Clear();
        int targetCol = col + 1;
        int targetRow = row - 1;
        if (GamePlayManager.IsInArea(targetCol, targetRow) && units[targetCol, targetRow] != null)
            this.ret_targets_list.Add(units[targetCol, targetRow]);
        return this.ret_targets_list;
    }

    /// <summary>
    /// Cell directly below: (col + 1, row).
    /// </summary>
    private List<AIUnit> SkillRange4B(int col, int row, AIUnit[,] units, bool ignoreSelf, int skillId)
    {
        this.ret_targets_list.Clear();
        int targetCol = col + 1;
        int targetRow = row;
        if (GamePlayManager.IsInArea(targetCol, targetRow) && units[targetCol, targetRow] != null)
            this.ret_targets_list.Add(units[targetCol, targetRow]);
        return this.ret_targets_list;
    }

    /// <summary>
    /// Cell down and to the right: (col + 1, row + 1).
    /// </summary>
    private List<AIUnit> SkillRange4RB(int col, int row, AIUnit[,] units, bool ignoreSelf, int skillId)
    {
        this.ret_targets_list.Clear();
        int targetCol = col + 1;
        int targetRow = row + 1;
        if (GamePlayManager.IsInArea(targetCol, targetRow) && units[targetCol, targetRow] != null)
            this.ret_targets_list.Add(units[targetCol, targetRow]);
        return this.ret_targets_list;
    }

    /// <summary>
    /// Collects every occupied cell in the caster's row, across all columns. The index != col test
    /// always excludes the caster, whatever ignoreSelf says.
    /// </summary>
    private List<AIUnit> SkillRange4V(int col, int row, AIUnit[,] units, bool ignoreSelf, int skillId)
    {
        this.ret_targets_list.Clear();
        for (int index = 0; index < GamePlayManager.F_COL; ++index)
        {
            if (index != col)
            {
                int targetCol = index;
                int targetRow = row;
                if (GamePlayManager.IsInArea(targetCol, targetRow) && units[targetCol, targetRow] != null && (!ignoreSelf || targetCol != col || targetRow != row))
                    this.ret_targets_list.Add(units[targetCol, targetRow]);
            }
        }
        return this.ret_targets_list;
    }

    /// <summary>
    /// Collects every occupied cell in the caster's column, across all rows, with the caster always
    /// excluded by the index != row test.
    /// </summary>
    private List<AIUnit> SkillRange4H(int col, int row, AIUnit[,] units, bool ignoreSelf, int skillId)
    {
        this.ret_targets_list.Clear();
        for (int index = 0; index < GamePlayManager.F_ROW; ++index)
        {
            if (index != row)
            {
                int targetCol = col;
                int targetRow = index;
                if (GamePlayManager.IsInArea(targetCol, targetRow) && units[targetCol, targetRow] != null && (!ignoreSelf || targetCol != col || targetRow != row))
                    this.ret_targets_list.Add(units[targetCol, targetRow]);
            }
        }
        return this.ret_targets_list;
    }

    /// <summary>
    /// Walks the diagonal through the caster in both directions, first up-left and then down-right,
    /// one step at a time until an index leaves the board. Steps start at 1, so the caster's cell
    /// is never visited. For example, from (2, 2) it visits (1, 1) and (0, 0), then (3, 3) onward
    /// while in bounds.
    /// </summary>
    private List<AIUnit> SkillRange4CL(int col, int row, AIUnit[,] units, bool ignoreSelf, int skillId)
    {
        this.ret_targets_list.Clear();
        int upLeftStep = 0;
        while (true)
        {
            int targetCol = col - (upLeftStep + 1);
            int targetRow = row - (upLeftStep + 1);
            if (targetCol >= 0 && targetRow >= 0)
            {
                if (GamePlayManager.IsInArea(targetCol, targetRow) && units[targetCol, targetRow] != null && (!ignoreSelf || targetCol != col || targetRow != row))
                    this.ret_targets_list.Add(units[targetCol, targetRow]);
                ++upLeftStep;
            }
            else
                break;
        }
        int downRightStep = 0;
        while (true)
        {
            int targetCol = col + (downRightStep + 1);
            int targetRow = row + (downRightStep + 1);
            if (targetCol < GamePlayManager.F_COL && targetRow < GamePlayManager.F_ROW)
            {
                if (GamePlayManager.IsInArea(targetCol, targetRow) && units[targetCol, targetRow] != null && (!ignoreSelf || targetCol != col || targetRow != row))
                    this.ret_targets_list.Add(units[targetCol, targetRow]);
                ++downRightStep;
            }
            else
                break;
        }
        return this.ret_targets_list;
    }

    /// <summary>
    /// Walks the other diagonal: up-right as (col - k, row + k) first, then down-left as (col + k,
    /// row - k). For example, from (1, 1) it visits (0, 2) and then (2, 0).
    /// </summary>
    private List<AIUnit> SkillRange4CR(int col, int row, AIUnit[,] units, bool ignoreSelf, int skillId)
    {
        this.ret_targets_list.Clear();
        int upRightStep = 0;
        while (true)
        {
            int targetCol = col - (upRightStep + 1);
            int targetRow = row + (upRightStep + 1);
            if (targetCol >= 0 && targetRow < GamePlayManager.F_ROW)
            {
                if (GamePlayManager.IsInArea(targetCol, targetRow) && units[targetCol, targetRow] != null && (!ignoreSelf || targetCol != col || targetRow != row))
                    this.ret_targets_list.Add(units[targetCol, targetRow]);
                ++upRightStep;
            }
            else
                break;
        }
        int downLeftStep = 0;
        while (true)
        {
            int targetCol = col + (downLeftStep + 1);
            int targetRow = row - (downLeftStep + 1);
            if (targetCol < GamePlayManager.F_COL && targetRow >= 0)
            {
                if (GamePlayManager.IsInArea(targetCol, targetRow) && units[targetCol, targetRow] != null && (!ignoreSelf || targetCol != col || targetRow != row))
                    this.ret_targets_list.Add(units[targetCol, targetRow]);
                ++downLeftStep;
            }
            else
                break;
        }
        return this.ret_targets_list;
    }

    /// <summary>
    /// Takes every occupied cell, optionally narrowed by a per-skill absolute mask. The skill is
    /// looked up again for each occupied cell, and when no record is found nothing is added.
    /// </summary>
    private List<AIUnit> SkillRange4ALL(int col, int row, AIUnit[,] units, bool ignoreSelf, int skillId)
    {
        this.ret_targets_list.Clear();
        for (int targetCol = 0; targetCol < GamePlayManager.F_COL; ++targetCol)
        {
            for (int targetRow = 0; targetRow < GamePlayManager.F_ROW; ++targetRow)
            {
                if (GamePlayManager.IsInArea(targetCol, targetRow) && units[targetCol, targetRow] != null && (!ignoreSelf || targetCol != col || targetRow != row))
                {
                    SkillMasterModel skill = MasterManager.Instance.GetSkill(skillId);
                    if (skill != null)
                    {
                        if (skill.absoRge4x4 != 0 || skill.absoRge5x5 != 0)
                        {
                            // MType 5 selects the 5x5 mask and any other value the 4x4 one. The
                            // mask is absolute: cell (c, r) maps to bit c * F_ROW + r + 1
                            // regardless of where the caster stands, so bit 0 is never tested. For
                            // example, with an F_ROW of 4, cell (1, 2) is bit 7 (value 128).
                            int rangeBits = GamePlayManager.MType != 5 ? skill.absoRge4x4 : skill.absoRge5x5;
                            if ((rangeBits & 1 << targetCol * GamePlayManager.F_ROW + targetRow + 1) > 0)
                                this.ret_targets_list.Add(units[targetCol, targetRow]);
                        }
                        else
                            this.ret_targets_list.Add(units[targetCol, targetRow]);
                    }
                }
            }
        }
        return this.ret_targets_list;
    }

    /// <summary>
    /// Collects occupied cells with a smaller row than the caster in the three columns col - 1 to
    /// col + 1. The caster's own row is excluded by the strict comparison.
    /// </summary>
    private List<AIUnit> SkillRangeL3(int col, int row, AIUnit[,] units, bool ignoreSelf, int skillId)
    {
        this.ret_targets_list.Clear();
        for (int targetCol = 0; targetCol < GamePlayManager.F_COL; ++targetCol)
        {
            for (int targetRow = 0; targetRow < GamePlayManager.F_ROW; ++targetRow)
            {
                if (targetRow < row && targetCol >= col - 1 && targetCol <= col + 1 && (GamePlayManager.IsInArea(targetCol, targetRow) && units[targetCol, targetRow] != null) && (!ignoreSelf || targetCol != col || targetRow != row))
                    this.ret_targets_list.Add(units[targetCol, targetRow]);
            }
        }
        return this.ret_targets_list;
    }

    /// <summary>
    /// Mirror of SkillRangeL3: occupied cells with a larger row than the caster, within columns col
    /// - 1 to col + 1.
    /// </summary>
    private List<AIUnit> SkillRangeR3(int col, int row, AIUnit[,] units, bool ignoreSelf, int skillId)
    {
        this.ret_targets_list.Clear();
        for (int targetCol = 0; targetCol < GamePlayManager.F_COL; ++targetCol)
        {
            for (int targetRow = 0; targetRow < GamePlayManager.F_ROW; ++targetRow)
            {
                if (targetRow > row && targetCol >= col - 1 && targetCol <= col + 1 && (GamePlayManager.IsInArea(targetCol, targetRow) && units[targetCol, targetRow] != null) && (!ignoreSelf || targetCol != col || targetRow != row))
                    this.ret_targets_list.Add(units[targetCol, targetRow]);
            }
        }
        return this.ret_targets_list;
    }

    /// <summary>
    /// Collects occupied cells in the caster's column with a smaller row, that is, the whole line
    /// on one side of the caster.
    /// </summary>
    private List<AIUnit> SkillRangeL1(int col, int row, AIUnit[,] units, bool ignoreSelf, int skillId)
    {
        this.ret_targets_list.Clear();
        for (int targetCol = 0; targetCol < GamePlayManager.F_COL; ++targetCol)
        {
            for (int targetRow = 0; targetRow < GamePlayManager.F_ROW; ++targetRow)
            {
                if (targetRow < row && targetCol == col && (GamePlayManager.IsInArea(targetCol, targetRow) && units[targetCol, targetRow] != null) && (!ignoreSelf || targetCol != col || targetRow != row))
                    this.ret_targets_list.Add(units[targetCol, targetRow]);
            }
        }
        return this.ret_targets_list;
    }

    /// <summary>
    /// Collects occupied cells in the caster's column with a larger row.
    /// </summary>
    private List<AIUnit> SkillRangeR1(int col, int row, AIUnit[,] units, bool ignoreSelf, int skillId)
    {
        this.ret_targets_list.Clear();
        for (int targetCol = 0; targetCol < GamePlayManager.F_COL; ++targetCol)
        {
            for (int targetRow = 0; targetRow < GamePlayManager.F_ROW; ++targetRow)
            {
                if (targetRow > row && targetCol == col && (GamePlayManager.IsInArea(targetCol, targetRow) && units[targetCol, targetRow] != null) && (!ignoreSelf || targetCol != col || targetRow != row))
                    this.ret_targets_list.Add(units[targetCol, targetRow]);
            }
        }
        return this.ret_targets_list;
    }

    /// <summary>
    /// True only when the unit exists, has a nonzero maximum charge level and is at that level. For
    /// example, ChargeLv 3 of ChargeMaxLv 3 gives true, while 0 of 0 gives false.
    /// </summary>
    public bool IsChargeMax(UnitController trgUnit)
    {
        if (trgUnit == null || trgUnit.Model.ChargeMaxLv == 0 || trgUnit.Model.ChargeLv != trgUnit.Model.ChargeMaxLv)
            return false;
        return true;
    }

    /// <summary>
    /// True when trgUnit is the only unit on its side, or when some other unit on its side is
    /// charging with ChargeLv above 0. It reads trgUnit.Stand first, so trgUnit must be non-null,
    /// and it needs unitRoot to be set.
    /// </summary>
    public bool IsInChargeForceBuff(UnitController trgUnit)
    {
        List<UnitController> unitControllerList = UnityUtility.isPlayer(trgUnit.Stand) ? this.unitRoot.GetPlayerUnits(false, false) : this.unitRoot.GetEnemyUnits(false, false);
        if (unitControllerList.Count == 1 && unitControllerList[0].Uid == trgUnit.Uid)
            return true;
        for (int index = 0; index < unitControllerList.Count; ++index)
        {
            if (unitControllerList[index].Uid != trgUnit.Uid && unitControllerList[index].SkillCharging && unitControllerList[index].Model.ChargeLv > 0)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Signature shared by all range handlers; of these, only SkillRange4ALL reads skillId.
    /// </summary>
    private delegate List<AIUnit> SkillRangeHandler(int col, int row, AIUnit[,] units, bool ignoreSelf, int skillId);
}
