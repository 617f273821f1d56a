/*
 * Plays cross counters one group per pass from CrossCounterComboQue, with the counter phase set to
 * CrossCounter, and re-queues itself after each attack. Once the queue is empty it resets the
 * counter phase, clears the unit root's counter queue and queues an end check.
 */
using UnityEngine;
using System.Collections.Generic;


public class GameMainAttackCrossCounter : GameMainAttackBase
{
  override protected void DoAction()
  {
    if (handler.JudgeHelper.CrossCounterComboQue.Count > 0)
    {
      handler.UnitRoot.CounterPhase = UnitRootController.CounterPhaseType.CrossCounter;
      List<JudgeInfo> judgeList = handler.JudgeHelper.CrossCounterComboQue.Dequeue();
      handler.UnitRoot.AttackAction(judgeList, false, true, false, AttackCrossCounterCallback);
      gameMainModel.execAttack = true;
    }
    else
    {
      handler.UnitRoot.CounterPhase = UnitRootController.CounterPhaseType.None;
      handler.UnitRoot.ClearCounterQueue();

      Enqueue(typeof(GameMainIsEnd), false);
      Finish();
    }
  }

  void AttackCrossCounterCallback(bool isPlay)
  {
    DoAttachAttackAction(handler.UnitRoot, () => {
      Enqueue(typeof(GameMainAttackCrossCounter), false);
      Finish();
    });
  }
}
