/*
 * Shows the player's guild screen: each Initialize asks GuildManager for the guild user, with a
 * loading dialog and a retry loop. If the player has no guild, the root view is swapped for the
 * new-guild view; otherwise the labels are filled, the slide cells and member animation play in,
 * and a follow-up runs. The follow-up is a forced stance dialog for a master whose stance is None,
 * or the one-time tutorial 1100, or neither; the role and mission checks run after it, except that
 * the stance path reaches them only after a successful change. While idle, Update refreshes the
 * GVM term and AP labels every frame, and the isTutorial flag blocks both Update and the tap
 * handlers.
 */
using System;
using UnityEngine;
using System.Text;

public class GuildViewController : UIViewController, IAnimationReceiver
{
    /// <summary>
    /// Holds the fixed title labels set in the inspector; Setup writes their constant strings once,
    /// from Init, so they are not rewritten on later Initialize calls.
    /// </summary>
    [Serializable]
    private class TextLabel
    {
        [SerializeField]
        public UIShadowTextController guildLevelTitle;

        [SerializeField]
        public UIShadowTextController memberTitle;

        [SerializeField]
        public UIShadowTextController earnedBpTitle;

        [SerializeField]
        public UIShadowTextController availableBpTitle;

        [SerializeField]
        public UIShadowTextController guildRankTitle;

        public void Setup()
        {
            UnityUtility.SetText(this.guildLevelTitle, StringUtility.Menu.Parts.GuildTopView.GUILD_LEVEL);
            UnityUtility.SetText(this.memberTitle, StringUtility.GUILD_MEMBER);
            UnityUtility.SetText(this.earnedBpTitle, StringUtility.EARNED_BP_TITLE);
            UnityUtility.SetText(this.availableBpTitle, StringUtility.AVAILABLE_BP_TITLE);
            UnityUtility.SetText(this.guildRankTitle, StringUtility.GUILD_RANKING);
        }
    }

    private const string TAG = "GuildViewController";
    public GameObject headerPrefab;
    /// <summary>
    /// Null until Init runs CreateHeader, which is why Finish checks it before hiding.
    /// </summary>
    private ContentsHeaderViewController headerView;
    public GameObject[] slidePrefabs;
    public GameObject guildListPrefab;
    public GameObject guildBattleReadyPrefab;
    public GameObject guildNameLabelObj;
    private UIShadowTextController guildNameLabel;
    public GameObject memberLabelObj;
    private UIShadowTextController memberLabel;
    public GameObject levelLabelObj;
    private UIShadowTextController levelLabel;
    public GameObject earnedBpLabelObj;
    private UIShadowTextController earnedBpLabel;
    public GameObject availableBpLabelObj;
    private UIShadowTextController availableBpLabel;
    public GameObject rankLabelObj;
    private UIShadowTextController rankLabel;
    public GameObject guildPanelRoot;
    public GameObject guildMemberAnimationObj;
    private GuildMemberAnimationController guildMemberAnimation;
    public GameObject policyLabelObj;
    private UIShadowTextController policyLabel;
    public GameObject stanceSpriteObj;
    private tk2dSprite stanceSprite;
    public GameObject termLabelObj;
    private UIShadowTextController termLabel;
    public GameObject gvmButtonObj;
    public GameObject recoverButtonObj;
    private tk2dUIButton recoverButton;
    public GameObject apRemainLabelObj;
    private UIShadowTextController apRemainLabel;
    [SerializeField]
    private GuildViewController.TextLabel textLabel;
    private UISlideAnimController mSlideAnimController;
    /// <summary>
    /// Set true by StartTutorial and false again once the tutorial images close; while it is true,
    /// Update and every tap handler return early.
    /// </summary>
    private bool isTutorial;
    /// <summary>
    /// Guards Init so the header is instantiated and the slide cells are registered only once,
    /// however many times Initialize is called.
    /// </summary>
    private bool isInitialized;

    private bool IsTutorial
    {
        get
        {
            return this.isTutorial;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        // Every *Obj field must carry the component fetched for it here, because later code uses
        // these cached references without null checks.
        this.mSlideAnimController = base.GetComponent<UISlideAnimController>();
        this.guildNameLabel = this.guildNameLabelObj.GetComponent<UIShadowTextController>();
        this.memberLabel = this.memberLabelObj.GetComponent<UIShadowTextController>();
        this.levelLabel = this.levelLabelObj.GetComponent<UIShadowTextController>();
        this.earnedBpLabel = this.earnedBpLabelObj.GetComponent<UIShadowTextController>();
        this.availableBpLabel = this.availableBpLabelObj.GetComponent<UIShadowTextController>();
        this.rankLabel = this.rankLabelObj.GetComponent<UIShadowTextController>();
        this.guildMemberAnimation = this.guildMemberAnimationObj.GetComponent<GuildMemberAnimationController>();
        this.policyLabel = this.policyLabelObj.GetComponent<UIShadowTextController>();
        this.stanceSprite = this.stanceSpriteObj.GetComponent<tk2dSprite>();
        this.termLabel = this.termLabelObj.GetComponent<UIShadowTextController>();
        this.recoverButton = this.recoverButtonObj.GetComponent<tk2dUIButton>();
        this.apRemainLabel = this.apRemainLabelObj.GetComponent<UIShadowTextController>();
    }

    /// <summary>
    /// Order matters: the cells must be registered with SetCell before Hide(0, false) can snap them
    /// to the hidden state that the first Show slides in from.
    /// </summary>
    private void Init()
    {
        this.CreateHeader();
        this.mSlideAnimController.SetCell(this.slidePrefabs);
        this.textLabel.Setup();
        this.mSlideAnimController.Hide(0, false, null);
        // The member animation stays inactive until the slide-in completes, then it is re-enabled
        // and started.
        this.guildMemberAnimationObj.SetActive(false);
    }

    protected override void Initialize(int arg, bool animated)
    {
        base.Initialize(arg, animated);
        if (!this.isInitialized)
        {
            this.Init();
            this.isInitialized = true;
        }
        // The header is shown at once, without waiting for the guild request to return.
        this.headerView.Show(animated, null);
        // Declared as null first so the lambda can call itself from the retry dialog; the flag is
        // false on the first request and true on each retry.
        Action<bool> attempt = null;

        attempt = delegate (bool retry)
        {
            GuildManager gm = GuildManager.Instance;
            gm.RequestGuildUser(delegate (GuildUserResultModel obj)
            {
                // The loading dialog is hidden before the result is used, so any dialog opened
                // afterwards does not stack on top of it.
                DialogManager.Instance.Hide(delegate
                {
                    if (!gm.HasJoined)
                    {
                        this.ChangeGuildNewView();
                    }
                    else
                    {
                        this.Refresh();
                        this.UpdatePeriod();
                        this.UpdateApStatus();
                        // Deactivated again here so that, on a repeated Initialize, the appear
                        // animation restarts only after the cells have slid in.
                        this.guildMemberAnimationObj.SetActive(false);
                        this.mSlideAnimController.Show(0, animated, delegate
                        {
                            this.FinishShowAnimation();
                            this.guildMemberAnimationObj.SetActive(true);
                            this.guildMemberAnimation.StartAppear();
                            // A master whose guild stance is still None must choose one before
                            // anything else: the dialog opens with stance None and a one-element
                            // message array holding 0. This branch skips the tutorial, and
                            // AfterInitialized runs only once ChangeGuildDetail succeeds.
                            if (gm.IsMaster && gm.Guild.DismissSt == GameUtility.GuildStance.None)
                            {
                                this.ShowGuildChangeDetailDialog(gm.Guild.name, GameUtility.GuildStance.None, new int[1]);
                            }
                            else if (!TutorialManager.Instance.IsExtTutorialClear(1100))
                            {
                                this.StartTutorial(delegate
                                {
                                    this.AfterInitialized();
                                });
                            }
                            else
                            {
                                this.AfterInitialized();
                            }
                        });
                    }
                });
            },
            delegate (WWW_ERROR_CODE errorCode)
            {
                DialogManager.Instance.Hide(delegate
                {
                    // Retry re-runs the whole request with retry = true; the null argument leaves
                    // the dialog without a second-button action.
                    DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode, delegate
                    {
                        attempt(true);
                    }, null, true);
                });
            },
            delegate
            {
                // Shows the loading dialog that both the success and error callbacks above hide
                // before doing anything else.
                DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false, false, false);
            }, true, null, retry, true);
        };
        attempt(false);
    }

    protected override void Finish(bool animated)
    {
        base.Finish(animated);
        if (this.headerView != null)
        {
            this.headerView.Hide(animated, null);
        }
        // FinishHideAnimation is called only from the slide-out callback, so the base class sees
        // the hide as finished only after the cells are gone.
        this.mSlideAnimController.Hide(0, animated, delegate
        {
            this.FinishHideAnimation();
        });
    }

    /// <summary>
    /// Refreshes the term and AP labels every frame so the AP countdown keeps ticking, but not
    /// during view animations or the tutorial.
    /// </summary>
    protected override void Update()
    {
        if (this.IsAnimation())
        {
            return;
        }
        if (this.IsTutorial)
        {
            return;
        }
        this.UpdatePeriod();
        this.UpdateApStatus();
    }

    private void CreateHeader()
    {
        // The header becomes a child of this view at local origin, and the camera offset is
        // applied after Build.
        GameObject headerObject = UnityEngine.Object.Instantiate(this.headerPrefab) as GameObject;
        headerObject.transform.parent = base.gameObject.transform;
        headerObject.transform.localPosition = UnityEngine.Vector3.zero;
        this.headerView = headerObject.GetComponent<ContentsHeaderViewController>();
        this.headerView.Build(null, ContentsHeaderViewController.ChangeType.None, ContentsHeaderViewController.ChangeType.None);
        this.headerView.SetTilte("mbg_f_gld", false, null, null, null);
        this.headerView.SetOffset(Defs.Menu.ContentsHeaderCameraOffsetX, Defs.Menu.ContentsHeaderCameraOffsetY);
    }

    public void ReceiveMessage(AnimationController ctrl, string tag)
    {
        // Forwards an animation event tag to the AnimationEventHandler on the sending object; if
        // that object has none, the event is dropped.
        AnimationEventHandler eventHandler = ctrl.gameObject.GetComponent<AnimationEventHandler>();
        if (eventHandler == null)
        {
            return;
        }
        eventHandler.Dispatch(tag);
    }

    public void RecievedCellLongMessage(GameObject obj)
    {
        if (this.IsAnimation())
        {
            return;
        }
        if (this.IsTutorial)
        {
            return;
        }
    }
    #region GuildNewViewController

    private void ChangeGuildNewView()
    {
        GameObject viewObject = MenuFactory.Instance.CreateGuildNewView();
        GuildNewViewController newView = viewObject.GetComponent<GuildNewViewController>();
        // Replaces the navigation root instead of pushing, so this view is swapped out rather than
        // kept underneath.
        this.navigation.ChangeRootViewController(newView, UnityEngine.Vector3.zero, true);
    }

    #endregion GuildNewViewController

    #region Refresh

    private void Refresh()
    {
        // The saved alpha is 1 while the slide-in is playing and 0 otherwise; the alpha is forced
        // to 1 while the labels change and restored at the end.
        float alpha = (!this.mSlideAnimController.IsShowAnimation) ? 0f : 1f;
        this.mSlideAnimController.SetAlpha(1f);
        GuildManager guildManager = GuildManager.Instance;
        GuildModel guild = guildManager.Guild;
        this.guildNameLabel.Text = guild.name;
        // Shows current over maximum members, for example 12 and 30 give "12/30".
        this.memberLabel.Text = string.Format("{0}/{1}", guild.mCnt, guild.maxMCnt);
        this.levelLabel.Text = UnityUtility.NumString(guild.lv);
        this.earnedBpLabel.Text = string.Format("{0}BP", guild.bPoint);
        this.availableBpLabel.Text = GuildManager.Instance.User.avblBPoint.ToString() + "BP";
        // A rank of 0 shows the not-yet-ranked text; rank 5 shows NumString(5) followed by
        // RANK_UNIT.
        if (guild.rank != 0)
        {
            this.rankLabel.Text = UnityUtility.NumString(guild.rank) + StringUtility.RANK_UNIT;
        }
        else
        {
            this.rankLabel.Text = StringUtility.RANKING_NOT_YET;
        }
        this.policyLabel.Text = GameUtility.MakeGuildMessage(guildManager.Guild.policy);
        // The stance sprite is shown only once a stance is set, and the sprite is chosen by the
        // name SpriteNameHelper returns for it.
        if (guildManager.Guild.DismissSt != GameUtility.GuildStance.None)
        {
            this.stanceSpriteObj.SetActive(true);
            this.stanceSprite.spriteId = this.stanceSprite.GetSpriteIdByName(SpriteNameHelper.GetGuildStance(guildManager.Guild.DismissSt));
        }
        else
        {
            this.stanceSpriteObj.SetActive(false);
        }
        this.mSlideAnimController.SetAlpha(alpha);
    }

    #endregion Refresh

    #region GuildChangeDetail
    /// <summary>
    /// Sends the chosen stance (as its int value) and the message ids to the server. On success it
    /// refreshes the labels, confirms the change and then runs AfterInitialized.
    /// GuildDismissStAlreadySet clears the WWWManager state and returns to the title after a
    /// fatal-error dialog; any other error offers a retry.
    /// </summary>
    private void ChangeGuildDetail(GameUtility.GuildStance stance, int[] message)
    {
        Action<bool> attempt = null;
        attempt = delegate (bool retry)
        {
            GuildManager guildManager = GuildManager.Instance;
            DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false, false, false);
            guildManager.RequestGuildChangeDismissStRequest((int)stance, message, delegate
            {
                DialogManager.Instance.Hide(delegate
                {
                    this.Refresh();
                    DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_CHANGE_DISMISS_ST_DONE, StringUtility.YES, delegate
                    {
                        this.AfterInitialized();
                    }, true, true);
                });
            },
            delegate (WWW_ERROR_CODE errorCode)
            {
                DialogManager.Instance.Hide(delegate
                {
                    if (errorCode == WWW_ERROR_CODE.GuildDismissStAlreadySet)
                    {
                        WWWManager.Instance.Clear();
                        DialogManager.Instance.ShowSimpleDialog(StringUtility.ERROR_FATAL_ERROR, StringUtility.YES, delegate
                        {
                            SceneManager.Instance.GoToTitle(null);
                        }, true, true);
                    }
                    else
                    {
                        DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode, delegate
                        {
                            attempt(true);
                        }, true);
                    }
                });
            }, retry);
        };
        attempt(false);
    }

    /// <summary>
    /// Builds a loop of dialogs that carries the current stance and message between rounds by
    /// reopening itself. Confirm sends them through ChangeGuildDetail. The stance button opens the
    /// policy dialog, whose three choices reopen this dialog with Active, Normal or MyPace. The
    /// message button opens the message editor: deciding reopens the dialog with the returned
    /// array, and cancelling reopens it with the previous one.
    /// </summary>
    private void ShowGuildChangeDetailDialog(string guildName, GameUtility.GuildStance stance, int[] message)
    {
        DialogManager.Instance.ShowGuildChangeDetailDialog(guildName, stance, message, delegate
        {
            this.ChangeGuildDetail(stance, message);
        }, delegate
        {
            DialogManager.Instance.ShowGuildPolicyDialog(delegate
            {
                this.ShowGuildChangeDetailDialog(guildName, GameUtility.GuildStance.Active, message);
            },
            delegate
            {
                this.ShowGuildChangeDetailDialog(guildName, GameUtility.GuildStance.Normal, message);
            },
            delegate
            {
                this.ShowGuildChangeDetailDialog(guildName, GameUtility.GuildStance.MyPace, message);
            }, true);
        }, delegate
        {
            DialogManager.Instance.ShowGuildMessageDialog(message, StringUtility.DECISION, delegate (int[] ret)
            {
                this.ShowGuildChangeDetailDialog(guildName, stance, ret);
            }, delegate
            {
                this.ShowGuildChangeDetailDialog(guildName, stance, message);
            }, true);
        }, true);
    }
    #endregion

    #region Guild List View

    private void GuildListMessage(GameObject arg)
    {
        if (this.IsAnimation())
        {
            return;
        }
        if (this.IsTutorial)
        {
            return;
        }
        SoundManager.Instance.PlayOK();
        GameObject viewObject = UnityEngine.Object.Instantiate(this.guildListPrefab) as GameObject;
        GuildListViewController listView = viewObject.GetComponent<GuildListViewController>();
        // The list view is deactivated before being pushed, so its object does not start active
        // before navigation presents it.
        viewObject.SetActive(false);
        this.navigation.PushViewController(listView, UnityEngine.Vector3.zero, true, null);
    }
    #endregion Guild List View

    #region Recover

    private void RecoverMessage(int index)
    {
        if (this.IsAnimation())
        {
            return;
        }
        if (this.IsTutorial)
        {
            return;
        }
        // The callback switches to the shop tab; it is not used to change anything on this screen.
        MenuManager.Instance.ShowApRecoverDialog(delegate
        {
            GameManager.Instance.GoToTab(GameUtility.TabType.Shop);
        });
    }

    #endregion Recover

    #region Battle

    private void BattleMessage(int index)
    {
        if (this.IsAnimation())
        {
            return;
        }
        if (this.IsTutorial)
        {
            return;
        }
        this.navigation.PushViewController(this.CreateBattleReadyView(), UnityEngine.Vector3.zero, true, null);
    }

    private UIViewController CreateBattleReadyView()
    {
        GameObject viewObject = UnityEngine.Object.Instantiate(this.guildBattleReadyPrefab) as GameObject;
        UIViewController readyView = viewObject.GetComponent<UIViewController>();
        viewObject.SetActive(false);
        return readyView;
    }

    /// <summary>
    /// Public entry that pushes the battle-ready view without animation and passes whenEnd on to
    /// the navigation push.
    /// </summary>
    public void CreateBattleReadyView(Action whenEnd)
    {
        this.navigation.PushViewController(this.CreateBattleReadyView(), UnityEngine.Vector3.zero, false, whenEnd);
    }

    #endregion Battle

    #region GVM

    /// <summary>
    /// Builds month, TIME_MONTH, day, TIME_DAY, then hour:minute. Only the minute is zero-padded,
    /// so hour 9 and minute 5 end in "9:05".
    /// </summary>
    private string TimeFormat(DateTime dt)
    {
        StringBuilder stringBuilder = new StringBuilder();
        stringBuilder.Append(dt.Month);
        stringBuilder.Append(StringUtility.TIME_MONTH);
        stringBuilder.Append(dt.Day);
        stringBuilder.Append(StringUtility.TIME_DAY);
        stringBuilder.Append(dt.Hour);
        stringBuilder.Append(":");
        stringBuilder.Append(string.Format("{0:D2}", dt.Minute));
        return stringBuilder.ToString();
    }

    /// <summary>
    /// Shows the term range during the GVM period and also before it starts (Now earlier than
    /// BeginAt). It shows the empty text when there is no range or the range has passed. The null
    /// check comes only after IsGvmPeriod, so the first branch relies on GvmRge being set whenever
    /// IsGvmPeriod is true.
    /// </summary>
    private void UpdatePeriod()
    {
        RgeModel gvmRge = UserManager.Instance.User.GvmRge;
        if (UserManager.Instance.IsGvmPeriod())
        {
            this.termLabel.Text = string.Format(StringUtility.GVM_TERM_FORMAT, this.TimeFormat(gvmRge.BeginAt), this.TimeFormat(gvmRge.EndAt));
        }
        else if (gvmRge == null)
        {
            this.termLabel.Text = StringUtility.GVM_TERM_EMPTY;
        }
        else if (WWWManager.Instance.Now.Ticks < gvmRge.BeginAt.Ticks)
        {
            this.termLabel.Text = string.Format(StringUtility.GVM_TERM_FORMAT, this.TimeFormat(gvmRge.BeginAt), this.TimeFormat(gvmRge.EndAt));
        }
        else
        {
            this.termLabel.Text = StringUtility.GVM_TERM_EMPTY;
        }
    }

    private string MakeStaminaRecoverText()
    {
        TimeSpan apRecoverTimeLeft = GuildManager.Instance.GetApRecoverTimeLeft();
        // Zero or negative time left gives an empty string rather than a "0:00" countdown.
        if (apRecoverTimeLeft.Ticks <= 0L)
        {
            return string.Empty;
        }
        int seconds = Mathf.FloorToInt((float)apRecoverTimeLeft.TotalSeconds);
        // Keeps only the time left within one recovery cycle of ApRecoverDuration * 60 seconds.
        // For example, with ApRecoverDuration 10 and 1385 s left: 1385 % 600 = 185, which formats
        // as "3:05".
        seconds %= GameUtility.ApRecoverDuration * 60;
        string timeText = string.Format("{0}:{1:D2}", seconds / 60, seconds % 60);
        return string.Format(StringUtility.AP_REMAIN_FORMAT, timeText);
    }

    /// <summary>
    /// The recover button is enabled only in a guild, during the GVM period, and while apPur is
    /// below 3. The countdown is shown only when the button is enabled and GetAp is below 3;
    /// otherwise it is hidden.
    /// </summary>
    private void UpdateApStatus()
    {
        if (!GuildManager.Instance.HasJoined || !UserManager.Instance.IsGvmPeriod())
        {
            this.recoverButton.Disable = true;
            this.apRemainLabelObj.SetActive(false);
            return;
        }
        if (GuildManager.Instance.User.apPur >= 3)
        {
            this.recoverButton.Disable = true;
            this.apRemainLabelObj.SetActive(false);
            return;
        }
        this.recoverButton.Disable = false;
        if (GuildManager.Instance.GetAp() >= 3)
        {
            this.apRemainLabelObj.SetActive(false);
            return;
        }
        this.apRemainLabelObj.SetActive(true);
        this.apRemainLabel.Text = this.MakeStaminaRecoverText();
    }
    #endregion GVM

    #region Tutorial
    private void StartTutorial(Action whenEnd)
    {
        isTutorial = true;
        // A result of true marks tutorial 1100 clear and only then ends the tutorial. A result of
        // false ends it without marking it, so Initialize shows it again next time.
        DialogManager.Instance.ShowTutorialImages(TutorialManager.GetExtTutorialAssetIds(1100), false, GameUtility.DialogPosition.Middle, delegate (bool result)
        {
            Action onCompleted = delegate
            {
                this.isTutorial = false;
                if (whenEnd != null)
                {
                    whenEnd();
                }
            };
            if (result)
            {
                TutorialManager.Instance.SetExtTutorialClear(1100, onCompleted);
            }
            else
            {
                onCompleted();
            }
        }, false, true);
    }
    #endregion Tutorial

    #region MissionCheck2

    /// <summary>
    /// Compares the current guild role with the last one saved. Only a change from Member to Master
    /// shows the explanation dialog; any difference is saved before onCompleted runs, so the dialog
    /// appears once per promotion.
    /// </summary>
    private void CheckGuildRoleChange(Action onCompleted)
    {
        Defs.GuildRole role = GuildManager.Instance.GetRole();
        Defs.GuildRole guildRole = SaveManager.Instance.LoadLastGuildRole();
        Action onCompleted2 = delegate
        {
            if (role != guildRole)
            {
                SaveManager.Instance.SaveLastGuildRole(role);
            }
            if (onCompleted != null)
            {
                onCompleted();
            }
        };
        if (role == Defs.GuildRole.Master && guildRole == Defs.GuildRole.Member)
        {
            DialogManager.Instance.ShowSimpleDialog(StringUtility.Dialogs.GuildBecomeMasterDialog.EXPLAIN, StringUtility.OK, onCompleted2, false, true);
        }
        else
        {
            onCompleted2();
        }
    }

    private void AfterInitialized()
    {
        // The mission check runs only after the role check and any dialog it opens have finished.
        this.CheckGuildRoleChange(delegate
        {
            MenuManager.Instance.CheckMissionGuildJoinAchieved();
        });
    }
    #endregion
}
