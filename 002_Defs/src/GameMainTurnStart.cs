/*
 * Resets state at the start of a turn: clears isAttacking, locks input, and hides the target icon,
 * the move range and the guides.
 */
using UnityEngine;

public class GameMainTurnStart : GameMainModule
{
  protected override void DoAction()
  {
    gameMainModel.isAttacking = false;

    handler.OnInputLock();
    handler.StopTargetMoveIcon();
    handler.MoveRange.HideMoveRange(false);
    handler.AbilityRange.ClearGuides();

    Finish();
  }

}
