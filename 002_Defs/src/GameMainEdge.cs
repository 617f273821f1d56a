/*
 * Resolves edge-armor units one per pass. Each pass takes the next unit from EdgeArmorList; if
 * that unit has targets and is neither dead nor in a grave, it shows the targets, plays the effect
 * and deals damage. The pass then re-queues this module. A pass that finds the list empty queues a
 * revive step and finishes.
 */
using System;
using System.Collections;
using UnityEngine;

public class GameMainEdge : GameMainModule
{
  protected override void DoAction()
  {
    if (handler.UnitRoot.EdgeArmorList == null || handler.UnitRoot.EdgeArmorList.Count == 0)
    {
      Enqueue(typeof(GameMainRevive), true);

      Finish();
    }
    else {
      UnitController unit = handler.UnitRoot.EdgeArmorListDequeue;
      handler.RunCoroutine(DoEdgeArmor(unit, () => {
        Finish();
      }));
    }
  }

  private IEnumerator DoEdgeArmor(UnitController unit, Action callback)
  {
    if (unit.EdgeArmorTargetsNum > 0 && !unit.Dead && !unit.Grave) //ターゲットが存在しシャムダが死亡済みでなければ往復アニメを再生する
    {
      unit.ShowEdgeArmorTarget(0.5f);

      unit.PlayEdgeArmorEffect();

      yield return new WaitForSeconds(0.1f);

      unit.DoEdgeArmorDamage(() => {
        handler.RunCoroutine(EdgeArmorCallback(callback));
      });
    }
    else {
      handler.RunCoroutine(EdgeArmorCallback(callback));
    }
  }

  private IEnumerator EdgeArmorCallback(Action callback)
  {
    Action action = () => {
      Enqueue(typeof(GameMainEdge), false);

      callback();
    };

    // After the last unit, a 0.25 s pause comes before the final pass.
    if (handler.UnitRoot.EdgeArmorList != null && handler.UnitRoot.EdgeArmorList.Count == 0)
    {
      yield return new WaitForSeconds(0.25f);
      action();
    }
    else {
      action();
    }
  }
}
