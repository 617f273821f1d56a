/*
 * On the player's turn, removes dead units and runs the gimmick shoot check, then wakes sleeping
 * units and queues an end check. On the enemy turn it finishes at once.
 */
using UnityEngine;

public class GameMainGimmick : GameMainModule
{
  protected override void DoAction()
  {
    if (UnityUtility.isPlayer(CurrentTurn))
    {
      handler.RemoveDeadUnits(false);
      handler.GimmickCtl.UpdateShootCheck(() => {
        handler.UnitRoot.RemoveSleep();
        Enqueue(typeof(GameMainIsEnd), false);
        Finish();
      });
    }
    else
    {
      Finish();
    }
  }
}
