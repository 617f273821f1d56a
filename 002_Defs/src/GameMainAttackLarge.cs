/*
 * Plays large attacks, each one attacker against several defenders in one direction, one LargeQue
 * entry per pass. Each finished attack queues an end check and this module again; an empty queue
 * ends the loop.
 */
using UnityEngine;

public class GameMainAttackLarge : GameMainAttackBase
{
  override protected void DoAction()
  {
    handler.UnitRoot.RemoveSleep();

    if (handler.JudgeHelper.LargeQue.Count > 0)
    {
      StLargeJudge stJudgeInfo = handler.JudgeHelper.LargeQue.Dequeue();
      handler.UnitRoot.LargeAttackAction(stJudgeInfo.attacker, stJudgeInfo.defenders, stJudgeInfo.dir, AttackLargeAttackerCallback);

      gameMainModel.execAttack = true;
    }
    else {
      this.Finish();
    }
  }

  void AttackLargeAttackerCallback(bool isPlay)
  {
    DoAttachAttackAction(handler.UnitRoot, () => {
      Enqueue(typeof(GameMainIsEnd), false);
      Enqueue(typeof(GameMainAttackLarge), false);
      this.Finish();
    });
  }
}
