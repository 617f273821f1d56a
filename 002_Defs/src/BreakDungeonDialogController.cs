/*
 * Builds the confirmation dialog for entering a dungeon floor. Setup stores the dungeon and floor
 * ids and one of two unit-selection callbacks, and looks up the floor's limitation. Start then
 * fills in the names, icon and caption, may insert a limited-condition panel, hides or keeps the
 * floor monster panel, may add an auto toggle button, and grows the window to fit the caption.
 * Every height change goes through AddElasticOffsetY: it keeps a running total, stretches the
 * background and window sprites, and pushes the top and bottom groups apart by half of each
 * change. Start reads what Setup stored, so Setup is expected to run first.
 */
using System;
using UnityEngine;

// ----------------------------------------------------------------------------

public class BreakDungeonDialogController : UIDialogViewController
{
	/// <summary>
	/// Height added when the limited-condition panel is inserted. Start also moves the monster
	/// panel and the auto anchor down by the same 32 units, written as a literal.
	/// </summary>
	protected const float LimitedConditionHeight = 32.0f;
	/// <summary>
	/// Height removed when the floor has no monsters. The auto anchor moves up by the same amount
	/// to close the gap.
	/// </summary>
	protected const float FloorMonstersHeight = 163.0f;
	/// <summary>
	/// Height added only when an auto toggle button was actually created.
	/// </summary>
	protected const float AutoButtonHeight = 72.0f;

	protected const float LimitOverNgExplainLabelDiffY = 30.0f;

	// サイズ可変に使用する
	[SerializeField]
	protected GameObject			bgSpriteObj = null;
	/// <summary>
	/// Cached in Awake from bgSpriteObj; SetElasticOffsetY changes its height directly.
	/// </summary>
	protected tk2dSlicedSprite	bgSprite = null;

	/// <summary>
	/// Moved up by half of each elastic height change, while bottomsRoot moves down by the other
	/// half.
	/// </summary>
	[SerializeField]
	protected GameObject	topsRoot = null;
	[SerializeField]
	protected GameObject	bottomsRoot = null;

	// ウィンドウあり用
	[SerializeField]
	protected GameObject		windowSpriteObj = null;
	/// <summary>
	/// Stretched together with bgSprite. Awake reads windowSpriteObj without a null check, so it
	/// must be assigned.
	/// </summary>
	protected tk2dSlicedSprite	windowSprite = null;

	// ダンジョン名
	[SerializeField] protected GameObject dungeonNameObject = null;
	[SerializeField] protected GameObject floorNameObject = null;

	// ダンジョンアイコン
	[SerializeField] protected GameObject DungeonIcon = null;

	// 特殊条件配置
	[SerializeField]
	protected GameObject conditionAnchor = null;
	[SerializeField]
	protected GameObject limitedConditionPrefab = null;		// Anchor に生成されるPrefab

	// 通常フィールドモンスター情報
	[SerializeField]
	protected GameObject floorMonstersObj = null;
	/// <summary>
	/// Assigned only when floorMonstersObj exists, and InitFloorMonsters uses it only in that case.
	/// </summary>
	protected FloorUnitController floorUnit;

	// オート設定
	[SerializeField] protected GameObject autoAnchor = null;

	[SerializeField]
	protected GameObject autoToggleButtonPrefab = null;		// Anchor に生成されるPrefab

	// 説明文
	[SerializeField] protected GameObject explainLabelObj = null;

	// ボタン類
	[SerializeField] protected GameObject noSpriteObj = null;
	[SerializeField] protected GameObject yesSpriteObj = null;
	protected tk2dBaseSprite yesSprite;

	// 残りのテキスト
	[Serializable]
	protected class TextLabel
	{
		// 出撃ユニット数
		[SerializeField]
		public UIShadowTextController	appearanceUnit;

		// 説明
		[SerializeField]
		public tk2dTextMesh		caption;

		// YesNoのラベル
		[SerializeField]
		public tk2dTextMesh		buttonYes;
		[SerializeField]
		public tk2dTextMesh		buttonNo;

		/// <summary>
		/// Default texts: the caption passed in, with plain Yes and No button labels.
		/// </summary>
		public void Setup(string text)
		{
			UnityUtility.SetText(appearanceUnit, StringUtility.Dialogs.BreakDungeonDialog.APPEARANCE_UNIT);
			UnityUtility.SetText(caption, text);
			UnityUtility.SetText(buttonYes, StringUtility.YES);
			UnityUtility.SetText(buttonNo, StringUtility.NO);
		}

		/// <summary>
		/// A Daily limitation picks the daily caption; any other type gets the period caption.
		/// </summary>
		public void SetupLimited(Defs.FloorLimitationType limitationType)
		{
			UnityUtility.SetText(appearanceUnit, StringUtility.Dialogs.BreakDungeonDialog.APPEARANCE_UNIT);
			UnityUtility.SetText(caption, limitationType == Defs.FloorLimitationType.Daily ? StringUtility.Dialogs.BreakDungeonDialog.LimitedDailyCaption : StringUtility.Dialogs.BreakDungeonDialog.LimitedPeriodCaption);
			UnityUtility.SetText(buttonYes, StringUtility.YES);
			UnityUtility.SetText(buttonNo, StringUtility.NO);
		}

		/// <summary>
		/// NG variant: relabels the buttons to unit edit and back, with a caller-supplied
		/// unit-count text.
		/// </summary>
		public void SetupNg(string text, string appearanceUnitText)
		{
			UnityUtility.SetText(caption, text);
			UnityUtility.SetText(appearanceUnit, appearanceUnitText);
			UnityUtility.SetText(buttonYes, StringUtility.UNIT_EDIT);
			UnityUtility.SetText(buttonNo, StringUtility.BACK);
		}

		public void SetupNg(string text)
		{
			SetupNg(text, StringUtility.Dialogs.BreakDungeonDialog.APPEARANCE_UNIT);
		}

		/// <summary>
		/// Leaves buttonYes unchanged, because SetupLimitOverButton hides the yes button in this
		/// case.
		/// </summary>
		public void SetupLimitedNg(Defs.FloorLimitationType limitationType)
		{
			UnityUtility.SetText(appearanceUnit, StringUtility.Dialogs.BreakDungeonDialog.APPEARANCE_UNIT);
			UnityUtility.SetText(caption, limitationType == Defs.FloorLimitationType.Daily ? StringUtility.Dialogs.BreakDungeonDialog.LimitedNgDaily : StringUtility.Dialogs.BreakDungeonDialog.LimitedNgPeriod);
			UnityUtility.SetText(buttonNo, StringUtility.BACK);
		}
	}
	[SerializeField]
	protected TextLabel		textLabel = null;

	/// <summary>
	/// Both ids are set by Setup and read by CommonInit, InitFloorMonsters and the
	/// limited-condition setup.
	/// </summary>
	protected int					dungeonId;
	protected int					floorId;

	/// <summary>
	/// Null means the floor has no limitation, which is how IsLimited decides.
	/// </summary>
	protected FloorLimitation		floorLimitation;

	/// <summary>
	/// Total height added so far. SetElasticOffsetY applies only the difference from this value, so
	/// repeated calls never add the same height twice.
	/// </summary>
	protected float	elasticOffsetY = 0.0f;

	protected bool IsLimited {
		get {
			return (this.floorLimitation != null);
		}
	}

	// ダンジョンマスター関連
	protected	DungeonMasterModel	dungeonModel;
	protected	FloorMasterModel	floorModel;

	/// <summary>
	/// The public Setup overloads each set exactly one of these two callbacks and pass null for the
	/// other.
	/// </summary>
	protected System.Action<UnitMasterModel> whenUnitMasterSelected;
	protected System.Action<UnitModel>		 whenUnitSelected;

	protected AutoToggleButtonController autoToggleButton = null;

	protected LimitedConditionController limitedCondition = null;

	/// <summary>
	/// When true, AddExplainOffsetY returns 0 and leaves the layout unchanged.
	/// </summary>
	protected bool skipAddExplainOffsetY = false;

	protected tk2dTextMesh	dungeonName = null;
	protected tk2dTextMesh	floorName = null;

	/// <summary>
	/// Start sets this when the floor limit is exceeded, before InitAutoButton reads it.
	/// </summary>
	protected bool			disableAutoButton = false;	// オートボタンを非表示にする

	/// <summary>
	/// Takes a master-model callback and passes null for the UnitModel callback.
	/// </summary>
	public virtual void Setup(int _dungId, int _floorId, System.Action<UnitMasterModel> _whenUnitSelected) {
		Setup(_dungId, _floorId, null, _whenUnitSelected);
	}

	public virtual void Setup(int _dungId, int _floorId, System.Action<UnitModel> _whenUnitSelected) {
		Setup(_dungId, _floorId, _whenUnitSelected, null);
	}

	/// <summary>
	/// Only records state. No UI is built until Start runs.
	/// </summary>
	protected void Setup(int _dungId, int _floorId, System.Action<UnitModel> _whenUnitSelected, System.Action<UnitMasterModel> _whenUnitMasterSelected)
	{
		this.dungeonId			= _dungId;
		this.floorId			= _floorId;

		this.whenUnitSelected	= _whenUnitSelected;
		this.whenUnitMasterSelected = _whenUnitMasterSelected;

		floorLimitation = MasterManager.Instance.GetFloorLimitation(floorId);
	}



	/// <summary>
	/// Null until CommonInit adds the animator. OnEnable and OnDisable resume and stop it from then
	/// on.
	/// </summary>
	private tk2dSpriteAnimator mDungeonIcon = null;

	void OnDisable()
	{
		if (mDungeonIcon != null)
		{
			mDungeonIcon.Stop();
		}
	}

	void OnEnable()
	{
		if (mDungeonIcon != null)
		{
			mDungeonIcon.Play();
		}
	}

	/// <summary>
	/// Removes the ShowedView handler that Awake subscribed.
	/// </summary>
	void OnDestroy()
	{
		ShowedEvent -= ShowedView;
	}

	/// <summary>
	/// Calls GetComponent on the background, window and name objects without null checks. The
	/// monster and yes-button objects are optional.
	/// </summary>
	protected virtual void Awake()
	{
		bgSprite	= bgSpriteObj.GetComponent<tk2dSlicedSprite>();
		windowSprite = windowSpriteObj.GetComponent<tk2dSlicedSprite>();

		dungeonName = dungeonNameObject.GetComponent<tk2dTextMesh>();
		floorName = floorNameObject.GetComponent<tk2dTextMesh>();

		if (floorMonstersObj != null) {
			floorUnit = floorMonstersObj.GetComponent<FloorUnitController>();
		}

		if (yesSpriteObj != null) {
			yesSprite = yesSpriteObj.GetComponent<tk2dBaseSprite>();
		}

		ShowedEvent += ShowedView;
	}

	/// <summary>
	/// The order matters. CommonInit sets the default caption, the limitation branch may replace it
	/// and set disableAutoButton before InitAutoButton reads it, and AddExplainOffsetY runs last so
	/// it measures the final caption.
	/// </summary>
	protected override void Start()
	{
		base.Start();

		CommonInit();

		if (IsLimited) {
			CreateLimitedCondition();
			// Null when the prefab is missing or has no LimitedConditionController; the layout and
			// caption then stay unchanged.
			if (limitedCondition != null) {
				DungeonUtility.UI.SetupLimitedCondition(this.limitedCondition, this.floorId);

				// 表示位置を下にずらす.
				this.floorMonstersObj.transform.AddLocalPositionY(-32);
				if (this.autoAnchor != null) {
					this.autoAnchor.transform.AddLocalPositionY(-32);
				}
				AddElasticOffsetY(LimitedConditionHeight);

				// フロア制限超過していたらlimitation表示ではなくlimit over表示にする.
				if (DungeonUtility.IsFloorLimitOver(floorLimitation)) {
					// Over the limit: the yes button is hidden, the no button is centred, the NG
					// caption is shown and the auto button is suppressed.
					SetupLimitOverButton(floorLimitation.LimitationType);
					disableAutoButton = true;
				}
				else {
					textLabel.SetupLimited(floorLimitation.LimitationType);
				}
			}
		}

		// フィールドモンスター
		InitFloorMonsters();

		// オート機能
		InitAutoButton();

		// 必要に応じて説明欄を広げる.
		AddExplainOffsetY();
	}

	private void ShowedView(UIDialogViewController view)
	{
	}

	/// <summary>
	/// A long press on a unit cell opens details. The master-model callback is tried first, through
	/// UnitCellController.unitMasterModel. After that the UnitModel callback is tried, through
	/// UnitCellController and then UnitPropertyController. The first non-null model wins, and if
	/// nothing matches, nothing happens.
	/// </summary>
	private void RecievedCellLongMessage(GameObject obj)
	{
		if (whenUnitMasterSelected != null) {
			// ユニット詳細を開く
			var targetController = obj.GetComponent<UnitCellController>();
			if (targetController != null && targetController.unitMasterModel != null) {
				whenUnitMasterSelected(targetController.unitMasterModel);
				return;
			}
		}
		if (whenUnitSelected != null) {
			// ユニット詳細を開く
			var targetController = obj.GetComponent<UnitCellController>();
			if (targetController != null && targetController.unitModel != null) {
				whenUnitSelected(targetController.unitModel);
				return;
			}

			var targetController2 = obj.GetComponent<UnitPropertyController>();
			if (targetController2 != null && targetController2.UnitModel != null)
			{
				whenUnitSelected(targetController2.UnitModel);
				return;
			}
		}
	}

	/// <summary>
	///  オートボタンの作成
	/// </summary>
	void CreateAutoButton()
	{
		// Without a prefab, autoToggleButton stays null and InitAutoButton adds no height.
		if (autoToggleButtonPrefab != null)
		{
			// ユニットプレハブからオブジェクトを作成
			GameObject buttonObj = (GameObject)Instantiate(autoToggleButtonPrefab);

			// ユニット配置のアンカーを親に設定
			buttonObj.transform.parent = autoAnchor.transform;
			// Setting transform.parent keeps the world position, so the local position and scale
			// are reset to place the button exactly on the anchor.
			buttonObj.transform.localPosition = Vector3.zero;
			buttonObj.transform.localScale = Vector3.one;

			// レイヤーを再帰的に変更する
			GameUtility.ChangeLayersRecursively(buttonObj, this.gameObject.layer);	// NGUIのレイヤーがデフォルトレイヤーになっているので

			// ユニットオブジェクトの中からコントローラを取得
			this.autoToggleButton = buttonObj.GetComponent<AutoToggleButtonController>();
		}
	}

	/// <summary>
	/// With monsters, floorUnit displays them. Without any, the panel is hidden, the height shrinks
	/// by 163 and the auto anchor moves up 163.
	/// </summary>
	protected void InitFloorMonsters()
	{
		if (floorMonstersObj != null) {

			// These locals shadow the dungeonModel and floorModel fields that CommonInit already
			// filled.
			var dungeonModel = MasterManager.Instance.GetDungeon(dungeonId, false);
			var floorModel = dungeonModel.GetFloor(floorId);

			if (floorModel.HasMonster) {
				floorUnit.Setup(floorModel);
			}
			else {
				floorMonstersObj.SetActive(false);
				AddElasticOffsetY(-FloorMonstersHeight);

				// フィールドモンスター欄がなくなるので上につめる
				if (autoAnchor != null) {
					this.autoAnchor.transform.AddLocalPositionY(FloorMonstersHeight);
				}
			}
		}
	}

	protected void InitAutoButton()
	{
		// Set by Start when the floor limit is exceeded, so no button is created and no height is
		// added.
		if (disableAutoButton) {
			return;
		}

		if (BreakDungeonUtility.AutoPlayAvailable()) {
			CreateAutoButton();
			if (autoToggleButton != null) {

				autoToggleButton.Setup();	// オートボタンの設定
				AddElasticOffsetY(AutoButtonHeight);
			}
		}
	}

	// Elasticな要素細工
	protected void SetElasticOffsetY(float offsetY) {
		var addOffsetY = offsetY - elasticOffsetY;
		elasticOffsetY = offsetY;

		// 背景
		var dims = bgSprite.dimensions;
		dims.y += addOffsetY;
		bgSprite.dimensions = dims;

		// event背景
		var windowDims = windowSprite.dimensions;
		windowDims.y += addOffsetY;
		windowSprite.dimensions = windowDims;

		// ユニット情報
		var tVector = topsRoot.transform.localPosition;
		topsRoot.transform.localPosition = new Vector3(tVector.x, tVector.y + addOffsetY/2, tVector.z);

		// 各種操作ボタン
		var bVector = bottomsRoot.transform.localPosition;
		bottomsRoot.transform.localPosition = new Vector3(bVector.x, bVector.y - addOffsetY/2, bVector.z);
	}
	/// <summary>
	/// Relative form: the new total is the old total plus offsetY.
	/// </summary>
	protected void AddElasticOffsetY(float offsetY)
	{
		SetElasticOffsetY(elasticOffsetY + offsetY);
	}

	/// <summary>
	/// Fills in the dungeon name, and the floor name wrapped as "- name -". The icon animator is
	/// added only once, so a repeat call reuses it.
	/// </summary>
	protected void CommonInit()
	{
		// ダンジョンの名前
		dungeonModel = MasterManager.Instance.GetDungeon(dungeonId, false);
		this.dungeonName.text = this.dungeonModel.name;
		this.dungeonName.Commit();

		// 階層の名前
		floorModel = dungeonModel.GetFloor(floorId);
		this.floorName.text = string.Format("- {0} -", floorModel.name);
		this.floorName.Commit();

		if(DungeonIcon != null)
		{
			if(mDungeonIcon == null) mDungeonIcon = DungeonIcon.AddComponent<tk2dSpriteAnimator>();
			CommonFactory.Instance.SetStageIconAnimation(mDungeonIcon, dungeonModel.stageIconId, dungeonModel.IconName);
			mDungeonIcon.Play();
		}
		// Default caption; Start may replace it with a limited or NG caption right after this.
		textLabel.Setup(StringUtility.Dialogs.BreakDungeonDialog.CAPTION);
	}

	/// <summary>
	/// Works like CreateAutoButton: instantiate, parent to the anchor, reset the transform, copy
	/// the dialog's layer, then fetch the controller.
	/// </summary>
	void CreateLimitedCondition()
	{
		if (limitedConditionPrefab != null)
		{
			// 特殊条件のprefabからオブジェクトを作成
			GameObject statusObj = (GameObject)Instantiate(limitedConditionPrefab);

			// 特殊条件配置のアンカーを親に設定
			statusObj.transform.parent = conditionAnchor.transform;
			statusObj.transform.localPosition = Vector3.zero;
			statusObj.transform.localScale = Vector3.one;

			// レイヤーを再帰的に変更する
			GameUtility.ChangeLayersRecursively(statusObj, this.gameObject.layer);

			// 特殊条件のコントローラを取得
			this.limitedCondition = statusObj.GetComponent<LimitedConditionController>();
		}
	}

	/// <summary>
	/// Uses yesSpriteObj and noSpriteObj without null checks. X = 0 places the no button at its
	/// parent's centre.
	/// </summary>
	protected void SetupLimitOverButton(Defs.FloorLimitationType limitationType) {
		// yesボタンを抹消して、noボタンを中央に持ってくる
		yesSpriteObj.SetActive(false);
		noSpriteObj.transform.SetLocalPositionX(0.0f);

		// テキスト変更
		textLabel.SetupLimitedNg(limitationType);
	}

	/// <summary>
	/// Returns the height it added.
	/// </summary>
	protected float AddExplainOffsetY()
	{
		if (skipAddExplainOffsetY) {
			return 0;
		}
		// 説明欄
		var labelHeight = Mathf.Abs(textLabel.caption.GetCustomMeshDimensionsForString(textLabel.caption.text).y);
		// The minimum height for the caption area. Example: a 20-unit caption adds 45 and moves
		// the label up by 12.5, while a 60-unit caption adds 60 with no shift.
		var basicHeight = 45.0f;
		if (labelHeight < basicHeight) {
			// こっち側は上下対象の広がり方をしてないようなので手動でオフセットをかける必要がある.
			AddElasticOffsetY(basicHeight);
			explainLabelObj.transform.AddLocalPositionY((basicHeight - labelHeight) / 2);
			return basicHeight;
		}
		else {
			AddElasticOffsetY(labelHeight);
			return labelHeight;
		}
	}
}
