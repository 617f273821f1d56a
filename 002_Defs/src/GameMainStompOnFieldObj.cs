/*
 * Triggers field objects under units, one unit at a time. DoAction locks input, hides the move
 * guides and builds fieldObjStompStack. FieldObjStompAction then pops a unit, boots the objects on
 * its cells and waits for units to settle before popping the next. When the stack is empty,
 * FieldObjStompActionFinished waits for playing units, clears the record of handled units, removes
 * dead units and queues GameMainAbilityCounterAfterKnockback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameMainStompOnFieldObj : GameMainStompBase
{
    protected override void DoAction()
    {
        handler.OnInputLock();

        // 移動ターゲットアイコン非表示。
        // 再表示はGameMainUnitCheckを回して、攻撃時に再表示処理されます(キャラが上に乗っている場合)
        handler.StopTargetMoveIcon();

        // 移動レンジは消す
        handler.MoveRange.HideMoveRange(false);
        handler.AbilityRange.ClearGuides();

        MakeObjStomperList();

        FieldObjStompAction();
    }

    private void MakeObjStomperList()
    {
        List<UnitController> units = null;
        // The stack is rebuilt from scratch each time; units already in fieldObjDoubleStompStack
        // are left out, so a unit handled earlier in this round is not triggered twice.
        gameMainModel.fieldObjStompStack.Clear();

        // 一部のアビリティに限り味方対象で先行行動できるアビリティ
        bool isPreAction = gameMainModel.firstAttacking || GamePlayManager.Instance.IsHadesFirstAttacking;

        // Units pushed by the normal pass are removed from this list, and the list is cleared
        // afterwards, so each skill-moved unit is handled once here.
        List<int> skillMoveUids = handler.FieldRoot.IsSkillMoveUidsEmpty ? null : handler.FieldRoot.SkillMoveUids;

        // アタックフェイズかどうかで挙動を分ける
        if (!gameMainModel.isAttacking || isPreAction)
        {
            // 移動フェイズなので順番がある
            // まず、キャラのユーザIDリストを取る
            units = UnityUtility.isPlayer(CurrentTurn) ? handler.UnitRoot.GetPlayerUnits() : handler.UnitRoot.GetEnemyUnits();
        }
        else
        {
            // 攻撃フェイズが終わってしまったので全部触れても無駄撃ち判定になるものだけ
            units = UnityUtility.isPlayer(CurrentTurn) ? handler.UnitRoot.GetEnemyUnits() : handler.UnitRoot.GetPlayerUnits();
        }

        // In the plain move phase, every stomping unit is pushed; in the attack phase or a
        // pre-action, only units with IsHitMove set are pushed.
        for (int i = 0; i < units.Count; i++)
        {
            UnitController unit = units[i];

            // 通常の移動物判定
            if (IsStompedFieldObjects(unit) && !gameMainModel.fieldObjDoubleStompStack.Contains(unit.Uid))
            {
                // アタックフェイズじゃないか、アタックフェイズでも未攻撃ならチェックする
                if (!gameMainModel.isAttacking && !isPreAction || (gameMainModel.isAttacking || isPreAction) && unit.IsHitMove)
                {
                    // Removing the Uid keeps the skill-move pass below from pushing the same unit
                    // again.
                    gameMainModel.fieldObjStompStack.Push(unit);
                    if (skillMoveUids != null)
                    {
                        skillMoveUids.Remove(unit.Uid);
                    }
                }
            }
        }

        // スキルによる移動のみ特別扱い
        if (skillMoveUids != null)
        {
            for (int i = 0; i < skillMoveUids.Count; ++i)
            {
                UnitController unit = handler.UnitRoot.GetUnitController(skillMoveUids[i]);
                // Skill-moved units are checked with skipStandCheck set, and the loop ends by
                // emptying the list.
                if (unit != null && IsStompedFieldObjects(unit, true) && !gameMainModel.fieldObjDoubleStompStack.Contains(unit.Uid))
                {
                    gameMainModel.fieldObjStompStack.Push(unit);
                }
            }
            skillMoveUids.Clear();
        }
    }

    private void FieldObjStompAction()
    {
        if (gameMainModel.fieldObjStompStack.Count > 0)
        {
            // The stack pops the last pushed unit first, so skill-moved units are handled before
            // the others, and the others in reverse list order.
            UnitController unit = gameMainModel.fieldObjStompStack.Pop();

            // 能力セット
            handler.SetAbilityBuff();

            // Recorded before booting; the record is cleared only in FieldObjStompActionFinished,
            // so until then the unit is left out of any new stack.
            gameMainModel.fieldObjDoubleStompStack.Add(unit.Uid);
            
            if (StartFieldObjAction(unit))
            {
                // Set when any object booted, so the finish step adds a 0.75-second pause.
                gameMainModel.stompObjActionWaiting = true;
            }

            // Recursion through this callback drains the stack, one unit per settle.
            handler.UnitWaitToRun(() =>
            {
                FieldObjStompAction();
            }, true);
        }
        else
        {
            handler.RunCoroutine(FieldObjStompActionFinished());
        }
    }

    private IEnumerator FieldObjStompActionFinished()
    {
        if (gameMainModel.stompObjActionWaiting)
        {
            gameMainModel.stompObjActionWaiting = false;
            yield return new WaitForSeconds(0.75f);
        }

        // Waits until UnitPlayingOld turns false before clearing state.
        while (handler.UnitRoot.UnitPlayingOld)
        {
            yield return null;
        }

        gameMainModel.fieldObjDoubleStompStack.Clear();
        handler.RemoveDeadUnits();

        handler.StopTargetMoveIconComplete();

        Enqueue(typeof(GameMainAbilityCounterAfterKnockback));
        Finish();
    }

    private bool StartFieldObjAction(UnitController targetUnit)
    {
        GameUtility.Number2 unitIndex = handler.UnitRoot.GetIndexFromUid(targetUnit.Uid);
        bool ret = false;
        if (!unitIndex.IsEmpty)
        {
            // Units flagged SkipCheckStompFieldObj, and units not on the board, boot nothing.
            if (targetUnit.SkipCheckStompFieldObj)
            {
                return false;
            }

            // 大型ユニット専用判定
            if (UnityUtility.isLarge(targetUnit.Size))
            {
                // Every cell of a large unit's 2x2 block is booted, with no early exit; the result
                // is true if any cell booted.
                for (int i = 0; i < 2; i++)
                {
                    for (int j = 0; j < 2; j++)
                    {
                        if (BootFieldObj(targetUnit, unitIndex.col + j, unitIndex.row + i))
                        {
                            ret = true;
                        }
                    }
                }
            }
            else
            {
                if (BootFieldObj(targetUnit, unitIndex.col, unitIndex.row))
                {
                    ret = true;
                }
            }
        }

        return ret;
    }

    private bool BootFieldObj(UnitController targetUnit, int col, int row)
    {
        // A cell without an object boots nothing.
        FieldObjController fieldObj = handler.FieldRoot.GetFieldObj(col, row);
        if (fieldObj != null)
        {
            return fieldObj.BootStomp(targetUnit);
        }

        return false;
    }
}
