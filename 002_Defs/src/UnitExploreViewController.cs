/*
 * Drives the exploration menu screen, where each tab shows one exploration slot, taken from
 * MenuManager.Instance.Explore at activeTabIndex. Components are cached in Awake, and Init runs
 * lazily on the first Initialize call to create the header, asset helper and cut-in view.
 * Selecting a tab calls RefreshTab, which puts the three buttons (unit, hours, start or receive)
 * into a state matching the slot. Update redraws the third button every frame while no view
 * animation plays. Start and receive requests go to the server with retry dialogs, and receiving
 * chains the result dialog, new-unit cut-ins and follow-up checks in order.
 */
using System;
using System.Linq;
using System.Text;
using UnityEngine;

public class UnitExploreViewController : UIViewController
{

	/// <summary>
	/// Frame sprite per tab, indexed by the tab index in SetActiveTab, so every tab index passed
	/// there must be below this array's length as well as tabsObj's.
	/// </summary>
	private static readonly string[] FrameSpriteNames = new string[] {
		"mmt_base01",
		"mmt_base02",
		"mmt_base03"
	};

	/// <summary>
	/// Passed to GameUtility.Assert in ShowNewUnit as the log tag.
	/// </summary>
	private const string TAG = "UnitExploreViewController";

	public GameObject headerPrefab;
	private ContentsHeaderViewController headerView;

	public GameObject unitGetCutInViewPrefab;
	/// <summary>
	/// Replaced by every CreateNewUnitInfo call, so it refers to the newest cut-in instance.
	/// </summary>
	private UnitGetCutinViewController unitGetCutInView;

	public GameObject[] tabsObj;
	private tk2dSprite[] tabsSprite;

	public GameObject frameObj;
	private tk2dSlicedSprite frame;

	public GameObject[] animationObjects;

	public GameObject unitRootObj;
	public GameObject unitObj;
	private UnitCellController unit;

	public GameObject nameLabelObj;
	private UIShadowTextController nameLabel;

	public GameObject rarityStarObj;
	private RarityStarController rarityStar;

	public GameObject explainLabelObj;
	private UIShadowTextController explainLabel;

	public GameObject lockedLabelObj;
	private tk2dTextMesh lockedLabel;

	public GameObject button1Obj;
	private tk2dUIButton button1;
	public GameObject button1LabelObj;
	private tk2dTextMesh button1Label;

	public GameObject button2Obj;
	private tk2dUIButton button2;
	public GameObject button2LabelObj;
	private tk2dTextMesh button2Label;

	public GameObject button3Obj;
	private PumpButtonController button3;
	public GameObject button3LineObj;
	public GameObject button3LabelObj;
	private UIShadowTextController button3Label;
	public GameObject button3FgLSpriteObj;
	private tk2dSprite button3FgLSprite;
	public GameObject button3FgSSpriteObj;
	private tk2dSprite button3FgSSprite;

	private UISlideAnimController mSlideAnimController;
	private UnitDetailViewDelegate unitDetailView;

	private bool isInitialized = false;

	private enum LoadStatus
	{
		Loading = 0,
		Loaded = 1,
	}

	private AssetBundleHelper assetHelper;

	/// <summary>
	/// Reused buffer for GetSpriteName so tab sprite names are built without a new builder on each
	/// call.
	/// </summary>
	private StringBuilder sb_GetSpriteName = new StringBuilder(16);
	/// <summary>
	/// Starts at 0, and SetActiveTab first resets the tab at this index, so the first call always
	/// resets tab 0's sprite and depth before activating the requested tab.
	/// </summary>
	private int activeTabIndex;

	/// <summary>
	/// Collected once in Awake with inactive children included, so UnitActive can reset alpha on
	/// parts that are hidden at that moment.
	/// </summary>
	private tk2dBaseSprite[] unitSprites;
	private tk2dTextMesh[] unitTexts;

	/// <summary>
	/// Caches every component the buttons and labels use, then hides the locked label, button 3's
	/// foreground sprites and line until RefreshTab decides which to show.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		frame = frameObj.GetComponent<tk2dSlicedSprite>();

		mSlideAnimController = this.GetComponent<UISlideAnimController>();
		unitDetailView = new UnitDetailViewDelegate(this.gameObject.transform);

		tabsSprite = new tk2dSprite[tabsObj.Length];
		for (int i = 0; i < tabsObj.Length; i++)
		{
			tabsSprite[i] = tabsObj[i].GetComponent<tk2dSprite>();
		}

		unit = unitObj.GetComponent<UnitCellController>();

		nameLabel = nameLabelObj.GetComponent<UIShadowTextController>();
		rarityStar = rarityStarObj.GetComponent<RarityStarController>();
		explainLabel = explainLabelObj.GetComponent<UIShadowTextController>();

		lockedLabel = lockedLabelObj.GetComponent<tk2dTextMesh>();

		button1 = button1Obj.GetComponent<tk2dUIButton>();
		button1Label = button1LabelObj.GetComponent<tk2dTextMesh>();

		button2 = button2Obj.GetComponent<tk2dUIButton>();
		button2Label = button2LabelObj.GetComponent<tk2dTextMesh>();

		button3 = button3Obj.GetComponent<PumpButtonController>();
		button3Label = button3LabelObj.GetComponent<UIShadowTextController>();
		button3FgLSprite = button3FgLSpriteObj.GetComponent<tk2dSprite>();
		button3FgSSprite = button3FgSSpriteObj.GetComponent<tk2dSprite>();

		unitSprites = unitRootObj.GetComponentsInChildren<tk2dBaseSprite>(true);
		unitTexts = unitRootObj.GetComponentsInChildren<tk2dTextMesh>(true);

		UnityUtility.Deactive(lockedLabelObj);
		UnityUtility.Deactive(button3FgLSpriteObj);
		UnityUtility.Deactive(button3FgSSpriteObj);
		UnityUtility.Deactive(button3LineObj);

		UnitActive(false); //点滅を止める
	}

	/// <summary>
	/// Toggles the unit display root and, when showing it, forces alpha to 1 on cached sprites and
	/// texts that are active in the hierarchy at that moment. Texts are committed and rebuilt so
	/// the new colour reaches their meshes. Hiding changes no colours.
	/// </summary>
	private void UnitActive(bool active)
	{
		UnityUtility.Active(unitRootObj, active);

		if (active)
		{
			if (unitSprites != null)
			{
				for (int i = 0; i < unitSprites.Length; i++)
				{
					tk2dBaseSprite sprite = unitSprites[i];
					if (sprite != null && sprite.gameObject.activeInHierarchy)
					{
						Color color = sprite.color;
						sprite.color = new Color(color.r, color.g, color.b, 1.0f);
					}
				}
			}

			if (unitTexts != null)
			{
				for (int i = 0; i < unitTexts.Length; i++)
				{
					tk2dTextMesh text = unitTexts[i];
					if (text != null && text.gameObject.activeInHierarchy)
					{
						Color color = text.color;
						text.color = new Color(color.r, color.g, color.b, 1.0f);

						text.Commit();
						text.ForceBuild();
					}
				}
			}
		}
	}

	/// <summary>
	/// The flag is set first so any later Initialize call skips this setup.
	/// </summary>
	private void Init()
	{
		isInitialized = true;

		CreateHeader();

		assetHelper = AssetBundleHelper.Create(this.gameObject);

		// Creates one cut-in view up front so unitGetCutInView is set before any reward is shown.
		CreateNewUnitInfo();

		// アニメーションオブジェクトをUISlideAnimControllerに設定してやります
		mSlideAnimController.SetCell(animationObjects);

		// アニメーションさせないので、位置はここで決めます
		// あまりきれいな方法じゃないかも...
		mSlideAnimController.Hide(0, false, null);
	}

	void OnDestroy()
	{
	}

	/// <summary>
	/// The header is parented to this view at its local origin and built with no change buttons
	/// before its offset and title sprite are applied.
	/// </summary>
	private void CreateHeader()
	{
		// ヘッダー系
		GameObject obj = Instantiate(headerPrefab);
		obj.transform.parent = this.gameObject.transform;
		obj.transform.localPosition = Vector3.zero;

		headerView = obj.GetComponent<ContentsHeaderViewController>();
		headerView.Build(null, ContentsHeaderViewController.ChangeType.None, ContentsHeaderViewController.ChangeType.None);
		headerView.SetOffset(Defs.Menu.ContentsHeaderCameraOffsetX, Defs.Menu.ContentsHeaderCameraOffsetY);
		headerView.SetTilte("mmt_f_mts", false, null, null, null);
	}

	/// <summary>
	/// Runs each time the view is shown: setup happens once, the unit box limit is checked, then
	/// the stored tab is selected, which also refreshes all buttons before the slide-in starts.
	/// </summary>
	protected override void Initialize(int arg, bool animated)
	{
		base.Initialize(arg, animated);

		if (!isInitialized)
		{
			Init();
		}

		CheckUnitBoxLimit();

		headerView.Show(animated, null);

		// The stored index is written back by both SetActiveTab and Finish, so the screen reopens
		// on the last tab used.
		SetActiveTab(MenuManager.Instance.selectedExpoloreIndex);

		mSlideAnimController.Show(0, animated, () =>
		{
			//チュートリアル状態を取得して適切なチュートリアルを表示する
			MenuManager.Instance.CheckExploreTutorial(null);

			FinishShowAnimation();
		});
	}

	/// <summary>
	/// Saves the current tab index, closes any open unit detail view and slides the cells out, then
	/// calls FinishHideAnimation once the hide completes.
	/// </summary>
	protected override void Finish(bool animated)
	{
		base.Finish(animated);

		if (headerView != null)
		{
			headerView.Hide(animated, null);
		}

		unitDetailView.Close();

		MenuManager.Instance.selectedExpoloreIndex = activeTabIndex;

		mSlideAnimController.Hide(0, animated, FinishHideAnimation);
	}

	/// <summary>
	/// Each frame, button 3 is redrawn for the active slot: finished explorations show the receive
	/// state, running ones the countdown, and idle ones keep their ready or not-ready state with
	/// fresh text.
	/// </summary>
	protected override void Update()
	{
		base.Update();

		if (navigation.IsViewAnimPlaying())
		{
			// スライド中などは、更新しない
			return;
		}

		MenuManager menuMgr = MenuManager.Instance;
		ExploreStateModel explore = menuMgr.Explore[activeTabIndex];

		if (explore.IsExploring)
		{
			if (explore.HasFinished)
			{
				Button3Receive(explore);
			}
			else
			{
				Button3Exploring(explore);
			}
		}
		else
		{
			UpdateButton3Text(explore);
		}
	}

	/// <summary>
	/// Long-press on the unit cell opens its detail view, ignored while a view animation, detail
	/// view or dialog is showing. The callback re-reads the favorite flag by uid and refreshes the
	/// cell's badges.
	/// </summary>
	public void RecievedCellLongMessage(GameObject obj)
	{
		if (navigation.IsViewAnimPlaying())
		{
			return;
		}

		if (unitDetailView.isOpen)
		{
			return;
		}

		if (DialogManager.Instance.IsShowDialog)
		{
			return;
		}

		UnitCellController unit_cell = obj.GetComponent<UnitCellController>();
		if (unit_cell != null)
		{
			unitDetailView.Open(unit_cell.unitModel, () =>
			{
				unit_cell.Favorite = MenuManager.Instance.FavoriteUnitContains(unit_cell.unitModel.Uid);
				unit_cell.OnUpdateBadges();
			}, true, false);
		}
	}

	/// <summary>
	/// Selecting the tab that is already active does nothing, so the tab is not reset or refreshed
	/// again.
	/// </summary>
	public void TabMessage(int index)
	{
		if (navigation.IsViewAnimPlaying())
		{
			return;
		}

		if (index != activeTabIndex)
		{
			SetActiveTab(index);
		}
	}

	/// <summary>
	/// Chooses one of three slot states. Locked: message plus all buttons not ready. Exploring:
	/// unit and hours shown but their buttons disabled, and button 3 shows receive or countdown.
	/// Idle: no unit leaves only button 1 usable; a unit with zero hours enables buttons 1 and 2
	/// but not 3; a unit with hours enables all three.
	/// </summary>
	private void RefreshTab()
	{
		MenuManager menuMgr = MenuManager.Instance;
		UserManager userMgr = UserManager.Instance;

		ExploreStateModel explore = menuMgr.Explore[activeTabIndex];

		// 未解放
		if (!userMgr.IsExploreUnlocked(activeTabIndex))
		{
			lockedLabelObj.SetActive(true);
			// The unlock rank for the message is looked up by the tab index in
			// GameUtility.EXPLORE_UNLOCK_RANK.
			lockedLabel.text = string.Format(StringUtility.EXPLORE_LOCKED, UnityUtility.NumString(GameUtility.EXPLORE_UNLOCK_RANK[activeTabIndex]));
			lockedLabel.Commit();
			lockedLabel.ForceBuild();
			Button1NotReady();
			Button2NotReady();
			Button3NotReady();
		}
		else
		{
			// 探索中
			if (explore.IsExploring)
			{
				lockedLabelObj.SetActive(false);
				UnitModel unit = userMgr.User.GetUnit(explore.muid);
				Button1Enable(unit, false);	// モンスターが死ぬようなら、強制的にunitは0になるはず
				Button2Enable(explore, false);	// 実際にはdisableじゃないけど...
				if (explore.HasFinished)
				{
					Button3Receive(explore);
				}
				else
				{
					Button3Exploring(explore);
				}
			}
			else
			{
				lockedLabelObj.SetActive(false);
				button1.Disable = false;
				UnitModel unit = userMgr.User.GetUnit(explore.muid);
				if (unit == null)
				{
					Button1Enable(unit, true);
					Button2NotReady();
					Button3NotReady();
				}
				else
				{
					Button1Enable(unit, true);
					Button2Enable(explore, true);
					if (explore.hour == 0)
					{
						Button3NotReady();
					}
					else
					{
						Button3Ready();
					}
				}
			}
		}
	}

	/// <summary>
	/// Hides the unit display and disables button 1 with the select prompt, used for locked tabs.
	/// </summary>
	private void Button1NotReady()
	{
		UnitActive(false);
		button1.Disable = true;
		button1Label.text = StringUtility.EXPLORE_SELECT_MONSTER;
		button1Label.Commit();
		button1Label.ForceBuild();
	}

	/// <summary>
	/// With no unit, the display is hidden and the select prompt shown; otherwise the cell, name,
	/// stars and flavor text are filled and the label changes to the reselect prompt. bEnable only
	/// controls whether button 1 accepts presses.
	/// </summary>
	private void Button1Enable(UnitModel unitModel, bool bEnable)
	{
		UnitActive(true);
		button1.Disable = !bEnable;
		
		if (unitModel == null)
		{
			UnitActive(false);
			button1Label.text = StringUtility.EXPLORE_SELECT_MONSTER;
			button1Label.Commit();
			button1Label.ForceBuild();
		}
		else
		{
			UnitActive(true);
			unit.Setup(unitModel, false);
			nameLabel.Text = unitModel.Name;
			rarityStar.SetRarity(unitModel.Rarity);
			// Flavor text is chosen by rarity and clamped to the last entry, e.g. rarity 1 gives
			// index 0, and rarity 5 with three entries gives min(4, 2) = 2.
			int index = Math.Min(unitModel.Rarity - 1, StringUtility.EXPLORE_FLAVOR.Length - 1);
			explainLabel.Text = StringUtility.EXPLORE_FLAVOR[index];

			button1Label.text = StringUtility.EXPLORE_RESELECT_MONSTER;
			button1Label.Commit();
			button1Label.ForceBuild();
		}
	}

	private void Button2NotReady()
	{
		button2.Disable = true;
		button2Label.text = StringUtility.EXPLORE_SELECT_TIME;
		button2Label.Commit();
		button2Label.ForceBuild();
	}

	/// <summary>
	/// Zero hours shows the select-time prompt; otherwise the hour count plus the unit suffix, e.g.
	/// hour 3 gives NumString(3) followed by EXPLORE_TIME_UNIT.
	/// </summary>
	private void Button2Enable(ExploreStateModel explore, bool bEnable)
	{
		button2.Disable = !bEnable;

		if (explore.hour == 0)
		{
			button2Label.text = StringUtility.EXPLORE_SELECT_TIME;
			button2Label.Commit();
			button2Label.ForceBuild();
		}
		else
		{
			button2Label.text = UnityUtility.NumString(explore.hour) + StringUtility.EXPLORE_TIME_UNIT;
			button2Label.Commit();
			button2Label.ForceBuild();
		}
	}

	/// <summary>
	/// Disables button 3. If MenuManager has explore text, the small foreground and line are shown
	/// with that text; otherwise only the large foreground is shown. Button3Ready uses the same
	/// layout with other sprites and leaves the button enabled.
	/// </summary>
	private void Button3NotReady()
	{
		string text = MenuManager.Instance.GetExploreText();
		if (!string.IsNullOrEmpty(text))
		{
			button3FgSSpriteObj.SetActive(true);
			button3FgSSprite.spriteId = button3FgSSprite.GetSpriteIdByName("mmt_rogo05");
			button3LineObj.SetActive(true);
			button3Label.Text = text;
			button3FgLSpriteObj.SetActive(false);
		}
		else
		{
			button3FgSSpriteObj.SetActive(false);
			button3LineObj.SetActive(false);
			button3FgLSpriteObj.SetActive(true);
			button3FgLSprite.spriteId = button3FgLSprite.GetSpriteIdByName("mmt_rogo03");
		}

		button3.Disable = true;
	}

	private void Button3Ready()
	{
		string text = MenuManager.Instance.GetExploreText();
		if (!string.IsNullOrEmpty(text))
		{
			button3FgSSpriteObj.SetActive(true);
			button3FgSSprite.spriteId = button3FgSSprite.GetSpriteIdByName("mmt_rogo04");
			button3LineObj.SetActive(true);
			button3Label.Text = text;
			button3FgLSpriteObj.SetActive(false);
		}
		else
		{
			button3FgSSpriteObj.SetActive(false);
			button3LineObj.SetActive(false);
			button3FgLSpriteObj.SetActive(true);
			button3FgLSprite.spriteId = button3FgLSprite.GetSpriteIdByName("mmt_rogo02");
		}

		button3.Disable = false;
	}

	/// <summary>
	/// Countdown display with button 3 disabled. Under one minute the seconds are shown with 0 in
	/// the first slot, e.g. 45 s left gives (0, 45). Otherwise the TimeSpan hour and minute
	/// components are used, e.g. 1 h 5 min 30 s left gives (1, 5).
	/// </summary>
	private void Button3Exploring(ExploreStateModel explore)
	{
		button3FgSSpriteObj.SetActive(true);
		button3FgSSprite.spriteId = button3FgSSprite.GetSpriteIdByName("mmt_rogo01");
		button3.Disable = true;
		button3LineObj.SetActive(true);

		TimeSpan span = explore.GetTimeLeft();
		if (span.TotalMinutes < 1.0)
		{
			button3Label.Text = string.Format(StringUtility.EXPLORE_EXPLORING2, 0, span.Seconds);
		}
		else
		{
			button3Label.Text = string.Format(StringUtility.EXPLORE_EXPLORING, span.Hours, span.Minutes);
		}
		button3FgLSpriteObj.SetActive(false);
	}

	/// <summary>
	/// Enables button 3 for collecting a finished exploration. With a bonus, the remaining bonus
	/// time is shown as hours and minutes beside the small foreground; without one, only the large
	/// foreground is shown.
	/// </summary>
	private void Button3Receive(ExploreStateModel explore)
	{
		if (explore.HasBonus)
		{
			button3LineObj.SetActive(true);
			TimeSpan span = explore.GetBonusTimeLeft();

			button3Label.Text = string.Format(StringUtility.EXPLORE_EXP_BONUS, span.Hours, span.Minutes);

			button3FgSSpriteObj.SetActive(true);
			button3FgSSprite.spriteId = button3FgSSprite.GetSpriteIdByName("mmt_rogo06");
			button3FgLSpriteObj.SetActive(false);
		}
		else
		{
			button3LineObj.SetActive(false);
			button3FgSSpriteObj.SetActive(false);
			button3FgLSpriteObj.SetActive(true);
			button3FgLSprite.spriteId = button3FgLSprite.GetSpriteIdByName("mmt_rogo07");
		}

		button3.Disable = false;
	}

	/// <summary>
	/// Keeps the ready or not-ready state already set by RefreshTab, read back from
	/// button3.Disable, and redraws it so explore text changes appear while idle.
	/// </summary>
	private void UpdateButton3Text(ExploreStateModel explore)
	{
		if (explore.IsExploring)
		{
			return;
		}

		if (button3.Disable)
		{
			Button3NotReady();
		}
		else
		{
			Button3Ready();
		}
	}

	/// <summary>
	/// Builds the tab sprite name from the 1-based tab number and an active suffix, e.g. index 0
	/// active gives "mmt_b01a" and index 2 inactive gives "mmt_b03b".
	/// </summary>
	private string GetSpriteName(int index, bool active)
	{
		sb_GetSpriteName.Length = 0;
		sb_GetSpriteName.Append("mmt_b0");
		sb_GetSpriteName.Append(index + 1);
		if (active)
		{
			sb_GetSpriteName.Append("a");
		}
		else
		{
			sb_GetSpriteName.Append("b");
		}
		return sb_GetSpriteName.ToString();
	}

	/// <summary>
	/// The old tab is pushed back to z 0.1 and the new one forward to z -0.1 so the selected tab
	/// draws in front. The index is stored in both places before RefreshTab reads it.
	/// </summary>
	private void SetActiveTab(int index)
	{
		// 前のタブを非アクティブ化
		Transform trans = tabsObj[activeTabIndex].transform;
		Vector3 pos = trans.localPosition;
		pos.z = 0.1f;
		trans.localPosition = pos;
		tabsSprite[activeTabIndex].spriteId = tabsSprite[activeTabIndex].GetSpriteIdByName(GetSpriteName(activeTabIndex, false));

		// 新しいタブをアクティブ化
		trans = tabsObj[index].transform;
		pos = trans.localPosition;
		pos.z = -0.1f;
		trans.localPosition = pos;
		tabsSprite[index].spriteId = tabsSprite[index].GetSpriteIdByName(GetSpriteName(index, true));

		frame.SetSprite(FrameSpriteNames[index]);

		activeTabIndex = index;
		MenuManager.Instance.selectedExpoloreIndex = index;

		RefreshTab();
	}

	/// <summary>
	/// The list view is created inactive and pushed onto the navigation stack. Its result callback
	/// runs against whichever tab is active at that point.
	/// </summary>
	private void CreateUnitSelectView()
	{
		GameObject obj = MenuFactory.Instance.CreateUnitSelectView();
		obj.SetActive(false);
		UnitSelectListViewController controller = obj.GetComponent<UnitSelectListViewController>();
		controller.WhenEnd = (UnitModel res) =>
		{
			ExploreStateModel explore = MenuManager.Instance.Explore[activeTabIndex];
			// A null result maps to muid 0, meaning no unit; clearing the unit also resets the
			// hours to 0. The slot is saved only when the muid changed, so picking the same unit
			// writes nothing.
			int muid = 0;
			if (res != null)
			{
				muid = res.Uid;
			}

			if (explore.muid != muid)
			{
				explore.muid = muid;
				if (muid == 0)
				{
					explore.hour = 0;	// 死んだときもここきそう・・
				}
				SaveManager.Instance.SaveExplore(explore);
			}
		};

		navigation.PushViewController(controller, Vector3.zero, true);
	}

	/// <summary>
	/// Returns true only when the detail view handled the back press; false leaves it to the
	/// caller.
	/// </summary>
	public override bool BackMessage(bool goToTop = false)
	{
		if (unitDetailView.BackMessage())
		{
			// DetailViewをCloseしたのでback処理終わり
			return true;
		}

		return false;
	}

	/// <summary>
	/// Button 0 opens unit selection, button 1 the hour dialog, and any other index starts or
	/// collects the exploration. All are ignored while a view animation, detail view or dialog is
	/// showing.
	/// </summary>
	private void ButtonMessage(int index)
	{
		if (navigation.IsViewAnimPlaying())
		{
			return;
		}

		if (unitDetailView.isOpen)
		{
			return;
		}
		if (DialogManager.Instance.IsShowDialog)
		{
			return;
		}
		if (index == 0)
		{
			CreateUnitSelectView();
		}
		else if (index == 1)
		{
			DialogManager.Instance.ShowTimeSelectDialog((time) =>
			{
				ExploreStateModel explore = MenuManager.Instance.Explore[activeTabIndex];
				// Only a changed hour value updates button 2, enables button 3 and saves the slot.
				if (explore.hour != time)
				{
					explore.hour = time;
					Button2Enable(explore, true);

					Button3Ready();

					SaveManager.Instance.SaveExplore(MenuManager.Instance.Explore[activeTabIndex]);
				}
			});
		}
		else       
		{
			ExploreStateModel explore = MenuManager.Instance.Explore[activeTabIndex];
			if (!explore.IsExploring)
			{
				// 探索開始
				Action<bool> attempt = null;
				// The delegate is declared as null first so the lambda can call itself from the
				// retry dialog; the retry flag is passed on to the request.
				attempt = (retry) =>
				{
					DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING);
					// On success the slot is saved and the loading dialog hidden before the start
					// message, and the tab is refreshed only after that message is closed.
					MenuManager.Instance.RequestExploreGo(explore, (res) =>
					{
						// 成功
						SaveManager.Instance.SaveExplore(explore);
						DialogManager.Instance.Hide(() =>
						{
							DialogManager.Instance.ShowSimpleDialog(StringUtility.EXPLORE_START, StringUtility.YES, () =>
							{
								RefreshTab();
							});
						});
					}, (errorCode) =>
					{
						DialogManager.Instance.Hide(() =>
						{
							// ExploreFailed is not retryable: the request queue is cleared and the
							// game returns to the title. Other codes offer a retry; declining
							// calls SaveRestoreExplore(true), clears the queue and also returns to
							// the title.
							if (errorCode == WWW_ERROR_CODE.ExploreFailed)
							{
								WWWManager.Instance.Clear();
								DialogManager.Instance.ShowSimpleDialog(StringUtility.ERROR_FATAL_ERROR, StringUtility.YES, () =>
								{
									SceneManager.Instance.GoToTitle();
								});
							}
							else
							{
								DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode, () =>
								{
									attempt(true);
								},
								() =>
								{
									SaveManager.Instance.SaveRestoreExplore(true);
									WWWManager.Instance.Clear();
									DialogManager.Instance.ShowSimpleDialog(StringUtility.ERROR_FATAL_ERROR, StringUtility.YES, () =>
									{
										SceneManager.Instance.GoToTitle();
									});
								});
							}
						});
					}, retry);
				};
				attempt(false);
			}
			else
			{
				// 探索終了
				Action<bool> attempt = null;
				attempt = (retry) =>
				{
					DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING);
					// The tab is refreshed before the result dialog. Each later step runs in the
					// previous one's callback: result dialog, new-unit cut-ins, battle ticket
					// tutorial, mission update check, then the unit box limit check.
					MenuManager.Instance.RequestExploreAcquire(explore, (res, expDiff, levelDiff, misClear) =>
					{
						SaveManager.Instance.SaveExplore(explore);
						RefreshTab();
						DialogManager.Instance.Hide(() =>
						{
							// ダイアログ表示
							DialogManager.Instance.ShowUnitExploreDialog(res, expDiff, levelDiff, () =>
							{
								ShowNewUnit(res.explore, () =>
								{
									MenuManager.Instance.CheckBattleTicketTutorial(() =>
									{
										// ミッションアップデートチェック
										MenuManager.Instance.CheckMissionUpdated(() =>
										{
											CheckUnitBoxLimit();
										});
									});
								});
							}, true);
						});
					}, (errorCode) =>
					{
						// エラー
						DialogManager.Instance.Hide(() =>
						{
							// These four codes and ExploreAlreadyDone all clear the request queue
							// and return to the title, with ExploreAlreadyDone using its own
							// message. Any other code offers a retry, handled as in the start
							// request.
							if (errorCode == WWW_ERROR_CODE.FailedUnitLv || errorCode == WWW_ERROR_CODE.ExploreDataNotFound
								 || errorCode == WWW_ERROR_CODE.ExploreNowProcessing || errorCode == WWW_ERROR_CODE.ExploreAcquireFailed)
							{
								WWWManager.Instance.Clear();
								DialogManager.Instance.ShowSimpleDialog(StringUtility.ERROR_FATAL_ERROR, StringUtility.YES, () =>
								{
									SceneManager.Instance.GoToTitle();
								});
							}
							else if (errorCode == WWW_ERROR_CODE.ExploreAlreadyDone)
							{
								WWWManager.Instance.Clear();
								DialogManager.Instance.ShowSimpleDialog(StringUtility.ERROR_EXPLORE_ALREADY_DONE, StringUtility.YES, () =>
								{
									SceneManager.Instance.GoToTitle();
								});
							}
							else
							{
								DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode, () =>
								{
									attempt(true);
								},
								() =>
								{
									SaveManager.Instance.SaveRestoreExplore(true);
									WWWManager.Instance.Clear();
									DialogManager.Instance.ShowSimpleDialog(StringUtility.ERROR_FATAL_ERROR, StringUtility.YES, () =>
									{
										SceneManager.Instance.GoToTitle();
									});
								});
							}
						});
					}, retry);
				};
				attempt(false);
			}
		}
	}

	/// <summary>
	/// Entry from the unit area. Besides the usual guards, it is refused while button 1 is
	/// disabled, which RefreshTab sets for locked and exploring slots.
	/// </summary>
	private void UnitChangeMessage(GameObject obj)
	{
		if (navigation.IsViewAnimPlaying())
		{
			return;
		}

		if (button1.Disable)
		{
			return;
		}

		if (unitDetailView.isOpen)
		{
			return;
		}

		if (DialogManager.Instance.IsShowDialog)
		{
			return;
		}

		SoundManager.Instance.PlayOK();

		CreateUnitSelectView();
	}

	/// <summary>
	/// Plays cut-ins one reward at a time by re-invoking the delegate, with the captured counter as
	/// position. Rewards that are null or not new are skipped without an overlay. Example: [new,
	/// old, new] shows an overlay for 0, skips 1, shows one for 2, then calls whenEnd. A null or
	/// empty array calls whenEnd at once, and a null whenEnd is allowed.
	/// </summary>
	private void ShowNewUnit(ExploreRewardModel[] rewards, Action whenEnd)
	{
		if (rewards == null || rewards.Length == 0)
		{
			if (whenEnd != null)
			{
				whenEnd();
			}
			return;
		}

		int cnt = 0;

		// 再帰デリゲート
		Action attempt = null;
		attempt = () =>
		{
			if (cnt == rewards.Length)
			{
				if (whenEnd != null)
				{
					whenEnd();
				}
				return;
			}

			ExploreRewardModel reward = rewards[cnt];
			if (reward != null && reward.unit.IsNew)
			{
				// オーバーレイやる
				OverlayManager.Instance.ShowOverlay(start =>
				{
					// Once the unit's asset bundle has loaded, a fresh cut-in view is created and
					// set up, then handed to the overlay's start callback. The overlay's end
					// callback advances to the next reward.
					assetHelper.LoadUnitAssetBundleWithRetry(reward.unit.mid, mid =>
					{
						// 一致していることは保証される
						GameUtility.Assert(mid == reward.unit.mid, TAG, "incorrect");

						GameObject obj = CreateNewUnitInfo();
						unitGetCutInView.SetUp(reward.unit.muid, false, false, false, false, false);
						start(obj);
					}, null, null);
				},
				() =>
				{
					cnt += 1;
					attempt();
				});
			}
			else
			{
				cnt += 1;
				attempt();
			}
		};

		attempt();
	}

	/// <summary>
	/// Shows the box limit dialog with the excess count, e.g. 105 units with a maximum of 100 gives
	/// 5. An equal count shows nothing.
	/// </summary>
	private void CheckUnitBoxLimit()
	{
		int unitCount = UserManager.Instance.User.UnitCount;
		int monMax = UserManager.Instance.User.MonMax;

		if (unitCount > monMax)
		{
			UnitBoxLimitType limitType = UnitBoxLimitType.Search;

			int diff = unitCount - monMax;
			DialogManager.Instance.ShowUnitBoxLimitDialog(diff, limitType, true);
		}
	}

	/// <summary>
	/// Instantiates the cut-in prefab under this view at its local origin and points
	/// unitGetCutInView at the new instance.
	/// </summary>
	private GameObject CreateNewUnitInfo()
	{
		GameObject obj = Instantiate(unitGetCutInViewPrefab);
		obj.transform.parent = this.gameObject.transform;
		obj.transform.localPosition = Vector3.zero;
		unitGetCutInView = obj.GetComponent<UnitGetCutinViewController>();
		return obj;
	}
}
