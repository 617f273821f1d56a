/*
 * Runs the gacha menu screen. It shows a tab bar of gacha kinds (point, rare, and the optional
 * event and extra gachas), a background that slides when it changes, one group of draw buttons per
 * tab, a lineup list and a mission list. It also runs the request, error and retry flow for each
 * kind of draw. A private State value gates input. Each frame the Unity Update loop compares
 * cached begin-at strings with UserManager's, and a mismatch drives UpdateAssetVersion,
 * UpdateTabTypes and BgChange to rebuild tabs and artwork. Transitions are chained through cut-in,
 * slide and dialog callbacks, and the resting states TabView, LineUp and Mission are set only when
 * those callbacks fire. A draw goes from GachaRun to TryStoneGacha, TryPointGacha, TryExtraGacha
 * or the local tutorial lottery, then loads unit bundles and ends in CreateGachaMachineView.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ext;
using UnityEngine;

/// <summary>
/// 魔法石ガチャメニュー画面クラス
/// </summary>
public class GachaTopController : UIViewController
{
	/// <summary>
	/// Tag that ButtonGachaIdToGachaId passes to GameUtility.FatalError when it cannot map an id.
	/// </summary>
	private const string TAG = "GachaTopController";

	/// <summary>
	/// Horizontal distance, in local units, that the lineup button travels on cut-in and cut-out.
	/// </summary>
	private static readonly float LINEUP_CUTIN_MOVE_AMOUNT = 200f;

	/// <summary>
	/// Duration in seconds shared by the screen fade-in, the background slides, the banner slides
	/// and the lineup button cut-in.
	/// </summary>
	private const float SpriteAppearProductionTime = 0.2f;

	/// <summary>
	/// Position in tabTypes. UpdateTabTypes writes Gp at index 0 and Rare at index 1 every time, so
	/// index 1 always means the rare tab after a rebuild.
	/// </summary>
	private const int TabIndexGp = 0;

	private const int TabIndexRare = 1;

	/// <summary>
	/// Also used as an index into tabs: GetTabController picks this tab bar layout when event and
	/// extra gachas both run.
	/// </summary>
	private const int TabIndexEx = 2;

	private const int TabIndexEx2 = 3;

	/// <summary>
	/// Fades the whole screen in on first show, and out in Finish and in ChangeList.
	/// </summary>
	private AlphaAnimationController alphaAnimation;

	#region ガチャページ背景

	/// <summary>
	/// Background roots. Slot 0 is the resting background and slot 1 is the incoming one that
	/// BgChange slides in, so Awake and BgChange need at least two.
	/// </summary>
	[SerializeField]
	private GameObject[] bgRootObjs;

	/// <summary>
	/// Filled in Awake in step with bgRootObjs. The Update*BgSprite methods index it by slot
	/// number.
	/// </summary>
	private tk2dSprite[] bgSprites;

	private tk2dSpriteAnchor[] bgSpriteAnchors;

	/// <summary>
	/// Taken only from background root 0. It dims the background to 50 % grey while a list view is
	/// open and brings it back to white afterwards.
	/// </summary>
	private ColorAnimationController bgColorAnimation;

	private CutinController[] bgCutins;

	#endregion

	#region タブ関連

	/// <summary>
	/// One tab bar per layout. GetTabController picks index 0, 1 or 2 depending on whether the
	/// event and extra gachas exist.
	/// </summary>
	[SerializeField]
	private GameObject[] tabObjs;

	private GachaTabController[] tabs;

	/// <summary>
	/// One button group per GachaTabType. GetButtonController indexes it by the enum's integer
	/// value.
	/// </summary>
	[SerializeField]
	private GameObject[] buttonObjs;

	private GachaButtonController[] buttons;

	/// <summary>
	/// Cells of all button groups joined in button order. A cell's position here is the index
	/// GachaMessage receives and the slot SetupGacha fills from the master gacha list.
	/// </summary>
	private List<GameObject> gachaCellObjs;

	private GachaCellController[] gachaCells;

	#endregion

	#region ガチャ一覧関連

	[SerializeField]
	private GameObject lineupButtonObj;

	[SerializeField]
	private GameObject lineupObj;

	private CutinController lineupCutin;

	private ArrowAnimationController lineupArrow;

	[SerializeField]
	private GameObject bannerObj;

	private CutinController bannerCutin;

	[SerializeField]
	private GameObject lineupNoticeObj;

	private CutinController lineupNoticeCutin;

	private tk2dTextMesh lineupNoticeText;

	/// <summary>
	/// Runs the staggered slide-in and slide-out of cells. The lineup list and the mission list
	/// share it, and SetCell rebinds it to whichever list was built last.
	/// </summary>
	private UISlideAnimController mSlideAnimController;

	#endregion

	#region ガチャミッション一覧関連

	[SerializeField]
	private GameObject missionBannerRoot;

	/// <summary>
	/// Banner on the tab view for the current mission. Its list callback is TriggerGachaMission.
	/// </summary>
	[SerializeField]
	private GachaMissionBannerController missionBanner;

	[SerializeField]
	private GameObject missionTitleBannerObj;

	private CutinController missionTitleBannerCutin;

	[SerializeField]
	private tk2dTextMesh missionTitleLabel;

	[SerializeField]
	private tk2dTextMesh missionCountLabel;

	[SerializeField]
	private GameObject tutorialArrowRoot;

	[SerializeField]
	private GameObject scrollViewObj;

	private UIScrollViewController mScrollController;

	[SerializeField]
	private GameObject missionScrollViewObj;

	private UIScrollViewController missionScrollController;

	/// <summary>
	/// Position of the current mission in the mission list sorted by sequence. CreateMissionList
	/// sets it and ShowMission scrolls to it.
	/// </summary>
	private int missionFocusIndex;

	#endregion

	/// <summary>
	/// Created in Initialize only when absent, then closed and cleared in Finish. While it is open,
	/// back navigation is handed to it and Update and the banner taps wait.
	/// </summary>
	private UnitDetailViewDelegate unitDetailView;
	private UserManager userMan;

	// ガチャ背景データバージョン
	private int gpGachaBonusAVer;
	/// <summary>
	/// Asset versions passed to CommonFactory.GetGachaData when loading bonus or event artwork.
	/// UpdateAssetVersion rereads all four on every call.
	/// </summary>
	private int rareGachaBonusAVer;
	private int eventGachaAVer;
	private int extraGachaAVer;

	/// <summary>
	/// Cached begin-at strings from UserManager. An empty value means that gacha or bonus is not
	/// running, and any mismatch with the live value makes Update start a refresh.
	/// </summary>
	private string gpGachaBonusBeginAt = string.Empty;
	private string rareGachaBonusBeginAt = string.Empty;
	private string eventGachaBeginAt = string.Empty;
	private string extraGachaBeginAt = string.Empty;

	/// <summary>
	/// Collection held by bgSprites[0] in Awake, before any artwork swap. Every SetDefault*Sprite
	/// method falls back to it.
	/// </summary>
	private tk2dSpriteCollectionData originalSpriteCollection;

	/// <summary>
	/// Index into tabTypes, not a GachaTabType value. ActiveTab converts between the two.
	/// </summary>
	private int activeTabIndex = TabIndexRare;

	/// <summary>
	/// Tab order currently shown, rebuilt by UpdateTabTypes. Unused trailing slots hold Invalid.
	/// </summary>
	private GameUtility.GachaTabType[] tabTypes = new GameUtility.GachaTabType[4];

	/// <summary>
	/// Initialize and every value ending in Showing, Hiding or Changing mark a running transition.
	/// IsStateChanging treats those as busy until a callback sets TabView, LineUp or Mission.
	/// </summary>
	private enum State
	{
		Initialize,
		TabView,
		TabViewShowing,
		TabViewHiding,
		TabViewChanging,
		LineUp,
		LineUpShowing,
		LineUpHiding,
		Mission,
		MissionShowing,
		MissionHiding,
	}

	private State state;
	/// <summary>
	/// Set by Update when begin-at data changed and cleared inside UpdateAssetVersion. While it is
	/// set, tab, draw, lineup, banner and unit detail input is ignored.
	/// </summary>
	private bool gachaUpdating;
	/// <summary>
	/// Result of MenuManager.HasGachaEvent at the last refresh. BgChange records the last seen
	/// event only while it is true.
	/// </summary>
	private bool hasGachaEvent;

	private AssetBundleHelper assetHelper;
	private UnitFactory unitFactory;

	/// <summary>
	/// Mission run count for the active tab, read just before a stone or point draw request.
	/// HasGachaMissionAchieved uses it to find which thresholds that draw crossed.
	/// </summary>
	private int lastGachaCount;

	/// <summary>
	/// Unit ids whose asset bundles the lineup still needs. It is set when the lineup finishes
	/// sliding in and set to null only when every bundle has loaded.
	/// </summary>
	private List<int> requestedAssetIds;

	/// <summary>
	/// An open unit detail view handles back first. From the lineup or mission list, back animates
	/// to the tab view, fades the background from grey to white over 0.1 s and returns false. In
	/// any other state the base class decides.
	/// </summary>
	public override bool BackMessage(bool goToTop = false)
	{
		if ((unitDetailView != null) && unitDetailView.isOpen)
		{
			return unitDetailView.BackMessage();
		}

		if (state == State.LineUp)
		{
			HideLineup(() => {
				ShowTabView(null);
				bgColorAnimation.StartChange(new Color(0.5f, 0.5f, 0.5f), new Color(1, 1, 1), 0.1f, null);
			});
			return false;
		}
		if (state == State.Mission)
		{
			HideMission(() => {
				ShowTabView(null);
				bgColorAnimation.StartChange(new Color(0.5f, 0.5f, 0.5f), new Color(1, 1, 1), 0.1f, null);
			});
			return false;
		}

		return base.BackMessage(goToTop);
	}

	protected override void Awake()
	{
		base.Awake();

		// 背景
		bgSprites = new tk2dSprite[bgRootObjs.Length];
		bgSpriteAnchors = new tk2dSpriteAnchor[bgRootObjs.Length];
		bgCutins = new CutinController[bgRootObjs.Length];
		// Fills the background arrays in step with the roots. The color animation is read from
		// root 0 only.
		for (int i = 0; i < bgSprites.Length; i++)
		{
			bgSprites[i] = bgRootObjs[i].GetComponentInChildren<tk2dSprite>();
			bgSpriteAnchors[i] = bgRootObjs[i].GetComponentInChildren<tk2dSpriteAnchor>();
			bgCutins[i] = bgRootObjs[i].GetComponent<CutinController>();
			if (i == 0)
			{
				bgColorAnimation = bgRootObjs[i].GetComponentInChildren<ColorAnimationController>();
			}
		}

		// タブ
		tabs = new GachaTabController[tabObjs.Length];
		for (int i = 0; i < tabObjs.Length; i++)
		{
			tabs[i] = tabObjs[i].GetComponent<GachaTabController>();
		}

		// ボタン
		buttons = new GachaButtonController[buttonObjs.Length];
		gachaCellObjs = new List<GameObject>();
		// Joins each group's ButtonObjs into one list. For example, groups with 1 and 2 cells give
		// indices 0 and 1–2, so the index of a cell depends on the size of every earlier group.
		for (int i = 0; i < buttonObjs.Length; i++)
		{
			buttons[i] = buttonObjs[i].GetComponent<GachaButtonController>();

			for (var j = 0; j < buttons[i].ButtonObjs.Length; j++)
			{
				gachaCellObjs.Add(buttons[i].ButtonObjs[j]);
			}
		}

		// ガチャセル
		gachaCells = new GachaCellController[gachaCellObjs.Count];
		for (int i = 0; i < gachaCells.Length; i++)
		{
			gachaCells[i] = gachaCellObjs[i].GetComponent<GachaCellController>();
		}

		// ガチャ一覧
		lineupCutin = lineupObj.GetComponent<CutinController>();
		lineupArrow = lineupObj.GetComponent<ArrowAnimationController>();

		bannerCutin = bannerObj.GetComponent<CutinController>();

		missionTitleBannerCutin = missionTitleBannerObj.GetComponent<CutinController>();

		lineupNoticeCutin = lineupNoticeObj.GetComponent<CutinController>();
		lineupNoticeText = lineupNoticeObj.GetComponentInChildren<tk2dTextMesh>();

		// その他
		originalSpriteCollection = bgSprites[0].Collection;
		// Read here, before any refresh can swap artwork, so it keeps the built-in default
		// collection.
		alphaAnimation = gameObject.GetComponent<AlphaAnimationController>();

		mScrollController = scrollViewObj.GetComponent<UIScrollViewController>();
		missionScrollController = missionScrollViewObj.GetComponent<UIScrollViewController>();

		mSlideAnimController = GetComponent<UISlideAnimController>();

		// Update returns early while userMan is null, so nothing refreshes before this assignment.
		userMan = UserManager.Instance;
		unitFactory = UnitFactory.Instance;
	}

	protected override void Start()
	{
		base.Start();

		// Creates the helper used for unit bundle loading unless one already exists.
		if (assetHelper == null)
		{
			assetHelper = AssetBundleHelper.Create(gameObject);
		}
		// Every piece starts hidden and fully transparent. Initialize then fades and slides them
		// in.
		alphaAnimation.SetAlpha(0);
		for (int i = 0; i < buttonObjs.Length; i++)
		{
			buttonObjs[i].SetActive(false);
		}

		for (int i = 0; i < tabObjs.Length; i++)
		{
			tabObjs[i].SetActive(false);
		}

		lineupObj.SetActive(false);
		lineupArrow.Disabled = true;

		scrollViewObj.SetActive(false);
		missionScrollViewObj.SetActive(false);
		bannerObj.SetActive(false);

		missionBanner.gameObject.SetActive(false);
		missionTitleBannerObj.SetActive(false);

		lineupNoticeText.text = StringUtility.GACHA_LINEUP_NOTICE;
		lineupNoticeText.Commit();
		lineupNoticeObj.SetActive(false);

		for (int i = 0; i < bgRootObjs.Length; i++)
		{
			bgRootObjs[i].SetActive(false);
		}
	}

	protected override void Update()
	{
		base.Update();

		// 最初のアニメーション中は何もしない
		if (IsAnimation())
		{
			// Busy checks come first: the opening animation, an open unit detail, a dialog,
			// missing user data or a transitional state all postpone this frame's work.
			return;
		}

		if ((unitDetailView != null) && unitDetailView.isOpen)
		{
			return;
		}

		if (DialogManager.Instance.IsShowDialog)
		{
			return;
		}

		if (userMan == null)
		{
			return;
		}

		if (IsStateChanging())
		{
			return;
		}

		// While the lineup is idle and no web request runs, loading resumes for any lineup unit
		// bundles still pending. The list is cleared only in the all-loaded callback, so this
		// check repeats until then.
		if (state == State.LineUp && !WWWManager.Instance.IsLoading && requestedAssetIds != null && 0 < requestedAssetIds.Count)
		{
			StartUnitAnimLoading();
		}

		// 背景バージョン見て違ったらガチャスプライト入れ替え
		if (gpGachaBonusBeginAt != GetGpGachaBonusBeginAt() ||
			rareGachaBonusBeginAt != GetRareGachaBonusBeginAt() ||
			eventGachaBeginAt != GetEventGachaBeginAt() ||
			extraGachaBeginAt != GetExtraGachaBeginAt())
		{
			// A begin-at mismatch drops MenuManager's cached recommendations and sets
			// gachaUpdating, which blocks input until UpdateAssetVersion clears it.
			MenuManager.Instance.ClearCacheRecommendUnit();

			gachaUpdating = true;

			// Returning here leaves gachaUpdating set and the cache unchanged, so the same
			// mismatch is handled again on a later frame.
			if ((unitDetailView != null) && unitDetailView.isOpen)
			{
				return;
			}

			if (bgCutins[0].Moving)
			{
				return;
			}

			if (state == State.TabView)
			{
				// Event and extra presence is read before UpdateAssetVersion overwrites the cache,
				// so HideTabView hides the tab bar now on screen rather than the new layout.
				var currentHasE = HasEvent;
				var currentHasE2 = HasExtra;
				var now = WWWManager.Instance.Now;

				hasGachaEvent = MenuManager.Instance.HasGachaEvent(now);
				var updated = UpdateAssetVersion();
				var prevTab = ActiveTab;

				// A tab appeared or vanished. The old bar hides, tabTypes is rebuilt, the previous
				// tab stays active if it still exists, and the new background slides in before the
				// new bar shows.
				if (UpdateResultContains(updated, UpdateResult.TabChanged))
				{
					HideTabView(currentHasE, currentHasE2, () => {
						OnTabTypesChanged();

						ReactivateTab(prevTab, now);

						BgChange(() => {
							ShowTabView(null);
						});
						UpdateButtonSprites();
					});
				}
				else if (((prevTab == GameUtility.GachaTabType.Gp) && UpdateResultContains(updated, UpdateResult.GpBgChanged))
					|| ((prevTab == GameUtility.GachaTabType.Rare) && UpdateResultContains(updated, UpdateResult.RareBgChanged))
					|| ((prevTab == GameUtility.GachaTabType.Event) && UpdateResultContains(updated, UpdateResult.EventBgChanged))
					|| ((prevTab == GameUtility.GachaTabType.Extra) && UpdateResultContains(updated, UpdateResult.ExtraBgChanged)))
				{
					// Only the active tab's artwork changed. Its buttons go out, the new
					// background slides in, and then the buttons return with the new sprites.
					// Results that match neither branch only refresh the cache.
					ShowTabView(null);
					HideButton();

					BgChange(() => {
						ResetBgPosition();
						UpdateButtonSprites();
						ShowButton();
					});
				}
			}
			else if (state == State.LineUp || state == State.Mission)
			{
				// In a list view only rare, event and extra background changes on the active tab
				// are acted on. The list closes and the screen returns to the tab view; any other
				// result just updates the cache.
				var now = WWWManager.Instance.Now;

				hasGachaEvent = MenuManager.Instance.HasGachaEvent(now);
				var updated = UpdateAssetVersion();
				var prevTab = ActiveTab;

				if (((prevTab == GameUtility.GachaTabType.Rare) && UpdateResultContains(updated, UpdateResult.RareBgChanged))
					|| ((prevTab == GameUtility.GachaTabType.Event) && UpdateResultContains(updated, UpdateResult.EventBgChanged))
					|| ((prevTab == GameUtility.GachaTabType.Extra) && UpdateResultContains(updated, UpdateResult.ExtraBgChanged)))
				{
					HideListView(state, () => {
						// TabView is set directly because ShowTabView runs later, inside
						// BgChange's completion callback.
						SetState(State.TabView);
						ResetBgPosition();

						OnHideListView();

						OnTabTypesChanged();

						ReactivateTab(prevTab, now);

						BgChange(() => {
							bgColorAnimation.RevertColor();
							ShowTabView(null);
						});
						UpdateButtonSprites();
					});
				}
			}
		}
	}

	protected override void Initialize(int arg, bool animated)
	{
		base.Initialize(arg, animated);

		GameManager gameMan = GameManager.Instance;
		// Clears the refresh flags and hides all buttons and tab bars, so a screen shown again
		// starts from a known layout.
		gachaUpdating = false;
		hasGachaEvent = false;
		for (int i = 0; i < buttonObjs.Length; i++)
		{
			buttonObjs[i].SetActive(false);
		}

		for (int i = 0; i < tabObjs.Length; i++)
		{
			tabObjs[i].SetActive(false);
		}

		// Caches begin-at strings and versions first, because UpdateTabTypes and the sprite
		// updaters read them through HasEvent, HasExtra and the version fields.
		UpdateAssetVersion();

		OnTabTypesChanged();

		// タブ設定
		bool transToTab = gameMan.IsPlayTutorial;
		if (transToTab)
		{
			// チュートリアル中は必ず進化素材ガチャ
			gameMan.DestroyTutorialArrow();

			// During the tutorial every tab and back navigation are locked, and the rare tab is
			// forced.
			gameMan.OnTabLockAll();
			gameMan.OnBackLock();

			ActiveTab = GameUtility.GachaTabType.Rare;
		}
		else
		{
			var now = WWWManager.Instance.Now;

			// Outside the tutorial, a running gacha event opens the tab whose gacha began most
			// recently and records that event as seen. Otherwise the rare tab opens.
			if (MenuManager.Instance.HasGachaEvent(now))
			{
				ActiveTab = GetPriorityTab(now);
				SaveLastGachaEvent(now);
			}
			else
			{
				ActiveTab = GameUtility.GachaTabType.Rare;
			}
		}

		if (unitDetailView == null)
		{
			unitDetailView = new UnitDetailViewDelegate(gameObject.transform);
		}
		// ActiveTab must already be set here, because SetupGacha reads it through HasLineup to
		// show or hide the lineup button.
		SetupGacha();

		// 指定されたタブの背景を設定
		GetBgSpriteUpdater(ActiveTab)(0);

		// On first appearance the screen fades in and background slot 0 slides in from 200 units
		// to the right. Then the tab bar, the active tab's buttons, the lineup button and the
		// mission banner come in, and TabView is set once the lineup button arrives. Later visits
		// restore the color and use ShowTabView.
		if (state == State.Initialize)
		{
			alphaAnimation.StartAppear(SpriteAppearProductionTime, null);

			// In the tutorial the tab highlight is not set before the tabs are disabled for the
			// slide.
			if (transToTab)
			{
				GetTabController().DisableAllTab();
			}
			else
			{
				GetTabController().SetActiveTab(activeTabIndex);
				GetTabController().DisableAllTab();
			}

			// Hides slot 1 so only slot 0 shows during the first slide.
			bgRootObjs[1].SetActive(false);

			bgCutins[0].StartCutin(new Vector3(200, 0, 0), SpriteAppearProductionTime, () =>
				{
					GetTabController().SetTabTypes(tabTypes);
					GetTabController().Show(activeTabIndex, () =>
						{
							ShowButton(ActiveTab);

							GetTabController().EnableTabs();

							CutinLineupButton(() =>
								{
									SetState(State.TabView);
									showedCallback();
								});

							CutinMissionBanner();
						});
				}, 0.0f);
		}
		else
		{
			bgColorAnimation.RevertColor();

			ShowTabView(showedCallback);
		}
	}

	protected override void Finish(bool animated)
	{
		base.Finish(animated);

		// The unit detail view is closed before the fade-out; hidedCallBack runs when the fade
		// ends.
		if (unitDetailView != null)
		{
			unitDetailView.Close();
			unitDetailView = null;
		}

		alphaAnimation.StartDisappear(hidedCallBack);
	}

	//表示コールバック
	private void showedCallback()
	{
		// 次回ロビーでも雲作成できるように完了フラグを設定
		FinishShowAnimation();

		var gameMan = GameManager.Instance;
		// ガチャスキップ確認時
		if (gameMan.IsPlayTutorial && gameMan.IsFinishTutorial(GameUtility.TutorialStateNew.RuleExplain))
		{
			// Once the rule explanation step has finished in the tutorial, the next step is marked
			// done and the tutorial arrow is placed at tutorialArrowRoot with offset 50, direction
			// Top.
			gameMan.FinishTutorial(GameUtility.TutorialStateNew.RuleExplain2);
			// 矢印生成
			gameMan.DestroyTutorialArrow();
			gameMan.CreateTutorialArrow(GameUtility.Dir.Top, tutorialArrowRoot.transform, 50);
		}

	}

	//非表示コールバック
	private void hidedCallBack()
	{
		// 次回ロビーでも雲作成できるように完了フラグを設定
		FinishHideAnimation();
	}

	/// <summary>
	/// Each of these four reads the cached begin-at string, not live data, so they change only
	/// after UpdateAssetVersion runs.
	/// </summary>
	private bool HasGpGachaBonus
	{
		get { return !string.IsNullOrEmpty(gpGachaBonusBeginAt); }
	}

	private bool HasRareGachaBonus
	{
		get { return !string.IsNullOrEmpty(rareGachaBonusBeginAt); }
	}

	private bool HasEvent
	{
		get { return !string.IsNullOrEmpty(eventGachaBeginAt); }
	}

	private bool HasExtra
	{
		get { return !string.IsNullOrEmpty(extraGachaBeginAt); }
	}

	/// <summary>
	/// Reading returns the tab at activeTabIndex. Setting searches tabTypes for the value and
	/// stores its position; if the tab is absent, a warning is logged and the index keeps its old
	/// value.
	/// </summary>
	private GameUtility.GachaTabType ActiveTab
	{
		get
		{
			return tabTypes[activeTabIndex];
		}
		set
		{
			for (int i = 0; i < tabTypes.Length; i++)
			{
				if (tabTypes[i] == value)
				{
					activeTabIndex = i;
					return;
				}
			}
			Debug.LogWarning("Could not set activeTabIndex:" + value);
		}
	}

	/// <summary>
	/// Picks the tab whose gacha began most recently, with a missing gacha counted as
	/// DateTime.MinValue. Event or extra wins only when it is strictly later than both others; ties
	/// and the case with nothing running fall back to Rare. Example: rare at 10:00, event at 12:00
	/// and no extra gives Event, while event and extra both at 12:00 give Rare.
	/// </summary>
	private GameUtility.GachaTabType GetPriorityTab(DateTime now)
	{
		var rareGachaBonus = UserManager.Instance.GetRareGachaBonus(now, true);
		var eventGacha = UserManager.Instance.GetEventGacha(now);
		var extraGacha = UserManager.Instance.GetExtraGacha(now);
		var rareBegin = rareGachaBonus != null ? rareGachaBonus.BeginAt : DateTime.MinValue;
		var eventBegin = eventGacha != null ? eventGacha.BeginAt : DateTime.MinValue;
		var extraBegin = extraGacha != null ? extraGacha.BeginAt : DateTime.MinValue;

		if (rareBegin < eventBegin && extraBegin < eventBegin)
		{
			return GameUtility.GachaTabType.Event;
		}
		if (rareBegin < extraBegin && eventBegin < extraBegin)
		{
			return GameUtility.GachaTabType.Extra;
		}
		return GameUtility.GachaTabType.Rare;
	}

	private void ReactivateTab(GameUtility.GachaTabType oldTab, DateTime now)
	{
		// Keeps the previous tab when the rebuilt tabTypes still contains it, otherwise uses
		// GetPriorityTab.
		var enabled = tabTypes.Any((tabType) =>
		{
			return tabType == oldTab;
		});
		if (enabled)
		{
			ActiveTab = oldTab;
		}
		else
		{
			ActiveTab = GetPriorityTab(now);
		}
	}

	/// <summary>
	/// Tab tap handler, taking an index into tabTypes. It is ignored while animating, while
	/// refreshing or outside TabView, and in the tutorial only index 1 (the rare tab) passes.
	/// OnTabChanged runs once the background slide ends.
	/// </summary>
	private void TabMessage(int arg)
	{
		if (IsAnimation())
		{
			return;
		}

		if (gachaUpdating)
		{
			return;
		}

		if (state != State.TabView)
		{
			return;
		}
		if (GameManager.Instance.IsPlayTutorial && arg != TabIndexRare)
		{
			return;
		}
		TabChange(arg, true, OnTabChanged);
	}

	/// <summary>
	/// Draw button handler; its argument indexes gachaCells. It rejects input while animating or
	/// refreshing, and while a dialog, an overlay or a web request is active.
	/// </summary>
	private void GachaMessage(int gachaCellsIndex)
	{
		if (IsAnimation() || gachaUpdating)
		{
			return;
		}

		if (DialogManager.Instance.IsShowDialog)
		{
			return;
		}

		if (OverlayManager.Instance.Playing)
		{
			return;
		}

		if (WWWManager.Instance.IsLoading)
		{
			return;
		}

		var gachaCell = gachaCells[gachaCellsIndex];
		// In the tutorial only the single rare draw is accepted, and only before the tutorial draw
		// is decided or the DeckEditDone2 step is finished.
		if (GameManager.Instance.IsPlayTutorial)
		{
			if (GameManager.Instance.IsFinishTutorial(GameUtility.TutorialStateNew.DeckEditDone2)
				|| MenuManager.Instance.TutorialGachaDecided
				|| (gachaCell.Id != GameUtility.GachaId.RareAndroid))
			{
				return;
			}
		}

		MenuManager.Instance.gachaSelectedId = gachaCell.Id;

		// Passes (index + 1) % 2 to the active group's SetActive, so index 0 gives 1 and index 1
		// gives 0; even indices always give 1 and odd ones give 0.
		GetButtonController().SetActive((gachaCellsIndex + 1) % 2);

		GachaRun(gachaCell.Id);
	}

	/// <summary>
	/// Lineup cell handler. Cells flagged IsDetailWeb do nothing here, the ratio cell opens the
	/// probability dialog after fetching its data, and any other cell opens unit detail for its
	/// unit id.
	/// </summary>
	private void ShowGachaLineupDetail(GameObject obj)
	{
		if (IsAnimation())
		{
			return;
		}

		if (gachaUpdating)
		{
			return;
		}

		var mGachaController = obj.GetComponent<GachaListItemController>();
		if (mGachaController == null)
		{
			return;
		}
		if (mGachaController.IsDetailWeb)
		{
			return;
		}
		if (mGachaController.IsRatioWeb)
		{
			ShowGachaRatioDialog();
		}
		else
		{
			if (unitDetailView != null)
			{
				unitDetailView.OpenFromGachaList(mGachaController.UnitModel.Id);
			}
		}
	}

	/// <summary>
	/// A tap and a long press on a lineup cell do the same thing.
	/// </summary>
	private void RecievedCellMessage(GameObject obj)
	{
		ShowGachaLineupDetail(obj);
	}

	private void RecievedCellLongMessage(GameObject obj)
	{
		ShowGachaLineupDetail(obj);
	}

	private void LineupMessage(GameObject arg)
	{
		if (IsAnimation())
		{
			return;
		}

		if (gachaUpdating)
		{
			return;
		}

		if (state != State.TabView)
		{
			return;
		}

		// The gacha id, bonus type and end time are stored first. The ratio cell text and the
		// later probability request read these fields.
		lineupGachaId = GetGachaIdByActiveTab();

		var now = WWWManager.Instance.Now;
		lineupGachaBonusType = GetCurrentGachaBonusType(ActiveTab, now);
		lineupGachaEndAt = GetCurrentGachaEndAt(ActiveTab, now);

		// The tab view hides only after the recommended units arrive, and the background dims to
		// 50 % grey at the same moment. If the request fails, the screen stays in TabView.
		RequestGachaGetRecommendUnit(lineupGachaId, (res) => // onSuccess
		{
			HideTabView(HasEvent, HasExtra, () =>
			{
				ShowLineup(res.units, () =>
				{
					SetState(State.LineUp);
				});
			});

			bgColorAnimation.StartChange(new Color(1, 1, 1), new Color(0.5f, 0.5f, 0.5f), 0.1f, null);
		}, false);
	}

	/// <summary>
	/// Tapping the lineup banner scrolls the lineup to the top, only in LineUp and only with no
	/// unit detail open.
	/// </summary>
	private void BannerMessage(int arg)
	{
		if (IsAnimation())
		{
			return;
		}

		if (gachaUpdating)
		{
			return;
		}

		if ((unitDetailView != null) && unitDetailView.isOpen)
		{
			return;
		}

		if (state != State.LineUp)
		{
			return;
		}

		mScrollController.Top(false, true);
	}

	/// <summary>
	/// Same as the lineup banner, for the mission title banner in Mission.
	/// </summary>
	private void MissionBannerMessage(int arg)
	{
		if (IsAnimation())
		{
			return;
		}

		if (gachaUpdating)
		{
			return;
		}

		if ((unitDetailView != null) && unitDetailView.isOpen)
		{
			return;
		}

		if (state != State.Mission)
		{
			return;
		}

		missionScrollController.Top(false, true);
	}

	/// <summary>
	/// リスト変更
	/// </summary>
	private void ChangeList()
	{
		// Fades out, rebuilds every cell through SetupGacha inside the fade-out callback, then
		// fades back in.
		alphaAnimation.StartDisappear(ChangeListHideCallBack);
	}

	private void ChangeListHideCallBack()
	{
		SetupGacha();

		alphaAnimation.StartAppear(SpriteAppearProductionTime, null);
	}

	/// <summary>
	/// Maps a button's gacha id to the id whose artwork it uses, so single and 11-draw buttons
	/// share one sprite collection. Any other id is reported through FatalError, and NormalAndroid
	/// is returned.
	/// </summary>
	private GameUtility.GachaId ButtonGachaIdToGachaId(GameUtility.GachaId buttonGachaId)
	{
		switch (buttonGachaId)
		{
			case GameUtility.GachaId.NormalAndroid:
				return GameUtility.GachaId.NormalAndroid;
			case GameUtility.GachaId.RareAndroid:
			case GameUtility.GachaId.Rare11Android:
				return GameUtility.GachaId.RareAndroid;
			case GameUtility.GachaId.SpecialAndroid:
			case GameUtility.GachaId.Special11Android:
				return GameUtility.GachaId.SpecialAndroid;
			case GameUtility.GachaId.ExtraAndroid:
				return GameUtility.GachaId.ExtraAndroid;
			default:
				GameUtility.FatalError(TAG, "Invalid buttonGachaId:" + buttonGachaId);
				return GameUtility.GachaId.NormalAndroid;
		}
	}

	/// <summary>
	/// Loads the artwork collection for a tab's gacha at the given asset version.
	/// </summary>
	private tk2dSpriteCollectionData GetGachaData(GameUtility.GachaTabType tab, int assetVer)
	{
		var gachaId = GameUtility.GachaTabTypeToGachaId(tab);
		return CommonFactory.Instance.GetGachaData(gachaId, assetVer);
	}

	private string GetGpGachaBonusBeginAt()
	{
		return UserManager.Instance.GetGpGachaBonusBeginAt();
	}

	private string GetRareGachaBonusBeginAt()
	{
		return UserManager.Instance.GetRareGachaBonusBeginAt();
	}

	private string GetEventGachaBeginAt()
	{
		return UserManager.Instance.GetEventGachaBeginAt();
	}

	private string GetExtraGachaBeginAt()
	{
		return UserManager.Instance.GetExtraGachaBeginAt();
	}

	private int GetGpGachaBonusAVer()
	{
		return UserManager.Instance.GetGpGachaBonusAVer();
	}

	private int GetRareGachaBonusAVer()
	{
		return UserManager.Instance.GetRareGachaBonusAVer();
	}

	private int GetEventGachaAVer()
	{
		return UserManager.Instance.GetEventGachaAVer();
	}

	private int GetExtraGachaAVer()
	{
		return UserManager.Instance.GetExtraGachaAVer();
	}

	private ExtraGachaModel GetExtraGacha(DateTime now)
	{
		return UserManager.Instance.GetExtraGacha(now);
	}

	/// <summary>
	/// Looks up the extra gacha at the current server time.
	/// </summary>
	private ExtraGachaModel GetExtraGacha()
	{
		return GetExtraGacha(WWWManager.Instance.Now);
	}

	#region ガチャ一覧

	#region 共通

	/// <summary>
	/// Rebuilds the lineup list. The first cell is the ratio cell showing the lineup end time, or
	/// blank when lineupGachaEndAt is MinValue. Then comes one cell per recommended unit, built at
	/// the unit's maximum level and its skill's maximum level, or skill level 1 when the skill has
	/// no master row.
	/// </summary>
	private void CreateLineupList(RecommendUnitModel[] units)
	{
		mScrollController.Initialize(true);

		var menuFact = MenuFactory.Instance;

		var ratioObj = menuFact.CreateGachaRatioItem();
		var ratioItem = ratioObj.GetComponent<GachaListItemController>();
		if (lineupGachaEndAt == DateTime.MinValue)
		{
			ratioItem.SetText(string.Empty);
		}
		else
		{
			ratioItem.SetText(string.Format(StringUtility.Menu.Gacha.RatioTimeFormat,
				lineupGachaEndAt.Year, lineupGachaEndAt.Month, lineupGachaEndAt.Day,
				lineupGachaEndAt.Hour, lineupGachaEndAt.Minute));
		}
		var ratioCell = ratioObj.GetComponent<UIScrollCellController>();
		AddList(ratioCell);

		// gachaUnitList is shared with the mission list, which also clears it. After this loop it
		// holds exactly this lineup's unit cells, which ShowLineup and CreateUnitAnim read.
		gachaUnitList.Clear();
		foreach (var recommendModel in units)
		{
			var itemObj = menuFact.CreateGachaListItem();
			var item = itemObj.GetComponent<GachaListItemController>();
			var unitMasterModel = MasterManager.Instance.GetUnit(recommendModel.mid);
			var skillMasterModel = MasterManager.Instance.GetSkill(unitMasterModel.skill);
			var unitModel = UnitModel.GetUnitModel(recommendModel.mid, 0, unitMasterModel.lvMax, skillMasterModel == null ? 1 : skillMasterModel.maxLv, 0, 0, 0, null, null, 0);
			item.Setup(unitModel, recommendModel);
			gachaUnitList.Add(item);
			var cell = itemObj.GetComponent<UIScrollCellController>();
			AddList(cell);
		}

		mSlideAnimController.SetCell(mScrollController.CellArray);
	}

	/// <summary>
	/// Parents the cell under this screen and makes this gameObject its target, so cell taps reach
	/// handlers such as RecievedCellMessage.
	/// </summary>
	private void AddList(UIScrollCellController cell)
	{
		cell.gameObject.transform.parent = gameObject.transform;
		cell.targetObject = gameObject;
		mScrollController.AddCell(cell);
	}

	#endregion

	private List<GachaListItemController> gachaUnitList = new List<GachaListItemController>();



	/// <summary>
	/// Rare, event and extra tabs have a lineup; Gp never does, and no tab does during the
	/// tutorial.
	/// </summary>
	private bool HasLineup(GameUtility.GachaTabType tab)
	{
		if (GameManager.Instance.IsPlayTutorial)
		{
			return false;
		}

		return ((tab == GameUtility.GachaTabType.Rare) || (tab == GameUtility.GachaTabType.Event) || (tab == GameUtility.GachaTabType.Extra));
	}

	private bool HasLineup()
	{
		return HasLineup(ActiveTab);
	}

	#endregion

	#region ガチャ背景

	/// <summary>
	/// Returns the painter for a tab; the action's argument is the background slot. The array is
	/// ordered Gp, Rare, Event, Extra and indexed by the enum's integer, so any value outside 0–3
	/// throws IndexOutOfRangeException.
	/// </summary>
	private Action<int> GetBgSpriteUpdater(GameUtility.GachaTabType tab)
	{
		var updaters = new Action<int>[]{
			UpdateGpGachaBgSprite,
			UpdateRareGachaBgSprite,
			UpdateEventGachaBgSprite,
			UpdateExtraGachaBgSprite
		};
		return updaters[(int)tab];
	}

	/// <summary>
	/// Undoes BgChange's slide: slot 0 returns to its resting position and slot 1 is hidden.
	/// </summary>
	private void ResetBgPosition()
	{
		bgCutins[0].ResetPosition();
		bgRootObjs[1].SetActive(false);
	}

	#endregion

	#region ボタン

	/// <summary>
	/// Indexes buttons by the tab enum's integer value, so buttonObjs must follow the enum order.
	/// </summary>
	private GachaButtonController GetButtonController(GameUtility.GachaTabType tab)
	{
		return buttons[(int)tab];
	}

	private GachaButtonController GetButtonController()
	{
		return GetButtonController(ActiveTab);
	}

	private void ShowButton(GameUtility.GachaTabType tab)
	{
		GetButtonController(tab).Show(null);
	}

	private void ShowButton()
	{
		ShowButton(ActiveTab);
	}

	private void HideButton(GameUtility.GachaTabType tab)
	{
		GetButtonController(tab).Hide(null);
	}

	private void HideButton()
	{
		HideButton(ActiveTab);
	}

	#endregion

	#region タブ

	/// <summary>
	/// Both event and extra running gives tabs[2], exactly one gives tabs[1], and neither gives
	/// tabs[0]. The flags are parameters so that callers can address the bar on screen before the
	/// cache changes.
	/// </summary>
	private GachaTabController GetTabController(bool hasEvent, bool hasExtra)
	{
		if (hasEvent && hasExtra)
		{
			return tabs[TabIndexEx];
		}
		else if (hasEvent || hasExtra)
		{
			return tabs[1];
		}
		else
		{
			return tabs[TabIndexGp];
		}
	}

	private GachaTabController GetTabController()
	{
		return GetTabController(HasEvent, HasExtra);
	}

	#endregion

	/// <summary>
	/// Example: 20 (EventBgChanged | TabChanged) tested for TabChanged gives 20 &amp; 16 = 16, so
	/// the result is true.
	/// </summary>
	private bool UpdateResultContains(int bitFlag, UpdateResult res)
	{
		return ((bitFlag & (int)res) != 0);
	}

	/// <summary>
	/// Bit flags that UpdateAssetVersion ORs together and UpdateResultContains tests.
	/// </summary>
	private enum UpdateResult
	{
		GpBgChanged = 1 << 0,
		RareBgChanged = 1 << 1,
		EventBgChanged = 1 << 2,
		ExtraBgChanged = 1 << 3,
		TabChanged = 1 << 4,
	}

	/// <summary>
	/// Copies the current versions and begin-at strings from UserManager into the cache and reports
	/// what changed as UpdateResult bits. It also clears gachaUpdating, which ends the input block
	/// that Update started.
	/// </summary>
	private int UpdateAssetVersion()
	{
		var res = 0;

		gachaUpdating = false;
		var currentTab = ActiveTab;

		// update
		gpGachaBonusAVer = GetGpGachaBonusAVer();
		// A Gp or rare change is flagged only when that tab is active, and it never changes the
		// tab set.
		var newGpGachaBonusBeginAt = GetGpGachaBonusBeginAt();
		if (gpGachaBonusBeginAt != newGpGachaBonusBeginAt)
		{
			gpGachaBonusBeginAt = newGpGachaBonusBeginAt;
			if (currentTab == GameUtility.GachaTabType.Gp)
			{
				res |= (int)UpdateResult.GpBgChanged;
			}
		}

		rareGachaBonusAVer = GetRareGachaBonusAVer();
		var newRareGachaBonusBeginAt = GetRareGachaBonusBeginAt();
		if (rareGachaBonusBeginAt != newRareGachaBonusBeginAt)
		{
			rareGachaBonusBeginAt = newRareGachaBonusBeginAt;
			if (currentTab == GameUtility.GachaTabType.Rare)
			{
				res |= (int)UpdateResult.RareBgChanged;
			}
		}

		eventGachaAVer = GetEventGachaAVer();
		var newEventGachaBeginAt = GetEventGachaBeginAt();
		// An event change sets EventBgChanged only when Event is active. It sets TabChanged
		// whenever the old or the new string is empty, meaning the tab appears or vanishes.
		// Example: "" to "X" with Event active gives 4 | 16 = 20, and with Rare active gives 16.
		if (eventGachaBeginAt != newEventGachaBeginAt)
		{
			if (currentTab == GameUtility.GachaTabType.Event)
			{
				res |= (int)UpdateResult.EventBgChanged;
				if (string.IsNullOrEmpty(eventGachaBeginAt) || string.IsNullOrEmpty(newEventGachaBeginAt))
				{
					res |= (int)UpdateResult.TabChanged;
				}
			}
			else
			{
				if (string.IsNullOrEmpty(eventGachaBeginAt) || string.IsNullOrEmpty(newEventGachaBeginAt))
				{
					res |= (int)UpdateResult.TabChanged;
				}
			}
			// The cache is written only after both comparisons, because they read the old value.
			eventGachaBeginAt = newEventGachaBeginAt;
		}

		extraGachaAVer = GetExtraGachaAVer();
		var newExtraGachaBeginAt = GetExtraGachaBeginAt();
		// Same rules as the event block, applied to the extra gacha.
		if (extraGachaBeginAt != newExtraGachaBeginAt)
		{
			if (currentTab == GameUtility.GachaTabType.Extra)
			{
				res |= (int)UpdateResult.ExtraBgChanged;
				if (string.IsNullOrEmpty(extraGachaBeginAt) || string.IsNullOrEmpty(newExtraGachaBeginAt))
				{
					res |= (int)UpdateResult.TabChanged;
				}
			}
			else
			{
				if (string.IsNullOrEmpty(extraGachaBeginAt) || string.IsNullOrEmpty(newExtraGachaBeginAt))
				{
					res |= (int)UpdateResult.TabChanged;
				}
			}
			extraGachaBeginAt = newExtraGachaBeginAt;
		}

		return res;
	}

	private void OnTabTypesChanged()
	{
		UpdateTabTypes();
	}

	/// <summary>
	/// Rare always sits in slot 1, and event comes before extra. With only extra running the result
	/// is Gp, Rare, Extra, Invalid, so slot 2 is not tied to one gacha kind.
	/// </summary>
	private void UpdateTabTypes()
	{
		int k = 0;
		tabTypes[k++] = GameUtility.GachaTabType.Gp;
		tabTypes[k++] = GameUtility.GachaTabType.Rare;

		if (HasEvent)
		{
			tabTypes[k++] = GameUtility.GachaTabType.Event;
		}

		if (HasExtra)
		{
			tabTypes[k++] = GameUtility.GachaTabType.Extra;
		}

		for (var i = k; i < tabTypes.Length; i++)
		{
			tabTypes[i] = GameUtility.GachaTabType.Invalid;
		}
	}

	private void SetupGacha()
	{
		// Fills cell i from row i of the normal gacha master list, so the list must not be longer
		// than gachaCells. The row with id 142000000 is built with BuildExtra and only while extra
		// runs; every other row uses Build.
		var gachaList = MasterManager.Instance.GetGachaList(GameUtility.GachaType.Normal);
		for (int i = 0; i < gachaList.Count; i++)
		{
			var gachaModel = gachaList[i];
			var gacha = gachaCells[i];
			if (gachaModel.id == 142000000)
			{
				if (HasExtra)
				{
					var now = WWWManager.Instance.Now;
					gacha.BuildExtra(gachaModel, GetExtraGacha(now));
				}
			}
			else
			{
				gacha.Build(gachaModel);
			}
		}

		var hasLineup = HasLineup();

		// Shows the lineup button only for tabs that have a lineup, then refreshes the artwork of
		// every button.
		lineupButtonObj.SetActive(hasLineup);
		UpdateButtonSprites();
	}

	/// <summary>
	/// Final step of a tab switch. It returns to TabView, restores the background color and
	/// position, brings in the lineup button, the mission banner and the new tab's buttons, and
	/// re-enables the tabs.
	/// </summary>
	private void OnTabChanged()
	{
		SetState(State.TabView);

		bgColorAnimation.RevertColor();
		ResetBgPosition();

		CutinLineupButton(null);
		CutinMissionBanner();
		ShowButton();
		GetTabController().EnableTabs();
	}

	#region モーション

	/// <summary>
	/// Paints the active tab's art into slot 1, then slides slot 0 out 464 units to the left while
	/// slot 1 slides in from 464 units to the right. Afterwards it paints the same art into slot 0,
	/// so a later ResetBgPosition shows no change.
	/// </summary>
	private void BgChange(Action whenEnd)
	{
		var tab = ActiveTab;
		GetBgSpriteUpdater(tab)(1);

		bgCutins[0].StartCutout(new Vector3(-464, 0, 0), SpriteAppearProductionTime, null);

		bgCutins[1].StartCutin(new Vector3(464, 0, 0), SpriteAppearProductionTime, () =>
			{
				GetBgSpriteUpdater(ActiveTab)(0);

				// While an event runs, the event is recorded as seen only if the tab captured at
				// the start is the one whose gacha began strictly latest. When neither event nor
				// extra is strictly latest, the rare tab counts if a rare bonus begin time exists.
				if (hasGachaEvent)
				{
					var now = WWWManager.Instance.Now;
					var rareGachaBonus = UserManager.Instance.GetRareGachaBonus(now, true);
					var eventGacha = UserManager.Instance.GetEventGacha(now);
					var extraGacha = UserManager.Instance.GetExtraGacha(now);
					var rareBegin = rareGachaBonus != null ? rareGachaBonus.BeginAt : DateTime.MinValue;
					var eventBegin = eventGacha != null ? eventGacha.BeginAt : DateTime.MinValue;
					var extraBegin = extraGacha != null ? extraGacha.BeginAt : DateTime.MinValue;

					if (rareBegin < eventBegin && extraBegin < eventBegin)
					{
						if (tab == GameUtility.GachaTabType.Event)
						{
							SaveLastGachaEvent(now);
						}
					}
					else if (rareBegin < extraBegin && eventBegin < extraBegin)
					{
						if (tab == GameUtility.GachaTabType.Extra)
						{
							SaveLastGachaEvent(now);
						}
					}
					else if (rareBegin > DateTime.MinValue)
					{
						if (tab == GameUtility.GachaTabType.Rare)
						{
							SaveLastGachaEvent(now);
						}
					}
				}

				// whenEnd may be null; SafeInvoke is used for that case.
				ActionUtility.SafeInvoke(whenEnd);
			}, 0);
	}

	private void TabChange(int tab, bool anim, Action whenCutin = null)
	{
		// ボタンを出す前にタブを変更する必要があるので
		// activeを直接は使わない
		GameUtility.GachaTabType oldTab = ActiveTab;
		// The old index is kept so that the tab animations can be swapped below.
		int oldTabId = activeTabIndex;
		activeTabIndex = tab;

		// TabViewChanging blocks input until the completion callback, which is OnTabChanged when
		// called from TabMessage, sets TabView.
		SetState(State.TabViewChanging);

		GetTabController().SetActiveTab(tab);
		GetTabController().DisableAllTab();

		// ボタンを引っ込める
		HideLineupButton();
		// The old tab's buttons are hidden; ActiveTab already returns the new tab at this point.
		HideButton(oldTab);
		HideMissionBanner();

		BgChange(whenCutin);

		if (anim)
		{
			// Tab highlight animations run only when the index actually changed.
			if (oldTabId != activeTabIndex)
			{
				GetTabController().TabDisactiveAnimation(oldTabId);
				GetTabController().TabActiveAnimation(activeTabIndex);
			}
		}
	}

	/// <summary>
	/// Hides the lineup button at once, without animation, and disables its arrow.
	/// </summary>
	private void HideLineupButton()
	{
		lineupArrow.Disabled = true;
		lineupObj.SetActive(false);

		lineupButtonObj.SetActive(false);
	}

	/// <summary>
	/// Without a lineup, the completion runs at once, so callers such as Initialize still reach
	/// TabView.
	/// </summary>
	private void CutinLineupButton(Action whenEnd)
	{
		var hasLineup = HasLineup();
		if (!hasLineup)
		{
			ActionUtility.SafeInvoke(whenEnd);
			return;
		}

		lineupCutin.StartCutin(new Vector3(LINEUP_CUTIN_MOVE_AMOUNT, 0, 0), SpriteAppearProductionTime, () =>
		{
			lineupArrow.Disabled = false;
			lineupButtonObj.SetActive(true);

			ActionUtility.SafeInvoke(whenEnd);
		});
	}

	private void CutoutLineupButton(Action whenEnd)
	{
		lineupCutin.StartCutout(new Vector3(LINEUP_CUTIN_MOVE_AMOUNT, 0, 0), SpriteAppearProductionTime, whenEnd);
	}

	/// <summary>
	/// TabView is set only when the tab bar finishes showing, and whenEnd runs after that. Any list
	/// view parts are cleared first and the background position is reset.
	/// </summary>
	private void ShowTabView(Action whenEnd)
	{
		SetState(State.TabViewShowing);

		ResetBgPosition();

		OnHideListView();

		GetTabController().SetTabTypes(tabTypes);
		GetTabController().SetActiveTab(activeTabIndex);
		GetTabController().DisableAllTab();
		GetTabController().Show(activeTabIndex, () =>
		{
			SetState(State.TabView);
			GetTabController().EnableTabs();
			ActionUtility.SafeInvoke(whenEnd);
		});

		ShowButton();
		// The arrow stays disabled until the lineup button's cut-in callback turns it back on.
		lineupArrow.Disabled = true;

		CutinLineupButton(null);
		CutinMissionBanner();
	}

	/// <summary>
	/// whenEnd fires when the tab bar finishes hiding. The lineup button and the mission banner
	/// slide out on their own timing.
	/// </summary>
	private void HideTabView(bool hasEvent, bool hasExtra, Action whenEnd)
	{
		SetState(State.TabViewHiding);

		lineupButtonObj.SetActive(false);
		if (lineupObj.activeSelf)
		{
			CutoutLineupButton(() =>
			{
				lineupObj.SetActive(false);
			});
		}

		CutoutMissionBanner();

		HideButton();
		GetTabController(hasEvent, hasExtra).Hide(whenEnd);
	}

	private void ShowLineup(RecommendUnitModel[] units, Action whenEnd)
	{
		// Builds the cells before the slide, because ShowLineup binds the slide controller to the
		// scroll list's cells.
		CreateLineupList(units);

		ShowLineup(whenEnd);
	}

	private void ShowLineup(Action whenEnd)
	{
		// The banner slides in from 150 units above and the notice from 30 below. Scrolling is
		// locked until the cells finish sliding in.
		SetState(State.LineUpShowing);

		bannerObj.SetActive(true);
		bannerCutin.StartCutin(new Vector3(0, 150, 0), SpriteAppearProductionTime, null);
		lineupNoticeObj.SetActive(true);
		lineupNoticeCutin.StartCutin(new Vector3(0, -30, 0), SpriteAppearProductionTime, null);

		scrollViewObj.SetActive(true);

		mScrollController.OnLock();

		// Cells from the current top index are hidden at once, then slide in starting at index 0.
		mSlideAnimController.Hide(mScrollController.GetShowTopIndex(), false, null);
		mSlideAnimController.Show(0, true, () =>
		{
			mScrollController.OffLock();

			// Once the cells are in place, every lineup unit id is queued for bundle loading.
			requestedAssetIds = gachaUnitList.ConvertAll(ctrl => ctrl.UnitModel.Id);
			StartUnitAnimLoading();

			ActionUtility.SafeInvoke(whenEnd);
		});
	}

	/// <summary>
	/// Stops scrolling and bundle loading. whenEnd fires when the cells finish sliding out; each
	/// banner deactivates in its own callback.
	/// </summary>
	private void HideLineup(Action whenEnd)
	{
		SetState(State.LineUpHiding);

		bannerCutin.StartCutout(new Vector3(0, 150, 0), SpriteAppearProductionTime, () =>
			{
				bannerObj.SetActive(false);
			});
		lineupNoticeCutin.StartCutout(new Vector3(0, -30, 0), SpriteAppearProductionTime, () =>
			{
				lineupNoticeObj.SetActive(false);
			});

		mScrollController.Stop();
		mScrollController.OnLock();

		mSlideAnimController.Hide(mScrollController.GetShowTopIndex(), true, () =>
		{
			ActionUtility.SafeInvoke(whenEnd);
		});

		assetHelper.Stop();
	}

	/// <summary>
	/// Only LineUp and Mission are closed. Any other state does nothing, and whenEnd never runs.
	/// </summary>
	private void HideListView(State currentState, Action whenEnd)
	{
		switch (currentState)
		{
			case State.LineUp:
				HideLineup(whenEnd);
				break;
			case State.Mission:
				HideMission(whenEnd);
				break;
		}
	}

	/// <summary>
	/// Deactivates every list view part at once and clears the slide controller's callbacks.
	/// </summary>
	private void OnHideListView()
	{
		mSlideAnimController.ClearCallback();
		scrollViewObj.SetActive(false);
		missionScrollViewObj.SetActive(false);
		bannerObj.SetActive(false);
		lineupNoticeObj.SetActive(false);
		missionTitleBannerObj.SetActive(false);
	}

	#endregion

	#region スプライト設定

	private void SetDefaultButtonSprite(tk2dSprite sprite, GameUtility.GachaId buttonGachaId)
	{
		sprite.SetSprite(originalSpriteCollection, SpriteNameHelper.GetGachaButton(buttonGachaId, false));
	}

	/// <summary>
	/// Uses the versioned artwork for the button. It falls back to the default sprite when no data
	/// loads, when SetSprite returns false or when any exception is thrown.
	/// </summary>
	private void SwitchButtonSprite(tk2dSprite sprite, GameUtility.GachaId buttonGachaId, int assetVer)
	{
		try
		{
			var gachaId = ButtonGachaIdToGachaId(buttonGachaId);
			var data = CommonFactory.Instance.GetGachaData(gachaId, assetVer);
			var success = false;
			if (data != null)
			{
				success = sprite.SetSprite(data, SpriteNameHelper.GetGachaButton(buttonGachaId, true));
			}
			if (!success)
			{
				SetDefaultButtonSprite(sprite, buttonGachaId);
			}
		}
		catch (Exception)
		{
			SetDefaultButtonSprite(sprite, buttonGachaId);
		}
	}

	private void SetDefaultBgSprite(tk2dSprite sprite, GameUtility.GachaTabType tab)
	{
		sprite.SetSprite(originalSpriteCollection, SpriteNameHelper.GetGachaBg(tab, false));
	}

	/// <summary>
	/// Same fallback pattern as SwitchButtonSprite, for tab backgrounds.
	/// </summary>
	private void SwitchBgSprite(tk2dSprite sprite, GameUtility.GachaTabType tab, int assetVer)
	{
		try
		{
			var gachaId = GameUtility.GachaTabTypeToGachaId(tab);
			var data = CommonFactory.Instance.GetGachaData(gachaId, assetVer);
			var success = false;
			if (data != null)
			{
				success = sprite.SetSprite(data, SpriteNameHelper.GetGachaBg(tab, true));
			}
			if (!success)
			{
				SetDefaultBgSprite(sprite, tab);
			}
		}
		catch (Exception)
		{
			SetDefaultBgSprite(sprite, tab);
		}
	}

	private void SetDefaultLogoSprite(tk2dSprite sprite, GameUtility.GachaTabType tab)
	{
		sprite.SetSprite(originalSpriteCollection, SpriteNameHelper.GetGachaLogo(tab, false));
	}

	/// <summary>
	/// Same fallback pattern, for the logo on a gacha cell.
	/// </summary>
	private void SwitchLogoSprite(tk2dSprite sprite, GameUtility.GachaTabType tab, int assetVer)
	{
		try
		{
			var gachaId = GameUtility.GachaTabTypeToGachaId(tab);
			var data = CommonFactory.Instance.GetGachaData(gachaId, assetVer);
			var success = false;
			if (data != null)
			{
				success = sprite.SetSprite(data, SpriteNameHelper.GetGachaLogo(tab, true));
			}
			if (!success)
			{
				SetDefaultLogoSprite(sprite, tab);
			}
		}
		catch (Exception)
		{
			SetDefaultLogoSprite(sprite, tab);
		}
	}

	private void SetDefaultArrowSprite(tk2dSprite sprite, GameUtility.GachaTabType tab)
	{
		sprite.SetSprite(originalSpriteCollection, SpriteNameHelper.GetGachaArrow(tab, false));
	}

	/// <summary>
	/// Same fallback pattern, for the arrow on a gacha cell.
	/// </summary>
	private void SwitchArrowSprite(tk2dSprite sprite, GameUtility.GachaTabType tab, int assetVer)
	{
		try
		{
			var gachaId = GameUtility.GachaTabTypeToGachaId(tab);
			var data = CommonFactory.Instance.GetGachaData(gachaId, assetVer);
			var success = false;
			if (data != null)
			{
				success = sprite.SetSprite(data, SpriteNameHelper.GetGachaArrow(tab, true));
			}
			if (!success)
			{
				SetDefaultArrowSprite(sprite, tab);
			}
		}
		catch (Exception)
		{
			SetDefaultArrowSprite(sprite, tab);
		}
	}

	private void UpdateGpGachaButtonSprite()
	{
		var gpButton = GetButtonController(GameUtility.GachaTabType.Gp);
		var gpSprite = gpButton.GetSprite();
		var gpButtonGachaId = GameUtility.GachaId.NormalAndroid;
		// The Gp button uses bonus artwork only while a Gp bonus runs.
		if (HasGpGachaBonus)
		{
			SwitchButtonSprite(gpSprite, gpButtonGachaId, gpGachaBonusAVer);
		}
		else
		{
			SetDefaultButtonSprite(gpSprite, gpButtonGachaId);
		}
	}

	private void UpdateRareGachaButtonSprite()
	{
		var rareButton = GetButtonController(GameUtility.GachaTabType.Rare);
		var rareSprite = rareButton.GetSprite1();
		var rare11Sprite = rareButton.GetSprite11();
		var rareButtonGachaId = GameUtility.GachaId.RareAndroid;
		var rare11ButtonGachaId = GameUtility.GachaId.Rare11Android;
		// Rare has a single-draw and an 11-draw sprite, and both switch together with the rare
		// bonus version.
		if (HasRareGachaBonus)
		{
			SwitchButtonSprite(rareSprite, rareButtonGachaId, rareGachaBonusAVer);
			SwitchButtonSprite(rare11Sprite, rare11ButtonGachaId, rareGachaBonusAVer);
		}
		else
		{
			SetDefaultButtonSprite(rareSprite, rareButtonGachaId);
			SetDefaultButtonSprite(rare11Sprite, rare11ButtonGachaId);
		}
	}

	private void UpdateEventGachaButtonSprite()
	{
		var eventButton = GetButtonController(GameUtility.GachaTabType.Event);
		var eventSprite = eventButton.GetSprite1();
		var event11Sprite = eventButton.GetSprite11();
		var eventButtonGachaId = GameUtility.GachaId.SpecialAndroid;
		var event11ButtonGachaId = GameUtility.GachaId.Special11Android;
		// Event buttons follow the same rule as rare, keyed on the event begin-at string and the
		// event version.
		if (HasEvent)
		{
			SwitchButtonSprite(eventSprite, eventButtonGachaId, eventGachaAVer);
			SwitchButtonSprite(event11Sprite, event11ButtonGachaId, eventGachaAVer);
		}
		else
		{
			SetDefaultButtonSprite(eventSprite, eventButtonGachaId);
			SetDefaultButtonSprite(event11Sprite, event11ButtonGachaId);
		}
	}

	private void UpdateExtraGachaButtonSprite()
	{
		const GameUtility.GachaTabType tab = GameUtility.GachaTabType.Extra;
		var extraButton = GetButtonController(tab);
		var extraSprite = extraButton.GetSprite();
		const GameUtility.GachaId extraButtonGachaId = GameUtility.GachaId.ExtraAndroid;
		// Besides the button, the extra tab updates the logo and arrow of gachaCells[5] and
		// rebuilds that cell's extra details from the current extra gacha. Without extra the
		// defaults come back.
		var cell = gachaCells[5];
		if (HasExtra)
		{
			SwitchButtonSprite(extraSprite, extraButtonGachaId, extraGachaAVer);
			SwitchLogoSprite(cell.LogoSprite, tab, extraGachaAVer);
			SwitchArrowSprite(cell.ArrowSprite, tab, extraGachaAVer);

			var now = WWWManager.Instance.Now;
			cell.BuildExtra(GetExtraGacha(now));
		}
		else
		{
			SetDefaultButtonSprite(extraSprite, extraButtonGachaId);
			SetDefaultLogoSprite(cell.LogoSprite, tab);
			SetDefaultArrowSprite(cell.ArrowSprite, tab);
		}
	}

	/// <summary>
	/// Refreshes all four tabs' buttons, not only the active one.
	/// </summary>
	private void UpdateButtonSprites()
	{
		UpdateGpGachaButtonSprite();
		UpdateRareGachaButtonSprite();
		UpdateEventGachaButtonSprite();
		UpdateExtraGachaButtonSprite();
	}

	/// <summary>
	/// bg selects background slot 0 or 1. The anchor is reset after the sprite changes.
	/// </summary>
	private void UpdateGpGachaBgSprite(int bg)
	{
		var sprite = bgSprites[bg];
		var gpTab = GameUtility.GachaTabType.Gp;
		if (HasGpGachaBonus)
		{
			SwitchBgSprite(sprite, gpTab, gpGachaBonusAVer);
		}
		else
		{
			SetDefaultBgSprite(sprite, gpTab);
		}
		bgSpriteAnchors[bg].Reset();
	}

	private void UpdateRareGachaBgSprite(int bg)
	{
		var sprite = bgSprites[bg];
		var rareTab = GameUtility.GachaTabType.Rare;
		if (HasRareGachaBonus)
		{
			SwitchBgSprite(sprite, rareTab, rareGachaBonusAVer);
		}
		else
		{
			SetDefaultBgSprite(sprite, rareTab);
		}
		bgSpriteAnchors[bg].Reset();
	}

	private void UpdateEventGachaBgSprite(int bg)
	{
		var sprite = bgSprites[bg];
		var eventTab = GameUtility.GachaTabType.Event;
		if (HasEvent)
		{
			SwitchBgSprite(sprite, eventTab, eventGachaAVer);
		}
		else
		{
			SetDefaultBgSprite(sprite, eventTab);
		}
		bgSpriteAnchors[bg].Reset();
	}

	private void UpdateExtraGachaBgSprite(int bg)
	{
		var sprite = bgSprites[bg];
		var extraTab = GameUtility.GachaTabType.Extra;
		if (HasExtra)
		{
			SwitchBgSprite(sprite, extraTab, extraGachaAVer);
		}
		else
		{
			SetDefaultBgSprite(sprite, extraTab);
		}
		bgSpriteAnchors[bg].Reset();
	}

	#endregion


	//--------------------------------------------------

	private void CreateGachaMachineView()
	{
		// Runs after a draw's unit bundles have loaded. The unread mail count is read before the
		// cut-in, so a later rise shows that mission rewards were mailed.
		var gameMan = GameManager.Instance;
		var prevUnreadMailCount = MenuManager.Instance.GetUnreadMailCount();
		OverlayManager.Instance.ShowGachaCutin(() =>
		{
			// 初回ガチャ用のアニメーション
			if (gameMan.IsPlayTutorial)
			{
				AfterTutorialGacha();
				return;
			}

			// When the draw reached a mission reward, the data refresh, the mission gacha check
			// and the mail notice run in order, each one after the previous dialog hides.
			if (HasGachaMissionAchieved(lastGachaCount))
			{
				MenuManager.Instance.CheckRTDataNoMp(() => // once
					{
						DialogManager.Instance.Hide(() => // whenHideDialog
							{
								GachaUtility.CheckGachaMissionGacha(assetHelper, true, () => // whenComplete
									{
										DialogManager.Instance.Hide(() => // whenHideDialog
										{
											CheckGachaMissionMail(() => // onCompleted
											{
												var currentUnreadMailCount = MenuManager.Instance.GetUnreadMailCount();
												// The mail prompt appears only when new mail
												// arrived. Choosing mail skips AfterGacha.
												if (prevUnreadMailCount < currentUnreadMailCount)
												{
													DialogManager.Instance.ShowYesNoDialog(
														StringUtility.Menu.Gacha.MissionBonusTitle,
														StringUtility.Menu.Gacha.MissionBonusExplain,
														StringUtility.YES,
														StringUtility.NO,
														() => // whenYes
														{
															MenuManager.Instance.GotoMail();
														},
														() => // whenNo
														{
															AfterGacha();
														}, true);
												}
												else
												{
													AfterGacha();
												}
											});
										});
									}, null);
							});
					}, true, true);
				return;
			}

			AfterGacha();
		});
	}

	private void GachaRun(GameUtility.GachaId id)
	{
		if (GameManager.Instance.IsPlayTutorial)
		{
			// In the tutorial the id is ignored: the lineup data is refreshed if needed and the
			// local lottery runs.
			CheckTutorialGachaLineup(TryTutorialGacha);
			return;
		}

		if (id == GameUtility.GachaId.ExtraAndroid)
		{
			TryExtraGacha();
			return;
		}

		var model = MasterManager.Instance.GetGacha((int)id);
		var now = WWWManager.Instance.Now;
		// The run count is read before the request, so HasGachaMissionAchieved can compare before
		// and after.
		var missionId = GetGachaMissionId(ActiveTab, now);
		lastGachaCount = UserManager.Instance.GetGachaRunTimesByMissionId(ActiveTab, missionId);

		switch (id)
		{
			case GameUtility.GachaId.NormalAndroid:
				// The point draw waits for CheckGpGachaTutorial's callback before showing its own
				// dialog.
				MenuManager.Instance.CheckGpGachaTutorial(() =>
					{
						TryPointGacha(model);
					});
				break;
			case GameUtility.GachaId.RareAndroid:
				TryStoneGacha(model);
				break;
			case GameUtility.GachaId.Rare11Android:
				TryStoneGacha(model);
				break;
			case GameUtility.GachaId.SpecialAndroid:
				TryStoneGacha(model);
				break;
			case GameUtility.GachaId.Special11Android:
				TryStoneGacha(model);
				break;
		}
	}

	private int GetGachaId(GachaMasterModel model)
	{
		// Master rows 42000000 and 82000000 are replaced by the event gacha ids UserManager
		// reports; any other id is sent unchanged.
		var gachaId = model.id;
		if (model.id == 42000000)
		{
			gachaId = UserManager.Instance.GetEventGachaId();
		}
		else if (model.id == 82000000)
		{
			gachaId = UserManager.Instance.GetEvent11GachaId();
		}
		return gachaId;
	}

	private void TryStoneGacha(GachaMasterModel model)
	{
		// The cost comes from the master row, and UserManager's live cost replaces it for four
		// specific ids.
		var cost = model.cost;
		if (model.id == 22131024)
		{
			cost = UserManager.Instance.GetRareGachaCost();
		}
		else if (model.id == 32131024)
		{
			cost = UserManager.Instance.GetRare11GachaCost();
		}
		else if (model.id == 42000000)
		{
			cost = UserManager.Instance.GetEventGachaCost();
		}
		else if (model.id == 82000000)
		{
			cost = UserManager.Instance.GetEvent11GachaCost();
		}

		// Without enough stones a dialog offers the shop, and nothing is sent.
		if (!UserManager.Instance.StoneConsumable(cost))
		{
			DialogManager.Instance.ShowYesNoDialog(
				StringUtility.DIALOG_LACK_OF_MSTONE_TITLE,
				StringUtility.DIALOG_LACK_OF_MSTONE_EXPLAIN,
				StringUtility.DIALOG_LACK_OF_MSTONE_YES,
				StringUtility.NO,
				() => // ショップページへ遷移
				{
					GameManager.Instance.GoToTab(GameUtility.TabType.Shop);
				}, null,
				true);
			return;
		}

		var gameMan = GameManager.Instance;
		// attempt is declared before it is assigned so that the retry callback can call it again.
		// The retry flag marks a repeat request.
		Action<bool> attempt = null;
		attempt = (retry) =>
		{
			var requestParams = new GachaRunRequestParams();
			requestParams.osType = (int)GachaUtility.GetOsType();
			requestParams.gachaType = GetGachaId(model);
			requestParams.bonusType = GetGachaBonusType(model.id, WWWManager.Instance.Now);
			GachaUtility.SetGachaRunRequestParams(requestParams);

			DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false, false, false);
			MenuManager.Instance.RequestGachaRun(requestParams, (res) => // once
			{
				// On success the unit bundles load first, then the machine view plays.
				GachaUtility.LoadUnitAssetBundle(assetHelper, CreateGachaMachineView);
			}, (errorCode) => // onFatal
			{
				DialogManager.Instance.Hide(() => // whenHideDialog
				{
					// Fatal and invalid-id errors send the player to the title screen.
					// Not-available and not-found errors show a message, and any other error
					// offers a retry.
					if (GachaUtility.IsFatalError(errorCode))
					{
						WWWManager.Instance.Clear();
						DialogManager.Instance.ShowSimpleDialog(StringUtility.ERROR_FATAL_ERROR, StringUtility.YES, () => // whenYes
						{
							SceneManager.Instance.GoToTitle();
						}, true, true);
					}
					else if (errorCode == WWW_ERROR_CODE.GachaNotAvailable)
					{
						WWWManager.Instance.Clear();

						// In the tutorial an unavailable gacha ends the tutorial step and unlocks
						// the Home tab.
						if (gameMan.IsPlayTutorial)
						{
							DialogManager.Instance.ShowTutorialDialog(StringUtility.Tutorial.TUTORIAL_GACHA_NOT_AVAILABLE, GameUtility.DialogPosition.Middle, () =>
							{
								gameMan.FinishTutorial(GameUtility.TutorialStateNew.DeckEditDone2);
								gameMan.OffTabLock(GameUtility.TabType.Home);
							}, false);
							
						}
						else
						{
							DialogManager.Instance.ShowSimpleDialog(StringUtility.GACHA_NOT_AVAILABLE, StringUtility.YES, null, true, true);
						}
					}
					else if (errorCode == WWW_ERROR_CODE.GachaNotFound)
					{
						WWWManager.Instance.Clear();

						if (gameMan.IsPlayTutorial)
						{
							DialogManager.Instance.ShowTutorialDialog(StringUtility.Tutorial.TUTORIAL_GACHA_NOT_AVAILABLE, GameUtility.DialogPosition.Middle, () =>
							{
								gameMan.FinishTutorial(GameUtility.TutorialStateNew.DeckEditDone2);
								gameMan.OffTabLock(GameUtility.TabType.Home);
							}, false);
						}
						else
						{
							DialogManager.Instance.ShowSimpleDialog(StringUtility.GACHA_NOT_FOUND, StringUtility.YES, null, true, true);
						}
					}
					else if (errorCode == WWW_ERROR_CODE.InvalidGachaId)
					{
						WWWManager.Instance.Clear();
						DialogManager.Instance.ShowSimpleDialog(StringUtility.Menu.Gacha.InvalidGachaIdErrorBody, StringUtility.YES, () => // whenYes
						{
							SceneManager.Instance.GoToTitle();
						}, true, true);
					}
					else
					{
						DialogManager.Instance.ShowRetryDialog(
							StringUtility.ERROR_COMMUNICATION_TITLE,
							StringUtility.COMMUNICATION_RETRY,
							errorCode,
							() => // whenUserRetry
							{
								attempt(true);
							}, true);
					}
				});
			}, retry);
		};

		// The dialog title depends on the master id: rare 11-draw, rare single, or the shared name
		// for all others.
		string apiName = null;
		if (model.id == 32131024)
		{
			apiName = StringUtility.GACHA_RARE11_NAME;
		}
		else if (model.id == 22131024)
		{
			apiName = StringUtility.GACHA_RARE_NAME;
		}
		else
		{
			apiName = StringUtility.GACHA_COLLABO_NAME;
		}

		// The confirm text is filled with the cost and the title. The first attempt runs only when
		// the player confirms.
		DialogManager.Instance.ShowMenuDialog(apiName,
			string.Format(StringUtility.GACHA_STONE_CONFIRM, cost, apiName),
			StringUtility.DIALOG_GACHA_YES,
			StringUtility.BACK,
			() => // whenYes
			{
				attempt(false);
			}, true);
	}

	private void TryPointGacha(GachaMasterModel model)
	{
		// The draw count picked in the point dialog becomes gCnt in the request.
		int gp = UserManager.Instance.User.Point;
		int cost = UserManager.Instance.GetGpGachaCost();
		DialogManager.Instance.ShowGachaDialog(gp, cost, (gacha_count) => // whenYesGpGachaDialog
		{
			Action<bool> attempt = null;
			attempt = (retry) =>
			{
				var requestParams = new GachaRunRequestParams();
				requestParams.osType = (int)GachaUtility.GetOsType();
				requestParams.gachaType = model.id;
				requestParams.bonusType = GetGachaBonusType(model.id, WWWManager.Instance.Now);
				requestParams.gCnt = gacha_count;
				GachaUtility.SetGachaRunRequestParams(requestParams);

				DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false, false, false);
				MenuManager.Instance.RequestGachaRun(requestParams, (res) => // once
				{
					GachaUtility.LoadUnitAssetBundle(assetHelper, CreateGachaMachineView);
				}, (errorCode) => // onFatal
				{
					DialogManager.Instance.Hide(() => // whenHideDialog
					{
						if (GachaUtility.IsFatalError(errorCode))
						{
							WWWManager.Instance.Clear();
							DialogManager.Instance.ShowSimpleDialog(StringUtility.ERROR_FATAL_ERROR, StringUtility.YES, () => // whenYes
							{
								SceneManager.Instance.GoToTitle();
							}, true, true);
						}
						else if (errorCode == WWW_ERROR_CODE.GachaNotAvailable)
						{
							WWWManager.Instance.Clear();
							DialogManager.Instance.ShowSimpleDialog(StringUtility.GACHA_NOT_AVAILABLE, StringUtility.YES, null, true, true);
						}
						else if (errorCode == WWW_ERROR_CODE.GachaNotFound)
						{
							WWWManager.Instance.Clear();
							DialogManager.Instance.ShowSimpleDialog(StringUtility.GACHA_NOT_FOUND, StringUtility.YES, null, true, true);
						}
						else if (errorCode == WWW_ERROR_CODE.InvalidGachaId)
						{
							WWWManager.Instance.Clear();
							DialogManager.Instance.ShowSimpleDialog(StringUtility.Menu.Gacha.InvalidGachaIdErrorBody, StringUtility.YES, () => // whenYes
							{
								SceneManager.Instance.GoToTitle();
							}, true, true);
						}
						else
						{
							// This retry dialog, unlike the stone draw's, passes no final flag
							// argument.
							DialogManager.Instance.ShowRetryDialog(
								StringUtility.ERROR_COMMUNICATION_TITLE,
								StringUtility.COMMUNICATION_RETRY,
								errorCode,
								() => // whenUserRetry
								{
									attempt(true);
								});
						}
					});
				}, retry);
			};
			attempt(false);
		});
	}

	private void TryExtraGacha()
	{
		// Returns silently when no extra gacha is running at the current time.
		var extraGacha = GetExtraGacha();
		if (extraGacha == null)
		{
			return;
		}

		// A limited gacha is used up when doneCnt equals cnt. The message shown depends on whether
		// the limit is daily or total.
		if (extraGacha.LimitType != GachaLimitType.Unlimited
			&& extraGacha.doneCnt == extraGacha.cnt)
		{
			if (extraGacha.IsDailyLimit)
			{
				DialogManager.Instance.ShowNoDialog(
					StringUtility.Dialogs.CommonGachaDialog.ExtraGachaDailyLimitErrorTitle,
					StringUtility.Dialogs.CommonGachaDialog.ExtraGachaDailyLimitErrorBody,
					StringUtility.BACK, null, true);
			}
			else if (extraGacha.IsTotalLimit)
			{
				DialogManager.Instance.ShowNoDialog(
					StringUtility.Dialogs.CommonGachaDialog.ExtraGachaTotalLimitErrorTitle,
					StringUtility.Dialogs.CommonGachaDialog.ExtraGachaTotalLimitErrorBody,
					StringUtility.BACK, null, true);
			}
			return;
		}

		var price = extraGacha.price;
		// Checks the balance for the pay type. None and any type not listed here skip the check.
		switch (extraGacha.PayType)
		{
			case GachaPayType.BTicket:
				if (!UserManager.Instance.VsTicketConsumable(price))
				{
					DialogManager.Instance.ShowNoDialog(
						StringUtility.Menu.Gacha.LackOfVsTicketTitle,
						StringUtility.Menu.Gacha.LackOfVsTicketBody,
						StringUtility.BACK, null, true);
					return;
				}
				break;
			case GachaPayType.Gp:
				if (!UserManager.Instance.PointConsumable(price))
				{
					DialogManager.Instance.ShowNoDialog(
						StringUtility.Menu.Gacha.LackOfGpTitle,
						StringUtility.Menu.Gacha.LackOfGpBody,
						StringUtility.BACK, null, true);
					return;
				}
				break;
			case GachaPayType.Coin:
				if (!UserManager.Instance.CoinConsumable(price))
				{
					DialogManager.Instance.ShowNoDialog(
						StringUtility.Menu.Gacha.LackOfCoinTitle,
						StringUtility.Menu.Gacha.LackOfCoinBody,
						StringUtility.BACK, null, true);
					return;
				}
				break;
			case GachaPayType.Crystal:
				if (!UserManager.Instance.ScoinConsumable(price))
				{
					DialogManager.Instance.ShowNoDialog(
						StringUtility.Menu.Gacha.LackOfScoinTitle,
						StringUtility.Menu.Gacha.LackOfScoinBody,
						StringUtility.BACK, null, true);
					return;
				}
				break;
			case GachaPayType.Stone:
				if (!UserManager.Instance.StoneConsumable(price))
				{
					DialogManager.Instance.ShowYesNoDialog(
						StringUtility.DIALOG_LACK_OF_MSTONE_TITLE,
						StringUtility.DIALOG_LACK_OF_MSTONE_EXPLAIN,
						StringUtility.DIALOG_LACK_OF_MSTONE_YES,
						StringUtility.NO,
						() =>
						{
							GameManager.Instance.GoToTab(GameUtility.TabType.Shop);
						}, null, true);
					return;
				}
				break;
		}

		var gameMan = GameManager.Instance;
		Action<bool> attempt = null;
		attempt = (retry) =>
		{
			var requestParams = new GachaRunRequestParams();
			requestParams.osType = (int)GachaUtility.GetOsType();
			// Extra draws are always single draws with bonus type 0, and the local done count is
			// sent as spCnt.
			requestParams.gachaType = extraGacha.id;
			requestParams.gCnt = 1;
			requestParams.bonusType = 0;
			GachaUtility.SetGachaRunRequestParams(requestParams);
			requestParams.spCnt = extraGacha.doneCnt;

			DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false, false, false);
			MenuManager.Instance.RequestGachaRun(requestParams, (res) => // onceExtraGacha
			{
				// The server's done count replaces the local one, and the cell's limit display
				// updates before the bundles load.
				extraGacha.doneCnt = res.doneCnt;
				gachaCells[5].UpdateLimitation();

				GachaUtility.LoadUnitAssetBundle(assetHelper, CreateGachaMachineView);
			}, (errorCode) => // onFatal
			{
				DialogManager.Instance.Hide(() => // whenHideDialog
				{
					if (GachaUtility.IsFatalError(errorCode))
					{
						WWWManager.Instance.Clear();
						DialogManager.Instance.ShowSimpleDialog(StringUtility.ERROR_FATAL_ERROR, StringUtility.YES, () => // whenYes
						{
							SceneManager.Instance.GoToTitle();
						}, true, true);
					}
					else if (errorCode == WWW_ERROR_CODE.GachaNotAvailable)
					{
						WWWManager.Instance.Clear();
						if (gameMan.IsPlayTutorial)
						{
							DialogManager.Instance.ShowTutorialDialog(StringUtility.Tutorial.TUTORIAL_GACHA_NOT_AVAILABLE, GameUtility.DialogPosition.Middle, () =>
							{
								gameMan.FinishTutorial(GameUtility.TutorialStateNew.DeckEditDone2);
								gameMan.OffTabLock(GameUtility.TabType.Home);
							}, false);
						}
						else
						{
							DialogManager.Instance.ShowSimpleDialog(StringUtility.GACHA_NOT_AVAILABLE, StringUtility.YES, null, true, true);
						}
					}
					else if (errorCode == WWW_ERROR_CODE.GachaNotFound)
					{
						WWWManager.Instance.Clear();
						if (gameMan.IsPlayTutorial)
						{
							DialogManager.Instance.ShowTutorialDialog(StringUtility.Tutorial.TUTORIAL_GACHA_NOT_AVAILABLE, GameUtility.DialogPosition.Middle, () =>
							{
								gameMan.FinishTutorial(GameUtility.TutorialStateNew.DeckEditDone2);
								gameMan.OffTabLock(GameUtility.TabType.Home);
							}, false);
						}
						else
						{
							DialogManager.Instance.ShowSimpleDialog(StringUtility.GACHA_NOT_FOUND, StringUtility.YES, null, true, true);
						}
					}
					else if (errorCode == WWW_ERROR_CODE.InvalidGachaId)
					{
						WWWManager.Instance.Clear();
						DialogManager.Instance.ShowSimpleDialog(StringUtility.Menu.Gacha.InvalidGachaIdErrorBody, StringUtility.YES, () => // whenYes
						{
							SceneManager.Instance.GoToTitle();
						}, true, true);
					}
					else
					{
						DialogManager.Instance.ShowRetryDialog(
							StringUtility.ERROR_COMMUNICATION_TITLE,
							StringUtility.COMMUNICATION_RETRY,
							errorCode,
							() => // whenUserRetry
							{
								attempt(true);
							}, true);
					}
				});
			}, retry);
		};

		var apiName = StringUtility.GACHA_SP_NAME;
		string message = null;
		// A free gacha gets its own confirm text. Otherwise the reward item's name and amount are
		// shown.
		if (extraGacha.PayType == GachaPayType.None)
		{
			message = string.Format(StringUtility.Dialogs.CommonGachaDialog.ExtraGachaConfirmBodyForFree, apiName);
		}
		else
		{
			var itemId = GameUtility.GachaPayTypeToRewardType(extraGacha.PayType);
			var itemName = GameUtility.GetRewardItemName(itemId);
			var itemNumber = GameUtility.GetRewardItemNumber(itemId, price, true);
			message = string.Format(StringUtility.Dialogs.CommonGachaDialog.ExtraGachaConfirmBody, itemName, itemNumber, apiName);
		}

		DialogManager.Instance.ShowMenuDialog(apiName,
			message,
			StringUtility.DIALOG_GACHA_YES,
			StringUtility.BACK,
			() =>
			{
				attempt(false);
			}, true);
	}

	private void SaveLastGachaEvent(DateTime now)
	{
		// Stores the begin time of the current gacha event in MenuManager as the last event seen.
		var eventBegin = UserManager.Instance.GetGachaEventBeginAt(now);
		MenuManager.Instance.LastGachaEventAt = eventBegin;
	}

	/// <summary>
	/// Only a success continues to whenSuccess. Not-found and not-available errors show a message;
	/// other errors offer a retry that calls this method again with isRetry true.
	/// </summary>
	private void RequestGachaGetRecommendUnit(GameUtility.GachaId gachaId, Action<GachaGetRecommendUnitResultModel> whenSuccess, bool isRetry)
	{
		MenuManager.Instance.RequestGachaGetRecommendUnit(gachaId, whenSuccess, errorCode => // onFatal
		{
			if (errorCode == WWW_ERROR_CODE.GachaLineupNotFound
				|| errorCode == WWW_ERROR_CODE.GachaNotFound)
			{
				WWWManager.Instance.Clear();
				DialogManager.Instance.ShowSimpleDialog(StringUtility.GACHA_LINEUP_NOT_FOUND, StringUtility.YES, null, true, true);
			}
			else if (errorCode == WWW_ERROR_CODE.GachaNotAvailable)
			{
				WWWManager.Instance.Clear();
				DialogManager.Instance.ShowSimpleDialog(StringUtility.GACHA_NOT_AVAILABLE, StringUtility.YES, null, true, true);
			}
			else
			{
				DialogManager.Instance.ShowRetryDialog(
					StringUtility.ERROR_COMMUNICATION_TITLE,
					StringUtility.COMMUNICATION_RETRY,
					errorCode,
					() => // whenUserRetry
					{
						RequestGachaGetRecommendUnit(gachaId, whenSuccess, true);
					});
			}
		}, isRetry, true);
	}

	private void StartUnitAnimLoading()
	{
		if (requestedAssetIds == null || requestedAssetIds.Count == 0)
		{
			return;
		}

		// After each bundle loads, the whole lineup is scanned again. CreateUnitAnim skips items
		// that already have an animation or whose unit is not cached, so each pass only adds units
		// that have newly loaded.
		assetHelper.LoadUnitAssetBundle(requestedAssetIds, (id) => // load completed each time
		{
			lock (this)
			{
				CreateUnitAnim();
			}
		}, () => // load all completed
		{
			requestedAssetIds = null;
		});
	}

	private void CreateUnitAnim()
	{
		foreach (var item in gachaUnitList)
		{
			// Null entries and web cells have no unit animation.
			if (item == null || item.IsWebTo)
			{
				continue;
			}
			CreateUnitAnim(item);
		}
	}

	private void CreateUnitAnim(GachaListItemController item)
	{
		if (item.UnitAnim != null)
		{
			return;
		}

		UnitModel unitModel = item.UnitModel;
		if (unitModel == null)
		{
			return;
		}

		int monsterId = unitModel.Id;
		var unitFactory = UnitFactory.Instance;
		// A unit whose bundle is not cached yet is skipped here and picked up by a later pass.
		if (!UnitFactory.Instance.CachedKey(monsterId))
		{
			return;
		}

		item.UnitAnim = unitFactory.CreateUnitAnim(monsterId, true, item.UnitAnimRoot, GameUtility.MENU_UNIT_ANIM_SCALE);
		if (item.UnitAnim == null)
		{
			return;
		}

		var ac = item.UnitAnim.GetComponent<AnimationController>();
		// Units with Dir 1 are drawn flipped.
		ac.Flip = (unitModel.Dir == 1);
	}


	// 状態チェック

	private bool IsStateChanging()
	{
		// True for Initialize and every transitional state, which makes Update skip its refresh
		// logic.
		return ((state == State.Initialize)
			  || (state == State.TabViewShowing)
			  || (state == State.TabViewHiding)
			  || (state == State.TabViewChanging)
			  || (state == State.LineUpShowing)
			  || (state == State.LineUpHiding)
			  || (state == State.MissionShowing)
			  || (state == State.MissionHiding)
			  );
	}

	/// <summary>
	/// Called back from the mission banner. Like the lineup, it hides the tab view, builds and
	/// shows the mission list, and dims the background.
	/// </summary>
	private void TriggerGachaMission()
	{
		if (IsAnimation())
		{
			return;
		}

		if (gachaUpdating)
		{
			return;
		}

		if (state != State.TabView)
		{
			return;
		}

		// The time is read before the hide animation, so the list matches the moment of the tap.
		var now = WWWManager.Instance.Now;
		HideTabView(HasEvent, HasExtra, () =>
		{
			CreateMission(now, () =>
			{
				SetState(State.Mission);
			});
		});
		bgColorAnimation.StartChange(new Color(1, 1, 1), new Color(0.5f, 0.5f, 0.5f), 0.1f, null);
	}

	#region ガチャミッション一覧

	private bool MissionExists(GameUtility.GachaTabType tabType, DateTime now)
	{
		// チュートリアル中は非表示
		if (GameManager.Instance.IsPlayTutorial)
		{
			// The banner and the list are not shown during the tutorial.
			return false;
		}

		// ガチャ開催期間外は非表示
		var gachaBonus = GetCurrentGachaBonus(tabType, now);
		// A missing bonus, or a time outside its begin–end period, hides missions.
		if (gachaBonus == null)
		{
			return false;
		}
		if (!GameUtility.IsInPeriod(gachaBonus.beginAt, gachaBonus.endAt, now))
		{
			return false;
		}

		// 今回の開催情報が無くても非表示
		var missionId = GetGachaMissionId(tabType, now);
		// With isDisplay true, a hidden mission is passed over for a later one, so missions exist
		// only if something is left to show.
		var displayGachaMission = GetCurrentGachaMission(tabType, missionId, true);
		if (displayGachaMission == null)
		{
			return false;
		}

		return true;
	}

	private bool MissionExists()
	{
		var now = WWWManager.Instance.Now;
		// Checks missions for the active tab at the current server time.
		return MissionExists(ActiveTab, now);
	}

	private void CreateMission(DateTime now, Action whenEnd)
	{
		// The list must be built before ShowMission reads missionFocusIndex.
		CreateMissionList(now);
		ShowMission(whenEnd);
	}

	private void ShowMission(Action whenEnd)
	{
		SetState(State.MissionShowing);

		missionTitleBannerObj.SetActive(true);
		missionTitleBannerCutin.StartCutin(new Vector3(0, 150, 0), SpriteAppearProductionTime, null);
		missionScrollViewObj.SetActive(true);

		// The list jumps to the current mission before being locked for the slide.
		missionScrollController.GoToIndex(missionFocusIndex, false);
		missionScrollController.OnLock();

		mSlideAnimController.Hide(missionScrollController.GetShowTopIndex(), false, null);
		mSlideAnimController.Show(0, true, () =>
		{
			missionScrollController.OffLock();
			ActionUtility.SafeInvoke(whenEnd);
		});
	}

	private void CreateMissionList(DateTime now)
	{
		// Also clears gachaUnitList, which the lineup list shares.
		missionScrollController.Initialize(true);

		var menuFact = MenuFactory.Instance;
		gachaUnitList.Clear();

		var missionId = GetGachaMissionId(ActiveTab, now);

		var currentMission = GetCurrentGachaMission(ActiveTab, missionId, false);
		var missions = GetGachaMissions(ActiveTab, missionId);
		// Missions are listed in sequence order. They are sorted again by times further down to
		// find the final threshold.
		missions.Sort(SortUtility.gachaMissionSeqSorter);

		// 今回のガチャプレイ回数を取得して
		// 参照していた項目までスクロールした状態にしておく
		var gachaCount = UserManager.Instance.GetGachaRunTimesByMissionId(ActiveTab, missionId);

		// Focus defaults to the first cell. The match below compares by reference against the
		// mission found with isDisplay false, so a hidden mission can still get focus.
		missionFocusIndex = 0;
		for (int i = 0, count = missions.Count; i < count; i++)
		{
			var mission = missions[i];
			var itemObj = menuFact.CreateGachaMissionListItem();
			var itemController = itemObj.GetComponent<GachaMissionListItemController>();
			itemController.Setup(mission, gachaCount, missionScrollController.ListCamera, OpenUnitDetail);
			var cell = itemObj.GetComponent<UIScrollCellController>();
			AddMissionList(cell);
			if (mission == currentMission)
			{
				missionFocusIndex = i;
			}
		}

		mSlideAnimController.SetCell(missionScrollController.CellArray);

		// The title shows the bonus period's begin and end.
		var bonus = UserManager.Instance.GetGachaBonus(ActiveTab, now);
		var titleText = string.Format(StringUtility.Menu.Gacha.MissionBannerTitle,
			StringUtility.Menu.Gacha.GetDateTime(bonus.BeginAt),
			StringUtility.Menu.Gacha.GetDateTime(bonus.EndAt));
		UnityUtility.SetText(missionTitleLabel, titleText);
		// After sorting by times, the last mission has the largest threshold. Example: 12 runs
		// with thresholds 10, 30 and 50 formats 12 and 50 into the count label.
		missions.Sort(SortUtility.gachaMissionTimesSorter);
		var lastMissionTimes = missions[missions.Count - 1].times;
		UnityUtility.SetText(missionCountLabel, string.Format(StringUtility.Menu.Gacha.MissionCount, gachaCount, lastMissionTimes));
	}

	private void AddMissionList(UIScrollCellController cell)
	{
		// Same as AddList, but for the mission scroll list.
		cell.gameObject.transform.parent = gameObject.transform;
		cell.targetObject = gameObject;
		missionScrollController.AddCell(cell);
	}

	private void HideMission(Action whenEnd)
	{
		// whenEnd fires when the cells finish sliding out; the title banner deactivates in its own
		// callback.
		SetState(State.MissionHiding);

		missionTitleBannerCutin.StartCutout(new Vector3(0, 150, 0), SpriteAppearProductionTime, () =>
		{
			missionTitleBannerObj.SetActive(false);
		});

		missionScrollController.Stop();
		missionScrollController.OnLock();

		mSlideAnimController.Hide(missionScrollController.GetShowTopIndex(), true, whenEnd);
	}

	private void CutinMissionBanner()
	{
		// With no mission, an active banner is hidden at once. Otherwise the banner is refreshed
		// and slides in from 200 units above.
		if (!MissionExists())
		{
			if (missionBanner.gameObject.activeSelf) HideMissionBanner();
			return;
		}

		RefreshGachaMissionBanner();
		missionBanner.Cutin.StartCutin(new Vector3(0, 200, 0), SpriteAppearProductionTime, null);
	}

	private void CutoutMissionBanner(Action whenEnd)
	{
		// The banner deactivates at the end of the slide, then whenEnd runs.
		missionBanner.Cutin.StartCutout(new Vector3(0, 200, 0), SpriteAppearProductionTime, () =>
		{
			HideMissionBanner();
			ActionUtility.SafeInvoke(whenEnd);
		});
	}

	private void CutoutMissionBanner()
	{
		// Slides the banner out only if it is active.
		if (missionBanner.gameObject.activeSelf)
		{
			CutoutMissionBanner(null);
		}
	}

	private void HideMissionBanner()
	{
		missionBanner.gameObject.SetActive(false);
	}

	private void RefreshGachaMissionBanner()
	{
		// Slides the banner out when no mission qualifies any longer.
		if (!MissionExists())
		{
			CutoutMissionBanner();
			return;
		}

		var now = WWWManager.Instance.Now;
		var missionId = GetGachaMissionId(ActiveTab, now);
		var currentMission = GetCurrentGachaMission(ActiveTab, missionId, true);
		var gachaBonus = GetCurrentGachaBonus(ActiveTab, now);

		// The banner shows the next displayable mission, the run count and the bonus end time.
		// Unit and list taps call back into this class.
		missionBanner.Setup(currentMission, UserManager.Instance.GetGachaRunTimesByMissionId(ActiveTab, missionId), gachaBonus.EndAt, OpenUnitDetail, TriggerGachaMission);
	}

	#endregion

	#region ユニット詳細表示

	private void OpenUnitDetail(UnitModel unitModel)
	{
		if (IsAnimation())
		{
			return;
		}

		if (gachaUpdating)
		{
			return;
		}

		if (unitDetailView != null)
		{
			// Opens unit detail at max level, and only when the view exists.
			unitDetailView.OpenWithMaxLv(unitModel, null);
		}
	}
	#endregion

	private void SetState(State _state)
	{
		state = _state;
	}

	private List<GachaMission> GetGachaMissions(GameUtility.GachaTabType tabType, long missionId)
	{
		return UserManager.Instance.GetGachaMissionsByMissionId(tabType, missionId);
	}

	private long GetGachaMissionId(GameUtility.GachaTabType tabType, DateTime now)
	{
		return UserManager.Instance.GetGachaMissionId(tabType, now);
	}

	/// <summary>
	/// A missionId of 0 means none. Missions are sorted by ascending times, and the first one above
	/// gachaCount is returned. With isDisplay, non-Display ones are skipped except the last.
	/// Example: times 10, 30, 50 with 30 hidden and 12 runs give 30 without isDisplay and 50 with
	/// it; 50 runs give null.
	/// </summary>
	private GachaMission GetCurrentGachaMission(GameUtility.GachaTabType tabType, long missionId, int gachaCount, bool isDisplay)
	{
		if (missionId == 0)
		{
			return null;
		}

		var missions = GetGachaMissions(tabType, missionId);
		missions.Sort(SortUtility.gachaMissionTimesSorter);

		for (int i = 0, count = missions.Count; i < count; i++)
		{
			var mission = missions[i];
			if (gachaCount < mission.times)
			{
				if (isDisplay)
				{
					var hasDisplayTarget = (i != count - 1);// 最後の項目は表示対象とする
					if (hasDisplayTarget && !mission.Display)
					{
						continue;
					}
				}
				return mission;
			}
		}

		return null;
	}

	private GachaMission GetCurrentGachaMission(GameUtility.GachaTabType tabType, long missionId, bool isDisplay)
	{
		// Reads the stored run count for that mission id.
		var gachaCount = UserManager.Instance.GetGachaRunTimesByMissionId(tabType, missionId);
		return GetCurrentGachaMission(tabType, missionId, gachaCount, isDisplay);
	}

	private GachaBonusBaseModel GetCurrentGachaBonus(GameUtility.GachaTabType tabType, DateTime now)
	{
		return UserManager.Instance.GetGachaBonus(tabType, now);
	}

	private int GetCurrentGachaBonusType(GameUtility.GachaTabType tabType, DateTime now)
	{
		// Only the rare tab has a bonus type. Other tabs, or a bonus that is not a
		// GachaBonusModel, give 0.
		if (tabType != GameUtility.GachaTabType.Rare)
		{
			return 0;
		}
		var bonus = UserManager.Instance.GetGachaBonus(tabType, now) as GachaBonusModel;
		return bonus != null ? bonus.gType : 0;
	}

	private int GetGachaBonusType(int gachaId, DateTime now)
	{
		// 人権ガチャの場合
		if (gachaId == 22131024)
		{
			// Rare single id 22131024 reads GetRareGachaBonus with true and rare 11-draw id
			// 32131024 with false. Both give 0 when no bonus exists.
			var prior = UserManager.Instance.GetRareGachaBonus(now, true);
			return prior != null ? prior.gType : 0;
		}
		if (gachaId == 32131024)
		{
			var prior = UserManager.Instance.GetRareGachaBonus(now, false);
			return prior != null ? prior.gType : 0;
		}
		// GPガチャの場合
		if (gachaId == 12131024)
		{
			// Id 12131024 reads the Gp bonus. Every other id gives 0.
			var bonus = UserManager.Instance.GetGpGachaBonus(now);
			return bonus != null ? bonus.gType : 0;
		}
		return 0;
	}

	private DateTime GetCurrentGachaEndAt(GameUtility.GachaTabType tabType, DateTime now)
	{
		// MinValue when no bonus exists. CreateLineupList shows blank end-time text in that case.
		var bonus = UserManager.Instance.GetGachaBonus(tabType, now);
		return bonus != null ? bonus.EndAt : DateTime.MinValue;
	}
	#region ガチャミッション判定

	/// <summary>
	/// 成功時
	/// </summary>
	private void AfterGacha()
	{
		// After the banner refresh, units beyond MonMax - 1 trigger the box limit dialog. Example:
		// MonMax 100 and UnitCount 101 give a limit of 99, and the dialog gets 2.
		RefreshGachaMissionBanner();

		var unitCount = UserManager.Instance.User.UnitCount;
		var unitMaxCount = UserManager.Instance.User.MonMax - 1;
		if (unitMaxCount < unitCount)
		{
			DialogManager.Instance.ShowUnitBoxLimitDialog(unitCount - unitMaxCount, UnitBoxLimitType.Gacha);
		}
	}
	#endregion

	#region チュートリアルガチャ判定

	private void AfterTutorialGacha()
	{
		// Once the tutorial draw is decided, it is saved, then the tutorial dialog ends the
		// DeckEdit step and unlocks the Monster tab.
		if (MenuManager.Instance.TutorialGachaDecided)
		{
			// ガチャ決定後
			RequestSaveTutorialGacha(() =>
			{
				MenuManager.Instance.ShowAfterGachaTutorialDialog(() =>
					{
						var gameMan = GameManager.Instance;
						gameMan.FinishTutorial(GameUtility.TutorialStateNew.DeckEdit);
						gameMan.OffTabLock(GameUtility.TabType.Monster);
					});
			}, false);
			return;
		}

		var now = WWWManager.Instance.Now;
		// If the rare bonus type changed since the lineup was fetched, the player is told and the
		// draw is cancelled. Otherwise the lottery runs again.
		if (NeedTutorialGachaLineupUpdate(now))
		{
			DialogManager.Instance.ShowSimpleDialog(StringUtility.Dialogs.CommonGachaDialog.GachaUpdatedBody, StringUtility.YES,
				CancelTutorialGacha, true, true);
			return;
		}

		// ガチャ決定前
		TryTutorialGacha();
	}

	private bool HasGachaMissionAchieved(int prevGachaCount)
	{
		// No mission data in the result means nothing was achieved, and a mailed reward counts as
		// achieved.
		var res = MenuManager.Instance.GachaResult.gachaMission;
		if (res == null)
		{
			return false;
		}

		if (res.HasMail)
		{
			return true;
		}

		var missions = GetGachaMissions(ActiveTab, res.id);
		missions.Sort(SortUtility.gachaMissionTimesSorter);

		// True if any threshold lies in the range (previous count, count after]. Example: previous
		// 9, after 10 and times 10 gives true; previous 10 gives false.
		for (int i = 0, count = missions.Count; i < count; i++)
		{
			var mission = missions[i];
			if (mission.times <= prevGachaCount)
			{
				continue;
			}
			if (mission.times <= res.timesAfter)
			{
				return true;
			}
		}

		return false;
	}

	private void CheckGachaMissionMail(Action onCompleted)
	{
		var res = MenuManager.Instance.GachaResult.gachaMission;
		// Without mail, onCompleted runs at once. With mail, it runs after the notice dialog
		// closes.
		if (res == null || !res.HasMail)
		{
			ActionUtility.SafeInvoke(onCompleted);
			return;
		}

		DialogManager.Instance.ShowTutorialDialog(StringUtility.Dialogs.GachaMissionGachaDialog.ErrorMail, GameUtility.DialogPosition.Middle, onCompleted, true);
	}
	#endregion

	#region ガチャ一覧画面

	private void RequestGachaProbLineUp(GameUtility.GachaId gachaId, int gachaBonusType, Action<GachaProbModel> whenSuccess, bool isRetry)
	{
		// Pending web operations are cancelled only on the first attempt, not on retries.
		if (!isRetry)
		{
			MenuUtility.CancelWWWOperationIfNeeded();
		}

		MenuManager.Instance.RequestGachaProbLineUp(gachaId, gachaBonusType, whenSuccess, errorCode => // onFatal
		{
			// Any not-found or invalid-id error shows a data error message. Not-available closes
			// the lineup and returns to the tab view; other errors offer a retry.
			if (errorCode == WWW_ERROR_CODE.GachaLineupNotFound
				|| errorCode == WWW_ERROR_CODE.GachaNotFound
				|| errorCode == WWW_ERROR_CODE.GachaProbNotFound
				|| errorCode == WWW_ERROR_CODE.GachaMasterNotFound
				|| errorCode == WWW_ERROR_CODE.InvalidGachaId)
			{
				WWWManager.Instance.Clear();
				DialogManager.Instance.ShowSimpleDialog(StringUtility.Dialogs.CommonGachaDialog.DataNotFoundError, StringUtility.YES, null, true, true);
			}
			else if (errorCode == WWW_ERROR_CODE.GachaNotAvailable)
			{
				WWWManager.Instance.Clear();
				DialogManager.Instance.ShowSimpleDialog(StringUtility.GACHA_NOT_AVAILABLE, StringUtility.YES, () => // whenYes
				{
					HideLineup(() =>
					{
						ShowTabView(null);
						bgColorAnimation.StartChange(new Color(0.5f, 0.5f, 0.5f), new Color(1, 1, 1), 0.1f, null);
					});
				}, true, true);
			}
			else
			{
				DialogManager.Instance.ShowRetryDialog(
					StringUtility.ERROR_COMMUNICATION_TITLE,
					StringUtility.COMMUNICATION_RETRY,
					errorCode,
					() => // whenUserRetry
					{
						RequestGachaProbLineUp(gachaId, gachaBonusType, whenSuccess, true);
					});
			}
		}, isRetry);
	}

	private GameUtility.GachaId GetGachaIdByActiveTab()
	{
		// Event and extra tabs are resolved to the gacha ids UserManager reports as current.
		var gachaId = GameUtility.GachaTabTypeToGachaId(ActiveTab);
		if (gachaId == GameUtility.GachaId.SpecialAndroid)
		{
			gachaId = (GameUtility.GachaId)UserManager.Instance.GetEventGachaId();
		}
		else if (gachaId == GameUtility.GachaId.Special11Android)
		{
			gachaId = (GameUtility.GachaId)UserManager.Instance.GetEvent11GachaId();
		}
		else if (gachaId == GameUtility.GachaId.ExtraAndroid)
		{
			gachaId = (GameUtility.GachaId)UserManager.Instance.GetExtraGachaId();
		}
		return gachaId;
	}

	private void CheckGachaProbLineUp(Action onCompleted)
	{
		// Stores the fetched probabilities for the ratio and notice dialogs, then continues.
		RequestGachaProbLineUp(lineupGachaId, lineupGachaBonusType, (res) => // onSuccess
		{
			gachaProb = res;
			ActionUtility.SafeInvoke(onCompleted);
		}, false);
	}

	/// <summary>
	/// Lineup context captured in LineupMessage and read by CreateLineupList and the ratio and
	/// notice dialogs.
	/// </summary>
	private GachaProbModel gachaProb;
	private GameUtility.GachaId lineupGachaId;
	private int lineupGachaBonusType;
	private DateTime lineupGachaEndAt;


	private void ShowGachaRatioDialog()
	{
		CheckGachaProbLineUp(ShowGachaRatioDialogInternal);
	}

	private void ShowGachaRatioDialogInternal()
	{
		// Nothing is shown if no probability data has been fetched.
		if (gachaProb == null)
		{
			return;
		}

		// From the ratio dialog the player can open the notice dialog, and closing that dialog
		// reopens the ratio dialog.
		DialogManager.Instance.ShowGachaRatioDialog(gachaProb.units, lineupGachaEndAt, null, ShowGachaNoticeDialog);
	}

	private void ShowGachaNoticeDialog()
	{
		if (gachaProb == null || gachaProb.notes == null)
		{
			// Missing notes show an error and then return to the ratio dialog.
			DialogManager.Instance.ShowSimpleDialog(StringUtility.Dialogs.CommonGachaDialog.DataNotFoundError, StringUtility.YES, ShowGachaRatioDialogInternal, true, true);
			return;
		}

		DialogManager.Instance.ShowGachaMsgDialog(gachaProb.notes, lineupGachaEndAt, ShowGachaRatioDialogInternal);
	}
	#endregion

	#region チュートリアルガチャ関連

	private void TryTutorialGacha()
	{
		// Removes the tutorial arrow before the local draw.
		GameManager.Instance.DestroyTutorialArrow();

		LotteryTutorialGacha();
	}

	private void LotteryTutorialGacha()
	{
		// The tutorial draw is picked locally from tutorialGachaProb, and a one-unit result is
		// stored as if the server had returned it.
		var unitModel = MenuManager.Instance.LotteryTutorialGacha(tutorialGachaProb);
		var u = AddUnitModel.GetAddUnitModel(unitModel);
		u.muid = unitModel.Uid;
		var res = new GachaRunResultModel()
		{
			units = new AddUnitModel[] { u },
			noSilver = tutorialGachaProb.NoSilver,
			noRare5 = tutorialGachaProb.NoRare5,
		};
		MenuManager.Instance.GachaResult = res;

		GachaUtility.LoadUnitAssetBundle(assetHelper, CreateGachaMachineView);
	}

	/// <summary>
	/// Starts at -1, so unless the current bonus type is also -1 the first check fetches a lineup.
	/// </summary>
	private int tutorialGachaBonusType = -1;
	private TutorialGachaProbModel tutorialGachaProb;

	private bool NeedTutorialGachaLineupUpdate(DateTime now)
	{
		// The lineup must be fetched again whenever the rare single draw's bonus type differs from
		// the one it was fetched for.
		var currentGachaBonusType = GetGachaBonusType(22131024, now);
		return tutorialGachaBonusType != currentGachaBonusType;
	}

	private void CheckTutorialGachaLineup(Action onCompleted)
	{
		var now = WWWManager.Instance.Now;
		if (!NeedTutorialGachaLineupUpdate(now))
		{
			ActionUtility.SafeInvoke(onCompleted);
			return;
		}

		// The type and model are updated only on success, so a failed fetch is tried again next
		// time.
		var newTutorialGachaBonusType = GetGachaBonusType(22131024, now);
		RequestGetTutorialGacha(GameUtility.GachaId.RareAndroid, newTutorialGachaBonusType, (res) => // Success
		{
			// バージョンとガチャ確率モデルを更新
			tutorialGachaBonusType = newTutorialGachaBonusType;
			tutorialGachaProb = res;

			ActionUtility.SafeInvoke(onCompleted);
		}, false);
	}

	private void RequestGetTutorialGacha(GameUtility.GachaId gachaId, int gachaBonusType, Action<TutorialGachaProbModel> whenSuccess, bool isRetry)
	{
		if (!isRetry)
		{
			MenuUtility.CancelWWWOperationIfNeeded();
		}

		// Data and fatal errors cancel the tutorial draw. Not-available aborts it; other errors
		// offer a retry, and cancelling that dialog also cancels the draw.
		MenuManager.Instance.RequestGetTutorialGacha((int)gachaId, gachaBonusType, whenSuccess, errorCode => // onFatal
		{
			if (GachaUtility.IsFatalError(errorCode)
				|| errorCode == WWW_ERROR_CODE.GachaNotFound
				|| errorCode == WWW_ERROR_CODE.GachaProbNotFound
				|| errorCode == WWW_ERROR_CODE.GachaMasterNotFound
				|| errorCode == WWW_ERROR_CODE.InvalidGachaId)
			{
				WWWManager.Instance.Clear();
				DialogManager.Instance.ShowSimpleDialog(StringUtility.Dialogs.CommonGachaDialog.DataNotFoundError, StringUtility.YES,
					CancelTutorialGacha, // on or after
					true, true);
			}
			else if (errorCode == WWW_ERROR_CODE.GachaNotAvailable)
			{
				WWWManager.Instance.Clear();
				AbortTutorialGacha();
			}
			else
			{
				DialogManager.Instance.ShowRetryDialog(
					StringUtility.ERROR_COMMUNICATION_TITLE,
					StringUtility.COMMUNICATION_RETRY,
					errorCode,
					() => // whenUserRetry
					{
						RequestGetTutorialGacha(gachaId, gachaBonusType, whenSuccess, true);
					}, CancelTutorialGacha); // onUserCancel
			}
		}, isRetry);
	}

	private void RequestSaveTutorialGacha(Action whenSuccess, bool isRetry)
	{
		// Sends the first unit's stats and its first badge, or 0 and 0 when it has no badge.
		var u = MenuManager.Instance.GachaResult.units[0];
		var badgeId = 0;
		var badgeLv = 0;
		if (0 < u.badges.Count)
		{
			badgeId = u.badges[0].id;
			badgeLv = u.badges[0].lv;
		}
		MenuManager.Instance.RequestSaveTutorialGacha((int)(GameUtility.GachaId.RareAndroid), tutorialGachaBonusType, u.mid, u.monLv, u.monSlv, badgeId, badgeLv, res => // OK
		{
			// 成功して初めて削除
			MenuManager.Instance.RemoveTutorialGachaUnit();
			// The stored tutorial unit is removed only after the save succeeds.
			ActionUtility.SafeInvoke(whenSuccess);
		}, errorCode => // onFatal
		{
			// Fatal and invalid-id errors go to the title screen. A missing monster cancels,
			// not-available aborts, and other errors offer a retry.
			if (GachaUtility.IsFatalError(errorCode)
				|| errorCode == WWW_ERROR_CODE.GachaNotFound
				|| errorCode == WWW_ERROR_CODE.GachaProbNotFound
				|| errorCode == WWW_ERROR_CODE.GachaMasterNotFound
				|| errorCode == WWW_ERROR_CODE.GachaInvalidTutorialStatus)
			{
				WWWManager.Instance.Clear();
				DialogManager.Instance.ShowSimpleDialog(StringUtility.ERROR_FATAL_ERROR, StringUtility.YES, () => // whenYes
				{
					SceneManager.Instance.GoToTitle();
				}, true, true);
			}
			else if (errorCode == WWW_ERROR_CODE.InvalidGachaId)
			{
				WWWManager.Instance.Clear();
				DialogManager.Instance.ShowSimpleDialog(StringUtility.Menu.Gacha.InvalidGachaIdErrorBody, StringUtility.YES, () => // whenYes
				{
					SceneManager.Instance.GoToTitle();
				}, true, true);
			}
			else if (errorCode == WWW_ERROR_CODE.GachaMonsterNotFound)
			{
				WWWManager.Instance.Clear();
				DialogManager.Instance.ShowSimpleDialog(StringUtility.Dialogs.CommonGachaDialog.DataNotFoundError, StringUtility.YES,
					CancelTutorialGacha, // on or after
					true, true);
			}
			else if (errorCode == WWW_ERROR_CODE.GachaNotAvailable)
			{
				WWWManager.Instance.Clear();
				AbortTutorialGacha();
			}
			else
			{
				DialogManager.Instance.ShowRetryDialog(
					StringUtility.ERROR_COMMUNICATION_TITLE,
					StringUtility.COMMUNICATION_RETRY,
					errorCode,
					() => // whenUserRetry
					{
						RequestSaveTutorialGacha(whenSuccess, true);
					}, CancelTutorialGacha); // onUserCancel
			}
		}, isRetry);
	}

	private void CancelTutorialGacha()
	{
		// セーブせずに抜けたので
		// ここでもガチャボタンチュートリアルは完了しないが
		// 次回ロビーで矢印出さないといかんので

		// 矢印生成
		var gameMan = GameManager.Instance;
		// Puts the tutorial arrow back at tutorialArrowRoot with offset 50.
		gameMan.DestroyTutorialArrow();
		gameMan.CreateTutorialArrow(GameUtility.Dir.Top, tutorialArrowRoot.transform, 50);
	}


	//ここを、キャンセルとかじゃなく、OKにしたら、次（解説）へ行けるようにする
	private void AbortTutorialGacha()
	{
		//ガチャ抽選済みガチャは削除
		MenuManager.Instance.RemoveTutorialGachaUnit();

		// Drops the drawn unit, and once the dialog is confirmed ends the tutorial step and
		// unlocks the Home tab.
		DialogManager.Instance.ShowTutorialDialog(StringUtility.Tutorial.TUTORIAL_GACHA_NOT_AVAILABLE, GameUtility.DialogPosition.Middle,
			() => // chekOK
			{
				var gameMan = GameManager.Instance;
				gameMan.FinishTutorial(GameUtility.TutorialStateNew.DeckEditDone2);
				gameMan.OffTabLock(GameUtility.TabType.Home);
			}, false);
	}
	#endregion
}
