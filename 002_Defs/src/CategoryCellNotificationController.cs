/*
 * Adds a -20 vertical offset and reports another event whenever anotherObj is active.
 */
using UnityEngine;

public class CategoryCellNotificationController : CommonMenuNotificationController
{
	[SerializeField]
	private GameObject anotherObj;

	protected override void Awake()
	{
		base.Awake();

		this.anotherEventOffsetY = -20f;
	}

	protected override bool HasAnotherEvent()
	{
		return this.anotherObj.activeSelf;
	}
}
