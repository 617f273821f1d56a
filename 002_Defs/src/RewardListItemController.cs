/*
 * Fills one row of a reward list with a title, an optional class-grade icon and five reward slots.
 * Setup takes a BattleRewardData, puts the title at the rank-reward x position and hides the grade
 * icon. SetupClass takes a ClassRewardData, moves the title to the class x position and shows the
 * grade sprite for the reward's class. Both hand each unit cell's touch controller the camera and
 * store a detail callback, which RecievedCellLongMessage invokes with the pressed cell's unit.
 */
using UnityEngine;

using System;

public class RewardListItemController : MonoBehaviour {
	/// <summary>
	/// The class title sits 69 units further right (-138 versus -207) because the grade sprite is
	/// shown in that layout.
	/// </summary>
	const float TitleRankRewardX = -207f;
	const float TitleClassRewardX = -138f;

	public GameObject gradeSpriteObj;
	tk2dSprite gradeSprite;

	public GameObject titleLabelObj;
	tk2dTextMesh titleLabel;

	public GameObject[] rewardSlotsObj;
	RewardSlotItemController[] rewardSlots;

	public GameObject[] unitObjs;
	Action<UnitModel> whenUnitDetail;

	void Awake() {
		gradeSprite = gradeSpriteObj.GetComponent<tk2dSprite>();
		titleLabel = titleLabelObj.GetComponent<tk2dTextMesh>();
		// Setup and SetupClass index slots 0 to 4, so rewardSlotsObj needs at least five entries.
		rewardSlots = new RewardSlotItemController[rewardSlotsObj.Length];
		for(int i = 0; i < rewardSlotsObj.Length; i++) {
			rewardSlots[i] = rewardSlotsObj[i].GetComponent<RewardSlotItemController>();
		}
	}

	public void Setup(string title, BattleRewardData reward, Camera _camera, Action<UnitModel> _whenUnitDetail) {
		titleLabel.text = title;
		titleLabel.Commit();
		titleLabelObj.transform.localPosition = new Vector3(TitleRankRewardX, titleLabelObj.transform.localPosition.y, titleLabelObj.transform.localPosition.z);
		gradeSpriteObj.SetActive(false);
		// Each reward's Opt value goes into the slot's skill-level parameter, and badges are
		// passed as null.
		rewardSlots[0].Setup((GameUtility.RewardType)reward.re1Type, reward.re1Id, reward.re1Cnt, reward.re1Opt, null);
		rewardSlots[1].Setup((GameUtility.RewardType)reward.re2Type, reward.re2Id, reward.re2Cnt, reward.re2Opt, null);
		rewardSlots[2].Setup((GameUtility.RewardType)reward.re3Type, reward.re3Id, reward.re3Cnt, reward.re3Opt, null);
		rewardSlots[3].Setup((GameUtility.RewardType)reward.re4Type, reward.re4Id, reward.re4Cnt, reward.re4Opt, null);
		rewardSlots[4].Setup((GameUtility.RewardType)reward.re5Type, reward.re5Id, reward.re5Cnt, reward.re5Opt, null);

		// Every unit object must carry a UITouchCellController, because its result is used without
		// a null check.
		foreach(var unitObj in unitObjs) {
			var cell = unitObj.GetComponent<UITouchCellController>();
			cell.viewCamera = _camera;
		}
		whenUnitDetail = _whenUnitDetail;
	}

	public void SetupClass(string title, ClassRewardData reward, Camera _camera, Action<UnitModel> _whenUnitDetail) {
		titleLabel.text = title;
		titleLabel.Commit();
		titleLabelObj.transform.localPosition = new Vector3(TitleClassRewardX, titleLabelObj.transform.localPosition.y, titleLabelObj.transform.localPosition.z);
		gradeSpriteObj.SetActive(true);
		gradeSprite.spriteId = gradeSprite.GetSpriteIdByName(SpriteNameHelper.GetBattleClass(reward.cls));
		rewardSlots[0].Setup((GameUtility.RewardType)reward.re1Type, reward.re1Id, reward.re1Cnt, reward.re1Opt, null);
		rewardSlots[1].Setup((GameUtility.RewardType)reward.re2Type, reward.re2Id, reward.re2Cnt, reward.re2Opt, null);
		rewardSlots[2].Setup((GameUtility.RewardType)reward.re3Type, reward.re3Id, reward.re3Cnt, reward.re3Opt, null);
		rewardSlots[3].Setup((GameUtility.RewardType)reward.re4Type, reward.re4Id, reward.re4Cnt, reward.re4Opt, null);
		rewardSlots[4].Setup((GameUtility.RewardType)reward.re5Type, reward.re5Id, reward.re5Cnt, reward.re5Opt, null);

		foreach(var unitObj in unitObjs) {
			var cell = unitObj.GetComponent<UITouchCellController>();
			cell.viewCamera = _camera;
		}
		whenUnitDetail = _whenUnitDetail;
	}

	/// <summary>
	/// Each guard returns quietly: when the object has no UnitCellController, when the cell holds
	/// no unit, or when no callback was given.
	/// </summary>
	void RecievedCellLongMessage(GameObject obj) {
		UnitCellController unitCell = obj.GetComponent<UnitCellController>();
		if(unitCell == null) {
			return;
		}
		if(unitCell.unitModel == null) {
			return;
		}
		if(whenUnitDetail == null) {
			return;
		}
		whenUnitDetail(unitCell.unitModel);
	}
}
