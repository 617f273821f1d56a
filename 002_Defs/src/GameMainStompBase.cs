/*
 * Shared checks for whether a unit stands on a field skill or a field object that would trigger,
 * used by the stomp modules. Each check finds the unit's board index from its Uid. For large
 * units, it looks at the 2x2 block of cells running from that index toward higher column and row.
 */
using UnityEngine;

public abstract class GameMainStompBase : GameMainModule
{
    protected bool IsStompedFieldSkill(UnitController unit)
    {
        FieldSkillController skillObj = null;

        // 移動スキル実行済みだったら処理を飛ばす
        if (unit.SkipCheckStompFieldSkill)
        {
            return false;
        }

        GameUtility.Number2 idx = handler.UnitRoot.GetIndexFromUid(unit.Uid);
        // A unit with no board index never stomps.
        if (idx.IsEmpty)
        {
            return false;
        }

        // 大型ユニット専用判定
        if (UnityUtility.isLarge(unit.Size))
        {
            for (int i = 0; i < 2; i++)
            {
                for (int j = 0; j < 2; j++)
                {
                    // Cell order is (col, row), (col+1, row), (col, row+1), (col+1, row+1); the
                    // first cell without a skill controller ends the check with false, even if a
                    // later cell holds one.
                    skillObj = handler.FieldRoot.GetFieldSkillController(idx.col + j, idx.row + i);
                    if (skillObj == null)
                    {
                        return false;
                    }

                    if (skillObj.IsHit(unit.Stand))
                    {
                        return true;
                    }
                }
            }
        }
        else
        {
            skillObj = handler.FieldRoot.GetFieldSkillController(idx.col, idx.row);
        }

        // For a large unit that reaches here, skillObj is the last cell of the block, which is
        // checked once more with the TrapBootSelf awaken flag.
        if (skillObj == null)
        {
            return false;
        }

        return skillObj.IsHit(unit.Stand, unit.IsAwakenType(AwakenPowerType.TrapBootSelf));
    }

    /// <summary>
    /// Checks one given cell without looking up the unit's index, ignoring unit size and the
    /// TrapBootSelf flag.
    /// </summary>
    protected bool IsStompedFieldSkill(UnitController unit, int col, int row)
    {
        // 移動スキル実行済みだったら処理を飛ばす
        if (unit.SkipCheckStompFieldSkill)
        {
            return false;
        }

        // 座標から対象のオブジェクトを取る
        FieldSkillController skillObj = handler.FieldRoot.GetFieldSkillController(col, row);
        if (skillObj == null)
        {
            return false;
        }

        return skillObj.IsHit(unit.Stand);
    }

    protected bool IsStompedFieldObjects(UnitController unit, bool skipStandCheck = false)
    {
        // A dead unit that is a grave, or any unit with KnockBackIgnoreFlg, never triggers field
        // objects; a dead non-grave unit is still checked.
        if ((unit.Dead && unit.Grave) || unit.KnockBackIgnoreFlg)
        {
            return false;
        }

        FieldObjController fieldObj = null;
        GameUtility.Number2 idx = handler.UnitRoot.GetIndexFromUid(unit.Uid);
        if (idx.IsEmpty)
        {
            return false;
        }

        if (UnityUtility.isLarge(unit.Size))
        {
            for (int i = 0; i < 2; i++)
            {
                for (int j = 0; j < 2; j++)
                {
                    fieldObj = handler.FieldRoot.GetFieldObj(idx.col + j, idx.row + i);
                    // isAttacking is passed negated, so the object receives whether the game is
                    // outside the attack phase.
                    if (fieldObj != null && fieldObj.IsHitStomp(unit.AbilityHelper, CurrentTurn, unit.Stand, !gameMainModel.isAttacking, skipStandCheck))
                    {
                        return true;
                    }
                }
            }
        }
        else
        {
            fieldObj = handler.FieldRoot.GetFieldObj(idx.col, idx.row);

            if (fieldObj != null)
            {
                // Objects that react only to the moved unit fire only for the unit at
                // lastSelectedIndex. They do not fire on a double tap, for an enemy before the AI
                // has moved, or when the unit already has IsHitMove set.
                if (fieldObj.IsOnlyMovedUnit)
                {
                    if (handler.IsDoubleTap)
                    {
                        return false;
                    }

                    if (UnityUtility.isEnemy(unit.Stand) && handler.EnemyAI != null && !handler.EnemyAI.IsMoved)
                    {
                        return false;
                    }

                    UnitController u = handler.UnitRoot.GetUnitController(gameMainModel.lastSelectedIndex.col, gameMainModel.lastSelectedIndex.row);
                    if (u != null)
                    {
                        if (unit != u)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }

                    if (unit.IsHitMove)
                    {
                        return false;
                    }
                }

                return fieldObj.IsHitStomp(unit.AbilityHelper, CurrentTurn, unit.Stand, !gameMainModel.isAttacking, skipStandCheck);
            }
        }

        if (fieldObj == null)
        {
            return false;
        }

        return fieldObj.IsHitStomp(unit.AbilityHelper, CurrentTurn, unit.Stand, !gameMainModel.isAttacking, skipStandCheck);
    }
}
