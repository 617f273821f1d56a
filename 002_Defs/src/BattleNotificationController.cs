/*
 * A notification controller tagged with the battle period, which reports an event only while the
 * user manager says a battle period is active.
 */
using UnityEngine;

public class BattleNotificationController : CommonMenuNotificationController
{
	private UserManager userManager;
	
	protected override void Awake()
	{
		base.Awake();
		
		CollaboType = CollaboPeriodType.Battle;
		
		userManager = UserManager.Instance;
	}

	protected override bool HasEvent()
	{
		return userManager != null && userManager.IsBattlePeriod();
	}
}
