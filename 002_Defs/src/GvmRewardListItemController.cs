/*
 * Shows one Gvm reward row: a title built from the subdue count, up to one reward per slot, and
 * unit cells whose selected unit is passed to a detail callback. Awake caches the text mesh and
 * the reward slot components from the assigned objects, so it must run before Setup.
 * RecievedCellLongMessage first uses the cell it is given, then falls back to scanning the row's
 * own unit cells.
 */
using UnityEngine;

using System;

public class GvmRewardListItemController : MonoBehaviour
{
	public GameObject titleLabelObj;

	private tk2dTextMesh titleLabel;

	public GameObject[] rewardSlotsObj;

	private RewardSlotItemController[] rewardSlots;

	public GameObject[] unitObjs;

	private Action<UnitModel> whenUnitDetail;

	private void Awake()
	{
		titleLabel = titleLabelObj.GetComponent<tk2dTextMesh>();
		// The array has one slot per assigned object, in the same order.
		rewardSlots = new RewardSlotItemController[rewardSlotsObj.Length];
		for (int i = 0; i < rewardSlotsObj.Length; i++)
		{
			rewardSlots[i] = rewardSlotsObj[i].GetComponent<RewardSlotItemController>();
		}
	}

	public void Setup(GvmRewardModel reward, Camera _camera, Action<UnitModel> _whenUnitDetail)
	{
		titleLabel.text = string.Format(StringUtility.GVM_REWARD_ITEM_TITLE_FORMAT, UnityUtility.NumString(reward.subdueCnt));
		titleLabel.Commit();
		for (int i = 0; i < rewardSlots.Length; i++)
		{
			// Slots past the end of reAry are set to RewardType.None with zero values. With 2
			// rewards and 3 slots, the third slot gets None.
			if (reward.reAry.Length <= i)
			{
				rewardSlots[i].Setup(GameUtility.RewardType.None, 0, 0, 0, null);
			}
			else
			{
				rewardSlots[i].Setup((GameUtility.RewardType)reward.reAry[i].reType, reward.reAry[i].reId, reward.reAry[i].reCnt, reward.reAry[i].reOpt, null);
			}
		}
		foreach (GameObject unitObj in unitObjs)
		{
			UIScrollCellChildController cellChild = unitObj.GetComponent<UIScrollCellChildController>();
			// A null camera leaves each cell's current viewCamera unchanged.
			if (_camera != null)
			{
				cellChild.viewCamera = _camera;
			}
		}
		whenUnitDetail = _whenUnitDetail;
	}

	private void RecievedCellLongMessage(GameObject obj)
	{
		if (whenUnitDetail == null)
		{
			return;
		}
		UnitCellController unitCell = obj.GetComponent<UnitCellController>();
		if (unitCell != null && unitCell.unitModel != null)
		{
			whenUnitDetail(unitCell.unitModel);
			return;
		}
		// When the given object has no unit model, every unit cell in the row that reports itself
		// selected is passed to the callback. The scan stops at the first cell that lacks a
		// component or a model.
		foreach (GameObject unitObj in unitObjs)
		{
			UIScrollCellChildController cellChild = unitObj.GetComponent<UIScrollCellChildController>();
			if (cellChild == null)
			{
				break;
			}
			if (cellChild.IsSelect())
			{
				unitCell = unitObj.GetComponent<UnitCellController>();
				if (unitCell == null)
				{
					break;
				}
				if (unitCell.unitModel == null)
				{
					break;
				}
				whenUnitDetail(unitCell.unitModel);
			}
		}
	}
}
