using UnityEngine;

/// <summary>
/// Shows a menu notification for the Gvm collabo period. An event counts as present when the user
/// manager reports a Gvm period, and the other event follows whether a second renderer is enabled.
/// </summary>
public class GvmNotificationController : CommonMenuNotificationController
{
	[SerializeField]
	private Renderer anotherRenderer;

	private UserManager userManager;

	protected override void Awake()
	{
		base.Awake();
		CollaboType = CollaboPeriodType.Gvm;
		// Cached once in Awake; HasEvent reports false while it is null.
		userManager = UserManager.Instance;
	}

	protected override bool HasEvent()
	{
		return userManager != null && userManager.IsGvmPeriod();
	}

	protected override bool HasAnotherEvent()
	{
		return anotherRenderer.enabled;
	}
}
