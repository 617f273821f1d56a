/*
 * Applies HP drain recovery after attacks. The coroutine recovers from HpDrainDic, clears the
 * drain queue and reruns with the delay the recovery reports, until the dictionary is empty. It
 * then waits 0.5 s if an attack ran, else no time, and finishes.
 */
using System.Collections;
using UnityEngine;

public class GameMainDrain : GameMainModule
{
  protected override void DoAction()
  {
    handler.RunCoroutine(DoRoutine(0));
  }

  private IEnumerator DoRoutine(float delayTime)
  {
    yield return new WaitForSeconds(delayTime);

    if (handler.UnitRoot.HpDrainDic != null && handler.UnitRoot.HpDrainDic.Count > 0)
    {
      handler.UnitRoot.RecoveryByDrain(FinishedDrain);
    }
    else
    {
      handler.UnitRoot.ClearDrainQueue();

      yield return new WaitForSeconds(gameMainModel.execAttack ? 0.5f : 0);

      Finish();
    }
  }

  private void FinishedDrain(float delay)
  {
    handler.UnitRoot.ClearDrainQueue();
    handler.RunCoroutine(DoRoutine(delay));
  }
}
