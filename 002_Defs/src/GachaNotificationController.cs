using System;
using UnityEngine;

/// <summary>
/// Shows a menu notification for the gacha collabo period. An event counts as present when the menu
/// manager reports a gacha event at the server time, and the other event follows whether a second
/// renderer is enabled.
/// </summary>
public class GachaNotificationController : CommonMenuNotificationController
{
	[SerializeField]
	private Renderer anotherRenderer;

	protected override void Awake()
	{
		base.Awake();
		// Set after base.Awake runs.
		CollaboType = CollaboPeriodType.Gacha;
	}

	protected override bool HasEvent()
	{
		// Reports no event until a menu manager is present.
		if (menuManager == null)
		{
			return false;
		}
		DateTime now = WWWManager.Instance.Now;
		return menuManager.HasGachaEvent(now);
	}

	protected override bool HasAnotherEvent()
	{
		return anotherRenderer.enabled;
	}
}
