/*
 * Plays the counters collected in CounterJugeInfoList, oldest entry first. For entry 0 it plays
 * the combo counters one per pass, then all plain counters in one attack, then removes the entry.
 * Every pass re-queues the module, with a drain step after each attack. Example: an entry with two
 * combos and one counter takes four passes: combo, combo, counter, removal.
 */
using UnityEngine;
public class GameMainCounterCombo : GameMainAttackBase
{
  override protected void DoAction()
  {
    handler.UnitRoot.RemoveSleep();

    if (handler.JudgeHelper.CounterJugeInfoList.Count > 0)
    {
      GameJudgeHelper.CounterJugeInfo cjInfo = handler.JudgeHelper.CounterJugeInfoList[0];

      if (cjInfo.comboQue.Count > 0)
      {
        handler.UnitRoot.CounterPhase = UnitRootController.CounterPhaseType.ComboCounter;
        JudgeInfo stJudgeInfo = cjInfo.comboQue.Dequeue();

        handler.UnitRoot.AttackAction(stJudgeInfo.attackers, stJudgeInfo.defender, true, false, AttackCounterComboCallback);
      }
      else if (cjInfo.counter.Count > 0)
      {
        handler.UnitRoot.CounterPhase = UnitRootController.CounterPhaseType.Counter;
        handler.UnitRoot.AttackAction(cjInfo.counter, true, false, false, AttackCounterCallback);
      }
      else {
        handler.JudgeHelper.CounterJugeInfoList.RemoveAt(0);

        Enqueue(typeof(GameMainCounterCombo), false);
        this.Finish();
      }
    }
    else {
      this.Finish();
    }
  }

  void AttackCounterComboCallback(bool isPlay)
  {
    DoAttachAttackAction(handler.UnitRoot, () => {
      Enqueue(typeof(GameMainDrain), false);
      Enqueue(typeof(GameMainCounterCombo), false);
      this.Finish();
    });
  }

  void AttackCounterCallback(bool isPlay)
  {
    DoAttachAttackAction(handler.UnitRoot, () => {
      // Emptying the counter list sends the next pass to the removal branch instead of replaying
      // the counters.
      handler.JudgeHelper.CounterJugeInfoList[0].counter.Clear();
      Enqueue(typeof(GameMainDrain), false);
      Enqueue(typeof(GameMainCounterCombo), false);
      this.Finish();
    });
  }
}
