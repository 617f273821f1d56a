/*
 * Works through the unit root's pending ability counters one at a time, waiting out each action
 * before it checks again. When none are left it removes dead units, queues revive and end checks,
 * and finishes.
 */
using System.Collections;
using UnityEngine;

public class GameMainAbilityCounter : GameMainModule
{
	public GameMainAbilityCounter()
	{
	}

	private IEnumerator DoRutine(float delayTime)
	{
		yield return new WaitForSeconds(delayTime);
		this.DoAction();
	}

	protected override void DoAction()
	{
		// The recursion stops only here. With a count of 0 on entry, it goes straight to cleanup
		// without running any action.
		if (base.handler.UnitRoot.AbilityCounterCount == 0)
		{
			base.handler.RemoveDeadUnits(false);
			base.Enqueue(typeof(GameMainRevive), true);
			base.Enqueue(typeof(GameMainIsEnd), false);
			base.Finish();
		}
		else
		{
			// AbilityAction returns the delay, in seconds, to wait before the next check. For
			// example, 1.5 means DoAction runs again 1.5 s later on the handler's coroutine.
			float abilityAction = base.handler.UnitRoot.AbilityAction();
			base.handler.RunCoroutine(this.DoRutine(abilityAction));
		}
	}
}
