/*
 * Shows one page of guild search results, fetched from the server with the type and parameter
 * given to Setup, and lets the player ask to join one. Each fetch shuffles the whole result into
 * guildsPool, and each page moves up to 25 guilds from the front of that pool into guilds. The
 * refresh button shows the next page and fetches again only once the pool is empty. The sort
 * button cycles the preferred stance and rebuilds the list with Sorter. While a fetch or slide
 * animation runs, the scroll view is locked and both buttons are disabled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GuildSearchResultListViewController : UIViewController
{
    private const string TAG = "GuildSearchResultListViewController";
    /// <summary>
    /// Largest page RefreshGuilds takes from the pool; for example, 60 results give pages of 25, 25
    /// and 10.
    /// </summary>
    private const int GUILD_LIMIT_PER_VIEW = 25;

    public GameObject headerPrefab;
    private ContentsHeaderViewController headerView;
    public GameObject refreshButtonObj;
    private tk2dUIButton refreshButton;
    public GameObject sortButtonObj;
    private tk2dUIButton sortButton;
    private tk2dSprite sortButtonSprite;

    private AlphaAnimationController alphaAnimation;
    private UIScrollViewController mScrollController;
    private UISlideAnimController mSlideAnimController;

    /// <summary>
    /// Search type and parameter stored by Setup and passed unchanged to every RequestGuildSearch,
    /// so Setup must run before the first animated Initialize.
    /// </summary>
    private int type;
    private string prm;
    /// <summary>
    /// Guilds on the current page, sorted in place by CreateList.
    /// </summary>
    private List<GuildListModel> guilds = new List<GuildListModel>();
    /// <summary>
    /// Fetched guilds not yet shown, consumed from index 0.
    /// </summary>
    private List<GuildListModel> guildsPool = new List<GuildListModel>();
    /// <summary>
    /// Stance that Sorter puts first; RefreshSortButton subtracts one from its value to index a
    /// three-entry array, so it must stay within 1 to 3.
    /// </summary>
    private GameUtility.GuildStance stance = GameUtility.GuildStance.Active;

    protected override void Awake()
    {
        base.Awake();
        mScrollController = GetComponentInChildren<UIScrollViewController>();
        mSlideAnimController = GetComponent<UISlideAnimController>();
        alphaAnimation = GetComponent<AlphaAnimationController>();
        refreshButton = refreshButtonObj.GetComponent<tk2dUIButton>();
        sortButton = sortButtonObj.GetComponent<tk2dUIButton>();
        sortButtonSprite = sortButtonObj.GetComponent<tk2dSprite>();
    }

    /// <summary>
    /// The view starts fully transparent with both buttons disabled; they are enabled again only
    /// after a list has slid in or a failed fetch was cancelled.
    /// </summary>
    protected override void Start()
    {
        CreateHeader();
        alphaAnimation.SetAlpha(0.0f);
        DisableButton(true);
        RefreshSortButton();
        base.Start();
    }

    public void Setup(int _type, string _prm)
    {
        type = _type;
        prm = _prm;
    }

    private void CreateHeader()
    {
        GameObject prefab = UnityEngine.Object.Instantiate(headerPrefab) as GameObject;
        prefab.transform.parent = gameObject.transform;
        prefab.transform.localPosition = Vector3.zero;
        headerView = prefab.GetComponent<ContentsHeaderViewController>();
        headerView.Build(null, ContentsHeaderViewController.ChangeType.None, ContentsHeaderViewController.ChangeType.None);
        headerView.SetTilte("mbg_f_gkk");
        headerView.SetOffset(Defs.Menu.ContentsHeaderCameraOffsetX, Defs.Menu.ContentsHeaderCameraOffsetY);
        headerView.TopButtonEnable = false;
        headerView.BottomButtonEnable = false;
    }

    /// <summary>
    /// Sorts the current page, creates one cell per guild and hands the scroll view's cells to the
    /// slide controller so they can be animated.
    /// </summary>
    private void CreateList()
    {
        mScrollController.Initialize(true);
        MenuFactory f = MenuFactory.Instance;
        guilds.Sort(Sorter);
        foreach (GuildListModel model in guilds)
        {
            GameObject prefab = f.CreateGuildListItem();
            GuildListItemController controller = prefab.GetComponent<GuildListItemController>();
            controller.Setup(model);
            UIScrollCellController cell = prefab.GetComponent<UIScrollCellController>();
            AddList(cell);
        }
        mSlideAnimController.SetCell(mScrollController.CellArray);
    }

    private void AddList(UIScrollCellController cell)
    {
        cell.gameObject.transform.parent = gameObject.transform;
        cell.targetObject = gameObject;
        mScrollController.AddCell(cell);
    }

    /// <summary>
    /// An animated entry fetches a fresh list first and reports the view as shown only after it
    /// slides in. A non-animated entry slides in the cells that already exist. In both cases the
    /// scroll view stays locked until showedCallback runs.
    /// </summary>
    protected override void Initialize(int arg, bool animated)
    {
        base.Initialize(arg, animated);

        mScrollController.OnLock();
        if (animated)
        {
            RefreshList(() =>
            {
                showedCallback();
            });
        }
        else
        {
            mSlideAnimController.Show(mScrollController.GetShowTopIndex(), animated, () =>
            {
                showedCallback();
            });
        }
        headerView.Show(animated);
        alphaAnimation.StartAppear(null);
    }

    /// <summary>
    /// Stops scrolling and locks input before the hide slide; hidedCallBack unlocks the scroll view
    /// when the hide ends.
    /// </summary>
    protected override void Finish(bool animated)
    {
        base.Finish(animated);

        mScrollController.Stop();
        mScrollController.OnLock();
        if (headerView != null)
        {
            headerView.Hide(animated);
        }
        alphaAnimation.StartDisappear(null);
        mSlideAnimController.Hide(mScrollController.GetShowTopIndex(), animated, hidedCallBack);
    }

    private void showedCallback()
    {
        mScrollController.OffLock();
        FinishShowAnimation();
    }

    private void hidedCallBack()
    {
        mScrollController.OffLock();
        FinishHideAnimation();
    }

    /// <summary>
    /// Cell taps are ignored while the view animates. Otherwise a join dialog opens, and confirming
    /// it sends a join request. Success opens a message whose button replaces the root view with
    /// the new-guild view. Guild-not-found, already-joined and member-full errors clear the
    /// WWWManager state and show a message. Any other error offers a retry, which calls attempt
    /// again with retry set to true.
    /// </summary>
    public void RecievedCellMessage(GameObject obj)
    {
        if (IsAnimation())
        {
            return;
        }
        SoundManager.Instance.PlayOK();
        GuildListItemController ctrl = obj.GetComponent<GuildListItemController>();
        DialogManager.Instance.ShowGuildJoinDialog(ctrl.Model, delegate()
        {
            // Declared as null first so the delegate can call itself from the retry dialog.
            Action<bool> attempt = null;
            attempt = delegate(bool retry)
            {
                DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false, false);
                GuildManager.Instance.RequestGuildRequest(ctrl.Model.gid, delegate(GuildRequestResultModel res)
                {
                    DialogManager.Instance.Hide(delegate()
                    {
                        DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_JOIN_REQUESTED, StringUtility.YES, delegate()
                        {
                            ChangeNewView();
                        }, true);
                    });
                }, delegate(WWW_ERROR_CODE errorCode)
                {
                    DialogManager.Instance.Hide(delegate()
                    {
                        if (errorCode == WWW_ERROR_CODE.GuildNotFound)
                        {
                            WWWManager.Instance.Clear();
                            DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_NOT_FOUND, StringUtility.YES, null, true);
                        }
                        else if (errorCode == WWW_ERROR_CODE.GuildAlreadyJoined)
                        {
                            WWWManager.Instance.Clear();
                            DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_ALREADY_JOINED, StringUtility.YES, null, true);
                        }
                        else if (errorCode == WWW_ERROR_CODE.GuildMemberFull)
                        {
                            WWWManager.Instance.Clear();
                            DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_MEMBER_FULL, StringUtility.YES, null, true);
                        }
                        else
                        {
                            DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode, delegate()
                            {
                                attempt(true);
                            }, null, true);
                        }
                    });
                }, retry);
            };
            attempt(false);
        }, true);
    }

    public void RecievedCellLongMessage(GameObject obj)
    {
        if (IsAnimation())
        {
            return;
        }
    }

    /// <summary>
    /// A short press passes true as the page flag to Top, and a long press passes false.
    /// </summary>
    private void TriggerTop()
    {
        TapMessage(true);
    }

    private void TriggerTopLong()
    {
        TapMessage(false);
    }

    private void TapMessage(bool page)
    {
        if (IsAnimation())
        {
            return;
        }
        if (mSlideAnimController.Playing)
        {
            return;
        }
        mScrollController.Top(page, true);
    }

    private void ChangeNewView()
    {
        GameObject uiObj = MenuFactory.Instance.CreateGuildNewView();
        UIViewController controller = uiObj.GetComponent<UIViewController>();
        navigation.ChangeRootViewController(controller, Vector3.zero, true);
    }

    /// <summary>
    /// The retry flag from the retry dialog goes on to RequestGuildSearch. On success the pool is
    /// refilled and the first page is built. The cells are hidden instantly at their current top
    /// index, then slide in from index 0. Cancelling the retry dialog still re-enables the buttons
    /// and calls whenEnd, so a caller waiting to unlock is not left locked.
    /// </summary>
    private void RefreshList(Action whenEnd)
    {
        Action<bool> attempt = null;
        attempt = delegate(bool retry)
        {
            DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false, false);
            GuildManager.Instance.RequestGuildSearch(type, prm, delegate(GuildSearchResultModel res)
            {
                DialogManager.Instance.Hide(delegate()
                {
                    FillGuilds(res.guilds);
                    RefreshGuilds();
                    CreateList();
                    mSlideAnimController.Hide(mScrollController.GetShowTopIndex(), false, null);
                    mSlideAnimController.Show(0, true, delegate()
                    {
                        DisableButton(false);
                        if (whenEnd != null)
                            whenEnd();
                    });
                });
            }, delegate(WWW_ERROR_CODE errorCode)
            {
                DialogManager.Instance.Hide(delegate()
                {
                    string message = StringUtility.COMMUNICATION_RETRY;
                    DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, message, errorCode, delegate()
                    {
                        attempt(true);
                    }, delegate()
                    {
                        DisableButton(false);
                        if (whenEnd != null)
                            whenEnd();
                    }, true);
                });
            }, retry);
        };
        attempt(false);
    }

    /// <summary>
    /// Slides the current cells out, rebuilds them from guilds, and slides them in from the top.
    /// The scroll view is locked right after the hide starts, and it is unlocked together with the
    /// buttons only when the new cells have finished sliding in.
    /// </summary>
    private void UpdateList()
    {
        mScrollController.Stop();
        mSlideAnimController.Hide(mScrollController.GetShowTopIndex(), true, delegate()
        {
            CreateList();
            mSlideAnimController.Hide(0, false, null);
            mSlideAnimController.Show(0, true, delegate()
            {
                mScrollController.OffLock();
                DisableButton(false);
            });
        });
        mScrollController.OnLock();
    }

    /// <summary>
    /// The index argument is not used. With 10 guilds left in the pool, a refresh shows those 10
    /// without a request; the next refresh finds the pool empty and fetches a new list.
    /// </summary>
    private void RefreshMessage(int index)
    {
        if (mSlideAnimController.Playing)
        {
            return;
        }
        DisableButton(true);
        if (guildsPool.Count == 0)
        {
            mScrollController.OnLock();
            RefreshList(delegate()
            {
                mScrollController.OffLock();
            });
        }
        else
        {
            RefreshGuilds();
            UpdateList();
        }
    }

    /// <summary>
    /// Shuffles the received array in place and replaces the pool's contents with it, so the pages
    /// come out in random order.
    /// </summary>
    private void FillGuilds(GuildListModel[] guildList)
    {
        // receive next guild-list in advance
        UnityUtility.Shuffle(guildList);
        guildsPool.Clear();
        foreach (GuildListModel guild in guildList)
        {
            guildsPool.Add(guild);
        }
    }

    /// <summary>
    /// Stops early when the pool runs out, so the last page can be shorter than 25 and an empty
    /// pool gives an empty page.
    /// </summary>
    private void RefreshGuilds()
    {
        // next set
        guilds.Clear();
        for (int i = 0; i < GUILD_LIMIT_PER_VIEW; ++i)
        {
            if (guildsPool.Count == 0)
            {
                break;
            }
            guilds.Add(guildsPool[0]);
            guildsPool.RemoveAt(0);
        }
    }

    /// <summary>
    /// Moves to the next stance value and wraps from MyPace back to Active, then re-sorts the page
    /// that is already loaded without fetching.
    /// </summary>
    private void SortMessage(int index)
    {
        if (mSlideAnimController.Playing)
        {
            return;
        }
        DisableButton(true);
        if (stance == GameUtility.GuildStance.MyPace)
        {
            stance = GameUtility.GuildStance.Active;
        }
        else
        {
            stance = stance + 1;
        }
        RefreshSortButton();
        UpdateList();
    }

    /// <summary>
    /// Guilds whose gDismissSt is 0 go last. Guilds matching the current stance go first, then
    /// those matching the next stance, where MyPace wraps to value 1. Ties and all other pairs are
    /// ordered by gid from high to low. For example, with stance value 2, statuses 2, 3, 1 and 0
    /// are ordered 2, 3, then 1 (by gid), then 0.
    /// </summary>
    private int Sorter(GuildListModel x, GuildListModel y)
    {
        if (x.gDismissSt == y.gDismissSt)
        {
            return (int)(y.gid - x.gid);
        }
        if (x.gDismissSt == 0)
        {
            return 1; // -
        }
        if (y.gDismissSt == 0)
        {
            return -1; // +
        }
        if (x.gDismissSt == (int)stance)
        {
            return -1; // +
        }
        if (y.gDismissSt == (int)stance)
        {
            return 1; // -
        }
        // The stance that follows the current one in the sort cycle.
        int Rotate = (stance == GameUtility.GuildStance.MyPace ? 1 : ((int)stance + 1));
        if (x.gDismissSt == Rotate)
        {
            return -1; // +
        }
        if (y.gDismissSt == Rotate)
        {
            return 1; // -
        }
        return (int)(y.gid - x.gid);
    }

    private void RefreshSortButton()
    {
        string[] dics = new string[] { "mbg_b_active", "mbg_b_normal", "mbg_b_mypase" };
        sortButtonSprite.spriteId = sortButtonSprite.GetSpriteIdByName(dics[(int)stance - 1]);
    }

    /// <summary>
    /// Both buttons always change together, so neither the refresh nor the sort button can start a
    /// rebuild while the other is running.
    /// </summary>
    private void DisableButton(bool disabled)
    {
        refreshButton.Disable = disabled;
        sortButton.Disable = disabled;
    }
}
