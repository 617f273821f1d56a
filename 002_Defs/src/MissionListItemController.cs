/*
 * Fills one row of a mission list from a MissionMasterModel and keeps its countdown and
 * remaining-count text current. Awake caches child components, including two children found by
 * path. Setup needs those cached components, so it must run after Awake; it sets the explanation,
 * the reward slot or dungeon reward, the icons and the status colours. Update does nothing until
 * Setup has stored a model; after that it refreshes the limit-time label and the progress text
 * every frame. Taps and long presses arrive through RecievedCellMessage and
 * RecievedCellLongMessage, which check which UIScrollCellChildController is selected and invoke
 * the callbacks passed to Setup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MissionListItemController : MonoBehaviour
{
	static readonly string TAG = "MissionListItemController";

	static readonly Color COLOR_RED = new Color(1f, 0x55 / 255f, 0f);
	static readonly Color COLOR_DARK_RED = new Color(0xd9 / 255f, 0x05 / 255f, 0x01 / 255f);
	static readonly Color COLOR_YELLOW = new Color(1f, 0xe4 / 255f, 0x01 / 255f);
	static readonly Color COLOR_DARK_YELLOW = new Color(1f, 0xa8 / 255f, 0);
	static readonly Color COLOR_GREEN = new Color(0x2b / 255f, 0xc5 / 255f, 0x95 / 255f);
	static readonly Color COLOR_DARK_GREEN = new Color(5 / 255f, 142 / 255f, 96 / 255f);
	static readonly Color COLOR_BLUE = new Color(0, 195 / 255f, 243 / 255f);

	static readonly Color COLOR_GREEN2 = new Color32(0x7c, 0xdb, 0x28, 0xff);
	static readonly Color COLOR_DARK_GREEN2 = new Color32(0x13, 0x90, 0x1a, 0xff);

	static readonly Color COLOR_REWARD_BG_NOT_ACHIEVED = new Color(1 / 255f, 95 / 255f, 169 / 255f);
	static readonly Color COLOR_REWARD_BG_ACHIEVED = new Color(5f / 255f, 117f / 255f, 41 / 255f);
	static readonly Color COLOR_REWARD_BG_RECEIVED = new Color(4f / 255f, 83f / 255f, 61f / 255f);

	static readonly Color COLOR_PURPLE = new Color32(131, 86, 167, 255);
	static readonly Color COLOR_ARROW_BLUE = new Color32(1, 126, 255, 255);

	[SerializeField] GameObject typeObj;
	tk2dSprite typeSprite;

	[SerializeField] GameObject missionIconObj;
	tk2dSprite missionIcon;

	[SerializeField] GameObject explainLabelObj;
	tk2dTextMesh explainLabel;

	/// <summary>
	/// Not serialized; Awake finds it under Anchor/bg/Explain/icon.
	/// </summary>
	GameObject explainIconObj;
	tk2dSprite explainIcon;

	GameObject explainUnitCellObj;
	UnitCellController explainUnitCell;
	UnitModel explainUnitModel;

	[SerializeField] GameObject rewardTitleObj;
	UIShadowTextController rewardTitle;

	[SerializeField] GameObject rewardNumObj;
	UIShadowTextController rewardNum;

	[SerializeField] GameObject bonusItemObj;
	RewardSlotItemController bonusItem;

	[SerializeField] GameObject buttonObj;

	[SerializeField] GameObject statusIconObj;
	tk2dSprite statusIcon;

	[SerializeField] GameObject newIconObj;
	[SerializeField] GameObject achievedIconObj;

	[SerializeField] GameObject bgObj;
	tk2dSlicedSprite bg;

	[SerializeField] GameObject buttonBgObj;
	tk2dSprite buttonBg;

	[SerializeField] GameObject rewardBg1Obj;
	tk2dSlicedSprite rewardBg1;

	[SerializeField] GameObject rewardBg2Obj;
	tk2dSlicedSprite rewardBg2;

	[SerializeField] GameObject inProgressObj;
	tk2dTextMesh inProgressCount;

	[SerializeField] tk2dSlicedSprite inProgressArrow;
	[SerializeField] tk2dSlicedSprite inProgressSquare;

	[SerializeField] GameObject limitTimeObj;
	tk2dSlicedSprite limitTimeBg;
	UIShadowTextController limitTime;

	[SerializeField] GameObject dungeonRoot;
	tk2dBaseSprite dungeonBg;
	[SerializeField] GameObject dungeonIconObj;
	tk2dSpriteAnimator dungeonIconAnim;

	/// <summary>
	/// When true, a tap on the receive button does not reach whenButtonPressed.
	/// </summary>
	bool disable = false;

	GameUtility.MissionStatus status = GameUtility.MissionStatus.None;
	MissionMasterModel model;
	string achievedAt;
	IList<MissionInProgressModel> inProgress;

	Action<UnitModel> whenUnitDetail = null;
	Action<GameObject> whenButtonPressed = null;

	/// <summary>
	/// Captured in Awake so that Setup positions rewardTitle from a fixed base: +3 for dungeon
	/// rewards, the base itself otherwise.
	/// </summary>
	private float defaultRewardTitlePosX;

	public MissionMasterModel MasterModel
	{
		get	{ return this.model; }
	}

	public string AchievedAt
	{
		get	{ return this.achievedAt; }
	}

	/// <summary>
	/// Non-null only when the bonus slot's reward is a unit. It decides both the reward title text
	/// and whether a long press opens unit detail.
	/// </summary>
	UnitModel unitModel
	{
		get {
			if (this.bonusItem == null)
				return null;

			return this.bonusItem.RewardUnit;
		}
	}

	public void Setup(MissionMasterModel _model, GameUtility.MissionStatus _status, bool isNew,
		IList<MissionInProgressModel> inProgress_, string achievedAt_, bool _disable,
		Camera _camera, Action<UnitModel> _whenUnitDetail, Action<GameObject> _whenButtonPressed)
	{
		this.model = _model;
		this.status = _status;
        this.inProgress = inProgress_;
		this.achievedAt = achievedAt_;
		this.disable = _disable;

		// Hands the camera to every scroll-cell child so their touch checks use it; a null camera
		// leaves their current viewCamera as it is.
		var cols = this.gameObject.GetComponentsInChildren<UIScrollCellChildController>();
		if (cols != null) {
			foreach (var col in cols) {
				if (_camera != null)
					col.viewCamera = _camera;
			}
		}
		this.whenUnitDetail = _whenUnitDetail;
		this.whenButtonPressed = _whenButtonPressed;

		// The text is set and committed before the unit branch below, because that branch measures
		// this text to place the unit cell.
		explainLabel.text = MissionHelper.MakeExplain(this.model, this.status, GameUtility.ParseDate(achievedAt));
		explainLabel.Commit();

		// explain
		if (NeedExplainIcon(_model)) {
			this.explainIconObj.SetActive(true);
			this.SetupExplainIcon(_model);
		} else {
			this.explainIconObj.SetActive(false);
		}

		if (NeedExplainUnit(this.model)) {
			// Unit missions shrink the label to 0.73. The unit cell is then placed at the label's
			// x minus the text width plus 10; for example, label x 200 and width 150 put the cell
			// at x 60.
			this.explainLabel.scale = new Vector3(0.73f, 0.73f);
			var dimension = this.explainLabel.GetCustomMeshDimensionsForString(this.explainLabel.text);

			this.explainUnitCellObj.SetActive(true);
			var pos = this.explainUnitCellObj.transform.localPosition;
			pos.x = this.explainLabelObj.transform.localPosition.x - dimension.x + 10f;
			this.explainUnitCellObj.transform.localPosition = pos;
			// prm7 is cast to int and passed as the first argument; the resulting model also
			// serves the long-press unit detail.
			this.explainUnitModel = UnitModel.GetUnitModel((int)this.model.prm7, 0,1,1,0,0,0,null,null, 0, null, false);
			this.explainUnitCell.Setup(this.explainUnitModel, false);
		} else {
			this.explainLabel.scale = new Vector3(0.9f, 0.9f);
			this.explainUnitCellObj.SetActive(false);
			this.explainUnitModel = null;
		}

		// reward
		if (this.model.ReType == GameUtility.RewardType.Dungeon) {
			this.bonusItemObj.SetActive(false);
			var stageId = this.model.reId;
			var mmm = MasterManager.Instance.GetDungeon(stageId, false);
			// The animator is fetched only on the first dungeon Setup. Until then OnEnable and
			// OnDisable have nothing to play or stop.
			if (this.dungeonIconAnim == null) {
				this.dungeonIconAnim = this.dungeonIconObj.GetComponent<tk2dSpriteAnimator>();
			}
			// A dungeon missing from master data gets no icon here; UpdateDungeonLimitText treats
			// it as expired.
			if (mmm != null) {
				CommonFactory.Instance.SetStageIconAnimation(this.dungeonIconAnim, mmm.stageIconId, mmm.IconName);
				this.dungeonIconAnim.Play();
			}

			this.rewardTitle.transform.SetLocalPositionX(this.defaultRewardTitlePosX + 3f);
			this.rewardTitle.Text = MenuUtility.GetDungeonName(stageId, StringUtility.Menu.DefaultDungeonName);
			this.rewardNum.Text = StringUtility.Menu.Etc.Mission.ReceiveRewardDungeon;

			// An achieved dungeon reward shows a deadline instead of a count. The count and arrow
			// move 80 left and the arrow gets 80 narrower, so a 300-wide arrow becomes 220. These
			// are relative changes, so each such Setup call applies them again.
			if (status == GameUtility.MissionStatus.Achieved) {
				var threshold = 80f;
				this.inProgressCount.transform.AddLocalPositionX(-threshold);
				this.inProgressArrow.transform.AddLocalPositionX(-threshold);
				var size = this.inProgressArrow.dimensions;
				size.x = size.x - threshold;
				this.inProgressArrow.dimensions = size;
				this.inProgressCount.textureGradientX = 1;
				this.inProgressCount.textureGradientY = 0;

				this.inProgressArrow.color = this.inProgressSquare.color = COLOR_ARROW_BLUE;
			}
		} else {
			dungeonRoot.SetActive(false);
			// Premium gacha missions pass reward type 15 to the slot in place of ReType.
			var rewardType = (GameUtility.RewardType)(this.model.IsPremiumGacha ? 15 : (int)this.model.ReType);
			this.bonusItem.Setup(rewardType, this.model.reId, this.model.reCnt, this.model.reOpt2, this.model.reBadges, this.model.reOpt1, 0, 0);
			this.rewardTitle.transform.SetLocalPositionX(this.defaultRewardTitlePosX);

			if (this.unitModel != null) {
				this.rewardTitle.Text = this.unitModel.Name;
				// For a unit reward the count is reCnt with the unit suffix appended, for example
				// reCnt 3 followed by MONSTER_UNIT.
				this.rewardNum.Text = this.model.reCnt + StringUtility.MONSTER_UNIT;
			}
			else {
				this.rewardTitle.Text = GameUtility.GetRewardItemName(rewardType);
				this.rewardNum.Text = GameUtility.GetRewardItemNumber(rewardType, this.model.reCnt, false);
			}
		}

		// mission icon
		if (this.model.IsPremiumGacha) {
			this.missionIcon.SetSprite("mei_icon04");
			this.typeSprite.SetSprite("mei_rogo06");
		} else if (this.model.type == GameUtility.MissionType.Evt) { // イベント
			this.missionIcon.SetSprite("mei_icon02");
			this.typeSprite.SetSprite("mei_rogo04");
		} else if (this.model.type == GameUtility.MissionType.Gvm) {
			this.missionIcon.SetSprite("mei_icon02");
			this.typeSprite.SetSprite("mei_rogo05");
		} else if (this.model.type == GameUtility.MissionType.CoopDaily) {
			this.missionIcon.SetSprite("mei_icon05");
			this.typeSprite.SetSprite("mei_rogo08");
		} else if (this.model.type == GameUtility.MissionType.CoopEvt) {
			this.missionIcon.SetSprite("mei_icon05");
			this.typeSprite.SetSprite("mei_rogo07");
		} else {
			this.missionIcon.SetSprite("mei_icon01");
			this.typeSprite.SetSprite("mei_rogo03");
		}

		// color
		if (this.status == GameUtility.MissionStatus.None) {
			UnityUtility.Deactive(buttonObj);
			UnityUtility.Active(statusIconObj);
			this.statusIcon.SetSprite("mei_rogo01");
			this.newIconObj.SetActive(isNew);
			UnityUtility.Deactive(achievedIconObj);

			// Precedence is premium gacha, then coop, then event, then red. The sub background has
			// no event case, so event missions use the not-achieved reward colour.
			var bgColor = this.model.IsPremiumGacha ? COLOR_YELLOW
				: GameUtility.IsCoopMissionCategory(this.model.type) ? COLOR_GREEN2
				: GameUtility.IsEventMissionCategory(this.model.type) ? COLOR_BLUE
				: COLOR_RED;
			var subBgColor = this.model.IsPremiumGacha ? COLOR_PURPLE
				: GameUtility.IsCoopMissionCategory(this.model.type) ? COLOR_DARK_GREEN2
				: COLOR_REWARD_BG_NOT_ACHIEVED;

			this.bg.color = bgColor;
			this.buttonBg.color = COLOR_DARK_RED;
			this.rewardBg1.color = subBgColor;
			// The second reward background and the limit-time background copy rewardBg1, so all
			// three always match.
			this.rewardBg2.color = this.rewardBg1.color;
			this.limitTimeBg.color = this.rewardBg1.color;
			this.dungeonBg.color = this.bg.color;
		} else if (this.status == GameUtility.MissionStatus.Achieved) {
			UnityUtility.Active(buttonObj);
			UnityUtility.Deactive(statusIconObj);
			UnityUtility.Deactive(newIconObj);
			UnityUtility.Active(achievedIconObj);

			this.bg.color = COLOR_YELLOW;
			this.buttonBg.color = COLOR_DARK_YELLOW;
			this.rewardBg1.color = COLOR_REWARD_BG_ACHIEVED;
			this.rewardBg2.color = this.rewardBg1.color;
			this.limitTimeBg.color = COLOR_REWARD_BG_ACHIEVED;
			this.dungeonBg.color = this.bg.color;
		} else {
			UnityUtility.Deactive(buttonObj);
			UnityUtility.Active(statusIconObj);
			this.statusIcon.SetSprite("mei_rogo02");
			UnityUtility.Deactive(newIconObj);
			UnityUtility.Active(achievedIconObj);

			this.bg.color = COLOR_GREEN;
			this.buttonBg.color = COLOR_DARK_GREEN;
			this.rewardBg1.color = COLOR_REWARD_BG_RECEIVED;
			this.rewardBg2.color = this.rewardBg1.color;
			this.limitTimeBg.color = COLOR_REWARD_BG_RECEIVED;
			this.dungeonBg.color = this.bg.color;
		}

		// Draws the progress text right away instead of waiting for the first Update.
		this.UpdateProgressText(MissionHelper.GetMissionProgressFormat(this.model));
	}

	// ---------------------------------------------------

	void Awake()
	{
		missionIcon = missionIconObj.GetComponent<tk2dSprite>();
		typeSprite = typeObj.GetComponent<tk2dSprite>();
		explainLabel = explainLabelObj.GetComponent<tk2dTextMesh>();
		// Find returns null if the path is missing, so reading .gameObject throws here.
		explainIconObj = transform.Find("Anchor/bg/Explain/icon").gameObject;
		explainIcon = explainIconObj.GetComponent<tk2dSprite>();
		explainUnitCellObj = transform.Find("Anchor/bg/Explain/Unit").gameObject;
		explainUnitCell = explainUnitCellObj.GetComponent<UnitCellController>();
		rewardTitle = rewardTitleObj.GetComponent<UIShadowTextController>();
		// Read before Setup can move the title, so it holds the prefab's own position.
		defaultRewardTitlePosX = rewardTitleObj.transform.localPosition.x;
		rewardNum = rewardNumObj.GetComponent<UIShadowTextController>();
		bonusItem = bonusItemObj.GetComponent<RewardSlotItemController>();
		statusIcon = statusIconObj.GetComponent<tk2dSprite>();
		bg = bgObj.GetComponent<tk2dSlicedSprite>();
		buttonBg = buttonBgObj.GetComponent<tk2dSprite>();
		rewardBg1 = rewardBg1Obj.GetComponent<tk2dSlicedSprite>();
		rewardBg2 = rewardBg2Obj.GetComponent<tk2dSlicedSprite>();
		inProgressCount = inProgressObj.GetComponentInChildren<tk2dTextMesh>();
		limitTime = limitTimeObj.GetComponentInChildren<UIShadowTextController>();
		limitTimeBg = limitTimeObj.GetComponentInChildren<tk2dSlicedSprite>();
		dungeonBg = dungeonRoot.GetComponentInChildren<tk2dBaseSprite>();
	}

	// =================================================

	private void Update()
	{
		// Guards every per-frame refresh until Setup has supplied a model.
		if (this.model == null)
			return;

		this.UpdateLimitTime();
		this.UpdateProgressText(MissionHelper.GetMissionProgressFormat(this.model));
	}

	// =================================================

	private void OnEnable()
	{
		// Keeps the dungeon icon animating when the row is re-enabled, for example when a list
		// recycles it.
		if (dungeonIconAnim != null)
			dungeonIconAnim.Play();
	}

	private void OnDisable()
	{
		if (dungeonIconAnim != null)
			dungeonIconAnim.Stop();
	}

	// ---------------------------------------------------
	// update limit

	private void UpdateLimitTime()
	{
		// The checks run in order. The label is hidden for missions without a time limit, for
		// missions already past None, and for endless missions still in term. An out-of-term
		// mission shows the out-of-term text; otherwise the label counts down from the server's
		// Now to EndAt.
		if (!GameUtility.IsTimeLimitedMission(this.model)) {
			UnityUtility.Deactive(limitTime.gameObject);
			return;
		}

		if (this.status != GameUtility.MissionStatus.None) {
			UnityUtility.Deactive(limitTime.gameObject);
			return;
		}

		var inTerm = MissionHelper.InTerm(this.model);
		if (inTerm && this.model.IsEndless) {
			UnityUtility.Deactive(limitTime.gameObject);
			return;
		}

		UnityUtility.Active(limitTime.gameObject);

		if (!inTerm) {
			limitTime.Text = StringUtility.MISSION_OUT_OF_TERM;
			return;
		}

		limitTime.Text = GameUtility.GetLimitTimeString(WWWManager.Instance.Now, this.model.EndAt, StringUtility.MISSION_LIMIT);
	}

	// ---------------------------------------------------
	// update progress text

	private void UpdateProgressText(string format)
	{
		// Achieved dungeon rewards use the dungeon's deadline text, which Setup made room for by
		// shifting the count and arrow.
		if (this.status == GameUtility.MissionStatus.Achieved && this.model.ReType == GameUtility.RewardType.Dungeon) {
			this.UpdateDungeonLimitText();
			return;
		}

		// Remaining counts appear only for missions still in progress and only when a format
		// string exists.
		if (this.status != GameUtility.MissionStatus.None || String.IsNullOrEmpty(format)) {
			UnityUtility.Deactive(inProgressObj);
			return;
		}

		var progress = MissionHelper.GetMissionProgress(this.model.id, inProgress);
		var progressMax = MissionHelper.GetMissionProgressTotal(this.model);
		// For example, progressMax 10 and progress 12 give -2. Only premium gacha missions clamp
		// this to 0.
		var remain = progressMax - progress;
		if (this.model.IsPremiumGacha) {
			remain = Math.Max(0, remain);
		}

		// The remaining count fills {0} in the mission's format.
		inProgressCount.text = string.Format(format, remain);
		inProgressCount.Commit();
	}

	private void UpdateDungeonLimitText()
	{
		var stageId = this.model.reId;
		var mmm = MasterManager.Instance.GetDungeon(stageId, false);
		// A dungeon missing from the master data is shown as expired.
		if (mmm == null) {
			UnityUtility.SetText(this.inProgressCount, StringUtility.Menu.Etc.Mission.Expired);
			return;
		}

		// The string endAt is checked for emptiness, which means no deadline and hides the text;
		// the parsed EndAt is what gets compared with the current time.
		if (string.IsNullOrEmpty(mmm.endAt)) {
			UnityUtility.Deactive(this.inProgressObj);
			return;
		}

		var now = WWWManager.Instance.Now;
		var endAt = mmm.EndAt;

		if (endAt < now) {
			UnityUtility.SetText(this.inProgressCount, StringUtility.Menu.Etc.Mission.Expired);
			return;
		}
		else {
			UnityUtility.SetText(this.inProgressCount, GameUtility.GetLimitTimeString(now, endAt, StringUtility.MISSION_LIMIT));
		}
	}

	// ---------------------------------------------------

	private void RecievedCellLongMessage(GameObject obj)
	{
		// The bonus slot is checked first, so at most one unit-detail callback fires per long
		// press.
		if (this.CheckBonusItemLongTouch())
			return;
		if (this.CheckExplainUnitLongTouch())
			return;
	}

	private void RecievedCellMessage(GameObject obj)
	{
		// Taps count only while the receive button is shown, which Setup does only for Achieved,
		// and only when the row is not disabled.
		if (this.buttonObj == null || !this.buttonObj.activeSelf || this.disable)
			return;

		var check = this.buttonObj.GetComponentInChildren<UIScrollCellChildController>();
		if (check == null)
			return;

		// The confirm sound plays only when a callback is present, and it plays before the
		// callback runs.
		if (check.IsSelect()) {
			if (this.whenButtonPressed != null) {
				SoundManager.Instance.PlayOK();
				this.whenButtonPressed(this.gameObject);
			}
		}
	}

	private bool CheckBonusItemLongTouch()
	{
		if (this.bonusItemObj == null || !this.bonusItemObj.activeSelf)
			return false;

		var check = this.bonusItemObj.GetComponentInChildren<UIScrollCellChildController>();
		if (check == null)
			return false;

		if (check.IsSelect()) {
			// Fires only when the bonus slot holds a unit reward.
			if (this.whenUnitDetail != null && this.unitModel != null) {
				this.whenUnitDetail(this.unitModel);
				return true;
			}
		}

		return false;
	}
	private bool CheckExplainUnitLongTouch()
	{
		if (this.explainUnitCellObj == null || !this.explainUnitCellObj.activeSelf)
			return false;

		// Looks among the children of the explanation's unit cell, which exists only for the keys
		// in NeedExplainUnit.
		var check = this.explainUnitCell.GetComponentInChildren<UIScrollCellChildController>();
		if (check == null)
			return false;

		if (check.IsSelect()) {
			if (this.whenUnitDetail != null && this.explainUnitModel != null) {
				this.whenUnitDetail(this.explainUnitModel);
				return true;
			}
		}

		return false;
	}

	private bool NeedExplainIcon(MissionMasterModel model)
	{
		if (model == null)
			return false;
		// The eight attribute- and type-clear keys; SetupExplainIcon handles exactly these.
		return model.cid == GameUtility.MissionCtrlKey.NormalDungeonAttrClear
			|| model.cid == GameUtility.MissionCtrlKey.NormalDungeonTypeClear
			|| model.cid == GameUtility.MissionCtrlKey.TechnicalDungeonAttrClear
			|| model.cid == GameUtility.MissionCtrlKey.TechnicalDungeonTypeClear
			|| model.cid == GameUtility.MissionCtrlKey.EventAttrClear
			|| model.cid == GameUtility.MissionCtrlKey.EventNoAttrClear
			|| model.cid == GameUtility.MissionCtrlKey.EventTypeClear
			|| model.cid == GameUtility.MissionCtrlKey.EventNoTypeClear;
	}
	private void SetupExplainIcon(MissionMasterModel model)
	{
		if (model == null)
			return;

		// A prm1 of 10 or more moves the icon 17 further left. For example, EventAttrClear with
		// prm1 12 ends at -119 - 17 = -136.
		var offset = model.prm1 >= 10 ? -17f : 0;

		if (model.cid == GameUtility.MissionCtrlKey.EventAttrClear
			|| model.cid == GameUtility.MissionCtrlKey.EventNoAttrClear
			|| model.cid == GameUtility.MissionCtrlKey.NormalDungeonAttrClear
			|| model.cid == GameUtility.MissionCtrlKey.TechnicalDungeonAttrClear
			) {
			// prm7 is read as an attribute here; the type branch below reads it as a unit type.
			CoreUnitModel.SetAttr(this.explainIcon, (GameUtility.Attr)model.prm7);
			var pos = this.explainIconObj.transform.localPosition;
			if (model.cid == GameUtility.MissionCtrlKey.EventAttrClear) {
				pos.x = -119f + offset;
			} else if (model.cid == GameUtility.MissionCtrlKey.EventNoAttrClear) {
				pos.x = -171f + offset;
			} else if (model.cid == GameUtility.MissionCtrlKey.NormalDungeonAttrClear
				|| model.cid == GameUtility.MissionCtrlKey.TechnicalDungeonAttrClear)
			{
				pos.x = -71f + offset;
			}
			this.explainIconObj.transform.localPosition = pos;

		} else if (model.cid == GameUtility.MissionCtrlKey.EventTypeClear
			|| model.cid == GameUtility.MissionCtrlKey.EventNoTypeClear
			|| model.cid == GameUtility.MissionCtrlKey.NormalDungeonTypeClear
			|| model.cid == GameUtility.MissionCtrlKey.TechnicalDungeonTypeClear
			) {
			// The type index is converted by subtracting 5 before the sprite name is looked up.
			var typeIndex = GameUtility.GetUnitTypeIndex((GameUtility.UnitType)model.prm7);
			explainIcon.SetSprite(SpriteNameHelper.GetMtypeById(typeIndex - 5)); // 属性 - 5 = タイプ
			var pos = this.explainIconObj.transform.localPosition;
			if (model.cid == GameUtility.MissionCtrlKey.EventTypeClear) {
				pos.x = -119f + offset;
			} else if (model.cid == GameUtility.MissionCtrlKey.EventNoTypeClear) {
				pos.x = -171f + offset;
			} else if (model.cid == GameUtility.MissionCtrlKey.NormalDungeonTypeClear
				|| model.cid == GameUtility.MissionCtrlKey.TechnicalDungeonTypeClear)
			{
				pos.x = -71f + offset;
			}
			this.explainIconObj.transform.localPosition = pos;
		}
	}

	/// <summary>
	/// Only these three keys show a unit cell next to the explanation.
	/// </summary>
	private bool NeedExplainUnit(MissionMasterModel model)
	{
		if (model == null)
			return false;
		return model.cid == GameUtility.MissionCtrlKey.EventUnitClear
			|| model.cid == GameUtility.MissionCtrlKey.EventNoUnitClear
			|| model.cid == GameUtility.MissionCtrlKey.EventLeaderClear;
	}

}
