/*
 * Turns on joint i - 1 only when slots i - 1 and i both hold a badge with the same id, so a badge
 * spanning adjacent slots looks connected; an empty slot breaks the chain.
 */
using UnityEngine;

public class BadgeJointController : MonoBehaviour
{
	[SerializeField]
	private GameObject[] jointObjs;

	public void Clear()
	{
		for (int i = 0; i < jointObjs.Length; i += 1)
		{
			jointObjs[i].SetActive(false);
		}
	}

	public void Setup(UnitBadgeSlotController[] slots)
	{
		if (slots == null)
		{
			return;
		}

		int id = slots[0].Id;

		for (int i = 1; i < slots.Length; i += 1)
		{
			if (!slots[i].HasBadge)
			{
				this.jointObjs[i - 1].SetActive(false);
				id = 0;
			}
			else
			{
				this.jointObjs[i - 1].SetActive(slots[i].Id == id);
				id = slots[i].Id;
			}
		}
	}
}
