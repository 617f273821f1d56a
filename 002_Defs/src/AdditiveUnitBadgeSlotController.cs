/*
 * Shows or hides an optional overlay object, doing nothing when none is assigned.
 */
using UnityEngine;

public class AdditiveUnitBadgeSlotController : UnitBadgeSlotController
{
	[SerializeField]
	protected GameObject overObj;

	public void SetOver(bool isOver)
	{
		if (overObj == null)
		{
			return;
		}
		overObj.SetActive(isOver);
	}
}
