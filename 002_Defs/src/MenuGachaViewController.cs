/*
 * Gacha menu screen that owns a navigation stack. Initialize warns when the unit count is over the
 * limit, then reuses the existing stack or pushes the gacha top view. Finish closes the stack, or
 * finishes hiding directly when there is none. BackMessage hands the back action to the current
 * view first, and pops only if that view reports it handled the action.
 */
using System;
using UnityEngine;

public class MenuGachaViewController : UIViewController
{
	private const string TAG = "MenuGachaViewController";
	public GameObject NavigationObj;

	#region MonoBehaviour methods

	protected override void Awake()
	{
		navigation = NavigationObj.GetComponent<UINavigationController>();
	}

	#endregion


	#region Override method of UIViewController
	protected override void Initialize(int arg, bool animated)
	{
		base.Initialize (arg, animated);

		var nowUnitCount = UserManager.Instance.User.UnitCount;
		// Example: MonMax 100 gives a limit of 99, so 101 units show the dialog with an excess of
		// 2.
		var limit = UserManager.Instance.User.MonMax - 1;
		if(nowUnitCount > limit)
		{
			DialogManager.Instance.ShowUnitBoxLimitDialog(nowUnitCount - limit, UnitBoxLimitType.Gacha);
		}

		if (0 < navigation.Count) 
		{
			navigation.Initialize(animated, FinishShowAnimation);
		} 
		else 
		{
			var obj = MenuFactory.Instance.GetContentsTopView("GachaTopView");
			var ctr = obj.GetComponent<GachaTopController>();

			navigation.PushViewController(ctr,
					Vector3.zero,
					animated,
					FinishShowAnimation);
		}
	}

	protected override void Finish(bool animated)
	{
		if(navigation != null)
		{
			navigation.Finish(animated, FinishHideAnimation);
		}
		else
		{
			FinishHideAnimation();
		}
	}

	public override bool BackMessage(bool goToTop)
	{
		var currentView = navigation.PeekViewController();
		if(currentView == null)
		{
			return true;
		}

		// メッセージをスタックする中で、処理を終了したviewまで戻ります
		var removed = currentView.BackMessage(false);
		if(removed)
		{
			// 最後の一つのViewなら戻れないので先に帰る
			var count = navigation.Count;
			// With fewer than two views left there is nothing to pop, so it returns true and the
			// caller leaves this screen. Otherwise goToTop pops to the root, or a single view is
			// popped.
			if(count < 2)
			{
				return true;
			}

			if(goToTop)
			{
				navigation.PopToRootViewController(true, null);
			}
			else
			{
				// MenuManagerより役割を押し付けました
				navigation.PopViewController(true, 1);
			}
		}
		return false;
	}
	#endregion
}
