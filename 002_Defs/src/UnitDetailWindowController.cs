/*
 * Shows the detail window for one unit: its name, number, large image, animated battle icon,
 * stats, skills, abilities, badges and sub-attribute controls, with an optional awaken layout
 * chosen by the serialized isAwaken flag. Setup stores a pending model while the object is
 * inactive or before Start has run, and Start or Update then passes it to DoSetup, which fills
 * every child controller and starts an asset-bundle load whose callback builds the icon animation
 * and large sprite. Update hides every popup, then routes touches in turn to abilities, badges,
 * skill tab, awaken-id button and the sub-attribute collider, each able to re-show a popup for
 * that frame. Alpha changes are queued by SetAlpha and applied once in LateUpdate to all cached
 * sprites and texts. Max-status display is shared with the parent UnitDetailViewController so it
 * survives switching between units.
 */
using System;
using UnityEngine;

public class UnitDetailWindowController : MonoBehaviour
{
	/// <summary>
	/// Holds the fixed captions; Setup writes the localized strings into them once from Start.
	/// </summary>
	[Serializable]
	private class TextLabel
	{
		[SerializeField]
		public UIShadowTextController nextLevelTitle;

		[SerializeField]
		public tk2dTextMesh skillEffInfoSingle;

		[SerializeField]
		public tk2dTextMesh skillEffInfoDouble;

		public void Setup()
		{
			UnityUtility.SetText(nextLevelTitle, StringUtility.Menu.Parts.UnitDetailView.NEXT_LEVEL_TITLE);
			UnityUtility.SetText(skillEffInfoSingle, StringUtility.Menu.Parts.UnitDetailView.SKILL_EFF_INFO);
			UnityUtility.SetText(skillEffInfoDouble, StringUtility.Menu.Parts.UnitDetailView.SKILL_EFF_INFO);
		}
	}

	/// <summary>
	/// Not read anywhere in this class.
	/// </summary>
	private static readonly string TAG = "UnitDetailWindowController";

	/// <summary>
	/// Vertical gap in local units left between stacked items by AdjustSubAttrSettingButtonPos.
	/// </summary>
	private static readonly float ButtonIntervalY = 5f;

	[SerializeField]
	private TextLabel textLabel;

	/// <summary>
	/// Serialized switch for the awaken layout; it decides whether Awake looks up the awaken-only
	/// children by path and whether DoSetup fills the awaken skill areas.
	/// </summary>
	[SerializeField]
	private bool isAwaken;

	private UnitDetailViewController unitDetailView;

	private Camera viewCamera;

	[SerializeField]
	private GameObject unitNameObj;

	private UIShadowTextController unitName;

	[SerializeField]
	private GameObject unitNumberObj;

	private tk2dTextMesh unitNumber;

	[SerializeField]
	private GameObject unitLargeObj;

	private tk2dSprite unitLarge;

	[SerializeField]
	private GameObject rarityStarObj;

	private RarityStarController rarityStar;

	[SerializeField]
	private GameObject unitPropertyObj;

	private UnitPropertyController unitProperty;

	[SerializeField]
	private GameObject unitObj;

	private UnitCellController unit;

	private UIShadowTextController awakenCostLabel;

	[SerializeField]
	private GameObject favoriteButtonObj;

	private tk2dSprite favoriteButton;

	/// <summary>
	/// Backing value for FavoriteButton; write through the property so the sprite stays in step.
	/// </summary>
	private bool isFavorite;

	[SerializeField]
	private GameObject switchButtonObj;

	private tk2dSprite switchButton;

	/// <summary>
	/// Whether stats and skills show their maximum-level values; copied from and written back to
	/// unitDetailView so the choice is shared.
	/// </summary>
	private bool dispMaxStatus;

	[SerializeField]
	private GameObject expAnchor;

	[SerializeField]
	private GameObject unitAnimRoot;

	[SerializeField]
	private GameObject typeRoot;

	private UnitTypesController unitTypes;

	private UnitMaterialTypeController unitMaterialType;

	private tk2dSlicedSprite unitMaterialTypeSprite;

	private MenuSkillTabController skillTab;

	private bool showOwnedCount = true;

	private UnitOwnedCountController ownedCount;

	private tk2dSlicedSprite ownedCountSprite;

	private MenuAbilityController ability;

	[SerializeField]
	private GameObject msgIconWindowObj;

	private MenuMsgWithIconController msgIconWindow;

	[SerializeField]
	private GameObject subAttrMsgObj;

	private MenuSubAttrMsgController subAttrMsg;

	[SerializeField]
	private tk2dUIButton badgeButton;

	private MenuBadgeSlotsController badgeSlots;

	[SerializeField]
	private GameObject subAttrColliderObj;

	private BoxCollider subAttrCollider;

	[SerializeField]
	private GameObject subAttrSettingButtonObj;

	private tk2dUIButton subAttrSettingButton;

	private tk2dSprite subAttrSettingButtonSprite;

	[SerializeField]
	private GameObject skillAreaSingleObj;

	[SerializeField]
	private GameObject skillAreaDoubleObj;

	[SerializeField]
	private GameObject skillAreaSingleRoot;

	[SerializeField]
	private GameObject skillAreaDoubleRoot1;

	[SerializeField]
	private GameObject skillAreaDoubleRoot2;

	private SkillAreaController skillAreaSingle;

	private SkillAreaController skillAreaDouble;

	private SkillAreaController skillAreaDouble2;

	private GameObject awakenSkillAreaSingleObj;

	private GameObject awakenSkillAreaDoubleObj;

	private SkillAreaController awakenSkillAreaSingle;

	private SkillAreaController awakenSkillAreaDouble;

	private SkillAreaController awakenSkillAreaDouble2;

	/// <summary>
	/// Collected once in Awake, inactive objects included; objects created later, such as the unit
	/// animation, are not in these arrays and get their alpha separately.
	/// </summary>
	private tk2dBaseSprite[] sprites;

	private tk2dTextMesh[] texts;

	private UnitModel unitModel;

	/// <summary>
	/// For an awaken unit, the unit it awakens from; null otherwise. Badge data and the awaken cost
	/// are read from it when set.
	/// </summary>
	private UnitModel baseUnitModel;

	private string detailFileName;

	private AnimationController battleIconCtrl;

	private TouchingButtonController awakenIdButton;

	private AssetBundleHelper assetHelper;

	private UnitFactory unitFactory;

	private string idleAnimName;

	private string skillAnimName;

	/// <summary>
	/// Model waiting to be applied by DoSetup; non-null means setup is still pending, and DoSetup
	/// clears it.
	/// </summary>
	private UnitModel setUpUnitModel;

	/// <summary>
	/// True when showing catalog data rather than an owned unit; this hides the favorite,
	/// sub-attribute and EXP parts and disables the badge button.
	/// </summary>
	private bool isMaster;

	private bool showMaxLv;

	private bool isDoubleSkill;

	private bool isDoubleAwakenSkill;

	/// <summary>
	/// Alpha to apply in the next LateUpdate; any negative value means nothing is pending, and
	/// LateUpdate sets it back to -1 after applying.
	/// </summary>
	private float alphaValue;

	private bool skillAnimPlaying;

	/// <summary>
	/// Set at the end of Start; until then Setup only stores the model, because unitDetailView and
	/// assetHelper are not yet found.
	/// </summary>
	private bool hasStarted;

	private bool FavoriteButton
	{
		get
		{
			return isFavorite;
		}
		// Besides swapping the sprite, shifts it left by half its untrimmed width, e.g. a width of
		// 40 gives x = -20.
		set
		{
			favoriteButton.SetSprite(SpriteNameHelper.GetFavorite(value));
			UnityEngine.Bounds untrimmedBounds = favoriteButton.GetUntrimmedBounds();
			favoriteButton.transform.localPosition = new Vector3((0f - untrimmedBounds.size.x) / 2f, 0f, 0f);
			isFavorite = value;
		}
	}

	private bool SwitchButton
	{
		get
		{
			return dispMaxStatus;
		}
		set
		{
			switchButton.SetSprite(SpriteNameHelper.GetLvSwitch(value));
			dispMaxStatus = value;
		}
	}

	private int UnitId => unitModel.Id;

	private int UnitDir => unitModel.Dir;

	private string DetailFileName => detailFileName;

	private string SkillAnimName => skillAnimName;

	private string IdleAnimName => idleAnimName;

	/// <summary>
	/// Queues a fully transparent frame and drops the model references, so a late
	/// SetAssetBundleUnitData callback returns without building anything.
	/// </summary>
	public void Dispose()
	{
		SetAlpha(0f);
		unitModel = null;
		baseUnitModel = null;
		setUpUnitModel = null;
	}

	public void OnEnabled()
	{
		// The camera is found lazily because the parent chain holding it may not exist when Awake
		// runs.
		if (viewCamera == null)
		{
			SetupCamera();
		}
	}

	public void OnDisabled()
	{
		// Destroys the icon animation so the next asset load creates a fresh one, and clears
		// skillAnimPlaying so a skill animation cut short does not block later taps.
		if (battleIconCtrl != null)
		{
			if (unitFactory != null)
			{
				unitFactory.DestroyUnitAnim(battleIconCtrl.gameObject);
			}
			skillAnimPlaying = false;
			battleIconCtrl = null;
		}
		if (unitLargeObj.activeSelf)
		{
			unitLargeObj.SetActive(false);
		}
	}

	public void SetAlpha(float alpha)
	{
		alphaValue = alpha;
	}

	/// <summary>
	/// Applies the model at once only when the object is active and Start has run; otherwise the
	/// model is kept in setUpUnitModel for Start or Update to apply.
	/// </summary>
	public void Setup(UnitModel model, bool isMaster_, bool showOwnedCount_, bool showMaxLv_)
	{
		isMaster = isMaster_;
		showOwnedCount = showOwnedCount_;
		showMaxLv = showMaxLv_;
		if (!gameObject.activeSelf)
		{
			setUpUnitModel = model;
		}
		else if (hasStarted)
		{
			DoSetup(model);
		}
		else
		{
			setUpUnitModel = model;
		}
	}

	/// <summary>
	/// Re-reads the name, favorite state and shared max-status flag, e.g. after another view
	/// changed them; does nothing before a model is set.
	/// </summary>
	public void Refresh()
	{
		if (unitModel != null)
		{
			unitName.Text = UnitUtility.GetAttributedName(unitModel, baseUnitModel);
			if (favoriteButtonObj.activeSelf)
			{
				FavoriteButton = MenuManager.Instance.FavoriteUnitContains(unitModel.Uid);
			}
			if (switchButtonObj.activeSelf)
			{
				// Taken from the parent view first, so this window follows a switch made while
				// another unit was shown.
				dispMaxStatus = unitDetailView.DispMaxStatus;
				SwitchButton = dispMaxStatus;
				unitProperty.Setup(unitModel, dispMaxStatus);
				skillTab.DispSkillMax(dispMaxStatus);
			}
		}
	}

	/// <summary>
	/// For an awaken unit the badges belong to the base unit, so the slots use baseUnitModel and
	/// unitModel is rebuilt from it so the stat panel includes the new badge state.
	/// </summary>
	public void RefreshEquipBadges()
	{
		if (unitModel == null)
		{
			return;
		}
		if (unitModel.isAwakenUnit)
		{
			badgeSlots.Setup(baseUnitModel.EquipBadgeModels, baseUnitModel.BadgeSlot, baseUnitModel.ExtSlot, baseUnitModel.EvoBadgeSlot);
			unitModel = UnitUtility.GetAwaken(baseUnitModel);
		}
		else
		{
			badgeSlots.Setup(unitModel.EquipBadgeModels, unitModel.BadgeSlot, unitModel.ExtSlot, unitModel.EvoBadgeSlot);
		}
		unitProperty.Setup(unitModel, dispMaxStatus);
	}

	public void OnRestart()
	{
		skillAnimPlaying = false;
	}

	public void OnArrowMessage(GameObject target)
	{
		if (unitProperty != null)
		{
			unitProperty.SwitchAttackArrow();
		}
	}

	public void OnAnimMessage(int index)
	{
		// Starts the skill animation only while the icon is playing and no skill animation is
		// running; AfterSkillAnimation clears the flag and returns to idle.
		if (!(battleIconCtrl == null) && !skillAnimPlaying && battleIconCtrl.Playing)
		{
			skillAnimPlaying = true;
			battleIconCtrl.Play(SkillAnimName, AfterSkillAnimation);
		}
	}

	public void OnSubAttrSettingButton(int index)
	{
		// Ignored while a request is in flight, matching the disabled state set by
		// UpdateSubAttrSettingButton.
		if (WWWManager.Instance.IsLoading)
		{
			return;
		}
		UnitModel attrModel = UnitUtility.GetAttributedUnit(unitModel, baseUnitModel);
		SubAttrSettingRequestParams requestParams = new SubAttrSettingRequestParams();
		DialogManager.Instance.ShowSubAttrSettingDialog(attrModel, requestParams, delegate
		{
			// A request is sent only when the dialog left at least one sub-attribute value
			// different from the unit's current values.
			if (attrModel.Sub1AttrValue != requestParams.sub1AttrValue || attrModel.Sub2AttrValue != requestParams.sub2AttrValue)
			{
				// Declared before assignment so the closure can call itself again from the retry
				// dialog.
				Action<bool> attempt = null;
				attempt = delegate(bool retry)
				{
					DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING);
					MenuManager.Instance.RequestSubAttrSetting(requestParams, delegate
					{
						// The local model is changed only after the server accepts the request,
						// then the name is rebuilt since it includes the sub-attributes.
						attrModel.Sub1AttrValue = requestParams.sub1AttrValue;
						attrModel.Sub2AttrValue = requestParams.sub2AttrValue;
						unitName.Text = UnitUtility.GetAttributedName(unitModel, baseUnitModel);
						DialogManager.Instance.Hide();
					}, delegate(WWW_ERROR_CODE errorCode)
					{
						DialogManager.Instance.Hide(delegate
						{
							DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode, delegate
							{
								attempt(true);
							}, delegate
							{
								// Choosing not to retry clears the pending request state; the unit
								// keeps its old values.
								WWWManager.Instance.Clear();
							});
						});
					}, retry);
				};
				attempt(false);
			}
		}, true);
	}

	public void SwitchMaxStatus()
	{
		OnSwitchButton();
	}

	public void SetLeaderSkillTab()
	{
		skillTab.LSkillMessage(null);
	}

	private void Awake()
	{
		// Every component is cached here; most later methods use these references without null
		// checks, so each object referenced below must carry the named component.
		unitName = unitNameObj.GetComponent<UIShadowTextController>();
		unitNumber = unitNumberObj.GetComponent<tk2dTextMesh>();
		unitLarge = unitLargeObj.GetComponent<tk2dSprite>();
		rarityStar = rarityStarObj.GetComponent<RarityStarController>();
		unitProperty = unitPropertyObj.GetComponent<UnitPropertyController>();
		unit = unitObj.GetComponent<UnitCellController>();
		favoriteButton = favoriteButtonObj.GetComponent<tk2dSprite>();
		switchButton = switchButtonObj.GetComponent<tk2dSprite>();
		unitTypes = typeRoot.GetComponent<UnitTypesController>();
		// Searched with includeInactive so the material-type controller is found even when its
		// object starts hidden.
		unitMaterialType = gameObject.GetComponentInChildren<UnitMaterialTypeController>(includeInactive: true);
		unitMaterialTypeSprite = unitMaterialType.GetComponent<tk2dSlicedSprite>();
		ownedCount = gameObject.GetComponentInChildren<UnitOwnedCountController>();
		ownedCountSprite = ownedCount.GetComponent<tk2dSlicedSprite>();
		ability = gameObject.GetComponentInChildren<MenuAbilityController>();
		skillTab = gameObject.GetComponentInChildren<MenuSkillTabController>();
		subAttrCollider = subAttrColliderObj.GetComponent<BoxCollider>();
		skillAreaSingle = skillAreaSingleRoot.GetComponent<SkillAreaController>();
		skillAreaDouble = skillAreaDoubleRoot1.GetComponent<SkillAreaController>();
		skillAreaDouble2 = skillAreaDoubleRoot2.GetComponent<SkillAreaController>();
		msgIconWindow = msgIconWindowObj.GetComponent<MenuMsgWithIconController>();
		subAttrMsg = subAttrMsgObj.GetComponent<MenuSubAttrMsgController>();
		sprites = gameObject.GetComponentsInChildren<tk2dBaseSprite>(includeInactive: true);
		texts = gameObject.GetComponentsInChildren<tk2dTextMesh>(includeInactive: true);
		badgeSlots = gameObject.GetComponentInChildren<MenuBadgeSlotsController>();
		subAttrSettingButton = subAttrSettingButtonObj.GetComponent<tk2dUIButton>();
		subAttrSettingButtonSprite = subAttrSettingButtonObj.GetComponent<tk2dSprite>();
		if (isAwaken)
		{
			// The awaken-only parts are found by hierarchy path, so renaming or moving these
			// children breaks the awaken layout.
			awakenSkillAreaSingleObj = transform.Find("Top/AwakenSkillAreaSingle").gameObject;
			awakenSkillAreaDoubleObj = transform.Find("Top/AwakenSkillAreaDouble").gameObject;
			awakenSkillAreaSingle = awakenSkillAreaSingleObj.transform.Find("Skill1").GetComponent<SkillAreaController>();
			awakenSkillAreaDouble = awakenSkillAreaDoubleObj.transform.Find("Skill1").GetComponent<SkillAreaController>();
			awakenSkillAreaDouble2 = awakenSkillAreaDoubleObj.transform.Find("Skill2").GetComponent<SkillAreaController>();
			awakenCostLabel = transform.Find("Bottom/Datas/AwakenCost").GetComponent<UIShadowTextController>();
			awakenIdButton = transform.Find("Bottom/AwakenIdButton").GetComponent<TouchingButtonController>();
		}
		unitFactory = UnitFactory.Instance;
	}

	private void Start()
	{
		// The detail view and asset helper sit two levels up; they are only found here, so DoSetup
		// must not run before Start.
		unitDetailView = transform.parent.parent.GetComponent<UnitDetailViewController>();
		assetHelper = transform.parent.parent.GetComponent<AssetBundleHelper>();
		textLabel.Setup();
		DeactiveMessageWindow();
		// A model passed to Setup before Start is applied now and shown at full alpha at once.
		if (setUpUnitModel != null)
		{
			DoSetup(setUpUnitModel);
			SetAlpha(1f);
		}
		hasStarted = true;
	}

	private void Update()
	{
		// Applies a model passed to Setup while inactive; alpha is raised only if the view is on
		// screen, otherwise it stays at its earlier value.
		if (setUpUnitModel != null)
		{
			DoSetup(setUpUnitModel);
			if (unitDetailView.Showing)
			{
				SetAlpha(1f);
			}
		}
		// Every popup is hidden each frame before touch handling, so a popup stays visible only
		// while a handler below re-shows it in the same frame.
		DeactiveMessageWindow();
		// Touch is ignored while the view is switching units or hidden.
		if (!(unitDetailView == null) && !unitDetailView.Switching && unitDetailView.Showing)
		{
			bool touchUsed = false;
			touchUsed = ability.OnUpdate(viewCamera, ShowAbilityMsg);
			touchUsed = badgeSlots.OnUpdate(viewCamera, ShowBadgeMsg);
			if (!touchUsed)
			{
				// Each later handler runs only if no earlier one reported the touch as used.
				touchUsed = skillTab.OnUpdate(viewCamera, ShowSkillArea, ShowAwakenSkillArea);
			}
			if (!touchUsed && awakenIdButton != null)
			{
				touchUsed = awakenIdButton.OnUpdate(viewCamera, ShowAwakenId);
			}
			UnitModel unitModel = UnitUtility.GetAttributedUnit(this.unitModel, baseUnitModel);
			bool hasSubAttr = unitModel != null && unitModel.HasSubAttr;
			if (hasSubAttr && !touchUsed && TouchUtility.IsTouching())
			{
				// Skips the ray test when the camera does not render this object's layer, e.g.
				// layer 8 needs bit 256 in the mask; this early return also skips the two button
				// updates for that frame.
				if (((1 << gameObject.layer) & viewCamera.cullingMask) == 0)
				{
					return;
				}
				Ray ray = viewCamera.ScreenPointToRay(TouchUtility.GetPosition());
				// The collider's own Raycast tests only this box, so other colliders in front
				// cannot block the sub-attribute popup.
				if (subAttrCollider.Raycast(ray, out var _, 100000000f))
				{
					ShowSubAttrMsg();
				}
			}
			UpdateSubAttrSettingButton();
			UpdateBadgeButton();
		}
	}

	private void LateUpdate()
	{
		// Runs only when SetAlpha queued a value; the result is kept in the components, so doing
		// it once per change is enough.
		if (!(0f <= alphaValue))
		{
			return;
		}
		Color color;
		foreach (tk2dBaseSprite sprite in sprites)
		{
			// Only active objects are changed; anything activated later keeps whatever alpha it
			// had.
			if (sprite.gameObject.activeSelf)
			{
				color = sprite.color;
				sprite.color = new Color(color.r, color.g, color.b, alphaValue);
			}
		}
		foreach (tk2dTextMesh text in texts)
		{
			if (text.gameObject.activeSelf)
			{
				color = text.color;
				text.color = new Color(color.r, color.g, color.b, alphaValue);
				// Text meshes need Commit for the color change to be rebuilt.
				text.Commit();
			}
		}
		if (badgeSlots != null)
		{
			badgeSlots.SetAlpha(alphaValue);
		}
		if (battleIconCtrl != null)
		{
			battleIconCtrl.SetAlpha(alphaValue);
		}
		alphaValue = -1f;
	}

	private void DeactiveMessageWindow()
	{
		UnityUtility.Deactive(msgIconWindowObj);
		UnityUtility.Deactive(subAttrMsgObj);
		UnityUtility.Deactive(skillAreaSingleObj);
		UnityUtility.Deactive(skillAreaDoubleObj);
		UnityUtility.Deactive(awakenSkillAreaSingleObj);
		UnityUtility.Deactive(awakenSkillAreaDoubleObj);
	}

	private void ShowAbilityMsg(int abid)
	{
		// Falls back to category 0 when the unit cell has no model.
		int category = ((unit.unitModel != null) ? unit.unitModel.Category : 0);
		msgIconWindow.SetupAbility(abid, category);
	}

	private void ShowBadgeMsg(int _id, int _lv)
	{
		msgIconWindow.SetupBadge(_id, _lv, isAwaken);
	}

	private void ShowSubAttrMsg()
	{
		UnitModel attributedUnit = UnitUtility.GetAttributedUnit(unitModel, baseUnitModel);
		if (attributedUnit != null && attributedUnit.HasSubAttr)
		{
			subAttrMsg.Setup(StringUtility.SUB_ATTR, GameUtility.BuildSubAttrExplain(attributedUnit));
		}
	}

	/// <summary>
	/// Shows the single or double skill area depending on the current unit's skill count and forces
	/// its sprites to full alpha, since LateUpdate skipped them while the area was inactive.
	/// </summary>
	private void ShowSkillArea()
	{
		GameObject skillArea = null;
		if (isDoubleSkill)
		{
			UnityUtility.Deactive(skillAreaSingleObj);
			UnityUtility.Active(skillAreaDoubleObj);
			skillArea = skillAreaDoubleObj;
		}
		else
		{
			UnityUtility.Active(skillAreaSingleObj);
			UnityUtility.Deactive(skillAreaDoubleObj);
			skillArea = skillAreaSingleObj;
		}
		tk2dBaseSprite[] componentsInChildren = skillArea.GetComponentsInChildren<tk2dBaseSprite>();
		if (componentsInChildren != null)
		{
			foreach (tk2dBaseSprite sprite in componentsInChildren)
			{
				Color color = sprite.color;
				color.a = 1f;
				sprite.color = color;
			}
		}
	}

	/// <summary>
	/// Same as ShowSkillArea for the awaken skills; the awaken objects exist only when isAwaken is
	/// set.
	/// </summary>
	private void ShowAwakenSkillArea()
	{
		GameObject skillArea = null;
		if (isDoubleAwakenSkill)
		{
			UnityUtility.Deactive(awakenSkillAreaSingleObj);
			UnityUtility.Active(awakenSkillAreaDoubleObj);
			skillArea = awakenSkillAreaDoubleObj;
		}
		else
		{
			UnityUtility.Active(awakenSkillAreaSingleObj);
			UnityUtility.Deactive(awakenSkillAreaDoubleObj);
			skillArea = awakenSkillAreaSingleObj;
		}
		tk2dBaseSprite[] componentsInChildren = skillArea.GetComponentsInChildren<tk2dBaseSprite>();
		if (componentsInChildren != null)
		{
			foreach (tk2dBaseSprite sprite in componentsInChildren)
			{
				Color color = sprite.color;
				color.a = 1f;
				sprite.color = color;
			}
		}
	}

	private void ShowAwakenId()
	{
		// The popup opens only when the unit has an awaken id and master data for it is found.
		AwakenPowerMasterModel awakenPowerMasterModel = (unitModel.HasAwakenId() ? MasterManager.Instance.GetAwakenPowerModel(unitModel.awakenId) : null);
		if (awakenPowerMasterModel != null)
		{
			msgIconWindow.SetupAwakenId(awakenPowerMasterModel);
		}
	}

	private void SetupCamera()
	{
		Transform parent = transform;
		// Walks up from this object to the first ancestor with a Camera; if none, falls back in
		// turn to the tk2d screen camera, the custom camera and finally Camera.main.
		while (parent != null && parent.GetComponent<Camera>() == null)
		{
			parent = parent.parent;
		}
		if (parent != null && parent.GetComponent<Camera>() != null)
		{
			viewCamera = parent.GetComponent<Camera>();
		}
		if (viewCamera == null && tk2dCamera.Instance != null)
		{
			viewCamera = tk2dCamera.Instance.ScreenCamera;
		}
		if (viewCamera == null && tk2dCustomCamera.inst != null)
		{
			viewCamera = tk2dCustomCamera.inst.mainCamera;
		}
		if (viewCamera == null)
		{
			viewCamera = Camera.main;
		}
	}

	private void SetRarity(int rarity)
	{
		if (rarityStar != null)
		{
			rarityStar.SetRarity(rarity);
		}
	}

	/// <summary>
	/// Fills the whole window for one unit; the ordering matters because SetupCommon reads
	/// baseUnitModel and dispMaxStatus, and AdjustSubAttrSettingButtonPos reads the active states
	/// set earlier.
	/// </summary>
	private void DoSetup(UnitModel model)
	{
		unitModel = model;
		baseUnitModel = null;
		// For an awaken unit, three sources give the base unit: catalog data for master views, the
		// user's owned unit for a valid uid, or catalog data with the shown unit's badges and
		// extra slot copied over.
		if (isAwaken && unitModel.isAwakenUnit)
		{
			if (isMaster)
			{
				baseUnitModel = UnitModel.GetUnitModel(MasterManager.Instance.GetUnit(unitModel.Master.gupm));
				baseUnitModel.Badges = unitModel.Badges;
				baseUnitModel.EquipBadges = unitModel.EquipBadges;
			}
			else if (GameUtility.IsValidUid(unitModel.Uid))
			{
				baseUnitModel = UserManager.Instance.User.GetUnit(unitModel.Uid);
				// The displayed model is rebuilt from the owned base unit so it reflects that
				// unit's current data.
				unitModel = UnitUtility.GetAwaken(baseUnitModel);
			}
			else
			{
				baseUnitModel = UnitModel.GetUnitModel(MasterManager.Instance.GetUnit(unitModel.Master.gupm));
				baseUnitModel.Badges = unitModel.Badges;
				baseUnitModel.EquipBadges = unitModel.EquipBadges;
				baseUnitModel.ExtSlot = unitModel.ExtSlot;
			}
		}
		detailFileName = unitModel.DetailFileName;
		idleAnimName = unitModel.IdleAnimName;
		skillAnimName = unitModel.SkillAnimName;
		unitName.Text = UnitUtility.GetAttributedName(unitModel, baseUnitModel);
		unitNumber.text = UnitUtility.GetNumberString(unitModel, baseUnitModel);
		unitNumber.Commit();
		// When the max-level switch is shown its state follows the parent view; when hidden,
		// current-level values are always used.
		if (showMaxLv)
		{
			switchButtonObj.SetActive(true);
			if (unitDetailView != null)
			{
				dispMaxStatus = unitDetailView.DispMaxStatus;
			}
			else
			{
				dispMaxStatus = false;
			}
			SwitchButton = dispMaxStatus;
		}
		else
		{
			dispMaxStatus = false;
			switchButtonObj.SetActive(false);
		}
		SetupCommon(unitModel, resetTabPosition: true);
		// The EXP area is shown only for an owned unit with a valid uid outside master views.
		expAnchor.SetActive(!isMaster && GameUtility.IsValidUid(unitModel.Uid));
		unitTypes.Setup(unitModel);
		unitMaterialType.Setup(unitModel);
		ability.Setup(unitModel.Ability1, unitModel.Ability2, unitModel.Ability3);
		if (isMaster)
		{
			subAttrSettingButtonObj.SetActive(false);
			favoriteButtonObj.SetActive(false);
		}
		else
		{
			subAttrSettingButtonObj.SetActive(GameUtility.IsValidUid(unitModel.Uid));
			UpdateSubAttrSettingButton();
			favoriteButtonObj.SetActive(GameUtility.IsValidUid(unitModel.Uid));
			FavoriteButton = MenuManager.Instance.FavoriteUnitContains(unitModel.Uid);
			// Viewing an owned unit removes it from the new-unit marks.
			MenuManager.Instance.NewUnitRemove(unitModel.Uid);
		}
		int skillRange = SkillHelper.GetSkillRange(unitModel, awakenSkill: false);
		int skillOptionBit = SkillHelper.GetSkillOptionBit(unitModel, awakenSkill: false);
		// Units with a second skill use the two-area layout, left and right; isDoubleSkill is also
		// read by ShowSkillArea.
		isDoubleSkill = unitModel.HasSkill2();
		if (isDoubleSkill)
		{
			int skillRange2 = SkillHelper.GetSkillRange(unitModel, awakenSkill: true);
			int skillOptionBit2 = SkillHelper.GetSkillOptionBit(unitModel, awakenSkill: true);
			skillAreaDouble.Setup(MasterManager.Instance.GetSkill(unitModel.Skill), skillRange, skillOptionBit, SkillHelper.IsAttackSkill(unitModel), isRight: false);
			skillAreaDouble2.Setup(MasterManager.Instance.GetSkill(unitModel.Skill2), skillRange2, skillOptionBit2, SkillHelper.IsAttackSkill(unitModel, awakenSkill: true), isRight: true);
		}
		else
		{
			skillAreaSingle.Setup(MasterManager.Instance.GetSkill(unitModel.Skill), skillRange, skillOptionBit, SkillHelper.IsAttackSkill(unitModel), isRight: false);
		}
		if (isAwaken)
		{
			int skillRange3 = SkillHelper.GetAwakenSkillRange(unitModel, awakenSkill: false);
			int skillOptionBit3 = SkillHelper.GetAwakenSkillOptionBit(unitModel, awakenSkill: false);
			isDoubleAwakenSkill = unitModel.HasAwakenSkill2();
			if (isDoubleAwakenSkill)
			{
				int skillRange4 = SkillHelper.GetAwakenSkillRange(unitModel, awakenSkill: true);
				int skillOptionBit4 = SkillHelper.GetAwakenSkillOptionBit(unitModel, awakenSkill: true);
				awakenSkillAreaDouble.Setup(MasterManager.Instance.GetSkill(unitModel.AwakenSkill1), skillRange3, skillOptionBit3, SkillHelper.IsAttackAwakenSkill(unitModel), isRight: false);
				awakenSkillAreaDouble2.Setup(MasterManager.Instance.GetSkill(unitModel.AwakenSkill2), skillRange4, skillOptionBit4, SkillHelper.IsAttackAwakenSkill(unitModel, awakenSkill: true), isRight: true);
			}
			else
			{
				awakenSkillAreaSingle.Setup(MasterManager.Instance.GetSkill(unitModel.AwakenSkill1), skillRange3, skillOptionBit3, SkillHelper.IsAttackAwakenSkill(unitModel), isRight: false);
			}
		}
		UpdateBadgeButton();
		// Badge slots of an awaken unit come from its base unit, as in RefreshEquipBadges.
		if (unitModel.isAwakenUnit)
		{
			badgeSlots.Setup(baseUnitModel.EquipBadgeModels, baseUnitModel.BadgeSlot, baseUnitModel.ExtSlot, baseUnitModel.EvoBadgeSlot);
		}
		else
		{
			badgeSlots.Setup(unitModel.EquipBadgeModels, unitModel.BadgeSlot, unitModel.ExtSlot, unitModel.EvoBadgeSlot);
		}
		// Stops the helper before loading, so the callback builds the icon for the unit set here.
		assetHelper.Stop();
		assetHelper.LoadUnitAssetBundle(UnitId, SetAssetBundleUnitData);
		AdjustSubAttrSettingButtonPos();
		// Cleared last so Update does not run setup again for the same model.
		setUpUnitModel = null;
	}

	private void SetupCommon(UnitModel model, bool resetTabPosition)
	{
		unit.Setup(model);
		unitProperty.Setup(model, dispMaxStatus);
		skillTab.Setup(model, resetTabPosition, dispMaxStatus);
		SetRarity(model.Rarity);
		if (isAwaken)
		{
			// The awaken cost is read from the base unit's master data when there is one.
			UnitModel unitModel = ((baseUnitModel != null) ? baseUnitModel : this.unitModel);
			UnityUtility.SetText(awakenCostLabel, unitModel.Master.awakenCost);
			AwakenPowerMasterModel awakenPowerMasterModel = (model.HasAwakenId() ? MasterManager.Instance.GetAwakenPowerModel(model.awakenId) : null);
			if (awakenPowerMasterModel != null)
			{
				awakenIdButton.gameObject.SetActive(true);
			}
			else
			{
				awakenIdButton.gameObject.SetActive(false);
			}
			// Owned count for an awaken unit is counted by its base unit id, not the awaken id.
			int unitId = (model.isAwakenUnit ? model.Master.gupm : model.Id);
			ownedCount.Setup(unitId, showOwnedCount);
		}
		else
		{
			ownedCount.Setup(model.Id, showOwnedCount);
		}
	}

	/// <summary>
	/// Callback from the asset load; the id argument is not used, UnitId is read again instead. It
	/// returns at once when the window was disposed in the meantime.
	/// </summary>
	private void SetAssetBundleUnitData(int id)
	{
		if (unitModel == null)
		{
			return;
		}
		GameObject unitAnim = unitFactory.CreateUnitAnim(UnitId, playAutomatically: true, unitAnimRoot, GameUtility.MENU_UNIT_ANIM_SCALE);
		// The new animation is created before the old one is destroyed, so a failed creation keeps
		// the old icon.
		if (unitAnim != null)
		{
			if (battleIconCtrl != null)
			{
				unitFactory.DestroyUnitAnim(battleIconCtrl.gameObject);
			}
			battleIconCtrl = unitAnim.GetComponent<AnimationController>();
			// A Dir of 1 shows the icon mirrored.
			battleIconCtrl.Flip = UnitDir == 1;
		}
		tk2dSpriteCollectionData unitDetailSprite = unitFactory.GetUnitDetailSprite(UnitId);
		// Without a detail sprite collection the large image is left as it was.
		if (!(unitDetailSprite != null))
		{
			return;
		}
		if (!unitLargeObj.activeSelf)
		{
			unitLargeObj.SetActive(true);
		}
		unitLarge.SetSprite(unitDetailSprite, DetailFileName);
		unitLarge.color = Color.white;
	}

	private void OnFavoriteButton()
	{
		// The state before the toggle decides the server-side list change: previously favorite
		// means remove, otherwise add.
		bool favoriteButton = FavoriteButton;
		FavoriteButton = !favoriteButton;
		unit.Favorite = !favoriteButton;
		if (favoriteButton)
		{
			MenuManager.Instance.FavoriteUnitRemove(unitModel.Uid);
		}
		else
		{
			MenuManager.Instance.FavoriteUnitAdd(unitModel.Uid);
		}
	}

	private void OnSwitchButton()
	{
		// The property setter updates dispMaxStatus, so the calls below see the new value; it is
		// then stored on the parent view for other units.
		SwitchButton = !SwitchButton;
		if (unitModel != null)
		{
			unitProperty.Setup(unitModel, dispMaxStatus);
		}
		skillTab.DispSkillMax(dispMaxStatus);
		if (unitDetailView != null)
		{
			unitDetailView.DispMaxStatus = dispMaxStatus;
		}
	}

	/// <summary>
	/// Stacks the material type, sub-attribute button and owned count upward. Example without
	/// awaken: material y 0, height 20, button 30, count 24 gives start -10, then 15, button at 30,
	/// next 50, count at 62.
	/// </summary>
	private void AdjustSubAttrSettingButtonPos()
	{
		float materialTypeHeight = unitMaterialTypeSprite.dimensions.y;
		GameObject ownedCountObj = ownedCount.gameObject;
		float ownedCountHeight = ownedCountSprite.dimensions.y;
		float buttonHeight = subAttrSettingButtonSprite.GetBounds().size.y;
		Vector3 localPosition = unitMaterialType.gameObject.transform.localPosition;
		// Awaken layout: the awaken-id and sub-attribute buttons sit 11 above the material type,
		// and the count goes above the button by half both heights plus the gap, e.g. 11 + 27 + 5
		// = 43; the count is placed even when no button is shown.
		if (isAwaken)
		{
			if (awakenIdButton.gameObject.activeSelf)
			{
				Vector3 localPosition2 = awakenIdButton.transform.localPosition;
				localPosition2.y = localPosition.y + 11f;
				awakenIdButton.transform.localPosition = localPosition2;
			}
			if (subAttrSettingButtonObj.activeSelf)
			{
				localPosition.y += 11f;
				subAttrSettingButtonObj.transform.localPosition = localPosition;
				localPosition.y += (buttonHeight + ownedCountHeight) * 0.5f + ButtonIntervalY;
			}
			ownedCountObj.transform.localPosition = localPosition;
			return;
		}
		localPosition.y -= materialTypeHeight / 2f;
		if (unitMaterialType.gameObject.activeSelf)
		{
			localPosition.y += materialTypeHeight + ButtonIntervalY;
		}
		if (subAttrSettingButtonObj.activeSelf)
		{
			localPosition.y += buttonHeight / 2f;
			subAttrSettingButtonObj.transform.localPosition = localPosition;
			localPosition.y += buttonHeight / 2f + ButtonIntervalY;
		}
		if (ownedCountObj.activeSelf)
		{
			localPosition.y += ownedCountHeight / 2f;
			ownedCountObj.transform.localPosition = localPosition;
		}
	}

	private void UpdateSubAttrSettingButton()
	{
		if (subAttrSettingButtonObj.activeSelf && subAttrSettingButton != null)
		{
			// Called every frame from Update so the button tracks the loading state.
			subAttrSettingButton.Disable = WWWManager.Instance.IsLoading;
		}
	}

	private void UpdateBadgeButton()
	{
		if (badgeButton != null && badgeButton.gameObject.activeSelf)
		{
			// Badge editing is blocked for catalog views, units without a valid uid and while a
			// request is loading.
			badgeButton.Disable = isMaster || !GameUtility.IsValidUid(unitModel.Uid) || WWWManager.Instance.IsLoading;
		}
	}

	private void TriggerBadgeButton(int index)
	{
		unitDetailView.ShowBadgeEditView();
	}

	private void AfterSkillAnimation()
	{
		// Clearing the flag lets the next tap play the skill animation again after idle resumes.
		skillAnimPlaying = false;
		battleIconCtrl.Play(IdleAnimName);
	}
}
