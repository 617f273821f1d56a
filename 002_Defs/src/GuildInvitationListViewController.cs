/*
 * Lists the guilds that have invited the user and lets the user accept one. Initialize creates the
 * header once; an animated entry fetches invitations through RefreshList, which builds scroll
 * cells and slides them in, and a non-animated entry only slides the existing cells back in.
 * Tapping a cell opens an accept dialog and sends the request with a retry loop. Success replaces
 * the navigation root with the guild top view, and some errors reload the list without that guild.
 * The scroll view is locked at the start of each transition and unlocked in its completion
 * callback.
 */
using UnityEngine;

public class GuildInvitationListViewController : UIViewController, IContentsHeaderView {
    private const string TAG = "GuildInvitationListViewController";
    [SerializeField]
    private GameObject headerPrefab;
    private ContentsHeaderViewController headerView;

    [SerializeField]
    private GameObject noticeLabelObj;
    private UIShadowTextController noticeLabel;

    /// <summary>
    /// Fades the whole view: Start makes it fully transparent, Initialize fades it in and Finish
    /// fades it out.
    /// </summary>
    private AlphaAnimationController alphaAnimation;
    private UIScrollViewController mScrollController;
    private UISlideAnimController mSlideAnimController;

    protected override void Awake() {
        base.Awake();
        mScrollController = GetComponentInChildren<UIScrollViewController>();
        mSlideAnimController = GetComponent<UISlideAnimController>();
        alphaAnimation = GetComponent<AlphaAnimationController>();

        noticeLabel = noticeLabelObj.GetComponent<UIShadowTextController>();
    }

    protected override void Start() {
        alphaAnimation.SetAlpha(0.0f);
        // The empty-list notice stays hidden until a refresh adds no cells or the retry dialog's
        // alternative action runs.
        noticeLabelObj.SetActive(false);

        base.Start();
    }

    private void CreateHeader() {
        // The header is created on the first Initialize only, so returning to this view reuses it.
        if(headerView != null) {
            return;
        }

        var obj = GameObject.Instantiate(headerPrefab) as GameObject;
        obj.transform.parent = gameObject.transform;
        obj.transform.localPosition = Vector3.zero;
        headerView = obj.GetComponent<ContentsHeaderViewController>();
        // The view passes itself to Build; it implements IContentsHeaderView.
        headerView.Build(this, ContentsHeaderViewController.ChangeType.None, ContentsHeaderViewController.ChangeType.None);
        headerView.SetOffset(Defs.Menu.ContentsHeaderCameraOffsetX, Defs.Menu.ContentsHeaderCameraOffsetY);
        headerView.SetTilte("mbg_f_kyr", false, null, null, null);
    }

    /// <summary>
    /// Skips the guild whose gid equals ignoreGid and any guild that is full, then creates one list
    /// item per remaining guild. The resulting cells are handed to the slide controller.
    /// </summary>
    private void CreateList(GuildListModel[] guilds, long ignoreGid) {
        mScrollController.Initialize(true);

        MenuFactory factory = MenuFactory.Instance;
        foreach(GuildListModel guild in guilds) {
            if(guild.gid == ignoreGid || guild.IsMemberFull) {
                continue;
            }
            GameObject obj = factory.CreateGuildListItem(true);
            GuildListItemController item = obj.GetComponent<GuildListItemController>();
            item.Setup(guild);

            UIScrollCellController cell = obj.GetComponent<UIScrollCellController>();
            AddList(cell);
        }

        mSlideAnimController.SetCell(mScrollController.CellArray);
    }

    private void AddList(UIScrollCellController cell) {
        // The cell is parented to this view, targets this view's object and is appended to the
        // scroll view.
        cell.gameObject.transform.parent = gameObject.transform;
        cell.targetObject = gameObject;
        mScrollController.AddCell(cell);
    }

    protected override void Initialize(int arg, bool animated) {
        base.Initialize(arg, animated);

        CreateHeader();

        // Scrolling stays locked until showedCallback runs.
        mScrollController.OnLock();
        if(animated) {
            // On an animated entry the list is fetched. The last invitation check day is renewed
            // only when the fetch completes, and a failure unlocks and then pops this view.
            RefreshList(() => {
                MenuManager.Instance.RenewalLastInvitaionCheckDay();
                showedCallback();
            },() => {
                showedCallback();
                navigation.PopViewController(true);
            });
        }
        else {
            // A non-animated entry skips the fetch and re-shows the cells already built, starting
            // from the current top index.
            mSlideAnimController.Show(mScrollController.GetShowTopIndex(), animated, () => {
                showedCallback();
            });
        }
        headerView.Show(animated);
        alphaAnimation.StartAppear(null);
    }

    private void showedCallback() {
        mScrollController.OffLock();
        FinishShowAnimation();
    }

    protected override void Finish(bool animated) {
        base.Finish(animated);
        // Scrolling is stopped and locked during the slide-out; hidedCallback unlocks it.
        mScrollController.Stop();
        mScrollController.OnLock();

        if(headerView != null) {
            headerView.Hide(animated);
        }
        alphaAnimation.StartDisappear(null);
        mSlideAnimController.Hide(mScrollController.GetShowTopIndex(), animated, hidedCallback);
    }

    private void hidedCallback() {
        mScrollController.OffLock();
        FinishHideAnimation();
    }

    /// <summary>
    /// Cell taps are ignored during view transitions and while cells are sliding.
    /// </summary>
    public void RecievedCellMessage(GameObject obj) {
        if(IsAnimation()) {
            return;
        }
        if(mSlideAnimController.Playing) {
            return;
        }

        SoundManager.Instance.PlayOK();

        GuildListItemController ctrl = obj.GetComponent<GuildListItemController>();

        // ctrl.Model is captured by the callbacks, so its gid is the one skipped if the list has
        // to be reloaded.
        DialogManager.Instance.ShowGuildAcceptInvitationDialog(ctrl.Model, () => {

            System.Action<bool> attempt = null;
            attempt = (retry) => {
                DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING);
                GuildManager.Instance.RequestGuildAcceptInvitation(ctrl.Model.gid, () => {
                    DialogManager.Instance.Hide(() => {
                        DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_JOIN_SUCCESS, StringUtility.YES, () => {
                            GameObject guildTop = MenuFactory.Instance.CreateGuildTopView();
                            UIViewController viewCtrl = guildTop.GetComponent<UIViewController>();
                            navigation.ChangeRootViewController(viewCtrl, Vector3.zero, true);
                        }, true, true);
                    });
                }, (errorCode) => {
                    DialogManager.Instance.Hide(() => {
                        // GuildNotFound, GuildMasterAcceptFailed and GuildMemberFull lock the
                        // list, slide it out and refetch it without the tapped guild. If that
                        // refetch fails, the view is popped. GuildAlreadyJoined pops this view,
                        // and any other code offers a retry that calls attempt with retry set.
                        if(errorCode == WWW_ERROR_CODE.GuildNotFound) {
                            WWWManager.Instance.Clear();
                            DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_NOT_FOUND, StringUtility.YES, () => {
                                mScrollController.OnLock();
                                mSlideAnimController.Hide(mScrollController.GetShowTopIndex(), true, () => {
                                    RefreshList(ctrl.Model.gid, () => {
                                        mScrollController.OffLock();
                                    }, () => {
                                        navigation.PopViewController(true);
                                    });
                                });
                            }, true, true);
                        }
                        else if(errorCode == WWW_ERROR_CODE.GuildAlreadyJoined) {
                            WWWManager.Instance.Clear();
                            DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_ALREADY_JOINED, StringUtility.YES, () => {
                                navigation.PopViewController(true);
                            }, true, true);
                        }
                        else if(errorCode == WWW_ERROR_CODE.GuildMasterAcceptFailed) {
                            WWWManager.Instance.Clear();
                            DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_JOIN_MASTER_ACCEPT_FAILED, StringUtility.YES, () => {
                                mScrollController.OnLock();
                                mSlideAnimController.Hide(mScrollController.GetShowTopIndex(), true, () => {
                                    RefreshList(ctrl.Model.gid, () => {
                                        mScrollController.OffLock();
                                    }, () => {
                                        navigation.PopViewController(true);
                                    });
                                });
                            }, true, true);
                        }
                        else if(errorCode == WWW_ERROR_CODE.GuildMemberFull) {
                            WWWManager.Instance.Clear();
                            DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_MEMBER_FULL, StringUtility.YES, () => {
                                mScrollController.OnLock();
                                mSlideAnimController.Hide(mScrollController.GetShowTopIndex(), true, () => {
                                    RefreshList(ctrl.Model.gid, () => {
                                        mScrollController.OffLock();
                                    }, () => {
                                        navigation.PopViewController(true);
                                    });
                                });
                            }, true, true);
                        }
                        else {
                            DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode, () => {
                                attempt(true);
                            });
                        }
                    });
                }, retry);
            };
            attempt(false);
        }, true);
    }

    /// <summary>
    /// Long presses do nothing beyond the animation guard.
    /// </summary>
    public void RecievedCellLongMessage(GameObject obj) {
        if(IsAnimation()) {
            return;
        }
    }

    /// <summary>
    /// Header change requests do nothing beyond the animation guard; index is not used.
    /// </summary>
    public void ChangeMessage(int index) {
        if(IsAnimation()) {
            return;
        }
    }

    /// <summary>
    /// Header scroll commands are passed to the scroll view, with the page flag and animation,
    /// unless a transition is running.
    /// </summary>
    public void TopMessage(bool page) {
        if(IsAnimation()) {
            return;
        }
        mScrollController.Top(page, true);
    }

    public void BottomMessage(bool page) {
        if(IsAnimation()) {
            return;
        }
        mScrollController.Bottom(page, true);
    }

    /// <summary>
    /// Fetches invitations with a retry loop. On success it hides the notification, rebuilds the
    /// list, slides the cells in, shows the empty notice if no cell was added and then calls
    /// whenEnd. GuildAlreadyJoined calls whenFailed after its dialog, while the retry dialog's
    /// alternative action shows the empty notice and calls whenEnd.
    /// </summary>
    private void RefreshList(long ignoreGid, System.Action whenEnd, System.Action whenFailed) {
        noticeLabelObj.SetActive(false);
        System.Action<bool> attempt = null;
        attempt = (retry) => {
            DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false, false, false);
            GuildManager.Instance.RequestGuildGetInvitations((res) => {
                GuildManager.Instance.HideNotification();
                DialogManager.Instance.Hide(() => {
                    CreateList(res.guilds, ignoreGid);
                    // Cells are hidden instantly first so the slide-in starts from the hidden
                    // position.
                    mSlideAnimController.Hide(mScrollController.GetShowTopIndex(), false, null);
                    mSlideAnimController.Show(mScrollController.GetShowTopIndex(), true, () => {
                        if(mScrollController.CellArray.Count == 0) {
                            noticeLabelObj.SetActive(true);
                            noticeLabel.SetAlpha(1.0f);
                            noticeLabel.Text = StringUtility.GUILD_INVITATION_LIST_EMPTY;
                        }
                        if(whenEnd != null) {
                            whenEnd();
                        }
                    });
                });
            }, (errorCode) => {
                DialogManager.Instance.Hide(() => {
                    if(errorCode == WWW_ERROR_CODE.GuildAlreadyJoined) {
                        WWWManager.Instance.Clear();
                        DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_ALREADY_JOINED, StringUtility.YES, whenFailed, true, true);
                    }
                    else {
                        DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode,
                        () => {
                            attempt(true);
                        }, () => {
                            noticeLabelObj.SetActive(true);
                            noticeLabel.SetAlpha(1.0f);
                            noticeLabel.Text = StringUtility.GUILD_INVITATION_LIST_EMPTY;
                            if(whenEnd != null) {
                                whenEnd();
                            }
                        }, true);
                    }
                });
            }, null, true, retry);
        };
        attempt(false);
    }

    /// <summary>
    /// Overload used on entry; it passes 0L as the gid to skip.
    /// </summary>
    private void RefreshList(System.Action whenEnd, System.Action whenFailed) {
        RefreshList(0L, whenEnd, whenFailed);
    }
}
