/*
 * Drives the screen that evolves or awakens one selected user unit. Initialize reads the selected
 * unit and the awaken flag from MenuManager, works out the result unit, fills the material slots,
 * and decides whether the action button is enabled and which caution to show. It then fades the
 * screen in. EvolutionMessage and AwakenMessage build request parameters from the state Initialize
 * left in baseUnitModel, resultUnitModel, materialUnitModels and materialJewels, and confirm
 * through a dialog. They send the request with retry and finish either with a completion dialog or
 * with a result overlay after loading asset bundles. Awake caches the components that every later
 * step uses, and Start creates the assetHelper that Initialize needs to load unit animations.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UnitEvolutionViewController : UIViewController {
	#region Constant
	private const string TAG = "UnitEvolutionViewController";

	/// <summary>
	/// Upper bound on the owned count shown for consumable materials, so 1500 owned is shown as
	/// 999; the count on a missing material is shown uncapped.
	/// </summary>
	private const int MaterialCountMax = 999;
	private const int INVALID_SLOT = -1;

	private const int LEADER_SLOT = 0;

	/// <summary>
	/// Fade durations in seconds, measured with Time.deltaTime, so at 60 frames per second each
	/// fade spans about six frames.
	/// </summary>
	private const float SpriteAppearProductionTime = 0.1f;
	private const float SpriteDisappearProductionTime = 0.1f;
	#endregion

	#region SerializeField
	#region Caution
	[SerializeField]
	private GameObject resultPrefab;

	[SerializeField]
	private GameObject cantEvolutionObj;
	/// <summary>
	/// Its text is set in Initialize to the evolution or awaken wording, depending on the mode.
	/// </summary>
	private CautionLabel cantEvolutionLabel;

	[SerializeField]
	private GameObject lackOfLevelObj;

	/// <summary>
	/// Not serialized; Awake finds it by the path "Anchor/LackOfAwakenLevel".
	/// </summary>
	private GameObject lackOfAwakenLevelObj;
	private CautionLabel lackOfAwakenLevelLabel;

	[SerializeField]
	private GameObject favoriteErrorObj;

	[SerializeField]
	private GameObject deckErrorObj;

	[SerializeField]
	private GameObject exploreErrorObj;

	[SerializeField]
	private GameObject costOverErrorObj;
	private CautionLabel costOverErrorLabel;
	#endregion

	#region Base
	[SerializeField]
	private GameObject baseUnitObj;
	private UnitCellController baseUnit;

	[SerializeField]
	private GameObject baseUnitPropertyObj;
	private UnitPropertyController baseUnitProperty;

	[SerializeField]
	private GameObject baseBattleIconObj;
	private AnimationController baseBattleIcon;
	#endregion

	#region Button
	[SerializeField]
	private GameObject buttonObj;
	private tk2dUIButton button;
	#endregion

	#region Cost
	[SerializeField]
	private GameObject costNumObj;
	private UIShadowTextController costNum;

	[SerializeField]
	private GameObject lackOfCoinObj;
	#endregion

	#region Material
	[SerializeField]
	private GameObject lackOfMaterialObj;
	private CautionLabel lackOfMaterialLabel;

	[SerializeField]
	private GameObject[] materialSlotsObj;
	private UnitMaterialSlotController[] materialSlots;
	#endregion

	#region Result
	[SerializeField]
	private GameObject resultUnitObj;
	private UnitCellController resultUnit;

	[SerializeField]
	private GameObject resultUnitPropertyObj;
	private UnitPropertyController resultUnitProperty;

	[SerializeField]
	private GameObject resultBattleIconObj;
	private AnimationController resultBattleIcon;

	[SerializeField]
	private GameObject resultSkillObj;

	[SerializeField]
	private GameObject resultLSkillObj;
	#endregion

	#region Unknown
	[SerializeField]
	private GameObject resultUnknownUnit;

	[SerializeField]
	private GameObject resultUnknownIcon;
	#endregion

	#region Animation
	[SerializeField]
	private GameObject alphaAnimationRoot;
	#endregion
	#endregion

	#region Property
	/// <summary>
	/// Inverts the button's Disable flag; GetCanEvolutionList and GetAwakenRequestParam return null
	/// while this is false.
	/// </summary>
	public bool ButtonEnable {
		get {
			return !button.Disable;
		}
		set {
			button.Disable = !value;
		}
	}

	private UnitDetailViewDelegate unitDetailView;

	private tk2dBaseSprite[] alphaAnimationSprites;
	/// <summary>
	/// Parallel to alphaAnimationSprites and holds each sprite's alpha as captured in Awake, so
	/// fades scale the designed alpha instead of overwriting it.
	/// </summary>
	private float[] alphaAnimationSpritesOriginal;
	private tk2dTextMesh[] alphaAnimationTexts;
	#endregion

	#region NonSerialized
	private UnitModel baseUnitModel;
	private GameObject baseUnitAnim;

	private UnitModel resultUnitModel;
	private GameObject resultUnitAnim;

	private UnitModel[] materialUnitModels;
	private JewelModel[] materialJewels;

	/// <summary>
	/// Verdict computed once in Initialize; RecievedCellLongMessage copies it back into
	/// ButtonEnable after the detail view closes.
	/// </summary>
	private bool evolutable;

	/// <summary>
	/// False when there is no result unit or the user has not unlocked it; the result cell is then
	/// hidden and no result animation is created.
	/// </summary>
	private bool evolutionUnitUnlocked = true;

	private AssetBundleHelper assetHelper;
	#endregion

	private static Action cih;

	/// <summary>
	/// Allows extra "pack" evolutions only when both models exist, the evolved unit is already
	/// known to the user, and the base unit has the Composition or Attributes mtype.
	/// </summary>
	private bool OkPack(UnitModel _base, UnitModel _evo) {
		if (_base == null || _evo == null) {
			return false;
		}
		if (UserManager.Instance.IsNewUnit(_evo.Id)) { // 新規はだめ
			return false;
		}
		return _base.IsMtype(GameUtility.UnitType.Composition) || _base.IsMtype(GameUtility.UnitType.Attributes);
	}

	/// <summary>
	/// True only when the skip setting is saved and the result unit is not new. It is read before
	/// the request is sent, so it reflects the user's units as they were before this evolution.
	/// </summary>
	private bool SkipResult {
		get {
			if (!SaveManager.Instance.LoadSkip()) {
				return false;
			}
			if (UserManager.Instance.IsNewUnit(resultUnitModel.Id)) { // 新規はだめ
				return false;
			}
			return true;
		}
	}

	protected override void Awake() {
		base.Awake();
		baseUnit = baseUnitObj.GetComponent<UnitCellController>();
		baseUnitProperty = baseUnitPropertyObj.GetComponent<UnitPropertyController>();
		button = buttonObj.GetComponent<tk2dUIButton>();
		costNum = costNumObj.GetComponent<UIShadowTextController>();
		// materialSlots is built index-for-index with materialSlotsObj; Initialize and
		// showedCallback rely on this pairing.
		materialSlots = new UnitMaterialSlotController[materialSlotsObj.Length];
		for(int i = 0; i < materialSlotsObj.Length; i++) {
			materialSlots[i] = materialSlotsObj[i].GetComponent<UnitMaterialSlotController>();
		}
		resultUnit = resultUnitObj.GetComponent<UnitCellController>();
		resultUnitProperty = resultUnitPropertyObj.GetComponent<UnitPropertyController>();
		unitDetailView = new UnitDetailViewDelegate(gameObject.transform);
		alphaAnimationSprites = alphaAnimationRoot.GetComponentsInChildren<tk2dBaseSprite>();
		alphaAnimationSpritesOriginal = new float[alphaAnimationSprites.Length];
		for(int i = 0; i < alphaAnimationSprites.Length; i++) {
			alphaAnimationSpritesOriginal[i] = alphaAnimationSprites[i].color.a;
		}
		alphaAnimationTexts = alphaAnimationRoot.GetComponentsInChildren<tk2dTextMesh>();
		cantEvolutionLabel = cantEvolutionObj.GetComponent<CautionLabel>();
		lackOfMaterialLabel = lackOfMaterialObj.GetComponent<CautionLabel>();
		// transform.Find returns null when the path is absent, so this line throws if the child is
		// missing from the hierarchy.
		lackOfAwakenLevelObj = transform.Find("Anchor/LackOfAwakenLevel").gameObject;
		lackOfAwakenLevelLabel = lackOfAwakenLevelObj.GetComponent<CautionLabel>();
		costOverErrorLabel = costOverErrorObj.GetComponent<CautionLabel>();
	}

	protected override void Start() {
		// Starts every fade target at alpha 0 and keeps the button disabled until Initialize has
		// checked the conditions.
		SetAlpha(0.0f);
		button.Disable = true;
		assetHelper = AssetBundleHelper.Create(gameObject);
		base.Start();
	}

	private UnitModel[] GetSortUnits() {
		// Sorts a new list built from the user's units, so the order of UserManager's own
		// collection is left untouched.
		List<UnitModel> us = new List<UnitModel>(UserManager.Instance.Units);
		us.Sort(new SortUtility.EvoluteMaterialSorter());

		return us.ToArray();
	}

	/// <summary>
	/// Returns the evolutions to send, or null while the button is disabled. The first entry is
	/// always the selected base with the materials Initialize chose. When OkPack allows it, extra
	/// entries are added for other max-level copies of the base species, as long as coin covers the
	/// running total. Example: evoCost 1000 and 2500 coin: the first entry makes the total 1000,
	/// i=1 makes 2000 and adds an entry, and i=2 makes 3000 and stops the loop. At most two entries
	/// result.
	/// </summary>
	private List<EvolutionRequestParam> GetCanEvolutionList() {
		if (!ButtonEnable) {
			return null;
		}
		UnitMasterModel evoMaster = MasterManager.Instance.GetEvolutionUnit(baseUnitModel.Id);
		List<EvolutionRequestParam> res = new List<EvolutionRequestParam>();
		int evoCost = UnitModel.GetUnitEvolutionCost(evoMaster.rarity);
		int evoTotalCost = 0;
		// Pool of units that may be consumed, keyed by Uid; Dictionary.Add throws if a Uid appears
		// twice.
		Dictionary<int, UnitModel> unitPool = new Dictionary<int, UnitModel>(UnityUtility.IntComparer);
		UnitModel[] units = GetSortUnits();
		bool isGvmPeriod = MenuUtility.IsGvmPeriod;
		// Units in a deck (checked against the GVM period), units out exploring and favourites
		// never enter the pool.
		foreach (UnitModel um in units) {
			if (UserManager.Instance.IsDecked(um.Uid, isGvmPeriod)) {
				continue;
			}
			if (MenuManager.Instance.IsExploring(um.Uid)) {
				continue;
			}
			if (MenuManager.Instance.FavoriteUnitContains(um.Uid)) {
				continue;
			}
			unitPool.Add(um.Uid, um);
		}
		// Builds the selected base's request and takes the base, its material units and its jewels
		// out of the pool, so extra entries cannot reuse them.
		Action okItr = () => {
			EvolutionRequestParam erp = new EvolutionRequestParam(baseUnitModel.Uid, evoMaster.Id, baseUnitModel.SubAttrExp);
			unitPool.Remove(baseUnitModel.Uid);
			if (materialUnitModels != null) {
				for (int i = 0; i < materialUnitModels.Length; i++) {
					UnitModel mat = materialUnitModels[i];
					if (mat == null) {
						continue;
					}
					erp.AddMaterial(mat.Uid);
					unitPool.Remove(mat.Uid);
				}
				for (int i = 0; i < materialJewels.Length; i++) {
					JewelModel mat = materialJewels[i];
					if (mat == null) {
						continue;
					}
					erp.AddMaterialJewel(mat.id);
				}
			}
			res.Add(erp);
			evoTotalCost += evoCost;
		};
		// Returns the first pooled unit with the given master id that has no badge, and when
		// isMaxLv is set only one at max level; returns null if the pool is empty or nothing
		// matches.
		Func<int, bool, UnitModel> FindByUnit = (int _id, bool isMaxLv) => {
			if (unitPool.Count < 1) {
				return null;
			}
			foreach (UnitModel um in unitPool.Values) {
				if ((um.Id == _id) && (!um.HasBadge)) {
					if (isMaxLv) {
						if (um.IsMaxLv) {
							return um;
						}
					}
					else {
						return um;
					}
				}
			}
			return null;
		};
		// Adds one extra evolution. It takes another max-level copy of the base as the new base,
		// then one pooled unit for each material id from evoMaster.GetGup, stopping at the first
		// id below 1. If a material is missing it returns without adding the entry, but the units
		// already picked stay out of the pool.
		Action mtrItr = () => {
			UnitModel target = FindByUnit(baseUnitModel.Id, true);
			if (target == null) {
				return;
			}
			unitPool.Remove(target.Uid);
			EvolutionRequestParam erp = new EvolutionRequestParam(target.Uid, evoMaster.Id, target.SubAttrExp);
			for (int i = 0; i < GameUtility.EVOLUTION_MATERIAL_NUM_MAX; i++) {
				int mtr_id = evoMaster.GetGup(i);
				if (mtr_id < 1) {
					break;
				}
				UnitModel mtr = FindByUnit(mtr_id, false);
				if (mtr == null) {
					return;
				}
				erp.AddMaterial(mtr.Uid);
				unitPool.Remove(mtr.Uid);
			}
			res.Add(erp);
		};
		okItr();
		if (OkPack(baseUnitModel, resultUnitModel)) {
			// The loop starts at 1 because okItr already counted the first evolution; the cost is
			// added before the coin check even when mtrItr then finds no unit.
			for (int i = 1; i < GameUtility.EVO_PACK_NUM; i++) {
				evoTotalCost += evoCost;
				if (UserManager.Instance.User.Coin < evoTotalCost) {
					break;
				}
				mtrItr();
			}
		}
		return res;
	}

	/// <summary>
	/// Awakening sends a single request: the base uid plus every non-null material unit and jewel
	/// that Initialize recorded.
	/// </summary>
	private AwakenRequestParam GetAwakenRequestParam() {
		if (!ButtonEnable) {
			return null;
		}

		AwakenRequestParam prm = new AwakenRequestParam(baseUnitModel.Uid);
		for (int i = 0, iend = materialUnitModels.Length; i < iend; i++) {
			UnitModel mat = materialUnitModels[i];
			if (mat == null) {
				continue;
			}
			prm.AddMaterial(mat.Uid);
		}
		for (int i = 0; i < materialJewels.Length; i++) {
			JewelModel mat = materialJewels[i];
			if (mat == null) {
				continue;
			}
			prm.AddMaterialJewel(mat.id);
		}
		return prm;
	}

	/// <summary>
	/// Sets up the screen for the unit selected in MenuManager. It fills the shared model fields,
	/// starts loading the animations, and ends by triggering the fade-in.
	/// </summary>
	protected override void Initialize(int arg, bool animated) {
		base.Initialize(arg, animated);
		bool isAwaken = MenuManager.Instance.IsAwaken;
		int uid = MenuManager.Instance.evolutionSelectedUserUnitId;
		GameUtility.Assert(uid > 0, TAG, "UserUnitId is not selected");

		List<int> loadAssetBundles = new List<int>();

		baseUnitModel = UserManager.Instance.User.GetUnit(uid);
		baseUnit.Setup(baseUnitModel, false);
		baseUnitProperty.SetupWithDetailBadge(baseUnitModel, false, false);
		// Holds the negation of IsMaxLv: it is true when the base is not yet at max level, and
		// then the action is blocked and a level caution is shown.
		bool isMaxLevel = !baseUnitModel.IsMaxLv;
		loadAssetBundles.Add(baseUnitModel.Id);
		// Awaken mode hides the evolution frames and swaps the help text, the button sprites and
		// the caution texts; the evolution branch does the reverse.
		if (isAwaken) {
			UnityUtility.Deactive(transform.Find("Anchor/BaseFrame/EvolutionBase").gameObject);
			UnityUtility.Deactive(transform.Find("Anchor/ResultFrame/EvolutionResult").gameObject);
			UIShadowTextController LvHelp = transform.Find("Anchor/AttentionLabel").GetComponent<UIShadowTextController>();
			UnityUtility.SetText(LvHelp, StringUtility.Menu.Units.UnitEvolutionView.LevelTakeOver);
			button.buttonEnableSprite = "mmi_b_kkaihou_b";
			button.buttonDisableSprite = "mmi_b_kkaihou_a";
			button.UpdateSpriteIds();
			cantEvolutionLabel.SetLable(StringUtility.Menu.Units.UnitEvolutionView.CantAwaken);
			lackOfMaterialLabel.SetLable(StringUtility.Menu.Units.UnitEvolutionView.LackOfAwakenMaterial);
			lackOfAwakenLevelLabel.SetLable(StringUtility.Menu.Units.UnitEvolutionView.LackOfAwakenLevel);
			costOverErrorLabel.SetLable(StringUtility.Menu.Units.UnitEvolutionView.AwakenCostOver);
		}
		else {
			UnityUtility.Deactive(transform.Find("Anchor/BaseFrame/AwakenBase").gameObject);
			UnityUtility.Deactive(transform.Find("Anchor/ResultFrame/AwakenResult").gameObject);
			UIShadowTextController LvHelp = transform.Find("Anchor/AttentionLabel").GetComponent<UIShadowTextController>();
			UnityUtility.SetText(LvHelp, StringUtility.Menu.Units.UnitEvolutionView.LevelRewind);
			button.buttonEnableSprite = "mmi_b_shinka_b";
			button.buttonDisableSprite = "mmi_b_shinka_a";
			button.UpdateSpriteIds();
			cantEvolutionLabel.SetLable(StringUtility.Menu.Units.UnitEvolutionView.CantEvolution);
			lackOfMaterialLabel.SetLable(StringUtility.Menu.Units.UnitEvolutionView.LackOfEvolutionMaterial);
			costOverErrorLabel.SetLable(StringUtility.Menu.Units.UnitEvolutionView.EvolutionCostOver);
		}

		if (isAwaken) {
			resultUnitModel = UnitUtility.GetAwakenDash(baseUnitModel);
		}
		else {
			resultUnitModel = UnitUtility.GetEvoluted(baseUnitModel);
		}

		// Both conditions are needed; a locked result keeps the unknown placeholders visible and
		// hides the real result cell.
		evolutionUnitUnlocked = resultUnitModel != null && UserManager.Instance.User.IsUnitUnlocked(resultUnitModel.Id);


		if (resultUnitModel != null) {
			resultUnitObj.SetActive(evolutionUnitUnlocked);
			resultUnit.Setup(resultUnitModel, false);
			resultUnitProperty.SetupWithDetailBadge(resultUnitModel, false, false);

			if (evolutionUnitUnlocked) {
				loadAssetBundles.Add(resultUnitModel.Id);
				resultUnknownUnit.SetActive(false);
				resultUnknownIcon.SetActive(false);
			}
		}
		else {
			resultUnitProperty.Clear();
			resultSkillObj.SetActive(false);
			resultLSkillObj.SetActive(false);
			resultUnitObj.SetActive(false);
		}
		// Awakening uses a fixed coin cost, while evolution cost depends on the result's rarity.
		int evoluteCost = isAwaken ? UnitModel.GetUnitAwakenCoinCost() : UnitModel.GetUnitEvolutionCost(resultUnitModel.Rarity);
		bool lackOfCoin = (UserManager.Instance.User.Coin < evoluteCost);
		costNum.Text = MenuUtility.Commalize(evoluteCost);

		//ベースユニットは入れ替えられません。
		bool deleteBase = !UserManager.Instance.CanReplaceUnit(baseUnitModel.Uid, resultUnitModel.Cost);

		// OnCreateUnitAnim is called for the loaded ids; the list holds the base id and, only when
		// the result is unlocked, the result id.
		assetHelper.LoadUnitAssetBundle(loadAssetBundles, OnCreateUnitAnim, null);

		UnitEvolutionModel umem = MenuUtility.GetUnitEvolutionModel(baseUnitModel.Uid, false, MenuManager.Instance.IsAwaken);
		bool lackOfMaterial = false;
		bool containsDecked = false;
		bool containsExplore = false;
		bool containsFavorite = false;
		UserModel u = UserManager.Instance.User;
		MenuManager m = MenuManager.Instance;
		// Both arrays are indexed by slot, so a slot holds either a unit or a jewel. The loop
		// assumes umem.materials and both arrays have an entry for every slot index.
		materialUnitModels = new UnitModel[umem.materialCount];
		materialJewels = new JewelModel[umem.materialCount];
		for(int i = 0; i < materialSlots.Length; i++) {
			UnitEvolutionMaterialModel materialModel = umem.materials[i];
			int materialId = materialModel.mid;
			// A mid of 0 marks an empty slot, which is cleared.
			if(materialId != 0) {
				bool consumable = materialModel.Consumable;
				if(consumable) {
					// Consumable jewels are looked up by the material id, and consumable units by
					// the uid the model already chose.
					if (materialModel.JewelConsumable) {
						materialJewels[i] = u.GetJewel(materialModel.mid);
						int ownedCount = Math.Min(materialJewels[i].cnt, MaterialCountMax);
						materialSlots[i].SetupJewel(materialJewels[i], string.Format(StringUtility.Menu.Jewels.JewelOwnedCount, ownedCount));
					} else {
						materialUnitModels[i] = u.GetUnit(materialModel.consumableUid);
						int ownedCount = Math.Min(materialModel.ownedCount, MaterialCountMax);
						materialSlots[i].Setup(materialUnitModels[i], consumable, string.Format(StringUtility.UNIT_OWNED_COUNT, ownedCount));
					}
				}
				else {
					// Any missing material blocks the action. For the caution, each such slot
					// records only one reason, checked in the order decked, exploring, favourite.
					lackOfMaterial = true;
					if(materialModel.containsDeckedUnit)
					{
						containsDecked = true;
					}
					else if(materialModel.containsExploreUnit) {
						containsExplore = true;
					}
					else if (materialModel.containsFavoriteUnit) {
						containsFavorite = true;
					}
					// A stand-alone model is built from the master id, so the slot can show which
					// unit is still needed.
					materialUnitModels[i] = UnitModel.GetUnitModel(materialId,0,1,1,0,0,0,null,null,0, null, false);
					materialSlots[i].Setup(materialUnitModels[i], consumable, string.Format(StringUtility.UNIT_OWNED_COUNT, materialModel.ownedCount));
				}
			}
			else {
				materialSlots[i].Clear();
			}
		}
		// Only hidden here; when a material is missing the object keeps the state it had in the
		// scene.
		if(!lackOfMaterial) {
			lackOfMaterialObj.SetActive(false);
		}

		bool isExplore = m.IsExploring(baseUnit.unitModel.Uid);

		// Every condition must pass: for example, a max-level base with enough coin and all
		// materials, but in an exploration, stays disabled and shows the explore caution.
		evolutable = !isMaxLevel && !lackOfCoin && !lackOfMaterial && !deleteBase && !isExplore;
		ButtonEnable = evolutable;
		// All cautions are hidden first, then at most one specific caution is shown, in priority
		// order: level, cost over, coin, favourite, base exploring, decked material, exploring
		// material.
		cantEvolutionObj.SetActive(false);
		lackOfLevelObj.SetActive(false);
		lackOfAwakenLevelObj.SetActive(false);
		costOverErrorObj.SetActive(false);
		favoriteErrorObj.SetActive(false);
		deckErrorObj.SetActive(false);
		exploreErrorObj.SetActive(false);
		lackOfCoinObj.SetActive(false);
		if(ButtonEnable) {

		}
		else if(isMaxLevel) {
			if(isAwaken) {
				lackOfAwakenLevelObj.SetActive(true);
			}else {
				lackOfLevelObj.SetActive(true);
			}
		}
		else if(deleteBase) {
			costOverErrorObj.SetActive(true);
		}
		else if(lackOfCoin) {
			lackOfCoinObj.SetActive(true);
		}
		else if (containsFavorite) {
			favoriteErrorObj.SetActive(true);
		}
		else if (isExplore) {
			exploreErrorObj.SetActive(true);
		}
		else if(containsDecked) {
			deckErrorObj.SetActive(true);
		}
		else if(containsExplore) {
			exploreErrorObj.SetActive(true);
		}
		// The generic caution is shown whenever the button is disabled, in addition to any
		// specific one; a missing material with no recorded reason shows only this one.
		if(!ButtonEnable) {
			cantEvolutionObj.SetActive(true);
		}
		showedCallback();
	}

	/// <summary>
	/// Closes any open detail view and, when the object is active, destroys both unit animations
	/// before finishing the hide animation.
	/// </summary>
	protected override void Finish(bool animated) {
		base.Finish(animated);
		unitDetailView.Close();
		if (gameObject.activeInHierarchy) {
			UnitFactory.Instance.DestroyUnitAnim(baseUnitAnim);
			UnitFactory.Instance.DestroyUnitAnim(resultUnitAnim);
			FinishHideAnimation();
		}
		else {
			FinishHideAnimation();
		}
	}

	/// <summary>
	/// After the fade-in, commits each slot's jewel frame sprite, then reports the show animation
	/// as finished; every slot must have the child "Anchor/Jewel/Frame".
	/// </summary>
	private void showedCallback() {
		StartCoroutine(SpriteAppearProduction(() => {
			for(int i = 0; i < materialSlotsObj.Length; i++) {
				tk2dCustomSprite frame = materialSlotsObj[i].transform.Find("Anchor/Jewel/Frame").GetComponent<tk2dCustomSprite>();
				frame.Commit();
			}
			FinishShowAnimation();
		}));
	}

	/// <summary>
	/// Sets alpha to elapsed/duration once per frame and then exactly 1 before calling whenEnd.
	/// Example: with a 0.05 s frame time the alphas go 0, 0.5, then 1.
	/// </summary>
	private IEnumerator SpriteAppearProduction(Action whenEnd) {
		float time = 0.0f;
		while(time < SpriteAppearProductionTime) {
			SetAlpha(time / SpriteAppearProductionTime);
			yield return null;
			time += Time.deltaTime;
		}
		SetAlpha(1.0f);

		if(whenEnd != null) {
			whenEnd();
		}
	}

	/// <summary>
	/// Mirror of the fade-in: alpha runs from 1 toward 0, is set to exactly 0, and then whenEnd is
	/// called.
	/// </summary>
	private IEnumerator SpriteDisappearProduction(Action whenEnd) {
		float time = 0.0f;
		while(time < SpriteDisappearProductionTime) {
			float alpha = 1.0f - time / SpriteDisappearProductionTime;
			SetAlpha(alpha);
			yield return null;
			time += Time.deltaTime;
		}
		SetAlpha(0.0f);
		if(whenEnd != null) {
			whenEnd();
		}
	}

	#region Messages
	/// <summary>
	/// Button handler, which hands off to AwakenMessage in awaken mode. It ignores taps during
	/// animation, while the detail view is open, or while disabled, and otherwise asks the user to
	/// confirm the evolution list.
	/// </summary>
	public void EvolutionMessage() {
		if (MenuManager.Instance.IsAwaken) {
			AwakenMessage();
			return;
		}
		if (IsAnimation()) {
			return;
		}
		if (unitDetailView.isOpen) {
			return;
		}
		if (!ButtonEnable) {
			return;
		}
		List<EvolutionRequestParam> prms = GetCanEvolutionList();
		if (prms == null || prms.Count < 1) {
			return;
		}
		Action evoAction = () => {
			// Asset loading is stopped before the request so it does not run alongside the
			// evolution call.
			assetHelper.Stop();

			Action<bool> attempt = null;
			// Declared first and assigned afterwards so the retry dialog can call it again with
			// retry set to true.
			attempt = (bool retry) => {
				DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING);
				EvolutionRequestParams erps = new EvolutionRequestParams(prms);
				bool skipResult = SkipResult;
				MenuManager.Instance.RequestEvolution(erps, (EvolutionResultModel res) => {
					// Packs and skipped results end with a completion dialog that states how many
					// evolutions ran, then pop this view; otherwise the result overlay is shown
					// after its bundles load.
					if (erps.IsPack || skipResult) {
						DialogManager.Instance.Hide(() => {
							DialogManager.Instance.ShowDialog(StringUtility.UNIT_EVOLUTION_DIALOG_COMPLITE, string.Format(StringUtility.UNIT_EVOLUTION_DIALOG_PACK_RESULT, resultUnitModel.Name, UnityUtility.NumString(erps.Count)), StringUtility.OK, () => {
								navigation.PopViewController(animated: true, popCount_: 1);
							}, false);
						});
					}
					else {
						LoadResultUnitAssetBundle();
					}
				}, (WWW_ERROR_CODE errorCode) => {
					DialogManager.Instance.Hide(() => {
						// EvolutionFailed clears the pending requests and returns to the title
						// screen; other errors offer a retry, and declining it also returns to the
						// title.
						if (errorCode == WWW_ERROR_CODE.EvolutionFailed) {
							WWWManager.Instance.Clear();
							DialogManager.Instance.ShowSimpleDialog(StringUtility.ERROR_FATAL_ERROR, StringUtility.YES, () => {
								SceneManager.Instance.GoToTitle();
							});
						}
						else {
							DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode, () => {
								attempt(true);
							}, () => {
								WWWManager.Instance.Clear();
								DialogManager.Instance.ShowSimpleDialog(StringUtility.ERROR_FATAL_ERROR, StringUtility.YES, () => {
									SceneManager.Instance.GoToTitle();
								});
							});
						}
					});
				}, retry);
			};
			attempt(false);
		};

		string ex = baseUnit.Favorite ? StringUtility.UNIT_EVOLUTION_DIALOG_FAVORITE_EXPLAIN :
										StringUtility.UNIT_EVOLUTION_DIALOG_EXPLAIN;
		if (HasBadge(prms)) {
			ex += StringUtility.UNIT_DIALOG_HAS_BADGE;
		}
		// With several entries, the three buttons are back (does nothing), evolve once (cuts the
		// list to its first entry), and evolve all; a single entry gets a plain confirm dialog.
		if (prms.Count > 1) {
			DialogManager.Instance.Show3ButtonDialog(StringUtility.UNIT_EVOLUTION_DIALOG_TITLE, ex, StringUtility.BACK, 
				string.Format(StringUtility.UNIT_EVOLUTION_DIALOG_PACK_YES, UnityUtility.NumString(1)), 
				string.Format(StringUtility.UNIT_EVOLUTION_DIALOG_PACK_YES, UnityUtility.NumString(prms.Count)), 
				true, true, true,
				() => {

				},
				() => {
					int removeCount = prms.Count - 1;
					prms.RemoveRange(1, removeCount);
					evoAction();
				},
				() => {
					evoAction();
				});
		}
		else {
			DialogManager.Instance.ShowMenuDialog(StringUtility.UNIT_EVOLUTION_DIALOG_TITLE, ex, StringUtility.UNIT_EVOLUTION_DIALOG_YES, StringUtility.BACK, evoAction);
		}
	}

	/// <summary>
	/// Same flow as evolution, but with one awaken request, no pack choice, and AfterAwaken once
	/// the result has been shown.
	/// </summary>
	public void AwakenMessage() {
		if (IsAnimation()) {
			return;
		}
		if (unitDetailView.isOpen) {
			return;
		}
		if (!ButtonEnable) {
			return;
		}

		AwakenRequestParam prms = GetAwakenRequestParam();
		// Read when the button is tapped, before the user confirms and before the request is sent.
		bool skipResult = SkipResult;
		Action evoAction = () => {
			assetHelper.Stop();

			Action<bool> attempt = null;
			attempt = (bool retry) => {
				DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING);
				MenuManager.Instance.RequestAwaken(prms, (AwakenResultModel res) => {
					if (skipResult) {
						DialogManager.Instance.Hide(() => {
							DialogManager.Instance.ShowDialog(StringUtility.Menu.Units.UnitEvolutionView.DialogAwakenComplete, string.Format(StringUtility.Menu.Units.UnitEvolutionView.DialogAwakenResult, resultUnitModel.Name), StringUtility.OK, AfterAwaken, false);
						});
					}
					else {
						LoadResultUnitAssetBundle();
					}
				}, (WWW_ERROR_CODE errorCode) => {
					DialogManager.Instance.Hide(() => {
						if (errorCode == WWW_ERROR_CODE.EvolutionFailed) {
							WWWManager.Instance.Clear();
							DialogManager.Instance.ShowSimpleDialog(StringUtility.ERROR_FATAL_ERROR, StringUtility.YES, () => {
								SceneManager.Instance.GoToTitle();
							});
						} else {
							DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode, () => {
								attempt(true);
							}, () => {
								WWWManager.Instance.Clear();
								DialogManager.Instance.ShowSimpleDialog(StringUtility.ERROR_FATAL_ERROR, StringUtility.YES, () => {
									SceneManager.Instance.GoToTitle();
								});
							});
						}
					});
				}, retry);
			};
			attempt(false);
		};

		string ex = baseUnit.Favorite ? StringUtility.UNIT_AWAKEN_DIALOG_FAVORITE_EXPLAIN :
										StringUtility.UNIT_AWAKEN_DIALOG_EXPLAIN;
		if (HasBadgeAwaken(prms)) {
			ex += StringUtility.UNIT_DIALOG_HAS_BADGE;
		}
		DialogManager.Instance.ShowMenuDialog(StringUtility.UNIT_AWAKEN_DIALOG_TITLE, ex, StringUtility.UNIT_AWAKEN_DIALOG_YES, StringUtility.BACK, evoAction);
	}

	/// <summary>
	/// True if any extra base (the selected base is skipped) or any material in any entry carries a
	/// badge; uids that resolve to no unit are ignored.
	/// </summary>
	private bool HasBadge(List<EvolutionRequestParam> prms) {
		foreach (EvolutionRequestParam prm in prms) {
			if (prm.baseUid != baseUnitModel.Uid) {
				UnitModel t = UserManager.Instance.User.GetUnit(prm.baseUid);
				if (t != null && t.HasBadge) {
					return true;
				}
			}
			foreach (int mt in prm.materialUids) {
				UnitModel t = UserManager.Instance.User.GetUnit(mt);
				if (t != null && t.HasBadge) {
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Checks only the material units; the base and the jewels are not checked.
	/// </summary>
	private bool HasBadgeAwaken(AwakenRequestParam prm) {
		foreach (int mt in prm.materialUids) {
			UnitModel t = UserManager.Instance.User.GetUnit(mt);
			if (t != null && t.HasBadge) {
				return true;
			}
		}
		return false;
	}
	#endregion

	/// <summary>
	/// Loads the bundles the result overlay needs: the base and either the result or, for an
	/// awaken-dash result, its awaken unit. On success it hides the loading dialog and shows the
	/// overlay; on failure the retry dialog calls this method again.
	/// </summary>
	private void LoadResultUnitAssetBundle() {
		List<int> uLoad = new List<int>();
		uLoad.Add(baseUnitModel.Id);
		if(resultUnitModel.isAwakenDashUnit) {
			uLoad.Add(MasterManager.Instance.GetAwakenUnit(resultUnitModel.Id).Id);
		}
		else {
			uLoad.Add(resultUnitModel.Id);
		}
		assetHelper.LoadUnitAssetBundleComplite(uLoad, (WWW_RESULT rCode, WWW_ERROR_CODE errorCode) => {
			DialogManager.Instance.Hide(() => {
				if(rCode == WWW_RESULT.SUCCESS) {
					CreateResultView();
				}else {
					DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode, () => {
						LoadResultUnitAssetBundle();
					}, false);
				}
			});
		});
	}

	/// <summary>
	/// A long press on the base cell opens its detail view. On close, it refreshes the favourite
	/// mark, restores the button from evolutable (not recomputed), rebuilds the result model and
	/// refreshes the badges.
	/// </summary>
	private void RecievedCellLongMessage(GameObject obj) {
		if (IsAnimation()) {
			return;
		}
		if (unitDetailView.isOpen) {
			return;
		}
		if (DialogManager.Instance.IsShowDialog) {
			return;
		}
		UnitCellController unit_cell = obj.GetComponent<UnitCellController>();
		if (unit_cell != null && unit_cell.unitModel != null) {
			unitDetailView.Open(unit_cell.unitModel,
				() => {
					unit_cell.Favorite = MenuManager.Instance.FavoriteUnitContains(unit_cell.unitModel.Uid);
					ButtonEnable = evolutable;
					cantEvolutionObj.SetActive(!ButtonEnable);
					if(MenuManager.Instance.IsAwaken) {
						resultUnitModel = UnitUtility.GetAwakenDash(baseUnitModel);
					}
					else {
						resultUnitModel = UnitUtility.GetEvoluted(baseUnitModel);
					}
					UpdateUnitInfo();
				}, true, false);
		}
	}

	/// <summary>
	/// Opens the detail view for the result model; it does nothing when there is none.
	/// </summary>
	private void RecievedResultCellLongMessage(GameObject obj) {
		if (IsAnimation()) {
			return;
		}
		if (unitDetailView.isOpen) {
			return;
		}
		if (DialogManager.Instance.IsShowDialog) {
			return;
		}
		if(resultUnitModel == null) {
			return;
		}
		unitDetailView.Open(resultUnitModel, null, true, false);
	}

	/// <summary>
	/// Opens the master data view for the material's unit id rather than a user-owned instance,
	/// since missing materials are stand-alone models.
	/// </summary>
	private void RecievedMaterialCellLongMessage(GameObject obj) {
		if (IsAnimation()) {
			return;
		}
		if (unitDetailView.isOpen) {
			return;
		}
		if (DialogManager.Instance.IsShowDialog) {
			return;
		}
		UnitCellController unit_cell = obj.GetComponent<UnitCellController>();
		if (unit_cell == null || unit_cell.unitModel == null) {
			return;
		}
		UnitMasterModel m = MasterManager.Instance.GetUnit(unit_cell.unitModel.Id);
		unitDetailView.OpenMaster(m, 1, null, true, false);
	}

	/// <summary>
	/// Shows the jewel's detail dialog under the same guards as the other long presses.
	/// </summary>
	private void RecievedMaterialJewelCellLongMessage(GameObject obj) {
		if (IsAnimation()) {
			return;
		}
		if (unitDetailView.isOpen) {
			return;
		}
		if (DialogManager.Instance.IsShowDialog) {
			return;
		}
		JewelCellController jewelCell = obj.GetComponent<JewelCellController>();
		if (jewelCell == null || jewelCell.JewelModel == null) {
			return;
		}
		MenuUtility.ShowJewelDetailDialog(jewelCell.JewelModel, null);
	}

	/// <summary>
	/// The back key is handled only by the detail view; its return value decides the result.
	/// </summary>
	public override bool BackMessage(bool goToTop = false) {
		return unitDetailView.BackMessage();
	}

	/// <summary>
	/// Sprites get their original alpha times the factor, so 0.6 at a factor of 0.5 becomes 0.3.
	/// Texts get the factor directly and are committed, and battle icons are updated only once they
	/// exist.
	/// </summary>
	private void SetAlpha(float alpha) {
		for(int i = 0; i < alphaAnimationSprites.Length; i++) {
			tk2dBaseSprite sprite = alphaAnimationSprites[i];
			float spriteOriginalAlpha = alphaAnimationSpritesOriginal[i];
			Color color = sprite.color;
			color.a = spriteOriginalAlpha * alpha;
			sprite.color = color;
		}
		foreach(tk2dTextMesh text in alphaAnimationTexts) {
			Color color = text.color;
			text.color = new Color(color.r, color.g, color.b, alpha);
			text.Commit();
		}
		if(baseBattleIcon != null) {
			baseBattleIcon.SetAlpha(alpha);
		}
		if(resultBattleIcon != null) {
			resultBattleIcon.SetAlpha(alpha);
		}
	}

	/// <summary>
	/// Recursively sets the layer on every descendant of trans, but not on trans itself.
	/// </summary>
	private void ChangeLayer(Transform trans, int layer) {
		foreach(Transform t in trans) {
			t.gameObject.layer = layer;
			ChangeLayer(t, layer);
		}
	}

	/// <summary>
	/// Called once per loaded id. A match is decided by AssetId, so when base and result share an
	/// asset, one callback creates both animations. Dir 1 flips the animation.
	/// </summary>
	private void OnCreateUnitAnim(int id) {
		UnitFactory uf = UnitFactory.Instance;
		UnitMasterModel m = MasterManager.Instance.GetUnit(id);
		if(baseUnitModel.AssetId == m.AssetId) {
			baseUnitAnim = uf.CreateUnitAnimByAssetId(baseUnitModel.AssetId, true, baseBattleIconObj, GameUtility.MENU_UNIT_ANIM_SCALE);
			if(baseUnitAnim != null) {
				baseBattleIcon = baseUnitAnim.GetComponent<AnimationController>();
				baseBattleIcon.Flip = baseUnitModel.Dir == 1;
			}
		}
		if (evolutionUnitUnlocked && resultUnitModel != null && resultUnitModel.AssetId == m.AssetId) {
			resultUnitAnim = uf.CreateUnitAnimByAssetId(resultUnitModel.AssetId, true, resultBattleIconObj, GameUtility.MENU_UNIT_ANIM_SCALE);
			if(resultUnitAnim != null) {
				resultBattleIcon = resultUnitAnim.GetComponent<AnimationController>();
				resultBattleIcon.Flip = resultUnitModel.Dir == 1;
			}
		}
	}

	/// <summary>
	/// Shows the overlay that fits the mode; closing it pops this view, directly for evolution and
	/// through AfterAwaken for awakening.
	/// </summary>
	private void CreateResultView() {
		if(MenuManager.Instance.IsAwaken) {
			OverlayManager.Instance.ShowAwakenResult(AfterAwaken, null);
		}
		else {
			OverlayManager.Instance.ShowEvolutionResult(() => {
				navigation.PopViewController(animated: true, popCount_: 1);
			}, null);
		}
	}

	/// <summary>
	/// Lets the awaken tutorial check run before this view is popped.
	/// </summary>
	private void AfterAwaken() {
		MenuManager.Instance.CheckAwakenTutorial(() => {
			navigation.PopViewController(animated: true, popCount_: 1);
		});
	}

	/// <summary>
	/// Result badges are refreshed only while the result cell is shown, since a locked result keeps
	/// it hidden.
	/// </summary>
	private void UpdateUnitInfo() {
		baseUnitProperty.SetupWithDetailBadge(baseUnitModel, false, false);
		baseUnitProperty.UpdateBadges();
		resultUnitProperty.SetupWithDetailBadge(resultUnitModel, false, false);
		if (resultUnitObj.activeSelf) {
			resultUnitProperty.UpdateBadges();
		}
	}
}
