/*
 * Shows one gacha mission row: a title with its required gacha count, a badge once the player's
 * gacha count reaches that count, up to one reward per slot, and unit cells that report a selected
 * unit back to the caller. Setup fills the row and stores the detail callback.
 * RecievedCellLongMessage later reads the unit from a cell's UnitCellController and passes it to
 * that callback.
 */
using System;
using UnityEngine;

public class GachaMissionListItemController : MonoBehaviour
{
	[SerializeField]
	private UIShadowTextController titleLabel;

	[SerializeField]
	private RewardSlotItemController[] rewardSlots;

	[SerializeField]
	private GameObject[] unitObjs;

	[SerializeField]
	private GameObject achievedSpriteObj;

	private Action<UnitModel> whenUnitDetail;

	public void Setup(GachaMission mission, int gachaCount, Camera _camera, Action<UnitModel> _whenUnitDetail)
	{
		// The badge shows once the count reaches the mission's target: with times 10 it appears at
		// a gachaCount of 10 or more.
		achievedSpriteObj.SetActive(mission.times <= gachaCount);
		UnityUtility.SetText(titleLabel, string.Format(StringUtility.Menu.Gacha.MissionTitleFormat, mission.title, mission.times));
		int i = 0;
		int slotCount = rewardSlots.Length;
		for (; i < slotCount; i++)
		{
			// A slot gets a reward only when the array has an entry at its index and that entry's
			// type is not zero. Slots past the end of the array, and zero-type entries, are
			// hidden.
			if (mission.reward != null && mission.reward.Length > i && mission.reward[i].RewardType != 0)
			{
				AdminDetailPresentData data = mission.reward[i];
				rewardSlots[i].SetupWithPresent(data);
			}
			else
			{
				rewardSlots[i].gameObject.SetActive(false);
			}
		}
		foreach (GameObject unitObj in unitObjs)
		{
			UITouchCellController touchCell = unitObj.GetComponent<UITouchCellController>();
			// Each unit cell's viewCamera is set to the camera passed in.
			touchCell.viewCamera = _camera;
		}
		whenUnitDetail = _whenUnitDetail;
	}

	private void RecievedCellLongMessage(GameObject obj)
	{
		UnitCellController unitCell = obj.GetComponent<UnitCellController>();
		// Nothing happens unless the cell has a unit model and Setup has stored a callback.
		if (unitCell == null || unitCell.unitModel == null || whenUnitDetail == null)
		{
			return;
		}
		whenUnitDetail(unitCell.unitModel);
	}
}
