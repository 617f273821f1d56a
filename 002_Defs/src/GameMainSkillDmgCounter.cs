/*
 * Processes queued skill-damage counters one unit per pass. Each pass dequeues a unit, plays its
 * counter if it can, then queues GameMainSkillDmgCounter again. A pass that finds the list empty
 * or null removes dead units, queues the revive and end checks, and calls Finish.
 */
using System.Collections;
using UnityEngine;

public class GameMainSkillDmgCounter : GameMainModule
{
    protected override void DoAction()
    {
        if (handler.UnitRoot.SkillDmgCounterList == null || handler.UnitRoot.SkillDmgCounterList.Count == 0)
        {
            handler.RemoveDeadUnits();
            Enqueue(typeof(GameMainRevive), true);
            Enqueue(typeof(GameMainIsEnd));
            Finish();
            return;
        }

        UnitController unit = handler.UnitRoot.SkillDmgCounterListDequeue;
        handler.RunCoroutine(DoSkillDmgCounter(unit));
    }

    private IEnumerator DoSkillDmgCounter(UnitController unit)
    {
        // Units with no counter targets, dead units and graves are passed over without an effect.
        if (unit.SkillDamageCounterTargetsNum > 0 && !unit.Dead && !unit.Grave)
        {
            unit.PlaySkillDamageCounterEffect();
            yield return new WaitForSeconds(0.21f); // フォーカスと同じ時間待機

            unit.DoCounterSkillDamage(() =>
            {
                handler.RunCoroutine(SkillDmgCounterCallback());
            });
        }
        else
        {
            handler.RunCoroutine(SkillDmgCounterCallback());
        }
    }

    private IEnumerator SkillDmgCounterCallback()
    {
        System.Action action = () =>
        {
            Enqueue(typeof(GameMainSkillDmgCounter));
            Finish();
        };

        // When this was the last queued unit, waits 1.2 seconds before re-queuing; a null list
        // re-queues at once.
        if (handler.UnitRoot.SkillDmgCounterList != null && handler.UnitRoot.SkillDmgCounterList.Count == 0)
        {
            yield return new WaitForSeconds(1.20f);
            action.Invoke();
        }
        else
        {
            action.Invoke();
        }
    }
}
