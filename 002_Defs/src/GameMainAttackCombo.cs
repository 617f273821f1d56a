/*
 * Plays queued combo attacks one JudgeInfo per pass, waking sleeping units first. After each
 * attack and its attach attacks it queues a drain, an end check and itself. It loops until
 * ComboQue is empty, then finishes with nothing queued.
 */
using UnityEngine;

public class GameMainAttackCombo : GameMainAttackBase
{
  override protected void DoAction()
  {
    handler.UnitRoot.RemoveSleep();

    if(handler.JudgeHelper.ComboQue.Count > 0)
    {
      JudgeInfo stJudgeInfo = handler.JudgeHelper.ComboQue.Dequeue();

      gameMainModel.execAttack = true;
      handler.UnitRoot.AttackAction(stJudgeInfo.attackers, stJudgeInfo.defender, false, false, AttackComboCallback);
    }
    else
    {
      this.Finish();
    }
  }

  void AttackComboCallback(bool isPlay)
  {
    DoAttachAttackAction(handler.UnitRoot, () => {
      Enqueue(typeof(GameMainDrain), false);
      Enqueue(typeof(GameMainIsEnd), false);
      Enqueue(typeof(GameMainAttackCombo), false);
      this.Finish();
    });
  }
}
