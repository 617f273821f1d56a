/// <summary>
/// Drains the unit root's ability counters like the timed variant, but it runs each AbilityAction
/// back to back through direct recursion with no wait, then cleans up and finishes.
/// </summary>
public class GameMainAbilityCounterAfterKnockback : GameMainModule
{
	public GameMainAbilityCounterAfterKnockback()
	{
	}

	protected override void DoAction()
	{
		if (base.handler.UnitRoot.AbilityCounterCount == 0)
		{
			base.handler.RemoveDeadUnits(false);
			base.Enqueue(typeof(GameMainRevive), true);
			base.Enqueue(typeof(GameMainIsEnd), false);
			base.Finish();
		}
		else
		{
			base.handler.UnitRoot.AbilityAction();
			this.DoAction();
		}
	}
}
