/*
 * Lets the player choose material units or jewels to feed into one base unit, previewing the
 * resulting level, coin cost and badge outcome before committing. Awake caches components and
 * Start sets up the list tabs; Initialize builds the base unit and the list on first use, and the
 * slide callbacks unlock scrolling. Cell taps go through RecievedCellMessage to OnSelected for
 * units, or to OnJewelSelected and then SetJewelSelectedCount for jewels. These handlers update
 * the shared selection state (selectedUnits, selectedCount, selectingJewelCounts, MaterialExp,
 * previewUnitModel) and recompute cost and badge flags through CheckBadge. ComposeMessage then
 * hands the selection to a badge-select view or a confirm dialog, and after the result
 * SelectUnitRemove, Refresh and Modify reset the screen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class UnitCompositionViewController : UnitDoCompositionViewController {
	private const string TAG = "UnitCompositionViewController";

	/// <summary>
	/// Groups the fixed caption labels so Start can fill them all from the menu strings with one
	/// Setup call.
	/// </summary>
	[System.Serializable]
	private class TextLabel {

		[SerializeField]
		public UIShadowTextController explainText;
		[SerializeField]
		public UIShadowTextController lackOfMoney;
		[SerializeField]
		public UIShadowTextController costNumTitleLabel;
		[SerializeField]
		public UIShadowTextController earnedExpTitleLabel;
		[SerializeField]
		public UIShadowTextController selectNumTitleLabel;

		public void Setup() {
			UnityUtility.SetText(explainText, StringUtility.Menu.Units.UnitCompositionView.EXPLAIN_TEXT);
			UnityUtility.SetText(lackOfMoney, StringUtility.Menu.Units.UnitCompositionView.LACK_OF_MONEY);
			UnityUtility.SetText(costNumTitleLabel, StringUtility.Menu.Units.UnitCompositionView.COST_NUM_TITLE_LABEL);
			UnityUtility.SetText(earnedExpTitleLabel, StringUtility.Menu.Units.UnitCompositionView.EARNED_EXP_TITLE_LABEL);
			UnityUtility.SetText(selectNumTitleLabel, StringUtility.Menu.Units.UnitCompositionView.SELECT_NUM_TITLE_LABEL);
		}
	}


	[SerializeField]
	private GameObject alphaAnimationObj;
	/// <summary>
	/// Drives the view's fade; Init hooks its OnUpdate so the base unit animation fades along with
	/// it.
	/// </summary>
	AlphaAnimationController alphaAnimation;

	[SerializeField]
	private GameObject baseUnitPropertyObj;
	UnitPropertyController baseUnitProperty = null;

	[SerializeField]
	private GameObject unitAnimRoot;

	[SerializeField]
	private GameObject levelLabelObj;
	UIShadowTextController levelLabel = null;

	[SerializeField]
	private GameObject previewExpGaugeObj;
	/// <summary>
	/// Shows how far the preview level has progressed; it stays hidden until something is selected
	/// and is never shown for a max-level base unit.
	/// </summary>
	MenuGaugeController previewExpGauge;

	[SerializeField]
	private GameObject buttonObj;
	tk2dUIButton button;

	[SerializeField]
	private GameObject lackOfMoneyObj;

	[SerializeField]
	private GameObject lackOfMoneyLabelObj;

	[SerializeField]
	private GameObject materialExpLabelObj;
	UIShadowTextController materialExpLabel;

	[SerializeField]
	private GameObject selectNumLabelObj;
	UIShadowTextController selectedNumLabel;

	[SerializeField]
	private GameObject costNumLabelObj;
	UIShadowTextController costNumLabel;

	[SerializeField]
	private GameObject sortButtonObj;
	tk2dUIButton sortButton = null;
	/// <summary>
	/// The sprite mirrors the saved sort type (set in Sort); the button itself is disabled while
	/// the jewel tab is active.
	/// </summary>
	tk2dSprite sortButtonSprite = null;

	[SerializeField]
	private GameObject listTabRoot;
	CommonUnitListTabController listTab = null;

	UIScrollViewController mScrollController = null;
	UISlideAnimController mSlideAnimController = null;

	/// <summary>
	/// Set by Init; Initialize rebuilds everything only on first use or when a positive argument is
	/// passed, otherwise the previous list and selection are kept.
	/// </summary>
	bool initialized = false;
	/// <summary>
	/// Comes from MenuManager; -1 is logged as an error and replaced by 0.
	/// </summary>
	int baseUid = 0;
	UnitModel baseUnitModel = null;
	/// <summary>
	/// Receives every material exp change through AddExp so the gauge and label show the level
	/// after composition; Refresh rebuilds it from the base unit.
	/// </summary>
	UnitModel previewUnitModel = null;
	/// <summary>
	/// Cells currently checked, in selection order; CheckBadge, SelectedUnitModels, ComposeByJewels
	/// and SelectUnitRemove all read from it.
	/// </summary>
	List<CommonUnitCellController> selectedUnits = new List<CommonUnitCellController>();
	/// <summary>
	/// Jewel id to the count chosen in a jewel dialog. CheckBadge and
	/// CommonUnitCellControllerToSelectiongJewelModel index it directly, so each selected jewel
	/// must have an entry, which SetJewelSelectedCount always writes.
	/// </summary>
	Dictionary<int, int> selectingJewelCounts = new Dictionary<int, int>(UnityUtility.IntComparer);
	/// <summary>
	/// Number of checked cells; RecievedCellMessage refuses new selections once it reaches 10.
	/// </summary>
	int selectedCount = 0;
	int materialExp = 0;
	UnitDetailViewDelegate unitDetailView = null;

	UnitFactory unitFactory = null;
	GameObject unitAnim;
	/// <summary>
	/// Active list tab; the Jewel tab switches the list source, the sorter and the compose path.
	/// </summary>
	SortUtility.FilterTab filterTab;
	/// <summary>
	/// Set when CheckBadge reports overflow while the cost is affordable; it makes composing open
	/// the badge-select view instead of the confirm dialog.
	/// </summary>
	bool nextBadgeEditView = false;
	[SerializeField]
	private GameObject resultPrefab;
	[SerializeField]
	private TextLabel textLabel;
	const SortUtility.SortPlace sortPlace = SortUtility.SortPlace.SelectCompositMaterials;
	[SerializeField]
	private GameObject unitBadgeViewPrefab;
	/// <summary>
	/// Exp the base unit still needs to reach its max level; 0 disables exp jewels in
	/// UpdateJewelCell and OnJewelSelected.
	/// </summary>
	int expToLvMax = 0;
	/// <summary>
	/// Bit flags combined by CheckBadge; for example slot-open plus overflow gives 2 | 4 = 6, and
	/// SetButtonSprite tests slot-open first.
	/// </summary>
	static readonly int BADGE_STATUS_HAS_NEW = 1;
	static readonly int BADGE_STATUS_HAS_SLOT_OPEN = 2;
	static readonly int BADGE_STATUS_OVER_FLOW = 4;
	/// <summary>
	/// Badges the base unit would hold after composition, rebuilt on each CheckBadge call; its size
	/// is checked against OwnableSoulNumMax and it is passed to the confirm dialogs.
	/// </summary>
	List<BadgeModel> compositionBadges = new List<BadgeModel>();
	/// <summary>
	/// Copies of the base unit's badges keyed by id, with the levels of matching material badges
	/// added in CheckBadge.
	/// </summary>
	Dictionary<int, BadgeModel> baseBadges = new Dictionary<int, BadgeModel>(UnityUtility.IntComparer);

	private const int INVALID_SLOT = -1;
	private const int LEADER_SLOT = 0;
	private const float SpriteAppearProductionTime = 0.1f;
	private const float SpriteDisappearProductionTime = 0.1f;

	public bool ButtonEnable {
		get	{ return !button.Disable; }
		set	{ button.Disable = !value; }
	}

	public bool LackOfMoney {
		set	{ lackOfMoneyObj.SetActive(value); }
	}

	/// <summary>
	/// Read fresh from MenuManager on every access, so a change made in the sort dialog is picked
	/// up by the next Sort.
	/// </summary>
	private SortUtility.SortType sortType {
		get	{
			SortModel sort = MenuManager.Instance.GetSort(sortPlace);
			return sort.SortType;
		}
	}

	/// <summary>
	/// The jewel tab always uses the fixed jewel sorter and ignores the user's composition sort
	/// settings.
	/// </summary>
	private IComparer<UIScrollCellModel> Sorter {
		get	{ return IsJewel ? SortUtility.jewelSorter : MenuManager.Instance.GetCompositionMaterialSorter(); }
	}

	private bool IsJewel {
		get {
			return filterTab == SortUtility.FilterTab.Jewel;
			}
	}

	/// <summary>
	/// Back navigation goes to the unit detail view whatever goToTop is.
	/// </summary>
	public override bool BackMessage(bool goToTop = false) {
		return unitDetailView.BackMessage();
	}

	/// <summary>
	/// Caches the components of the serialized objects; each object must carry the expected
	/// component, or later member access on the cached field fails.
	/// </summary>
	protected override void Awake() {
		base.Awake();
		mScrollController = GetComponentInChildren<UIScrollViewController>();
		mSlideAnimController = GetComponent<UISlideAnimController>();
		baseUnitProperty = baseUnitPropertyObj.GetComponent<UnitPropertyController>();
		levelLabel = levelLabelObj.GetComponent<UIShadowTextController>();
		previewExpGauge = previewExpGaugeObj.GetComponent<MenuGaugeController>();
		materialExpLabel = materialExpLabelObj.GetComponent<UIShadowTextController>();
		selectedNumLabel = selectNumLabelObj.GetComponent<UIShadowTextController>();
		costNumLabel = costNumLabelObj.GetComponent<UIShadowTextController>();
		button = buttonObj.GetComponent<tk2dUIButton>();
		sortButton = sortButtonObj.GetComponent<tk2dUIButton>();
		sortButtonSprite = sortButtonObj.GetComponent<tk2dSprite>();

		unitDetailView = new UnitDetailViewDelegate(gameObject.transform);
		listTab = MenuFactory.Instance.CreateCommonUnitListTab(listTabRoot.transform);
		alphaAnimation = alphaAnimationObj.GetComponent<AlphaAnimationController>();
		unitFactory = UnitFactory.Instance;
	}

	/// <summary>
	/// Runs after Awake, so listTab exists here; tab selection is wired before any input can
	/// arrive.
	/// </summary>
	protected override void Start() {
		base.Start();
		listTab.SetupTab(SortUtility.FilterTabSetJewel);
		listTab.OnTabSelected += OnTabSelected;
		textLabel.Setup();
	}

	// 初期化
	protected override void Initialize(int arg, bool animated) {
		base.Initialize(arg, animated);

		// A positive arg forces a full rebuild, for example after returning with a different base
		// unit selected.
		if (0 < arg || !initialized) {
			Init();
			baseUnitProperty.UpdateParam(baseUnitModel);
		}
		// Scrolling stays locked during the slide-in, and showedCallback unlocks it.
		mScrollController.OnLock();
		// Blinking of decked marks is paused for the animation and turned back on in
		// showedCallback.
		DeckedBlinker.Disabled = true;
		alphaAnimation.StartAppear(null);
		mSlideAnimController.Show(animated, showedCallback);
	}

	// 終了
	protected override void Finish(bool animated) {
		// Mirrors Initialize: it closes the detail view and stops and locks the scroll before
		// fading out; hidedCallBack unlocks it when the hide ends.
		base.Finish(animated);
		unitDetailView.Close();
		mScrollController.Stop();
		mScrollController.OnLock();
		alphaAnimation.StartDisappear(null);
		mSlideAnimController.Hide(animated, hidedCallBack);
	}

	/// <summary>
	/// CreateBase must run before CreateUnits, because CreateUnits filters by baseUid and the base
	/// unit's skill and attribute, and UpdateJewelCell reads expToLvMax, which CreateBase sets.
	/// </summary>
	private void Init() {
		initialized = true;

		CreateBase();
		CreateUnits();
		LackOfMoney = false;
		// Hides the panel at once so the Show call in Initialize starts from the hidden state.
		mSlideAnimController.Hide(false, null);
		// Forwards each fade value to the base unit animation if it has already been loaded; until
		// then the value is dropped.
		alphaAnimation.OnUpdate = (val) =>
		{
			if (unitAnim != null) {
				unitAnim.GetComponent<AnimationController>().SetAlpha(val);
			}
		};
		previewExpGaugeObj.SetActive(false);
		SetButtonSprite();
		button.Disable = true;
		selectedUnits.Clear();
		selectedCount = 0;
		SetCost(0);
		SetSelectedNum(0);
		MaterialExp = 0;
	}

	/// <summary>
	/// Restores full alpha, removes every cell and releases the base unit animation.
	/// </summary>
	void OnDestroy() {
		mSlideAnimController.SetAlpha(1f);
		DestroyUnits();
		unitFactory.DestroyUnitAnim(unitAnim);
		unitAnim = null;
	}

	private void UpdateBaseUnitInfo() {
		baseUnitProperty.UpdateParam(baseUnitModel);
		baseUnitProperty.UpdateBadges();
	}

	/// <summary>
	/// Repeats the preview display used after a selection change: if the preview level is above the
	/// base level the gauge is full and the label gets the "^02" prefix, otherwise the gauge shows
	/// the exp remainder ratio. A max-level base unit is left unchanged.
	/// </summary>
	private void UpdateBaseUnitLv() {
		if (baseUnitModel.IsMaxLv) {
			return;
		}
		if (baseUnitModel.Lv < previewUnitModel.Lv) {
			previewExpGauge.SetValue(1.0f);
			previewExpGauge.color = new Color32(253, 45, 11, 255);
			levelLabel.Text = string.Format("^02{0}", previewUnitModel.GetLevelString());
		}
		else {
			previewExpGauge.SetValue(previewUnitModel.GetExpRemainderRatio());
			previewExpGauge.color = new Color32(253, 45, 11, 255);
			levelLabel.Text = string.Format("{0}", previewUnitModel.GetLevelString());
		}
	}

	/// <summary>
	/// Loads the base unit and sets up its property panel. The preview model starts as a clone of
	/// the base unit and expToLvMax is taken from the base unit.
	/// </summary>
	private void CreateBase() {
		baseUid = MenuManager.Instance.compositionSelectedUserUnitId;
		if (baseUid == -1) {
			Debug.LogError("UserUnitId is not selected");
			baseUid = 0;
		}
		baseUnitModel = UserManager.Instance.User.GetUnit(baseUid);
		baseUnitProperty.SetupWithDetailBadge(baseUnitModel);
		UpdateBaseUnitInfo();
		previewUnitModel = UnitModel.Clone(baseUnitModel);
		expToLvMax = baseUnitModel.GetExpToLvMax();
	}

	/// <summary>
	/// Fills the list from the current tab. Jewels of type Evolution or Awaken are never listed,
	/// and Skill jewels only when the base unit has a skill with the same attribute. Units exclude
	/// the base unit itself and must pass the tab filter if there is one. A null source list
	/// returns before Sort, leaving the list empty.
	/// </summary>
	private void CreateUnits() {
		mScrollController.Initialize(true);
		if (IsJewel) {
			List<JewelModel> jewels = UserManager.Instance.Jewels;
			if (jewels == null) return;
			for (int i = 0; i < jewels.Count; i++) {
				JewelModel jewel = jewels[i];
				if (jewel.JewelType == JewelType.Evolution || jewel.JewelType == JewelType.Awaken) continue;
				if (jewel.JewelType == JewelType.Skill) {
					if (!baseUnitModel.HasSkill()) continue;
					if (baseUnitModel.Attr != jewel.Attr) continue;
				}
				UnitCompositionCellModel model = CreateJewel(jewel);
                mScrollController.AddCell(model);
            }
		} else {
			List<UnitModel> units = UserManager.Instance.Units;
			if (units == null) return;
			var filter = SortUtility.GetUnitListTabFilter(filterTab);
			for (int i = 0; i < units.Count; i++) {
				UnitModel unit = units[i];
				if (unit.Uid == baseUid) continue;
				if (filter != null) {
					if (!filter(unit)) continue;
				}
				UnitCompositionCellModel model = CreateUnit(unit);
				mScrollController.AddCell(model);
			}
		}
		Sort();
	}

	private UnitCompositionCellModel CreateUnit(UnitModel model) {
		UnitCompositionCellModel cell = new UnitCompositionCellModel();
		cell.Setup(model, gameObject.transform, gameObject, sortPlace);
		return cell;
	}

	/// <summary>
	/// The jewel cell's enabled state depends on the base unit, so UpdateJewelCell runs right after
	/// setup.
	/// </summary>
	private UnitCompositionCellModel CreateJewel(JewelModel model) {
		UnitCompositionCellModel cell = new UnitCompositionCellModel();
		cell.SetupJewel(model, gameObject.transform, gameObject);
		UpdateJewelCell(cell);
		return cell;
	}

	/// <summary>
	/// Marks a jewel cell unusable for the current base unit. The method only sets Disabled to
	/// true; SelectUnitRemove is one place that sets it back to false.
	/// </summary>
	private void UpdateJewelCell(UnitCompositionCellModel cell) {
		if (!cell.IsJewel) return;
		JewelModel jewel = cell.JewelModel;
		switch (jewel.JewelType) {
		case JewelType.Exp:
			if (expToLvMax == 0) {
				cell.Disabled = true;
			}
			break;
		case JewelType.SubAttr:
			GameUtility.Attr subAttr = jewel.Attr;
			int exp = baseUnitModel.GetSubAttrExp(subAttr);
			int lv = MenuUtility.GetSubAttrLevel(exp);
			// A computed sub-attribute level of exactly 3 disables the cell.
			if (lv == 3) {
				cell.Disabled = true;
			}
			break;
		case JewelType.Skill:
			if (!baseUnitModel.HasSkill()) {
				cell.Disabled = true;
			} else if (baseUnitModel.IsSLvMax) {
				cell.Disabled = true;
			} else {
				// The master unit looked up by the jewel's id supplies the attribute compared with
				// the base unit's.
				UnitMasterModel unitMaster = MasterManager.Instance.GetUnit(jewel.id);
				if (baseUnitModel.Attr != unitMaster.attr) {
					cell.Disabled = true;
				}
			}
			break;
		case JewelType.SoulSlotOpen:
			if (!baseUnitModel.IsSlotExpandable()) {
				cell.Disabled = true;
			}
			break;
		// A badge jewel is disabled only when the base unit already has that badge at max level; a
		// badge the base unit lacks stays enabled.
		case JewelType.Badge:
			int badgeId = jewel.id;
			for (int i = 0; i < baseUnitModel.Badges.Count; i++) {
				BadgeModel badge = baseUnitModel.Badges[i];
				if (badge.id == badgeId) {
					if (badge.IsMaxLv) {
						cell.Disabled = true;
					}
					break;
				}
			}
			break;
		}
	}

	private void DestroyUnits() {
		foreach (UIScrollCellModel model in mScrollController.ModelArray) {
			DestroyUnit(model);
		}
	}

	private void DestroyUnit(UIScrollCellModel model) {
		model.Remove();
	}

	/// <summary>
	/// Once the slide-in ends, input is unlocked and loading of the base unit's asset bundle
	/// starts; OnCreateUnitAnim builds the animation when loading finishes.
	/// </summary>
	void showedCallback() {
		mScrollController.OffLock();
		FinishShowAnimation();
		DeckedBlinker.Disabled = false;
		AssetHelper.LoadUnitAssetBundle(baseUnitModel.Id, OnCreateUnitAnim);
	}

	void hidedCallBack() {
		mScrollController.OffLock();
		FinishHideAnimation();
	}

	#region 共通処理
	/// <summary>
	/// Scroll message handlers ignore input while an animation runs or the detail view is open.
	/// </summary>
	void TopMessage(GameObject obj) {
		if (IsAnimation()) return;

		if (unitDetailView.isOpen) return;

		mScrollController.Top(false, true);
	}

	void BottomMessage(GameObject obj) {
		if (IsAnimation() || unitDetailView.isOpen) return;

		mScrollController.Bottom(false, true);
	}

	void TopPageMessage(GameObject obj) {
		if (IsAnimation() || unitDetailView.isOpen) return;

		mScrollController.Top(true, true);
	}

	void BottomPageMessage(GameObject obj) {
		if (IsAnimation() || unitDetailView.isOpen) return;

		mScrollController.Bottom(true, true);
	}

	/// <summary>
	/// Routes a cell tap. On the jewel tab, only a new selection past 10 is refused; checked jewels
	/// pass through so their count can be edited. On the unit tab, decked, exploring or favorite
	/// units are always refused with a shake. For example, with 10 selected, tapping a checked unit
	/// deselects it and the count drops to 9.
	/// </summary>
	void RecievedCellMessage(GameObject obj) {
		if (IsAnimation() || unitDetailView.isOpen) return;

		CommonUnitCellController ctrl = obj.GetComponent<CommonUnitCellController>();
		if (ctrl != null)
		{
			if (IsJewel) {
				if (!ctrl.Checked && 10 <= selectedCount) {
					var shaker = obj.GetComponent<ShakeController>();
					if (shaker != null) {
						shaker.Shake();
					}
					return;
				}
				OnJewelSelected(ctrl);
			}
			else {
				bool favorite = MenuManager.Instance.FavoriteUnitContains(ctrl.unitModel.Uid);
				bool selected = !ctrl.Checked;
				if (ctrl.DeckedMark || ctrl.ExploreMark || favorite || (selected && 10 <= selectedCount)) {
					var shaker = obj.GetComponent<ShakeController>();
					if (shaker != null) {
						shaker.Shake();
					}
					return;
				}
				OnSelected(ctrl, selected);
			}
		}
	}

	/// <summary>
	/// Toggles one material unit and updates every derived value: count, material exp, preview
	/// level, cost, badge flags and button state.
	/// </summary>
	void OnSelected(CommonUnitCellController ctrl, bool selected) {
		// このユニットをチェック/非選択
		ctrl.Checked = selected;
		// A selected cell stays disabled so it reads as taken; otherwise the flag reflects
		// favorite, decked or exploring status, skill mismatch and the sort filter.
		ctrl.Disabled = selected ||
						ctrl.Favorite ||
						ctrl.DeckedMark ||
						ctrl.ExploreMark ||
						IsSkillMismatching(ctrl.unitModel, baseUnitModel) ||
						!SortUtility.IsFiltered(ctrl.unitModel, sortPlace);

		int sign = selected ? 1 : -1;
		selectedCount += sign;
		SetSelectedNum(selectedCount);

		// 経験値補正
		int expDiff = sign * ctrl.unitModel.GetMaterialExp(baseUnitModel.Id);
		MaterialExp += expDiff;
		previewUnitModel.AddExp(expDiff);

		// At max level the gauge and label are left as they are.
		if (baseUnitModel.IsMaxLv) {
		}
		else if (baseUnitModel.Lv < previewUnitModel.Lv) {
			previewExpGauge.SetValue(1.0f);
			previewExpGauge.color = new Color32(253, 45, 11, 255);
			levelLabel.Text = string.Format("^02{0}", previewUnitModel.GetLevelString());
		}
		else {
			previewExpGauge.SetValue(previewUnitModel.GetExpRemainderRatio());
			previewExpGauge.color = new Color32(253, 45, 11, 255);
			levelLabel.Text = string.Format("{0}", previewUnitModel.GetLevelString());
		}

		if (selected) {
			selectedUnits.Add(ctrl);
            SoundManager.Instance.PlayOK();
			// Selecting a unit that carries badges shows the tutorial images for 1051 if either
			// ext tutorial 1051 or 1052 is not yet cleared; a positive result marks only the
			// uncleared ones as cleared.
			if (0 < ctrl.unitModel.BadgeCount) {
				if (!TutorialManager.Instance.IsExtTutorialClear(1051) || !TutorialManager.Instance.IsExtTutorialClear(1052)) {
					DialogManager.Instance.ShowTutorialImages(
						TutorialManager.GetExtTutorialAssetIds(1051),
						false, GameUtility.DialogPosition.Middle,
						(result) => {
							if (result) {
								var setList = new List<int>();
								if (!TutorialManager.Instance.IsExtTutorialClear(1051)) {
									setList.Add(1051);
								}
								if (!TutorialManager.Instance.IsExtTutorialClear(1052)) {
									setList.Add(1052);
								}
								TutorialManager.Instance.SetExtTutorialClear(setList, null);
							}
						}
					);
				}
			}
		}
		else {
			selectedUnits.Remove(ctrl);
            SoundManager.Instance.PlayCancel();
        }
		// The base cost depends on base level and selection count; CheckBadge then adds the badge
		// cost through the ref parameter.
		int cost = CompositeCalculator.CalcCost(baseUnitModel.Lv, selectedCount);
		int badgeStatus = CheckBadge(ref cost);
		SetCost(cost);

		// No selection disables the button and hides the warning and gauge; too few coins disables
		// the button and shows the warning; otherwise the button sprite follows the badge flags.
		// nextBadgeEditView is only updated in the affordable branch.
		long userCoin = UserManager.Instance.User.Coin;
		if (selectedCount == 0) {
			SetButtonSprite();
			ButtonEnable = false;
			LackOfMoney = false;
			previewExpGaugeObj.SetActive(false);
		}
		else {
			if (userCoin < cost) {
				SetButtonSprite();
				ButtonEnable = false;
				LackOfMoney = true;
				if (!baseUnitModel.IsMaxLv) {
					previewExpGaugeObj.SetActive(true);
				}
			}
			else {
				nextBadgeEditView = (badgeStatus & BADGE_STATUS_OVER_FLOW) != 0;
				SetButtonSprite(badgeStatus);
				ButtonEnable = true;
				LackOfMoney = false;
				if (!baseUnitModel.IsMaxLv) {
					previewExpGaugeObj.SetActive(true);
				}
			}
		}
	}

	/// <summary>
	/// Each jewel type first checks whether it is usable, then opens a count dialog whose callbacks
	/// feed SetJewelSelectedCount. The cancel callbacks reset the count to 0; the skill dialog is
	/// given only a confirm callback.
	/// </summary>
	void OnJewelSelected(CommonUnitCellController ctrl) {
		// このユニットを選択
		JewelModel jewel = ctrl.JewelModel;
		switch (jewel.JewelType) {
		case JewelType.Exp:
			if (expToLvMax == 0) {
				ctrl.Shake();
				return;
			}
			// Once selected exp already covers what the base unit needs, only checked exp jewels
			// can be edited.
			if (expToLvMax <= MaterialExp && !ctrl.Checked) {
				ctrl.Shake();
				return;
			}
			SoundManager.Instance.PlayOK();
			// This separates the exp from this jewel's current count out of the total. For
			// example, with MaterialExp 500 and this jewel giving 200, 300 is passed as the
			// non-jewel exp.
			int currentMaterialExp = CompositeCalculator.CalcMaterialExp(baseUnitModel.Attr, jewel.Attr, ctrl.SelectedCount);
			int nonJewelMaterialExp = MaterialExp - currentMaterialExp;
			DialogManager.Instance.ShowJewelExpInputDialog(jewel, baseUnitModel, ctrl.SelectedCount, nonJewelMaterialExp,
				(cnt) => {
					SetJewelSelectedCount(ctrl, cnt);
				},
				() => {
					SetJewelSelectedCount(ctrl, 0);
				}
			);
			break;
		case JewelType.SubAttr:
			// A disabled cell can still be opened if it is already checked, so its count can be
			// changed or cleared.
			if (ctrl.Disabled && !ctrl.Checked) {
				ctrl.Shake();
				return;
			}
			SoundManager.Instance.PlayOK();
			DialogManager.Instance.ShowJewelAttrInputDialog(jewel, baseUnitModel, ctrl.SelectedCount,
				(cnt) => {
					SetJewelSelectedCount(ctrl, cnt);
				},
				() => {
					SetJewelSelectedCount(ctrl, 0);
				}
			);
			break;
		case JewelType.Skill:
			if (ctrl.Disabled && !ctrl.Checked) {
				ctrl.Shake();
				return;
			}
			SoundManager.Instance.PlayOK();
			DialogManager.Instance.ShowJewelSkillUpInputDialog(jewel, baseUnitModel, ctrl.SelectedCount,
				(cnt) => {
					SetJewelSelectedCount(ctrl, cnt);
				}
			);
			break;
		// Slot-open jewels toggle between 0 and 1 directly, without a dialog.
		case JewelType.SoulSlotOpen:
			if (!baseUnitModel.IsSlotExpandable()) {
				ctrl.Shake();
				return;
			}
			bool isSelecting = ctrl.Checked;
			if (isSelecting) {
				SoundManager.Instance.PlayCancel();
			}
			else {
				SoundManager.Instance.PlayOK();
			}
			int jewelSelectedCount = isSelecting ? 0 : 1;
			SetJewelSelectedCount(ctrl, jewelSelectedCount);
			break;
		case JewelType.Badge:
			// Stays null when the base unit lacks this badge, and the dialog receives that null.
			BadgeModel badgeToUpgrade = null;
			int badgeId = ctrl.JewelModel.id;
			for (int i = 0; i < baseUnitModel.Badges.Count; i++) {
				BadgeModel badge = baseUnitModel.Badges[i];
				if (badge.id == badgeId) {
					if (badge.IsMaxLv) {
						ctrl.Shake();
						return;
					}
					badgeToUpgrade = badge;
					break;
				}
			}
			SoundManager.Instance.PlayOK();
			DialogManager.Instance.ShowJewelBadgeInputDialog(jewel, badgeToUpgrade, ctrl.SelectedCount,
				(cnt) => {
					SetJewelSelectedCount(ctrl, cnt);
				},
				() => {
					SetJewelSelectedCount(ctrl, 0);
				}
			);
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Applies a jewel count chosen in a dialog; the cell counts as checked whenever the count is
	/// nonzero.
	/// </summary>
	void SetJewelSelectedCount(CommonUnitCellController ctrl, int jewelSelectedCount) {
		bool oldChecked = ctrl.Checked;
		bool newChecked = jewelSelectedCount != 0;

		// With nothing selected, old per-jewel counts are dropped before the new one is written.
		if (selectedCount == 0) {
			selectingJewelCounts.Clear();
		}

		if (oldChecked != newChecked) {
			ctrl.Checked = newChecked;
			ctrl.Disabled = newChecked;
			int sign = newChecked ? 1 : -1;
			selectedCount += sign;
			SetSelectedNum(selectedCount);
		}
		// 経験値補正
		JewelModel jewel = ctrl.JewelModel;
		// Written even for 0, so later lookups by id in CheckBadge find an entry.
		selectingJewelCounts[jewel.id] = jewelSelectedCount;
		// The previous count is read before it is overwritten, because the exp change is derived
		// from both counts.
		int prevSelectedCount = ctrl.SelectedCount;
		ctrl.SelectedCount = jewelSelectedCount;
		if (jewel.JewelType == JewelType.Exp) {
			int prevExp = CompositeCalculator.CalcMaterialExp(baseUnitModel.Attr, jewel.Attr, prevSelectedCount);
			int selectedExp = CompositeCalculator.CalcMaterialExp(baseUnitModel.Attr, jewel.Attr, jewelSelectedCount);
			// For example, moving from 2 to 5 jewels adds CalcMaterialExp(5) minus
			// CalcMaterialExp(2); moving back to 0 subtracts all of it.
			int expDiff = selectedExp - prevExp;
			MaterialExp += expDiff;
			previewUnitModel.AddExp(expDiff);
			if (!baseUnitModel.IsMaxLv) {
				if (baseUnitModel.Lv < previewUnitModel.Lv) {
					previewExpGauge.SetValue(1.0f);
					previewExpGauge.color = new Color32(253, 45, 11, 255);
					levelLabel.Text = string.Format("^02{0}", previewUnitModel.GetLevelString());
				}
				else {
					previewExpGauge.SetValue(previewUnitModel.GetExpRemainderRatio());
					previewExpGauge.color = new Color32(253, 45, 11, 255);
					levelLabel.Text = string.Format("{0}", previewUnitModel.GetLevelString());
				}
			}
		}

		if (oldChecked != newChecked) {
			if (newChecked) {
				selectedUnits.Add(ctrl);
				if (jewel.JewelType == JewelType.Badge) {
					if (!TutorialManager.Instance.IsExtTutorialClear(1051) || !TutorialManager.Instance.IsExtTutorialClear(1052)) {
						DialogManager.Instance.ShowTutorialImages(
							TutorialManager.GetExtTutorialAssetIds(1051),
							false, GameUtility.DialogPosition.Middle,
							(result) => {
								if (result) {
									var setList = new List<int>();
									if (!TutorialManager.Instance.IsExtTutorialClear(1051)) {
										setList.Add(1051);
									}
									if (!TutorialManager.Instance.IsExtTutorialClear(1052)) {
										setList.Add(1052);
									}
									TutorialManager.Instance.SetExtTutorialClear(setList, null);
								}
							}
						);
					}
				}
			}
			else {
				selectedUnits.Remove(ctrl);
			}
		}

		int cost = CompositeCalculator.CalcCost(baseUnitModel.Lv, selectedCount);
		int badgeStatus = CheckBadge(ref cost);
		SetCost(cost);

		// Same button logic as OnSelected, except that the gauge appears only when jewel exp is
		// above 0, since most jewel types add none.
		long userCoin = UserManager.Instance.User.Coin;
		if (selectedCount == 0) {
			SetButtonSprite();
			ButtonEnable = false;
			LackOfMoney = false;
			previewExpGaugeObj.SetActive(false);
		}
		else {
			if (userCoin < cost) {
				SetButtonSprite();
				ButtonEnable = false;
				LackOfMoney = true;
				if (!baseUnitModel.IsMaxLv) {
					previewExpGaugeObj.SetActive(0 < MaterialExp);
				}
			}
			else {
				nextBadgeEditView = (badgeStatus & BADGE_STATUS_OVER_FLOW) != 0;
				SetButtonSprite(badgeStatus);
				ButtonEnable = true;
				LackOfMoney = false;
				if (!baseUnitModel.IsMaxLv) {
					previewExpGaugeObj.SetActive(0 < MaterialExp);
				}
			}
		}
	}

	/// <summary>
	/// Rebuilds baseBadges and compositionBadges from the base unit and the current selection, adds
	/// the badge cost to coin, and returns BADGE_STATUS flags. The badge cost is added only when
	/// something is selected and uses the base BadgeLv plus each material's badge level.
	/// </summary>
	int CheckBadge(ref int coin) {
		var baseSoulSlotIds = new HashSet<int>();
		var compositionSoulSlotIds = new HashSet<int>();
		int soulSlotOpenUnitCount = 0;

		baseBadges.Clear();
		compositionBadges.Clear();
		if (IsJewel) {
			var jewels = selectedUnits.Select(CommonUnitCellControllerToJewelModel);
			if (0 < jewels.Count()) {
				int badgelvSum = baseUnitModel.BadgeLv;
				foreach (JewelModel jewel in jewels) {
					if (jewel.JewelType == JewelType.Badge) {
						// Indexing the dictionary throws if a selected badge jewel has no entry;
						// SetJewelSelectedCount guarantees one.
						int validLv = selectingJewelCounts[jewel.id];
						badgelvSum += validLv;
					}
				}
				coin += CompositeCalculator.CalcBadgeCost(badgelvSum);
			}
			foreach (BadgeModel badge in baseUnitModel.Badges) {
				// Dictionary.Add requires the base unit's badge ids to be unique.
				baseBadges.Add(badge.id, badge.Copy());
				compositionBadges.Add(badge.Copy());
			}
			foreach (JewelModel jewel in jewels) {
				if (jewel.JewelType == JewelType.Badge) {
					baseSoulSlotIds.Add(jewel.id);

					// A material badge whose id matches an existing badge raises that badge's
					// level; otherwise it becomes an extra badge.
					BadgeModel cBadge = compositionBadges.Find(b => b.id == jewel.id);
					int validLv = selectingJewelCounts[jewel.id];
					if (cBadge != null) {
						cBadge.AddValidLv(validLv);
					}
					else {
						compositionBadges.Add(new BadgeModel(jewel.id, validLv, false));
					}
				}
			}
			for (int i = 0; i < baseUnitModel.Badges.Count; i++) {
				BadgeModel bBadge = baseUnitModel.Badges[i];
				foreach (JewelModel jewel in jewels) {
					if (jewel.JewelType == JewelType.Badge && jewel.id == bBadge.id) {
						// Only ids that match a badge already on the base unit are collected here.
						compositionSoulSlotIds.Add(jewel.id);
						int validLv = selectingJewelCounts[jewel.id];
						baseBadges[jewel.id].AddValidLv(validLv);
					}
				}
			}
			soulSlotOpenUnitCount = GetSoulSlotOpenJewelCount(jewels);
		}
		else {
			UnitModel[] units = SelectedUnitModels();
			if (0 < units.Length) {
				int badgelvSum = baseUnitModel.BadgeLv;
				foreach (UnitModel unit in units) {
					badgelvSum += unit.BadgeLv;
				}
				coin += CompositeCalculator.CalcBadgeCost(badgelvSum);
			}
			foreach (BadgeModel badge in baseUnitModel.Badges) {
				baseBadges.Add(badge.id, badge.Copy());
				compositionBadges.Add(badge.Copy());
			}
			foreach (UnitModel unit in units) {
				foreach (BadgeModel mBadge in unit.Badges) {
					baseSoulSlotIds.Add(mBadge.id);

					BadgeModel cBadge = compositionBadges.Find(b => b.id == mBadge.id);
					if (cBadge != null) {
						cBadge.AddValidLv(mBadge.lv);
					}
					else {
						compositionBadges.Add(mBadge.Copy());
					}
				}
			}
			for (int i = 0; i < baseUnitModel.Badges.Count; i++) {
				BadgeModel bBadge = baseUnitModel.Badges[i];
				foreach (UnitModel unit in units) {
					foreach (BadgeModel mBadge in unit.Badges) {
						if (mBadge.id == bBadge.id) {
							compositionSoulSlotIds.Add(mBadge.id);
							baseBadges[mBadge.id].AddValidLv(mBadge.lv);
						}
					}
				}
			}
			soulSlotOpenUnitCount = GetSoulSlotOpenUnitCount(units);
		}

		int status = soulSlotOpenUnitCount > 0 ? BADGE_STATUS_HAS_SLOT_OPEN : 0;
		foreach (int compSoulSlotId in compositionSoulSlotIds) {
			if (!baseSoulSlotIds.Contains(compSoulSlotId)) {
				status |= BADGE_STATUS_HAS_NEW;
				break;
			}
		}
		// For example, a base unit with badges A and B plus materials carrying B and C gives three
		// composition badges, so overflow is flagged when OwnableSoulNumMax is below 3.
		if (Defs.Badge.OwnableSoulNumMax < compositionBadges.Count) {
			status |= BADGE_STATUS_OVER_FLOW;
		}
		return status;
	}

	/// <summary>
	/// Long-press handler. Jewel cells stop scrolling and show the jewel detail; unit cells open
	/// the detail view; the base unit cell refreshes its info and preview level when the view
	/// closes.
	/// </summary>
	void RecievedCellLongMessage(GameObject obj) {
		if (IsAnimation() || unitDetailView.isOpen || DialogManager.Instance.IsShowDialog) return;

		CommonUnitCellController ctrl = obj.GetComponent<CommonUnitCellController>();
		if (ctrl != null)
		{
			if (ctrl.JewelModel != null) {
				mScrollController.AbortMoving();
				MenuUtility.ShowJewelDetailDialog(ctrl.JewelModel);
			}
			else {
				unitDetailView.Open(ctrl.unitModel, () =>
				{
					// Favorite status may change inside the detail view; a checked unit that
					// became a favorite is deselected through OnSelected, so totals and cost stay
					// consistent.
					bool favorite = MenuManager.Instance.FavoriteUnitContains(ctrl.unitModel.Uid);
					if (favorite && ctrl.Checked)
					{
						OnSelected(ctrl, false);
					}
					ctrl.Favorite = favorite;
					ctrl.Disabled = ctrl.Checked ||
									ctrl.Favorite ||
									ctrl.DeckedMark ||
									ctrl.ExploreMark ||
									IsSkillMismatching(ctrl.unitModel, baseUnitModel) ||
						!SortUtility.IsFiltered(ctrl.unitModel, sortPlace);

					SortModel sort = MenuManager.Instance.GetSort(sortPlace);
					GameUtility.SetUnitLabel(ctrl.Label, sort.SortTypes, ctrl.unitModel);
					// update badge
					ctrl.UpdateBadges();
					// 並び替え後、再配置
					if (sort.NeedsReSortOnModify()) {
						// need update
						Sort(false);
					}
				});
			}
		}
		else
		{
			UnitCellController baseCtrl = obj.GetComponent<UnitCellController>();
			if (baseCtrl != null) {
				unitDetailView.Open(baseCtrl.unitModel, () =>
				{
					UpdateBaseUnitInfo();
					UpdateBaseUnitLv();
				});
			}
		}
	}

	/// <summary>
	/// Keeps the order of selectedUnits.
	/// </summary>
	UnitModel[] SelectedUnitModels() {
		UnitModel[] models = new UnitModel[selectedUnits.Count];
		int i = 0;
		foreach (CommonUnitCellController ctrl in selectedUnits) {
			models[i++] = ctrl.unitModel;
		}
		return models;
	}

	int GetSoulSlotOpenUnitCount(UnitModel[] units) {
		int result = 0;
		for(int i=0; i<units.Length; i++) {
			if(units[i].IsMtype(GameUtility.UnitType.SoulSlotOpen)) {
				result++;
			}
		}
		return result;
	}

	int GetSoulSlotOpenJewelCount(IEnumerable<JewelModel> jewels) {
		return jewels.Count(jewel => jewel.JewelType == JewelType.SoulSlotOpen);
	}

	/// <summary>
	/// Composing is refused while the button is disabled, which covers no selection and too few
	/// coins.
	/// </summary>
	void ComposeMessage() {
		if (IsAnimation() || unitDetailView.isOpen) return;

		if (!ButtonEnable) return;
		if (IsJewel) {
			ComposeByJewels();
			return;
		}
		ComposeByUnits();
	}

	private void ComposeByUnits() {
		UnitModel[] mats = SelectedUnitModels();
		int soulSlotOpenCount = GetSoulSlotOpenUnitCount(mats);
		// Open slots are limited both by the master cap minus extended slots and by the free soul
		// slots (never below 0). For example, min(3 - 1, max(5 - 3 - 1, 0)) = 1.
		int openableSoulSlotNum = Mathf.Min(MasterManager.Instance.MaxOpenBadgeSlot - baseUnitModel.ExtSlot, Mathf.Max(Defs.Badge.MAX_SOUL_SLOT - baseUnitModel.BadgeSlot - baseUnitModel.EvoBadgeSlot, 0));
		// With more slot-open materials than can open, a yes/no dialog asks first; yes composes
		// with the openable count and no does nothing.
		if (soulSlotOpenCount > openableSoulSlotNum) {
			DialogManager.Instance.ShowYesNoDialog(
				StringUtility.UNIT_COMPOSITION_DIALOG_TITLE,
				openableSoulSlotNum > 0 ? StringUtility.UNIT_COMPOSITION_DIALOG_NOT_ENOUGH_SOUL_SLOT_TO_OPEN : StringUtility.UNIT_COMPOSITION_DIALOG_NO_SOUL_SLOT_TO_OPEN,
				StringUtility.UNIT_COMPOSITION_DIALOG_YES,
				StringUtility.NO,
				() => {
					DoCompose(mats, openableSoulSlotNum);
				}
			);
		}
		else {
			DoCompose(mats, soulSlotOpenCount);
		}
	}

	/// <summary>
	/// Sets materials and clears jewels so MenuManager holds only one source. On overflow, the
	/// badge-select view takes over with the slot-open count; otherwise the confirm dialog gets the
	/// compositionBadges from the last CheckBadge.
	/// </summary>
	private void DoCompose(UnitModel[] mats, int soulSlotOpenUnitCount) {
		MenuManager.Instance.CompositionSelectedMaterials = mats;
		MenuManager.Instance.CompositionSelectedJewels = null;

		if (nextBadgeEditView) {
			GameObject obj = Instantiate(unitBadgeViewPrefab);
			UnitBadgeSelectViewController ctrl = obj.GetComponent<UnitBadgeSelectViewController>();
			ctrl.SoulSlotOpenUnitCount = soulSlotOpenUnitCount;
			navigation.PushViewController(ctrl, Vector3.zero, true);
			return;
		}
		ShowDoDialog(baseUnitModel, mats, soulSlotOpenUnitCount, compositionBadges, () => {
			CreateResultView();
		});
	}

	/// <summary>
	/// After a composition, used unit cells are removed. Jewel cells are removed only when none of
	/// that jewel remain, otherwise they are reset. selectingJewelCounts is cleared later, by the
	/// next SetJewelSelectedCount.
	/// </summary>
	void SelectUnitRemove() {
		// 素材ユニットをリストから削除
		foreach (CommonUnitCellController ctrl in selectedUnits) {
			UIScrollCellController itemCell = ctrl.gameObject.GetComponent<UIScrollCellController>();
			if (itemCell != null)
			{
				if (IsJewel) {
					int count = UserManager.Instance.User.GetJewelCount(ctrl.JewelModel.id);
					if (count == 0) {
						mScrollController.Remove(itemCell.Model);
					} else {
						ctrl.SelectedCount = 0;
						ctrl.Checked = false;
						ctrl.Disabled = false;
					}
				} else {
					mScrollController.Remove(itemCell.Model);
				}
			}
		}
		selectedUnits.Clear();
		selectedCount = 0;
		mScrollController.Sort(Sorter);
	}
	
	/// <summary>
	/// Same flow as ComposeByUnits, but the jewels passed on carry the selected counts rather than
	/// the owned counts.
	/// </summary>
	void ComposeByJewels() {
		JewelModel[] jewels = selectedUnits.Select(CommonUnitCellControllerToSelectiongJewelModel).ToArray();
		int soulSlotOpenCount = GetSoulSlotOpenJewelCount(jewels);
		int openableSoulSlotNum = Mathf.Min(MasterManager.Instance.MaxOpenBadgeSlot - baseUnitModel.ExtSlot, Mathf.Max(Defs.Badge.MAX_SOUL_SLOT - baseUnitModel.BadgeSlot - baseUnitModel.EvoBadgeSlot, 0));
		if (soulSlotOpenCount > openableSoulSlotNum) {
			DialogManager.Instance.ShowYesNoDialog(
				StringUtility.UNIT_COMPOSITION_DIALOG_TITLE,
				openableSoulSlotNum > 0 ? StringUtility.UNIT_COMPOSITION_DIALOG_NOT_ENOUGH_SOUL_SLOT_TO_OPEN : StringUtility.UNIT_COMPOSITION_DIALOG_NO_SOUL_SLOT_TO_OPEN,
				StringUtility.UNIT_COMPOSITION_DIALOG_YES,
				StringUtility.NO,
				() => {
					DoComposeByJewels(jewels, openableSoulSlotNum);
				}
			);
		}
		else {
			DoComposeByJewels(jewels, soulSlotOpenCount);
		}
	}

	JewelModel CommonUnitCellControllerToJewelModel(CommonUnitCellController ctrl) {
		return ctrl.JewelModel;
	}

	/// <summary>
	/// Builds a new JewelModel with only id and cnt set, cnt being the chosen count from
	/// selectingJewelCounts.
	/// </summary>
	JewelModel CommonUnitCellControllerToSelectiongJewelModel(CommonUnitCellController ctrl) {
		int jewelId = ctrl.JewelModel.id;
		return new JewelModel {
			id = jewelId,
			cnt = selectingJewelCounts[jewelId],
		};
	}

	void DoComposeByJewels(IList<JewelModel> jewels, int soulSlotOpenUnitCount) {
		MenuManager.Instance.CompositionSelectedMaterials = null;
		MenuManager.Instance.CompositionSelectedJewels = jewels;

		if (nextBadgeEditView) {
			GameObject obj = Instantiate(unitBadgeViewPrefab);
			UnitBadgeSelectViewController ctrl = obj.GetComponent<UnitBadgeSelectViewController>();
			ctrl.SoulSlotOpenUnitCount = soulSlotOpenUnitCount;
			navigation.PushViewController(ctrl, Vector3.zero, true);
			return;
		}
		ShowDoByJewelsDialog(baseUnitModel, jewels, soulSlotOpenUnitCount, compositionBadges, () => {
			CreateResultView();
		});
	}

	/// <summary>
	/// Resets labels, button and preview to an empty selection and reloads the base unit's stats;
	/// callers clear selectedUnits and selectedCount. The animation is reloaded only when none
	/// exists.
	/// </summary>
	void Refresh() {
		SetButtonSprite();
		nextBadgeEditView = false;
		LackOfMoney = false;
		ButtonEnable = false;
		previewExpGaugeObj.SetActive(false);
		MaterialExp = 0;
		SetCost(0);
		SetSelectedNum(0);
		UpdateBaseUnitInfo();
		previewUnitModel = UnitModel.Clone(baseUnitModel);
		expToLvMax = baseUnitModel.GetExpToLvMax();
		if (unitAnim == null) {
			AssetHelper.LoadUnitAssetBundle(baseUnitModel.Id, OnCreateUnitAnim);
		}
	}

	void ChangeList() {
		mScrollController.Stop();
	}

	void ChangeListHideCallBack() {
	}

	void ChangeListShowCallBack() {
		mScrollController.OffLock();
	}

	/// <summary>
	/// Only a submitted sort re-sorts, and it scrolls back to the top.
	/// </summary>
	void SortMessage() {
		if (IsAnimation() || unitDetailView.isOpen) return;
		MenuManager.Instance.ShowSortDialog(sortPlace,
		() => {
			// 送信時はTopに。
			Sort();
		},
		null);
	}
	
	/// <summary>
	/// Updates the sort button sprite, sorts, reapplies the skill-mismatch filter to each
	/// composition cell, then refreshes each cell.
	/// </summary>
	void Sort(bool topAfterSort = true) {
		sortButtonSprite.spriteId = sortButtonSprite.GetSpriteIdByName(SortUtility.GetSortSpriteName(sortType));
		//ソート
		mScrollController.Sort(Sorter);
		foreach (UIScrollCellModel model in mScrollController.ModelArray) {
			var modelm = model as UnitCompositionCellModel;
			if (modelm != null) {
				// 強化フィルタ
				if (baseUnitModel != null) {
					modelm.OnSkillFilter(IsSkillMismatching(modelm.UnitModel, baseUnitModel));
				}
				modelm.OnModified();
			}
		}
		if (topAfterSort) {
			mScrollController.Top(false, false);
		}
	}

	/// <summary>
	/// True only when both units exist, skill sort is active for composition materials, the base
	/// unit has a positive Skill, and the skills differ; for example base 12 against material 7.
	/// </summary>
	bool IsSkillMismatching(UnitModel unit, UnitModel baseUnit)
	{
		if ((unit == null) || (baseUnit == null)) {
			return false;
		}

		if (!MenuManager.Instance.HasSort(SortUtility.SortType.Skill, SortUtility.SortPlace.SelectCompositMaterials) ||
		    (baseUnit.Skill <= 0)) {
			return false;
		}

		return baseUnit.Skill != unit.Skill;
	}

	void SetSelectedNum(int num) {
		// The denominator matches the 10-selection limit in RecievedCellMessage.
		selectedNumLabel.Text = string.Format("{0}/10", num);
	}

	/// <summary>
	/// The setter keeps the label in sync, so callers assign through this property rather than the
	/// field.
	/// </summary>
	int MaterialExp {
		get {
			return materialExp;
		}
		set {
			materialExp = value;
			materialExpLabel.Text = value.ToString();
		}
	}

	void SetCost(int cost) {
		costNumLabel.Text = UnityUtility.NumString(cost);
	}

	/// <summary>
	/// Ignores its argument and builds the base unit's animation only if none exists, flipping it
	/// when Dir is 1.
	/// </summary>
	void OnCreateUnitAnim(int id) {
		if (unitAnim != null) return;
		unitAnim = unitFactory.CreateUnitAnim(baseUnitModel.Id, true, unitAnimRoot, GameUtility.MENU_UNIT_ANIM_SCALE);
		if (unitAnim != null) {
			AnimationController anim = unitAnim.GetComponent<AnimationController>();
			anim.Flip = baseUnitModel.Dir == 1;
		}
	}
	
	#endregion
	
	/// <summary>
	/// Reapplies the jewel rules against the current base unit and refreshes each cell.
	/// </summary>
	void Modify() {
		foreach (UIScrollCellModel model in mScrollController.ModelArray) {
			var modelm = model as UnitCompositionCellModel;
			if (modelm != null) {
				UpdateJewelCell(modelm);
				modelm.OnModified();
			}
		}
	}

	/// <summary>
	/// On OK, used materials are removed first, then Refresh updates expToLvMax, which Modify reads
	/// through UpdateJewelCell. Cancel does nothing.
	/// </summary>
	void CreateResultView() {
		OverlayManager.Instance.ShowCompositionResult(() => {
			//---- ok
			SelectUnitRemove();
			Refresh();
			Modify();
		}, () => {
			//---- cancel
		});
	}

	/// <summary>
	/// Ignored during animations, while the detail view is open, or mid-slide. The selection is
	/// cleared before Refresh, then the scroll is reinitialized, removing UnitCellModel cells, and
	/// the list is rebuilt for the new tab.
	/// </summary>
	void OnTabSelected(int tab) {
		if (IsAnimation()) return;

		if (unitDetailView.isOpen) return;

		if (mSlideAnimController.Playing) return;

		filterTab = listTab.SetActiveTab(tab);
		selectedUnits.Clear();
		selectedCount = 0;

		// UI
		Refresh();
		Modify();

		// 再読込
		mScrollController.Initialize(true, cell =>
		{
			UnitCellModel m = cell as UnitCellModel;
			if (m != null)
			{
				m.Remove();
			}
		});
		CreateUnits();
		sortButton.Disable = IsJewel;
	}

	/// <summary>
	/// The slot-open flag takes precedence over overflow; with no flags the default sprite is used.
	/// </summary>
	void SetButtonSprite(int badgeStatus = 0) {
		button.UpdateEnableSprite(
			(badgeStatus & BADGE_STATUS_HAS_SLOT_OPEN) != 0 ? "mmk_b_skaihou" :
			(badgeStatus & BADGE_STATUS_OVER_FLOW) != 0 ? "mmk_b_soulselect_a" :
			"mmk_b_kyouka_b");
	}
}
