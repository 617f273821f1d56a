/*
 * Top page of the shop menu. Awake builds one description per entry (market, stones, trade,
 * dungeon release, stamina, AP, box), each holding a label delegate, a tap action and for some
 * entries delegates for a badge condition, description and limited-time text. Start creates the
 * header and one scroll cell per description, then hides the list. Initialize with a non-positive
 * argument first refreshes the market list cache and then runs OnInitialize, which shows the
 * header and list, builds the rotating continuous-bonus panel and stores the tab markers in
 * MenuManager. Taps reach RecievedMessage and are ignored during animations; most entries push a
 * new view onto the navigation stack after a confirmation or a check.
 */
using UnityEngine;
using System.Collections.Generic;

public class MenuShopTopViewController : UIViewController, IContentsHeaderView
{
    #region define
    private delegate void MenuUnitTopViewHandler();
    private const string TAG = "MenuShopTopViewController";
    #endregion

    #region members
    /// <summary>
    /// Cells are created in the order of this list, so the order of the Add calls below is the
    /// order shown on screen.
    /// </summary>
    private List<MenuItemDescription> menuInfo = new List<MenuItemDescription>();
    [SerializeField]
    private GameObject bonusesObj;
    private RotationAnimController rotationAnim;
    private CutinController bonusCutin;
    [SerializeField]
    private GameObject bonusItemObj;
    /// <summary>
    /// Shows the reward of the bonus entry currently selected by bonusesIndex.
    /// </summary>
    private RewardSlotItemController bonusItem;
    [SerializeField]
    private GameObject bonusExplainObj;
    private UIShadowTextController bonusExplainText;
    [SerializeField]
    private GameObject bonusRemainObj;
    private UIShadowTextController bonusRemainText;
    #endregion

    // ヘッダ
    [SerializeField]
    private GameObject headerPrefab;
    private ContentsHeaderViewController headerView;

    /* 生成に必要なプレハブ */
    [SerializeField]
    private GameObject ShopStonePrefab;
    [SerializeField]
    private GameObject TradePrefab;
    [SerializeField]
    private GameObject DungeonReleasePrefab;
    [SerializeField]
    private GameObject marketPrefab;

    private UISlideAnimController mSlideAnimController;
    private UIScrollViewController mScrollController;
    private AlphaAnimationController alphaAnimation;

    private List<ContinuousBonusModel> continuousBonuses;
    /// <summary>
    /// Index into continuousBonuses; 0 for a single entry, otherwise set by the rotation callback.
    /// </summary>
    private int bonusesIndex;

    protected override void Awake()
    {
        base.Awake();

        mSlideAnimController = GetComponent<UISlideAnimController>();
        mScrollController = GetComponentInChildren<UIScrollViewController>();
        alphaAnimation = GetComponent<AlphaAnimationController>();

        rotationAnim = bonusesObj.GetComponent<RotationAnimController>();
        bonusCutin = bonusesObj.GetComponent<CutinController>();
        rotationAnim.enabled = false;

        bonusItem = bonusItemObj.GetComponent<RewardSlotItemController>();
        bonusExplainText = bonusExplainObj.GetComponent<UIShadowTextController>();
        bonusRemainText = bonusRemainObj.GetComponent<UIShadowTextController>();

        // Market entry: the fifth argument asks MenuManager whether packages changed for the
        // button, using WWWManager's current time; the entry is marked with the Package item type.
        menuInfo.Add(new MenuItemDescription(() => StringUtility.Menu.Tops.Shop.Button.Market,
                                             ConfirmMarketView,
                                             null,
                                             null,
                                             () => MenuManager.Instance.HasPackageUpdated(
                                                 MenuManager.LastPackageUpdateType.ForButton,
                                                 WWWManager.Instance.Now
                                             )
        ) { type = MenuItemDescription.ItemType.Package });

        menuInfo.Add(new MenuItemDescription(() => StringUtility.Menu.Tops.Shop.Button.Stone,
                                             ConfirmShopStoneView,
                                             null));
        // Trade and dungeon release share TradeManager calls and differ only in the first
        // argument: false for trade, true for dungeon release.
        menuInfo.Add(new MenuItemDescription(() => StringUtility.Menu.Tops.Shop.Button.Trade,
                                             CreateTradeView,
                                             null,
                                             null,
                                             () => MenuManager.Instance.HasTradeEvent(
                                                 MenuManager.LastTradeEventType.TradeForButton,
                                                 WWWManager.Instance.Now
                                             ),
                                             () => TradeManager.Instance.GetCurrentListItemDescription(
                                                 false, TradeManager.TradeListType.Bonus
                                             ),
                                             () => TradeManager.Instance.GetCurrentListItemsLimitedTimeString(
                                                false, TradeManager.TradeListType.Bonus
                                             )));
        menuInfo.Add(new MenuItemDescription(() => StringUtility.Menu.Tops.Shop.Button.DungeonRelease,
                                             CreateDungeonReleaseView,
                                             null,
                                             null,
                                             () =>
                                             {
                                                 var menuManager = MenuManager.Instance;
                                                 var currentTime = WWWManager.Instance.Now;
                                                 return menuManager.HasTradeEvent(MenuManager.LastTradeEventType.ReleaseDungeonForButton, currentTime)
                                                     || menuManager.HasNewReleaseDungeonAfterUserLvUp(false, currentTime);
                                             },
                                             () => TradeManager.Instance.GetCurrentListItemDescription(
                                                 true, TradeManager.TradeListType.Bonus
                                             ),
                                             () => TradeManager.Instance.GetCurrentListItemsLimitedTimeString(
                                                 true, TradeManager.TradeListType.Bonus
                                             )));
        menuInfo.Add(new MenuItemDescription(() => StringUtility.Menu.Tops.Shop.Button.Stamina,
                                             CreateShopStaminaView,
                                             null));
        menuInfo.Add(new MenuItemDescription(() => StringUtility.Menu.Tops.Shop.Button.AP,
                                             ShowApRecoverDialog,
                                             null));
        menuInfo.Add(new MenuItemDescription(() => StringUtility.Menu.Tops.Shop.Button.Box,
                                             CreateShopExtraBoxView,
                                             null));
    }

    protected override void Start()
    {
        CreateHeader();
        CreateItems();

        // The list starts hidden and transparent so the slide and alpha animations in OnInitialize
        // reveal it.
        mSlideAnimController.Hide(0, false, null);
        alphaAnimation.SetAlpha(0.0f);

        base.Start();
    }

    private void CreateHeader()
    {
        // The header is parented to this view at its local origin and offset by the shared
        // contents header camera values.
        GameObject obj = UnityEngine.Object.Instantiate(headerPrefab) as GameObject;

        obj.transform.parent = this.gameObject.transform;
        obj.transform.localPosition = Vector3.zero;

        headerView = obj.GetComponent<ContentsHeaderViewController>();

        headerView.Build(this, ContentsHeaderViewController.ChangeType.None, ContentsHeaderViewController.ChangeType.None);

        headerView.SetOffset(Defs.Menu.ContentsHeaderCameraOffsetX, Defs.Menu.ContentsHeaderCameraOffsetY);

        headerView.SetTilte("ms_f_shp", false);
    }

    private void CreateItems()
    {
        // Each cell gets this view's GameObject as its target, so cell events are aimed at this
        // view, and is registered with the scroll controller.
        mScrollController.Initialize(true);

        foreach (MenuItemDescription info in menuInfo)
        {
            GameObject obj = MenuFactory.Instance.CreateEtcMenuItem();
            MenuItemController item = obj.GetComponent<MenuItemController>();
            item.Setup(info);
            obj.transform.parent = this.gameObject.transform;

            UIScrollCellController cellController = obj.GetComponent<UIScrollCellController>();
            cellController.targetObject = this.gameObject;

            mScrollController.AddCell(cellController);
        }

        // The slide animation is given the finished cell array, so this must follow the loop that
        // adds every cell.
        mSlideAnimController.SetCell<List<GameObject>>(mScrollController.CellArray);
    }

    protected override void Initialize(int arg, bool animated)
    {
        base.Initialize(arg, animated);

        // A positive argument only clears the alpha. Otherwise the bonus panel is moved to x 700,
        // where its cut-in starts, and both callbacks of the cache update lead to OnInitialize, so
        // the view is shown whichever path the update takes.
        if (arg > 0)
        {
            alphaAnimation.SetAlpha(0.0f);
        }
        else
        {
            bonusesObj.transform.SetLocalPositionX(700.0f);
            MenuManager.Instance.UpdateMarketListCacheIfNeeded(false, true, () => OnInitialize(animated), () => OnInitialize(animated));
        }
    }

    protected override void Finish(bool animated)
    {
        base.Finish(animated);

        if (headerView != null)
        {
            headerView.Hide(animated);
        }

        // The scroll view stays locked while hiding; hidedCallBack unlocks it after the slide-out
        // and then reports the hide as finished.
        mScrollController.Stop();
        mScrollController.OnLock();

        if (animated)
        {
            alphaAnimation.StartDisappear(null);
            if (bonusesObj.activeSelf)
            {
                // The bonus panel is cut out only if it is showing, using the same 700 offset that
                // its cut-in uses.
                bonusCutin.StartCutout(new Vector3(700.0f, 0.0f), Vector3.zero, 0.2f, null);
            }
        }

        // リセット
        MenuManager.Instance.IsShopScrollToBottom = false;
        // The scroll-to-bottom request is cleared on leaving, so it only affects the next show.
        mScrollController.SetRenderCell();
        mSlideAnimController.Hide(mScrollController.GetShowTopIndex(), animated, hidedCallBack);
    }

    private void hidedCallBack()
    {
        mScrollController.OffLock();
        FinishHideAnimation();
    }

    // イベントハンドラ
    public void RecievedMessage(GameObject obj)
    {
        // Taps are ignored while the view or the slide animation is playing, so an entry cannot
        // open a second view mid-transition.
        if (IsAnimation())
        {
            return;
        }

        if ( mSlideAnimController.Playing )
            return;

        MenuItemController item = obj.GetComponent<MenuItemController>();

        item.OnTouch();
    }

    // ボタンのセットアップが終わってから呼び出す
    private void OnInitialize(bool animated)
    {
        // The scroll view stays locked until the whole show chain ends: slide in, optional jump to
        // the bottom, trade tutorial check, then unlock and FinishShowAnimation.
        mScrollController.OnLock();

        headerView.Show(animated);

        foreach (GameObject cell in mScrollController.CellArray)
        {
            MenuItemController item = cell.GetComponent<MenuItemController>();

            // Each cell's item is updated before the list appears, so its text and flags reflect
            // the current state.
            item.Update();
        }

        alphaAnimation.StartAppear(null);

        // リストを表示
        mSlideAnimController.Show(mScrollController.GetShowTopIndex(), animated, () =>
        {
            // 最下部へ移動
            if (MenuManager.Instance.IsShopScrollToBottom)
            {
                mScrollController.Bottom(false, true);
                MenuManager.Instance.IsShopScrollToBottom = false;
            }

            MenuManager.Instance.CheckTradeTutorial(() =>
            {
                mScrollController.OffLock();
                FinishShowAnimation();
            });
        });

        // Runs after the cache update, since SetupBonuses reads MenuManager.MarketListCache.
        SetupBonuses();
        if (bonusesObj.activeSelf)
        {
            bonusCutin.StartCutin(new Vector3(700.0f, 0.0f), Vector3.zero, 0.2f, null);
        }

        // The tab-side markers are stored with the same time value: trade and dungeon-release
        // event starts, the user level and the last package update.
        var now = WWWManager.Instance.Now;
        SaveLastTradeEventAtForTab(now);
        SaveUserLvWhenCheckReleaseDungeonForTab();
        SaveLastPackageUpdateForTab(now);
    }

    private void CreateTradeView()
    {
        // Views are instantiated, configured, deactivated and then pushed; trade and dungeon
        // release use the same controller type and differ only in IsDungRelMode.
        GameObject obj = Instantiate(TradePrefab) as GameObject;
        TradeListViewController contents = obj.GetComponent<TradeListViewController>();
        contents.IsDungRelMode = false;
        obj.SetActive(false);
        base.navigation.PushViewController(contents, Vector3.zero, true, null);
    }

    private void CreateDungeonReleaseView()
    {
        GameObject obj = Instantiate(DungeonReleasePrefab) as GameObject;
        TradeListViewController contents = obj.GetComponent<TradeListViewController>();
        contents.IsDungRelMode = true;
        obj.SetActive(false);
        base.navigation.PushViewController(contents, Vector3.zero, true, null);
    }

    private void ConfirmShopStoneView()
    {
        // Choosing NotSelect in the age dialog cancels; any other age is handed to the stone shop
        // view.
        DialogManager.Instance.ShowConfirmAgeDialog(delegate (GameUtility.AgeType aType)
        {
            if (aType == GameUtility.AgeType.NotSelect)
            {
                return;
            }
            CreateShopStoneView(aType);
            return;
        });
    }

    private void CreateShopStoneView(GameUtility.AgeType aType)
    {
        GameObject obj = Instantiate(ShopStonePrefab) as GameObject;
        ShopListViewController contents = obj.GetComponent<ShopListViewController>();
        contents.AgeType = aType;
        obj.SetActive(false);
        base.navigation.PushViewController(contents, Vector3.zero, true, null);
    }

    private void CreateShopStaminaView()
    {
        // At full stamina only an error naming the held stamina item count is shown. Otherwise the
        // recover dialog receives a success dialog and ConfirmShopStoneView as the route to buying
        // stones.
        if (UserManager.Instance.IsStaminaMax)
        {
            string title = string.Format(StringUtility.STAMINA_RECOVER_ERROR_FULL_WITH_NUM, UserManager.Instance.GetStaDrugInView());
            DialogManager.Instance.ShowSimpleDialog(title, StringUtility.OK, null);
            return;
        }

        MenuUtility.ShowStaminaRecoverDialog(true, () => DialogManager.Instance.ShowSimpleDialog(StringUtility.STAMINA_RECOVER_SUCCESS, StringUtility.YES, null), ConfirmShopStoneView);
    }

    private void CreateShopExtraBoxView()
    {
        // Two checks run before any dialog: the box must still be expandable and the user must be
        // able to spend the stone cost.
        if (!UserManager.Instance.IsMonBoxExpandable)
        {
            DialogManager.Instance.ShowSimpleDialog(StringUtility.ERROR_MONSTER_BOX_LIMIT, StringUtility.YES, null);
            return;
        }
        else if (!UserManager.Instance.StoneConsumable(GameUtility.COST_EXT_MONSTER_BOX_STONE))
        {
            DialogManager.Instance.ShowSimpleDialog(StringUtility.ERROR_LACK_OF_MSTONE, StringUtility.YES, null);
            return;
        }
        
        string explain = string.Format(
                StringUtility.BOX_EXTEND_EXPLAIN,
                GameUtility.COST_EXT_MONSTER_BOX_STONE,
                GameUtility.EXT_MONSTER_BOX_NUM,
                UserManager.Instance.GetMonMax());

        // attempt is declared before it is assigned so the lambda can call itself from the retry
        // dialog; the request receives false on the first try and true on each retry.
        System.Action<bool> attempt = null;
        attempt = (bool retry) =>
        {
            DialogManager.Instance.ShowMenuDialog(
                StringUtility.BOX_EXTEND_TITLE, explain, StringUtility.YES, StringUtility.NO,
            () =>
            {
                DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING);
                MenuManager.Instance.RequestExtMonsterBox(
                    (ExtMonsterBoxResultModel res) =>
                    {
                        DialogManager.Instance.Hide(() =>
                        {
                            DialogManager.Instance.ShowSimpleDialog(string.Format(
                                StringUtility.BOX_EXTEND_SUCCESS,
                                UnityUtility.NumString(UserManager.Instance.GetMonMax())), StringUtility.YES, null);
                        });
                    },
                    (WWW_ERROR_CODE errorCode) =>
                    {
                        DialogManager.Instance.Hide(() =>
                        {
                            // Lack of stones and box limit clear WWWManager and repeat the same
                            // messages as the checks above; any other error offers a retry that
                            // calls attempt(true), which shows the confirm dialog again.
                            if (errorCode == WWW_ERROR_CODE.ExtendBoxLackOfMstone)
                            {
                                WWWManager.Instance.Clear();
                                DialogManager.Instance.ShowSimpleDialog(StringUtility.ERROR_LACK_OF_MSTONE, StringUtility.YES, null);
                            }
                            else if (errorCode == WWW_ERROR_CODE.ExtendBoxLimit)
                            {
                                WWWManager.Instance.Clear();
                                DialogManager.Instance.ShowSimpleDialog(StringUtility.ERROR_MONSTER_BOX_LIMIT, StringUtility.YES, null);
                            }
                            else
                            {
                                string retryDescription = StringUtility.COMMUNICATION_RETRY;
                                DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, retryDescription, errorCode, () => attempt(true));
                            }
                        });
                    },
                    retry
                );
            },
            true);
        };
        attempt.Invoke(false);
    }

    private void ShowApRecoverDialog()
    {
        // Three checks in order: inside the guild event period, member of a guild, and fewer than
        // 3 AP purchases; for example apPur 3 ends at the third check.
        if (!UserManager.Instance.IsGvmPeriod()) // 会期外は開けないようにしている（GP購入タブは期間制御が必要になったため）
        {
            DialogManager.Instance.ShowSimpleDialog(StringUtility.AP_RECOVER_ERROR_OUT_OF_TERM, StringUtility.YES, null);
            return;
        }

        if (!GuildManager.Instance.HasJoined)
        {
            string title = string.Format(StringUtility.AP_RECOVER_ERROR_DONT_JOIN_GUILD, UnityUtility.NumString(UserManager.Instance.GetApDrugInView()));
            DialogManager.Instance.ShowSimpleDialog(title, StringUtility.OK, null);
            return;
        }

        if (GuildManager.Instance.User.apPur >= 3)
        {
            string title = string.Format(StringUtility.AP_RECOVER_ERROR_FULL_WITH_NUM, UnityUtility.NumString(UserManager.Instance.GetApDrugInView()));
            DialogManager.Instance.ShowSimpleDialog(title, StringUtility.OK, null);
            return;
        }

        MenuManager.Instance.ShowApRecoverDialog(ConfirmShopStoneView);
    }

    #region マーケット
    private void ConfirmMarketView()
    {
        DialogManager.Instance.ShowConfirmAgeDialog(
            (ageType) =>
            {
                if (ageType == GameUtility.AgeType.NotSelect)
                {
                    return;
                }
                CreateMarketView(ageType);
            }
        );
    }

    private void CreateMarketView(GameUtility.AgeType ageType)
    {
        GameObject obj = Instantiate(marketPrefab) as GameObject;
        MarketListViewController contents = obj.GetComponent<MarketListViewController>();
        contents.AgeType = ageType;
        obj.SetActive(false);
        base.navigation.PushViewController(contents, Vector3.zero, true, null);
    }
    #endregion

    private void SaveLastTradeEventAtForTab(System.DateTime now)
    {
        // Each list is fetched for all types at the given time, and its BeginAt is stored only
        // when a list exists.
        var tradeForTab = TradeManager.Instance.GetCurrentListItems(false, TradeManager.TradeListType.All, now);
        if (tradeForTab != null)
        {
            MenuManager.Instance.SetLastTradeEventAt(MenuManager.LastTradeEventType.TradeForTab, tradeForTab.BeginAt);
        }

        var releaseDungeonForTab = TradeManager.Instance.GetCurrentListItems(true, TradeManager.TradeListType.All, now);
        if (releaseDungeonForTab != null)
        {
            MenuManager.Instance.SetLastTradeEventAt(MenuManager.LastTradeEventType.ReleaseDungeonForTab, releaseDungeonForTab.BeginAt);
        }
    }

    private void SaveUserLvWhenCheckReleaseDungeonForTab()
    {
        MenuManager.Instance.UserLvWhenCheckReleaseDungeonForTab = UserManager.Instance.User.Lv;
    }

    private void SaveLastPackageUpdateForTab(System.DateTime now)
    {
        MenuManager.Instance.SetLastPackageUpdateAt(MenuManager.LastPackageUpdateType.ForTab, MasterManager.Instance.GetLastPackageUpdate(now));
    }

    #region 強制遷移イベントハンドラ
    public void ChangeMessage(int index)
    {
        if (IsAnimation())
            return;
    }

    public void TopMessage(bool page)
    {
        if (IsAnimation())
        {
            return;
        }

        mScrollController.Top(page, true);
    }

    public void BottomMessage(bool page)
    {
        if (IsAnimation())
        {
            return;
        }
        mScrollController.Bottom(page, true);
    }
    #endregion

    /// <summary>
    /// One entry per daily content of a qualifying package, with the days that package has left.
    /// </summary>
    private class ContinuousBonusModel
    {
        public MarketItemContentModel content;
        public int remainDays;
    }

    /// <summary>
    /// Rebuilds the bonus list from the market cache. For example, a 7-day package with 3 days
    /// received and 2 daily contents adds 2 entries with remainDays 4. Packages without a
    /// continuous bonus or not receivable are skipped, and a repeated id is added only once.
    /// </summary>
    private void SetupBonuses()
    {
        int bonusCount = 0;

        var cache = MenuManager.Instance.MarketListCache;
        // Rebuilt from scratch each time; it stays null when no package qualifies, and bonusCount then
        // stays 0.
        continuousBonuses = null;
        if (cache != null)
        {
            // Created together with the list when the first package qualifies, so neither is
            // allocated when none does.
            HashSet<int> processedIds = null;

            for (int i = 0; i < cache.Length; ++i)
            {
                var item = cache[i];
                if (!item.HasContinuousBonus)
                {
                    continue;
                }

                var receivedDays = MenuManager.Instance.GetDailyPackageReceivedDays(item.id);
                if (!item.IsContinuousBonusRecievableExceptLastDay(receivedDays))
                {
                    continue;
                }

                if (continuousBonuses == null)
                {
                    continuousBonuses = new List<ContinuousBonusModel>();
                    processedIds = new HashSet<int>();
                }

                if (processedIds.Contains(item.id))
                {
                    continue;
                }
                processedIds.Add(item.id);

                var remainDays = item.daily.days - receivedDays;
                for (int j = 0; j < item.daily.contents.Length; ++j)
                {
                    var content = item.daily.contents[j];
                    continuousBonuses.Add(new ContinuousBonusModel()
                    {
                        content = content,
                        remainDays = remainDays,
                    });
                }
            }

            if (continuousBonuses != null)
            {
                bonusCount = continuousBonuses.Count;
            }
        }

        if (bonusCount == 0)
        {
            bonusesObj.SetActive(false);
            return;
        }
        bonusesObj.SetActive(true);

        // With one reward, rotation is stopped and the index is pinned to 0; with more, the
        // rotation cycles bonusCount items and drives bonusesIndex through OnRotationChanged.
        if (bonusCount == 1)
        {
            if (rotationAnim.enabled)
            {
                rotationAnim.Reset();
                rotationAnim.enabled = false;
            }
            bonusesIndex = 0;
        }
        else
        {
            rotationAnim.enabled = true;
            rotationAnim.Setup(bonusCount, OnRotationChanged);
            rotationAnim.Reset();
        }

        UpdateBonus();
    }

    /// <summary>
    /// Called by the rotation animation with the new index, then redraws the panel.
    /// </summary>
    private void OnRotationChanged(int index)
    {
        bonusesIndex = index;
        UpdateBonus();
    }

    private void UpdateBonus()
    {
        // bonusesIndex must be within continuousBonuses; SetupBonuses only reaches this call when
        // the list has at least one entry.
        var b = continuousBonuses[bonusesIndex];
        var c = b.content;

        bonusItem.Setup(c.RewardType, c.BonusId, c.cnt, c.Slv, c.Badges, c.Lv, c.Sub1Attr, c.Sub2Attr);
        // The explain text shows the count from GameUtility.GetRewardCount for the content type
        // and cnt; the remain text shows the package's days left.
        UnityUtility.SetText(bonusExplainText, string.Format(StringUtility.Menu.Shop.BonusExplain, GameUtility.GetRewardCount(b.content.type, b.content.cnt)));
        UnityUtility.SetText(bonusRemainText, string.Format(StringUtility.Menu.Shop.BonusRemain, b.remainDays));
    }
}
