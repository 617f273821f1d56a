/*
 * Walks the board column by column as a coroutine, letting each unit pick up items on its cell one
 * at a time with a pause after each pickup, and calls Finish only after the whole board has been
 * scanned.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameMainGetFieldItem : GameMainModule
{
    protected override void DoAction()
    {
        handler.RunCoroutine(GetItem());
    }

    private IEnumerator GetItem()
    {
        bool alreadyGot = false;
        for (int col = 0; col < GamePlayManager.F_COL; col++)
        {
            for (int row = 0; row < GamePlayManager.F_ROW; row++)
            {
                UnitController unit = handler.UnitRoot.GetUnitController(col, row);
                // Dead units are skipped unless they are graves; graves go on to the awaken-item
                // and slate checks but take no visible or invisible item.
                if (unit == null || (unit.Dead && !unit.Grave))
                {
                    continue;
                }

                int itemId = handler.FieldRoot.GetVisibleFieldItem(col, row);
                if (itemId > 0 && !unit.Grave)
                {
                    unit.GetFieldItem(itemId);
                    // Marks the unit so GameMainItemAbsorb runs its absorb check for it even when
                    // SkipCheckStompFieldSkill is set.
                    unit.DoItemAbsorbFlg = true;

                    yield return new WaitForSeconds(1.0f);
                }

                if (UnityUtility.isPlayer(unit.Stand) && !unit.HasFieldItem())
                {
                    int invItemId = handler.FieldRoot.GetInvisibleFieldItem(col, row);
                    // alreadyGot limits invisible items to one per scan across the whole board.
                    if (invItemId > 0 && !unit.Grave && !alreadyGot)
                    {
                        unit.GetFieldItem(invItemId);

                        yield return new WaitForSeconds(1.0f);

                        alreadyGot = true;
                    }
                }

                float awkDelayTime = AwakenItemGenerate.GetAwakenFieldItemAt(col, row, unit, false);
                if (awkDelayTime > 0.0f)
                {
                    yield return new WaitForSeconds(awkDelayTime);
                }

                if (handler.FieldRoot.ExistSlate(col, row))
                {
                    // A slate taken by a grave is credited to the enemy side; the pause is 2
                    // seconds for a player getter and 1 second otherwise.
                    GameUtility.UnitStand getterStand = unit.Grave ? GameUtility.UnitStand.Enemy : unit.Stand;
                    handler.FieldRoot.GetSlate(getterStand);

                    unit.DoItemAbsorbFlg = true;

                    yield return new WaitForSeconds(UnityUtility.isPlayer(getterStand) ? 2.0f : 1.0f);
                }
            }
        }

        Finish();
    }
}
