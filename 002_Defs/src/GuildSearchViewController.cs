/*
 * Guild search menu with three slide-in buttons. Button 0 pushes a result view created with search
 * type 3 and an empty parameter. Button 1 opens a dialog for entering a user ID. Button 2 pushes a
 * view made from guildSearchLevelPrefabs. An entered ID is parsed, decoded and rejected if it
 * equals the player's own uid; otherwise it is searched with type 2, and the first guild found
 * goes into a join dialog. A successful join request replaces the navigation root with the
 * new-guild view.
 */
using System;
using UnityEngine;

public class GuildSearchViewController : UIViewController
{
    private const string TAG = "GuildSearchViewController";

    public GameObject headerPrefab;
    private ContentsHeaderViewController headerView;
    /// <summary>
    /// Objects handed to the slide controller as its cells; their order matches the indices handled
    /// in ButtonMessage.
    /// </summary>
    public GameObject[] slidePrefabs;
    private UISlideAnimController mSlideAnimController;
    public GameObject guildSearchLevelPrefabs;

    private GameObject headerObject;
    /// <summary>
    /// Serialized holder for the two button labels, filled with localized text in Start.
    /// </summary>
    [SerializeField]
    private TextLabel textLabel;

    [Serializable]
    private class TextLabel
    {
        [SerializeField]
        public tk2dTextMesh button1;
        [SerializeField]
        public tk2dTextMesh button2;

        public void Setup()
        {
            UnityUtility.SetText(button1, StringUtility.Menu.Guild.GuildSearchView.BUTTON_1);
            UnityUtility.SetText(button2, StringUtility.Menu.Guild.GuildSearchView.BUTTON_2);
        }
    }

    protected override void Awake()
    {
        base.Awake();
        mSlideAnimController = GetComponent<UISlideAnimController>();
    }

    /// <summary>
    /// The slide cells must be registered before they can be hidden. They are hidden without
    /// animation so they stay off screen until Initialize slides them in.
    /// </summary>
    protected override void Start()
    {
        mSlideAnimController.SetCell(slidePrefabs);

        base.Start();

        textLabel.Setup();

        mSlideAnimController.Hide(0, false, null);
    }

    /// <summary>
    /// The null check keeps repeated Initialize calls from making a second header.
    /// </summary>
    private void CreateHeader()
    {
        if (headerObject != null)
        {
            return;
        }

        headerObject = UnityEngine.Object.Instantiate(headerPrefab) as GameObject;
        headerObject.transform.parent = gameObject.transform;
        headerObject.transform.localPosition = Vector3.zero;
        headerView = headerObject.GetComponent<ContentsHeaderViewController>();
        headerView.Build(null, ContentsHeaderViewController.ChangeType.None, ContentsHeaderViewController.ChangeType.None);
        headerView.SetTilte("mbg_f_gkn");
        headerView.SetOffset(Defs.Menu.ContentsHeaderCameraOffsetX, Defs.Menu.ContentsHeaderCameraOffsetY);
    }

    protected override void Initialize(int arg, bool animated)
    {
        base.Initialize(arg, animated);

        CreateHeader();
        headerView.Show(animated);

        mSlideAnimController.Show(0, animated, () =>
        {
        FinishShowAnimation();
        });
    }

    protected override void Finish(bool animated)
    {
        base.Finish(animated);

        if (headerView != null)
        {
            headerView.Hide(animated);
        }

        mSlideAnimController.Hide(0, animated, () =>
        {
        FinishHideAnimation();
        });
    }

    /// <summary>
    /// Presses are ignored while the view animates, and indices other than 0 to 2 do nothing.
    /// </summary>
    private void ButtonMessage(int index)
    {
        if (IsAnimation())
        {
            return;
        }
        switch (index)
        {
        case 0:
            CreateGuildSearchRecommend();
            break;
        case 1:
            ShowInputIdDialog();
            break;
        case 2:
            CreateGuildSearchLevel();
            break;
        default:
            break;
        }
    }

    private void CreateGuildSearchRecommend()
    {
        GameObject uiObj = MenuFactory.Instance.CreateGuildSearchResultView(3, string.Empty);
        UIViewController controller = uiObj.GetComponent<UIViewController>();
        navigation.PushViewController(controller, Vector3.zero, true);
    }

    private void CreateGuildSearchLevel()
    {
        GameObject uiObj = UnityEngine.Object.Instantiate(guildSearchLevelPrefabs) as GameObject;
        UIViewController controller = uiObj.GetComponent<UIViewController>();
        navigation.PushViewController(controller, Vector3.zero, true);
    }

    public void TabMessage(int index)
    {
    }

    /// <summary>
    /// Logs an error when the created top view has no GuildViewController, then changes the root
    /// anyway.
    /// </summary>
    private void ChangeTopView()
    {
        GameObject uiObj = MenuFactory.Instance.CreateGuildTopView();
        GuildViewController controller = uiObj.GetComponent<GuildViewController>();
        if (controller == null)
        {
            Debug.LogError("GuildViewController not found");
        }
        navigation.ChangeRootViewController(controller, Vector3.zero, true);
    }

    private void ChangeNewView()
    {
        GameObject uiObj = MenuFactory.Instance.CreateGuildNewView();
        UIViewController controller = uiObj.GetComponent<UIViewController>();
        navigation.ChangeRootViewController(controller, Vector3.zero, true);
    }

    /// <summary>
    /// Input that int.TryParse rejects, such as text with letters, shows an error and reopens this
    /// dialog. The parsed number goes through GameUtility.UserIdDecode before it is compared with
    /// WWWManager.Instance.Uid, so the check is made on the decoded ID.
    /// </summary>
    private void ShowInputIdDialog()
    {
        DialogManager.Instance.ShowInputIdDialog(StringUtility.GUILD_JOIN_SEARCH_TITLE, StringUtility.GUILD_JOIN_SEARCH_EXPLAIN, StringUtility.SEARCH, StringUtility.BACK, delegate(string str)
        {
            int user_id = 0;
            if (!int.TryParse(str, out user_id))
            {
                DialogManager.Instance.ShowSimpleDialog(StringUtility.ERROR_INVALID_USER_ID, StringUtility.YES, delegate()
                {
                    ShowInputIdDialog();
                }, true);
                return;
            }
            user_id = GameUtility.UserIdDecode(user_id);
            if (user_id == WWWManager.Instance.Uid)
            {
                DialogManager.Instance.ShowSimpleDialog(StringUtility.ERROR_INVALID_USER_ID, StringUtility.YES, delegate()
                {
                    ShowInputIdDialog();
                }, true);
            }
            else
            {
                Action<bool> attempt = null;
                attempt = delegate(bool retry)
                {
                    DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false, false);
                    // The decoded ID is sent as text with search type 2. An empty result shows
                    // not-found and reopens the input dialog; otherwise only the first guild is
                    // used.
                    GuildManager.Instance.RequestGuildSearch(2, user_id.ToString(), delegate(GuildSearchResultModel res)
                    {
                        DialogManager.Instance.Hide(delegate()
                        {
                            if (res.guilds.Length == 0)
                            {
                                DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_NOT_FOUND, StringUtility.YES, delegate()
                                {
                                    ShowInputIdDialog();
                                }, true);
                            }
                            else
                            {
                                ShowGuildJoinDialog(res.guilds[0]);
                            }
                        });
                    }, delegate(WWW_ERROR_CODE errorCode)
                    {
                        DialogManager.Instance.Hide(delegate()
                        {
                            // Only the guild-not-found error clears the WWWManager state and
                            // returns to input. Other errors offer a retry whose cancel action is
                            // null.
                            if (errorCode == WWW_ERROR_CODE.GuildNotFound)
                            {
                                WWWManager.Instance.Clear();
                                DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_NOT_FOUND, StringUtility.YES, delegate()
                                {
                                    ShowInputIdDialog();
                                }, true);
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
            }
        }, null, true);
    }

    /// <summary>
    /// Follows the same join flow as cell taps in the result list: success leads to the new-guild
    /// view, the three known guild errors show a message, and other errors offer a retry through
    /// the self-referencing attempt delegate.
    /// </summary>
    private void ShowGuildJoinDialog(GuildListModel guild)
    {
        DialogManager.Instance.ShowGuildJoinDialog(guild, delegate()
        {
            Action<bool> attempt = null;
            attempt = delegate(bool retry)
            {
                DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false, false);
                GuildManager.Instance.RequestGuildRequest(guild.gid, delegate(GuildRequestResultModel res)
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
}
