/*
 * Configures and refreshes one floor entry in a scrolling list. Build loads the floor and its
 * dungeon from master data, reads the user's progress, and fills in the name, the condition or
 * area labels, the new or cleared badge and the extra-bonus block. Build must run before the first
 * Update, because the per-frame code reads model, dungeon and missions. Update refreshes the
 * stamina text and, about once a second, the mission banner. LateUpdate then dims the cell and
 * enables or disables it based on stamina cost, current stamina, the floor limit and the tutorial
 * flag.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class FloorCellController : MonoBehaviour
{
	public int Id {
		get {
			return model.id;
		}
	}

	private FloorMasterModel model;
	private DungeonMasterModel dungeon;
	private List<MissionMasterModel> missions;

	[SerializeField] private tk2dSlicedSprite bg;
	[SerializeField] private GameObject FloorName;
	private tk2dTextMesh fName;
	[SerializeField] private GameObject PopIcon;
	private tk2dSprite mPopIcon;
	[SerializeField] private GameObject newText;
	[SerializeField] private GameObject mask;
	private tk2dSlicedSprite maskSprite;
	[SerializeField] private tk2dTextMesh staminaLabel;
	[SerializeField] private tk2dTextMesh areaLabel;
	[SerializeField] private GameObject conditionPrefab;
	[SerializeField] private GameObject conditionAnchor;
	private TechnicalConditionController technicalCondition;
	private LimitedConditionController limitedCondition;
	/// <summary>
	/// Set only when a limited-condition controller exists; it dims the cell but leaves it
	/// selectable.
	/// </summary>
	private bool limitOver;

	[SerializeField] private GameObject areaSizeSpriteObj;
	private tk2dSprite areaSizeSprite;

	[SerializeField] private GameObject missionObj;

	private tk2dSprite missionIconSprite;

	/// <summary>
	/// A value of -1 means the sprite id has not been looked up yet; the properties below resolve
	/// it on first use and cache it.
	/// </summary>
	private int eventMissionIconSpriteId = -1;
	private int normalMissionIconSpriteId = -1;

	private RewardSlotItemController missionReward;
	private Vector3 missionRewardPos;
	[SerializeField] private tk2dTextMesh missionText1;
	[SerializeField] private tk2dTextMesh missionText2;
	private Vector3 missionText2Pos;

	[SerializeField] private GameObject extraBonus;
	[SerializeField] private RewardSlotItemController extraBonusItem;
	[SerializeField] private tk2dTextMesh extraBonusText1;
	[SerializeField] private tk2dTextMesh extraBonusText2;

	[SerializeField] private GameObject upper;
	[SerializeField] private GameObject lowwer;

	private UIScrollCellController cell;
	private bool tutorialDisable;

	private Vector3 floorNamePos = Vector3.zero;

	/// <summary>
	/// Countdown in seconds; it starts at 0, so the first SetMission pass with missions present
	/// refreshes immediately.
	/// </summary>
	private float missionWaitTime;

	private int EventMissionIconSpriteId {
		get {
			if (eventMissionIconSpriteId == -1) {
				eventMissionIconSpriteId = missionIconSprite.GetSpriteIdByName("mhd_i_mission01");
			}
			
			return eventMissionIconSpriteId;
		}
	}

	private int NormalMissionIconSpriteId {
		get {
			if (normalMissionIconSpriteId == -1) {
				normalMissionIconSpriteId = missionIconSprite.GetSpriteIdByName("mhd_i_mission03");
			}
			
			return normalMissionIconSpriteId;
		}
	}

	private void Awake()
	{
		fName = FloorName.GetComponent<tk2dTextMesh>();
		floorNamePos = FloorName.transform.localPosition;
		mPopIcon = PopIcon.GetComponent<tk2dSprite>();
		maskSprite = mask.GetComponent<tk2dSlicedSprite>();
		cell = gameObject.GetComponent<UIScrollCellController>();

		// The condition prefab is optional; when present, its controllers take over the stamina
		// and area display in SetStamina and Build, and it is moved to the cell's layer.
		if (conditionPrefab != null) {
			GameObject obj = Instantiate(conditionPrefab) as GameObject;

			obj.transform.parent = conditionAnchor.transform;
			obj.transform.localPosition = Vector3.zero;

			GameUtility.ChangeLayersRecursively(obj, gameObject.layer);

	 		technicalCondition = obj.GetComponent<TechnicalConditionController>();
			limitedCondition = obj.GetComponent<LimitedConditionController>();
		}

		if (areaSizeSpriteObj != null) {
			areaSizeSprite = areaSizeSpriteObj.GetComponent<tk2dSprite>();
		}

		if (missionObj != null) {
			// Requires a child named "Book" under missionObj.
			missionIconSprite = missionObj.transform.Find("Book").GetComponent<tk2dSprite>();
			missionReward = missionObj.GetComponentInChildren<RewardSlotItemController>();
			// The base positions are kept so that the left shifts for normal missions are applied
			// from them rather than stacking.
			missionRewardPos = missionReward.transform.localPosition;

			UnityUtility.Deactive(missionObj);
		}

		newText.SetActive(false);
		PopIcon.SetActive(false);

		if (missionText2 != null) {
			missionText2Pos = missionText2.transform.localPosition;
		}
	}

	private void Update()
	{
		SetStamina();
		SetMission();
	}
	
	private void LateUpdate()
	{
		int cost = GetStaminaCost();
		
		// Cost above max stamina (or a tutorial lock) disables the cell. Too little current
		// stamina, or the limit being reached, only dims it. The mask alpha is lowered to 0.6 when
		// it is higher, and lower values are left unchanged.
		if (cost > UserManager.Instance.GetStaminaMax() || tutorialDisable) {
			if (maskSprite.color.a > 0.6f) {
				maskSprite.color = new Color(0.0f, 0.0f, 0.0f, 0.6f);
			}

			cell.Disabled = true;
		} else if (UserManager.Instance.GetStamina() < cost || limitOver) {
			if (maskSprite.color.a > 0.6f) {
				maskSprite.color = new Color(0.0f, 0.0f, 0.0f, 0.6f);
			}

			cell.Disabled = false;
		} else {
			maskSprite.color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
			cell.Disabled = false;
		}
	}

	public void Build(int floorId, int dungeonId, Defs.FloorType floorType)
	{
		dungeon = MasterManager.Instance.GetDungeon(dungeonId, false);
		// The mission list is fetched once here and is only re-read on the next Build.
		model = dungeon.GetFloor(floorId);

		missions = UserManager.Instance.GetLastEventMissionInProgressFromFloor(model.id);

		fName.text = model.name;
		fName.Commit();

		if (technicalCondition != null) {
			technicalCondition.Setup(dungeon, model);
		} else {
			MenuUtility.SetAreaLabel(areaLabel, model.areaCnt);
		}

		if (limitedCondition != null) {
			DungeonUtility.UI.SetupLimitedCondition(limitedCondition, floorId);
			limitOver = DungeonUtility.IsFloorLimitOver(floorId);
		}

		if (areaSizeSprite != null) {
			areaSizeSprite.SetSprite(SpriteNameHelper.GetAreaSize(dungeon.GetFloor(floorId).mType));
		}
		
		UserDungeonModel userDungeon = UserManager.Instance.GetDungeon(dungeonId);
		bool clear = false;
		
		// The NEW badge shows when there is no user record for the dungeon or floor, or when the
		// floor is not Breaked. A Breaked and Cleared floor shows the clear icon, and a floor that
		// is Breaked but not cleared shows neither badge.
		if (userDungeon == null) {
			ShowNew();
		} else {
			UserFloorModel user = userDungeon.GetFloor(floorId);
			
			if (user == null || user.Breaked == false) {
				ShowNew();
			} else {
				if (user.Cleared) {
					newText.SetActive(false);
					PopIcon.SetActive(true);
					mPopIcon.spriteId = mPopIcon.GetSpriteIdByName("mhd_f_cle");
					clear = true;
				} else {
					PopIcon.SetActive(false);
					newText.SetActive(false);
				}
			}
		}
		
		// Build clears the tutorial lock, so SetTutorialClear must be called after Build to take
		// effect.
		tutorialDisable = false;

		// A cleared floor hides the extra-bonus block.
		SetExtraBonus(clear);
	}

	public void SetTutorialClear()
	{
		newText.SetActive(false);
		PopIcon.SetActive(true);
		mPopIcon.spriteId = mPopIcon.GetSpriteIdByName("mhd_f_cle");

		// With this set, LateUpdate masks the cell and marks it disabled.
		tutorialDisable = true;
	}

	private void SetStamina()
	{
		int cost = GetStaminaCost();

		if (technicalCondition != null) {
			technicalCondition.SetStamina(cost, model.sta);
		} else {
			MenuUtility.SetStaminaLabel(staminaLabel, cost, model.sta);
		}
	}

	private void ShowNew()
	{
		newText.SetActive(true);
		PopIcon.SetActive(false);
	}

	public int GetStaminaCost()
	{
		// GetStaminaCost is read by Update, LateUpdate and outside callers, so all of them share
		// one cost.
		return MenuUtility.GetStaminaCost(dungeon, model.sta);
	}
	
	private void SetMission()
	{
		if (missionObj == null) {
			return;
		}

		if (missions == null || missions.Count == 0) {
			UnityUtility.Deactive(missionObj);
			FloorName.transform.localPosition = floorNamePos;
			return;
		}

		// Throttles the banner refresh to about once per second; the branch above runs every
		// frame.
		missionWaitTime -= Time.deltaTime;
		if (missionWaitTime > 0) {
			return;
		}
		missionWaitTime = 1.0f;

		DateTime now = WWWManager.Instance.Now;
		MissionMasterModel mission = null;
		// List order decides which mission is shown: the first one whose term contains the server
		// time wins.
		for (int i = 0; i < missions.Count; ++i) {
			MissionMasterModel m = missions[i];
			if (MissionHelper.InTerm(m, now)) {
				mission = m;
				break;
			}
		}

		if (mission == null) {
			UnityUtility.Deactive(missionObj);
			FloorName.transform.localPosition = floorNamePos;
			return;
		}

		UnityUtility.Active(missionObj);
		// Raises the floor name 14 units to make room for the banner; the hide paths restore
		// floorNamePos.
		FloorName.transform.localPosition = new Vector3(floorNamePos.x, floorNamePos.y + 14.0f, floorNamePos.z);

		// Normal and technical missions show a generic treasure box with the reward shifted 20
		// units left and the second text shifted 22 units left. Other missions show their own
		// reward type, id and badges.
		if (mission.type == GameUtility.MissionType.NormalMission || mission.type == GameUtility.MissionType.TechnicalMission) {
			missionReward.Setup(GameUtility.RewardType.TresureBox, 0, 0, 0, null, 0, 0, 0);
			missionReward.gameObject.transform.localPosition = missionRewardPos + new Vector3(-20, 0);
			if (missionText1 != null) {
				missionText1.text = StringUtility.Menu.Parts.FloorCell.NORMAL_MISSION_TEXT_1;
				missionText1.Commit();
			}
			if (missionText2 != null) {
				missionText2.text = StringUtility.Menu.Parts.FloorCell.MISSION_TEXT_2;
				missionText2.Commit();
				missionText2.transform.localPosition = missionText2Pos + new Vector3(-22, 0);
			}
			missionIconSprite.spriteId = NormalMissionIconSpriteId;
		} else {
			missionReward.Setup(mission.ReType, mission.reId, 0, 0, mission.reBadges, 0, 0, 0);
			if (missionText1 != null) {
				missionText1.text = StringUtility.Menu.Parts.FloorCell.MISSION_TEXT_1;
				missionText1.Commit();
			}
			if (missionText2 != null) {
				missionText2.text = StringUtility.Menu.Parts.FloorCell.MISSION_TEXT_2;
				missionText2.Commit();
			}
			missionIconSprite.spriteId = EventMissionIconSpriteId;
		}
	}

	private void SetExtraBonus(bool cleard)
	{
		if (extraBonus == null) {
			return;
		}

		// The offsets are added to the current sizes and positions rather than set, so every call
		// that hides the block shrinks the background and mask by another 40 units and moves upper
		// down and lower up by 20.
		Vector2 offset = new Vector2(0.0f, -40.0f);
		Vector3 offsetPosUpper = new Vector3(0.0f, -20.0f, 0.0f);
		Vector3 offsetPosLowwer = new Vector3(0.0f, 20.0f, 0.0f);

		if (model.rewards == null || model.rewards.Length == 0 || cleard) {
			UnityUtility.Deactive(extraBonus);
			bg.dimensions += offset;
			maskSprite.dimensions += offset;
			upper.transform.localPosition += offsetPosUpper;
			lowwer.transform.localPosition += offsetPosLowwer;
			return;
		}
		
		UnityUtility.Active(extraBonus);
		// Only the first entry of model.rewards is displayed.
		extraBonusItem.Setup(model.rewards[0]);

		if (extraBonusText1 != null) {
			extraBonusText1.text = StringUtility.Menu.Parts.FloorCell.EXTRA_TEXT_1;
			extraBonusText1.Commit();
		}

		if (extraBonusText2 != null) {
			extraBonusText2.text = StringUtility.Menu.Parts.FloorCell.EXTRA_TEXT_2;
			extraBonusText2.Commit();
		}
		
	}
	 
}
