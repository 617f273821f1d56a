/*
 * Plays normal attacks one judge group per pass. Each pass dequeues a key from NormalKeyQue,
 * attacks with the matching NormalQue list, runs attach attacks and queues itself again. When the
 * key queue is empty, a last attach-attack pass queues drain, ability-counter and edge steps.
 */
using UnityEngine;
using System.Collections.Generic;


public class GameMainAttack : GameMainAttackBase
{
  override protected void DoAction()
  {
    handler.UnitRoot.RemoveSleep();

    if (handler.JudgeHelper.NormalKeyQue.Count > 0)
    {
      int nKey = handler.JudgeHelper.NormalKeyQue.Dequeue();
      List<JudgeInfo> judgeList = handler.JudgeHelper.NormalQue[nKey];
      handler.UnitRoot.AttackAction(judgeList, false, false, false, AttackAttackerCallback);
      gameMainModel.execAttack = true;
    }
    else {
      DoAttachAttackAction(handler.UnitRoot, () => {
        Enqueue(typeof(GameMainDrain), false);
        Enqueue(typeof(GameMainAbilityCounter), false);
        Enqueue(typeof(GameMainEdge), false);
        Finish();
      });
    }
  }

  void AttackAttackerCallback(bool isPlay)
  {
    DoAttachAttackAction(handler.UnitRoot, () => {
      Enqueue(typeof(GameMainAttack), false);
      this.Finish();
    });
  }
}
