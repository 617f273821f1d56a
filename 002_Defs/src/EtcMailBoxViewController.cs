/*
 * Drives the mail box screen. On each show it waits for a menu data check, then builds one scroll
 * cell per stored mail, sorted newest first. The list slides in while scrolling stays locked until
 * the animation ends. Tapping a cell opens a mail dialog whose callback does one of three things:
 * opens a survey link, claims that mail's bonus through a server request with retry, or just marks
 * the mail read. The receive button claims every receivable bonus one mail at a time through a
 * callback chain that pops a stack, skips gacha mails and totals the results for a summary dialog.
 * Both claim paths then fetch promo dungeon data and play new-unit cut-ins, and keep each cell's
 * new and unreceived flags in step with its model.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// The header created in CreateHeader receives this instance through Build, which is why the class
/// implements IContentsHeaderView. Most component references below are cached in Awake, while the
/// header and asset helper are built once on the first Initialize.
/// </summary>
public class EtcMailBoxViewController : UIViewController, IContentsHeaderView
{

    private const string TAG = "EtcMailBoxViewController";

    [SerializeField]
    private GameObject headerPrefab;
    /// <summary>
    /// Null until the first Initialize runs CreateHeader, which is why Finish checks it before
    /// hiding.
    /// </summary>
    private ContentsHeaderViewController headerView;

    [SerializeField]
    private GameObject noticeLabelObj;
    private UIShadowTextController noticeLabel;

    [SerializeField]
    private GameObject unitGetCutInViewPrefab;
    /// <summary>
    /// Overwritten by every CreateNewUnitInfo call, so it only ever points at the most recently
    /// spawned cut-in.
    /// </summary>
    private UnitGetCutinViewController unitGetCutInView;

    [SerializeField]
    private GameObject receiveButtonObj;
    private tk2dUIButton receiveButton;

    [SerializeField]
    private tk2dTextMesh bottomText;
    /// <summary>
    /// Looked up by child path in Awake rather than serialized; disabled at the start of Initialize
    /// and re-enabled only after the cells are built.
    /// </summary>
    private tk2dUIButton loginBonusButton;
    private UISlideAnimController mSlideAnimController;
    private UIScrollViewController mScrollController;
    private AlphaAnimationController alphaAnimation;
    /// <summary>
    /// Created in Init and used by gacha runs and unit asset bundle loads, so those paths depend on
    /// Initialize having run at least once.
    /// </summary>
    private AssetBundleHelper assetHelper;
    
    /// <summary>
    /// Initialize runs on every show, but this flag limits Init to the first one, so the header and
    /// asset helper are not duplicated.
    /// </summary>
    private bool isInitialized;

    #region 要素切り替え 

    public void ChangeMessage(int index)
    {

    }

    #endregion

    #region スクロールボタン 

    /// <summary>
    /// Ignored while a screen animation, an overlay or a dialog is active, so scrolling cannot
    /// fight a slide or a modal; page is passed through unchanged.
    /// </summary>
    public void TopMessage(bool page)
    {
        if (IsAnimation() || OverlayManager.Instance.Playing || DialogManager.Instance.IsShowDialog)
        {
            return;
        }

        mScrollController.Top(page, true);
    }

    /// <summary>
    /// Uses the same guard as TopMessage and jumps to the other end of the list.
    /// </summary>
    public void BottomMessage(bool page)
    {
        if (IsAnimation() || OverlayManager.Instance.Playing || DialogManager.Instance.IsShowDialog)
        {
            return;
        }

        mScrollController.Bottom(page, true);
    }

    #endregion

    /// <summary>
    /// Caches components from this object and its children. The login bonus button is found by the
    /// path "Anchor/logboButton", so that child must exist or the GetComponent call throws.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        mSlideAnimController = GetComponent<UISlideAnimController>();
        mScrollController = GetComponentInChildren<UIScrollViewController>();
        noticeLabel = noticeLabelObj.GetComponent<UIShadowTextController>();
        alphaAnimation = GetComponent<AlphaAnimationController>();
        receiveButton = receiveButtonObj.GetComponent<tk2dUIButton>();
        loginBonusButton = this.transform.Find("Anchor/logboButton").GetComponent<tk2dUIButton>();
    }

    /// <summary>
    /// UIControllerで表示されている情報を破棄せずに初期化します。
    /// </summary>
    protected override void Initialize(int arg, bool animated)
    {
        base.Initialize(arg, animated);
        // One-time setup: the header and asset helper persist across later shows.
        if (!isInitialized)
        {
            Init();
            isInitialized = true;
        }

        // Scrolling is locked and both buttons are disabled before the asynchronous data check, so
        // nothing can be scrolled or received while the list is stale. The receive button gets its
        // real state from CheckMailCount inside CreateItems.
        headerView.Show(true);
        mScrollController.OnLock();
        alphaAnimation.StartAppear(null);

        receiveButton.Disable = true;
        loginBonusButton.Disable = true;

        // Order matters: the data check must finish and its dialog close before CreateItems reads
        // MenuManager's mails. Only then does the slide-in start, and showedCallback unlocks
        // scrolling.
        MenuManager.Instance.CheckRTDataNoMp(() =>
        {
            DialogManager.Instance.Hide(() =>
            {
                CreateItems();

                loginBonusButton.Disable = false;

                mSlideAnimController.Show(0, true, showedCallback);
            });
        }, true, true);
    }

    /// <summary>
    /// UIControllerのFinish時呼び出し関数
    /// </summary>
    protected override void Finish(bool animated)
    {
        // Hides the header only if it was ever built, fades out, and locks scrolling until
        // hidedCallBack runs.
        base.Finish(animated);

        if (headerView != null)
        {
            headerView.Hide(animated);
        }

        alphaAnimation.StartDisappear(null);
        mScrollController.OnLock();
        // The slide-out starts from the top visible cell index, so the animation covers what is
        // currently on screen.
        mSlideAnimController.Hide(mScrollController.GetShowTopIndex(), animated, hidedCallBack);
    }

    private void Init()
    {
        // Cells are not created here; CreateItems rebuilds them on every show.
        CreateHeader();

        noticeLabelObj.SetActive(false);    // おしらせ・メッセージ
        assetHelper = AssetBundleHelper.Create(this.gameObject);
    }

    private void CheckMailCount()
    {
        // Counts mails that are receivable or unread; the receive button is enabled only when that
        // count is non-zero.
        int receivableCount = MenuManager.Instance.GetReceivableOrUnreadMailCount();
        receiveButton.Disable = receivableCount == 0;
    }

    /// <summary>
    /// Runs at the end of the slide-in started by Initialize, undoing the OnLock call made there.
    /// </summary>
    private void showedCallback()
    {
        mScrollController.OffLock();
        FinishShowAnimation();
    }

    /// <summary>
    /// Runs at the end of the slide-out started by Finish, undoing the OnLock call made there.
    /// </summary>
    private void hidedCallBack()
    {
        mScrollController.OffLock();
        FinishHideAnimation();
    }

    private void CreateHeader()
    {
        // The header is parented under this object at local origin, so it moves with the screen;
        // both change types are None.
        GameObject obj = Instantiate(headerPrefab) as GameObject;
        obj.transform.parent = gameObject.transform;
        obj.transform.localPosition = Vector3.zero;
        headerView = obj.GetComponent<ContentsHeaderViewController>();
        headerView.Build(this, ContentsHeaderViewController.ChangeType.None, ContentsHeaderViewController.ChangeType.None);
        headerView.SetTilte("meo_f_osb");
        headerView.SetOffset(Defs.Menu.ContentsHeaderCameraOffsetX, Defs.Menu.ContentsHeaderCameraOffsetY);
    }

    private void CreateItems()
    {
        // Resets the scroll view before adding cells, so repeated shows do not stack duplicate
        // cells.
        mScrollController.Initialize(true);

        // The dictionary values are copied into a list because the dictionary has no order;
        // MailSorter then puts the newest mail first.
        Dictionary<int, MailModel> mails = MenuManager.Instance.Mails;
        List<MailModel> mailList = new List<MailModel>(mails.Count);
        foreach (var pair in mails)
        {
            mailList.Add(pair.Value);
        }
        mailList.Sort(MailSorter);

        // The count is capped at MAIL_NUM_MAX. For example, with a cap of 100, 40 mails show the
        // normal caution with 100 - 40 = 60 remaining, while 100 or more mails show the MAX
        // caution with 100.
        int mailCount = mailList.Count > GameUtility.MAIL_NUM_MAX ? GameUtility.MAIL_NUM_MAX : mailList.Count;
        if (mailCount >= GameUtility.MAIL_NUM_MAX)
        {
            bottomText.text = string.Format(StringUtility.MAIL_COUNT_CAUTION_FORMAT_MAX, UnityUtility.NumString(mailCount));
        }
        else
        {
            bottomText.text = string.Format(StringUtility.MAIL_COUNT_CAUTION_FORMAT, UnityUtility.NumString(GameUtility.MAIL_NUM_MAX - mailCount));
        }
        bottomText.Commit();

        // Every sorted mail gets a cell, including any beyond MAIL_NUM_MAX; the cap only affects
        // the caution text.
        for (int i = 0; i < mailList.Count; i++)
        {
            MailModel model = mailList[i];

            GameObject obj = MenuFactory.Instance.CreateEtcMailItem();
            MailItemController mailItem = obj.GetComponent<MailItemController>();
            mailItem.Setup(model);

            mScrollController.AddCell(obj, gameObject);
        }

        // The slide controller is handed the new cells and hidden without animation, so the later
        // Show(0, true, ...) in Initialize has a hidden start state to slide in from.
        mSlideAnimController.SetCell(mScrollController.CellList);
        mSlideAnimController.Hide(mScrollController.GetShowTopIndex(), false, null);
        // The empty notice is shown only when no cell was added.
        if (mScrollController.Count == 0)
        {
            noticeLabelObj.SetActive(true);    // おしらせ・メッセージ
            noticeLabel.Text = StringUtility.MAIL_LIST_EMPTY;
        }
        else
        {
            noticeLabelObj.SetActive(false);    // おしらせ・メッセージ
        }

        CheckMailCount();
    }

    /// <summary>
    /// The "g" pattern with the ja-JP culture gives a short date followed by a short time in
    /// Japanese ordering; it is used for the receive-start messages.
    /// </summary>
    private string ToDateFormat(DateTime dt)
    {
        var format = new CultureInfo("ja-JP");
        return dt.ToString("g", format);
    }

    private void RecievedMessage(GameObject obj)
    {
        // Taps are dropped while the screen or the slide controller is animating, so a dialog
        // cannot open mid-transition.
        if (IsAnimation() || mSlideAnimController.Playing)
        {
            return;
        }

        MailItemController ctrl = obj.GetComponent<MailItemController>();
        MailModel mail = ctrl.GetModel();
        // Stays null for mails without a detail message; the survey test and the gacha branch read
        // it.
        AdminDetailMsgData detailMsgData = null;
        if (mail.IsDetailMsg)
        {
            detailMsgData = mail.DetailMsg;
        }
        DialogManager.Instance.ShowMailDialog(mail, detailMsgData, () =>
        {

            // Survey mails (type 11) open their link only when the dialog's access button (index 1)
            // was pressed. They are marked read whether or not the link opened.
            if (mail.mail.type == 11 && detailMsgData.HasUri())
            {
                // receiveState 1 marks the access or receive button as pressed; any other value
                // skips opening the link, but the survey mail is still marked read below.
                if (mail.receiveState == 1)
                {
                    string str = null;
                    str = detailMsgData.aUri;
                    if (str != null && str != string.Empty)
                    {
                        // Routing rules: a link containing "opennative=" anywhere goes to the
                        // native browser; otherwise an "https" prefix opens the in-app web view;
                        // anything else also goes to the native browser. A null or empty link
                        // shows an access error instead.
                        if (str.IndexOf("opennative=") >= 0)
                        {
                            DialogManager.Instance.ShowNativeBrowser(str);
                        }
                        else if (str.StartsWith("https"))
                        {
                            DialogManager.Instance.ShowWebView(str);
                        }
                        else
                        {
                            DialogManager.Instance.ShowNativeBrowser(str);
                        }
                    }
                    else
                    {
                        DialogManager.Instance.ShowDialog(StringUtility.ERROR_ACCESS_URI_TITLE, StringUtility.ERROR_ACCESS_URI_OS_MESSAGE, StringUtility.BACK);
                    }
                }
                SetMailRead(mail);
            }
            else if (mail.HasBonus
                        && !mail.HasReceived
                        && mail.receiveState == 1)
            {
                // Checked against WWWManager's current time. A mail whose receive window has not
                // opened is marked read, and a dialog shows its recBeginAt in ToDateFormat's form;
                // no request is sent.
                if (!mail.IsReceivable(WWWManager.Instance.Now))
                {
                    SetMailRead(mail);
                    DateTime recbegin = GameUtility.ParseDate(mail.mail.recBeginAt);
                    string s = string.Format(StringUtility.MAIL_BONUS_CANT_RECEIVE_YET, ToDateFormat(recbegin));
                    DialogManager.Instance.ShowSimpleDialog(s, StringUtility.YES, null);
                    return;
                }

                int boxPlusCount = mail.BonusUnitCount;
                int currentUnitCount = UserManager.Instance.UnitCount;
                int maxUnitCount = UserManager.Instance.User.MonMax;

                // 今１０個もってる、１０個の上限なら、という考え方
                if (0 < boxPlusCount && maxUnitCount <= currentUnitCount)
                {
                    SetMailRead(mail);
                    DialogManager.Instance.ShowUnitBoxLimitDialog(currentUnitCount - maxUnitCount + 1);
                    return;
                }

                // Gacha mails are handed to GachaUtility with the first present's id, so presents
                // must be non-empty. Afterwards the cell state and the receive button are
                // refreshed.
                if (mail.ContainsGacha)
                {
                    int id = detailMsgData.presents[0].id;
                    // ガチャメールだった
                    GachaUtility.RunMailGacha(id, mail.mail.id, assetHelper, () =>
                    {
                        CheckMailState(mail, ctrl);
                        CheckMailCount();
                    });
                    return;
                }

                // Declared first and assigned second so the lambda can call itself from the retry
                // dialog. The first call passes retry false and retries pass true, which goes
                // straight into RequestBonusReceive.
                Action<bool> attempt = null;
                attempt = retry =>
                {
                    DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false, false);

                    // Success chain: close loading, refresh the cell and button, record the promo
                    // dungeon, fetch its data if missing, show the received dialog, play new-unit
                    // cut-ins, then run the battle ticket tutorial check.
                    MenuManager.Instance.RequestBonusReceive(mail.mail.id, (BonusReceiveResultModel res) =>
                    {
                        DialogManager.Instance.Hide(() =>
                        {
                            CheckMailState(mail, ctrl);
                            CheckMailCount();
                            UserManager.Instance.AddPromoDungeon(res.pDungId);
                        GetPromoDungeon(res.pDungId, () =>
                        {
                            DialogManager.Instance.ShowSimpleDialog(StringUtility.MAIL_REWARD_RECEIVED, StringUtility.OK, () =>
                                    {
                                        ShowNewUnit(res.units, () =>
                                        {
                                            MenuManager.Instance.CheckBattleTicketTutorial(null);
                                        });
                                    });
                                });
                            });
                        }, (WWW_ERROR_CODE errorCode) =>
                     {
                         DialogManager.Instance.Hide(() =>
                         {
                             // Known bonus errors end the flow without retry. NoInformation is
                             // shown the same way as a successful receive, and already-received or
                             // expired mails get their cell refreshed. Drug limit, not-yet and box
                             // limit errors only mark the mail read.
                             if (errorCode == WWW_ERROR_CODE.MailBonusNoInformation)
                             {
                                 WWWManager.Instance.Clear();
                                 CheckMailState(mail, ctrl);
                                 DialogManager.Instance.ShowSimpleDialog(StringUtility.MAIL_REWARD_RECEIVED, StringUtility.OK);
                             }
                             else if (errorCode == WWW_ERROR_CODE.MailBonusAlreadyReceived)
                             {
                                 WWWManager.Instance.Clear();
                                 CheckMailState(mail, ctrl);
                                 DialogManager.Instance.ShowSimpleDialog(StringUtility.MAIL_BONUS_ALREADY_RECEIVED, StringUtility.OK);
                             }
                             else if (errorCode == WWW_ERROR_CODE.MailBonusAlreadyExpired
                                        || errorCode == WWW_ERROR_CODE.MailBonusAlreadyExpiredDung)
                             {
                                 WWWManager.Instance.Clear();
                                 CheckMailState(mail, ctrl);
                                 DialogManager.Instance.ShowSimpleDialog(StringUtility.MAIL_BONUS_ALREADY_EXPIRED, StringUtility.OK);
                             }
                             else if (errorCode == WWW_ERROR_CODE.StaminaDrugLimitOver
                                        || errorCode == WWW_ERROR_CODE.ApDrugLimitOver)
                             {
                                 WWWManager.Instance.Clear();
                                 SetMailRead(mail);
                                 DialogManager.Instance.ShowSimpleDialog(StringUtility.ERROR_DRUG_LIMIT, StringUtility.OK);
                             }
                             else if (errorCode == WWW_ERROR_CODE.MailBonusCantReceiveYet)
                             {
                                 WWWManager.Instance.Clear();
                                 SetMailRead(mail);
                                 DateTime recbegin = GameUtility.ParseDate(mail.mail.recBeginAt);
                                 string s = string.Format(StringUtility.MAIL_BONUS_CANT_RECEIVE_YET, ToDateFormat(recbegin));
                                 DialogManager.Instance.ShowSimpleDialog(s, StringUtility.YES, null);
                             }
                             else if (errorCode == WWW_ERROR_CODE.ExtendBoxLimit)
                             {
                                 WWWManager.Instance.Clear();
                                 SetMailRead(mail);
                                 DialogManager.Instance.ShowSimpleDialog(StringUtility.ERROR_MONSTER_BOX_LIMIT,
                                    StringUtility.YES,
                                    null);
                             }
                             else if (errorCode == WWW_ERROR_CODE.MailBonusAlreadyReceivedDung)
                             {
                                 WWWManager.Instance.Clear();
                                 // 受領済みにする
                                 CheckMailState(mail, ctrl);
                                 // The dungeon dialog uses the detail message's PrimaryBonusId,
                                 // falling back to the default dungeon name when no name is found.
                                 int dungeonId = mail.DetailMsg.PrimaryBonusId;
                                 string dungeonName = MenuUtility.GetDungeonName(dungeonId, StringUtility.Menu.DefaultDungeonName);
                                 string message = string.Format(StringUtility.Mail.DungeonAlreadyReceived, dungeonName);
                                 DialogManager.Instance.ShowDungeonDialog(
                                     mail.DetailMsg.PrimaryBonusId,
                                     StringUtility.Mail.ReceiveErrorTitle,
                                     string.Empty,
                                     message,
                                     StringUtility.OK,
                                     false);
                             }
                             else
                             {
                                 // Any other code offers a retry, which reruns the same request
                                 // with retry true; cancelling only marks the mail read.
                                 DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode, () =>
                                 {
                                     attempt(true);
                                 }, () =>
                                 {
                                     SetMailRead(mail);
                                 });
                             }
                         });
                     }, retry);
                    };

                // For example, with 8 units held and a limit of 10, a 2-unit bonus gives 10 < 10,
                // which is false, so the request goes straight out. A 3-unit bonus gives 10 < 11,
                // so the dialog explains 8 + 3 - 10 = 1 overflow before asking to proceed.
                if (0 < boxPlusCount && maxUnitCount < currentUnitCount + boxPlusCount)
                {
                    // 今８個もってる、１０個の上限、２個もらえる、という考え方
                    string explain = string.Format(StringUtility.MAIL_MONSTER_BOX_OVERFLOW_EXPLAIN, currentUnitCount + boxPlusCount - maxUnitCount);

                    DialogManager.Instance.ShowYesNoDialog(
                        StringUtility.MAIL_MONSTER_BOX_OVERFLOW_TITLE,
                        explain,
                        StringUtility.YES,
                        StringUtility.BACK,
                        () =>
                        {
                            attempt(false);
                        },
                        () =>
                        {
                            SetMailRead(mail);
                        });
                }
                else
                {
                    attempt(false);
                }
            }
            else
            {
                // Reached for mails without a claimable bonus and for dialogs closed without
                // pressing receive; it only syncs the cell and marks the mail read.
                CheckMailState(mail, ctrl);
            }
        }, true);
    }

    /// <summary>
    /// Syncs the given cell's unreceived flag from the model. The new flag is cleared, and mails
    /// are saved, only on the first read, so repeat calls cost no save.
    /// </summary>
    private void CheckMailState(MailModel mail, MailItemController ctrl)
    {
        ctrl.IsNoReceive = !mail.HasReceived;
        if (!mail.hasRead)
        {
            ctrl.IsNew = false;
            mail.hasRead = true;
            MenuManager.Instance.SaveMails(true);
        }
    }

    /// <summary>
    /// Each call instantiates a fresh cut-in and repoints unitGetCutInView at it; the overlay that
    /// called it takes over the object through start(obj).
    /// </summary>
    private GameObject CreateNewUnitInfo()
    {
        GameObject obj = Instantiate(unitGetCutInViewPrefab) as GameObject;
        unitGetCutInView = obj.GetComponent<UnitGetCutinViewController>();

        return obj;
    }

    /// <summary>
    /// Loads asset bundles for every granted unit, then shows cut-ins one unit at a time, waiting
    /// for each overlay to close before moving on. endCallback is called exactly once, whether
    /// there are no units, the load fails or all cut-ins finish.
    /// </summary>
    private void ShowNewUnit(AddUnitModel[] units, Action endCallback)
    {
        if (units == null || units.Length == 0)
        {
            if (endCallback != null)
            {
                endCallback();
            }
            return;
        }

        // The list is built from all units, including ones that will not get a cut-in, so each
        // mid's bundle is requested.
        List<int> monsterList = new List<int>();
        for (int i = 0; i < units.Length; i++)
        {
            AddUnitModel model = units[i];
            monsterList.Add(model.mid);
        }

        // Shared by the attempt closure and the overlay end callbacks, so each step advances the
        // same index. For example, with 3 units, attempt runs four times, and the fourth sees cnt
        // == 3 and ends.
        int cnt = 0;

        Action<Action> attempt = null;
        attempt = new Action<Action>((Action _end) =>
        {

            if (cnt == units.Length)
            {
                if (_end != null)
                {
                    _end();
                }
                return;
            }

            AddUnitModel unit = units[cnt];

            // A cut-in is shown for a new unit, or for a unit with a badge while extended tutorial
            // 1050 is not yet clear; other units, and null entries, are skipped without an
            // overlay.
            if (unit != null && (unit.IsNew || (unit.HasBadge && !TutorialManager.Instance.IsExtTutorialClear(1050))))
            {
                OverlayManager.Instance.ShowOverlay((Action<GameObject> start) =>
                {

                    GameObject obj = CreateNewUnitInfo();
                    unitGetCutInView.SetUp(unit.muid, false);
                    start(obj);
                }, () =>
                {
                    cnt++;
                    attempt(_end);
                });
            }
            else
            {
                cnt++;
                attempt(_end);
            }
        });

        // A loading dialog is opened only when none is showing, so it does not stack on a dialog
        // already open in the calling flow.
        if (!DialogManager.Instance.IsShowDialog)
        {
            // Dialogが表示されていない時、ロードDialogを出します。
            DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false, false);
        }
        assetHelper.LoadUnitAssetBundleComplite(monsterList, (WWW_RESULT res, WWW_ERROR_CODE code) =>
        {
            DialogManager.Instance.Hide(() =>
            {
                // On a failed bundle load every cut-in is skipped, but endCallback still runs, so
                // the callers' chains continue.
                if (res == WWW_RESULT.Successed)
                {
                    attempt(() =>
                    {
                        if (endCallback != null)
                        {
                            endCallback();
                        }
                    });
                }
                else if (endCallback != null)
                {
                    endCallback();
                }
            });
        });
    }

    /// <summary>
    /// Runs pre-checks against unit and drug limits before any request, so the batch is not started
    /// when the combined rewards would overflow; each failed check shows a dialog and returns.
    /// </summary>
    private void ReceiveMessage(int arg)
    {
        if (IsAnimation())
        {
            return;
        }

        DialogManager.Instance.ShowYesNoDialog(
                    StringUtility.MAIL_LUMP_RECEIVE_TITLE,
                    StringUtility.MAIL_LUMP_RECEIVE_EXPLAIN,
                    StringUtility.RECEIVE,
                    StringUtility.NO,
                    () =>
                    {

                        // 報酬を受け取ってもユニット数が上限を超えない？
                        int receivableUnitCount = MenuManager.Instance.GetReceivableUnitCount();
                        int currentUnitCount = UserManager.Instance.User.UnitCount;
                        int maxUnitCount = UserManager.Instance.User.MonMax;
                        // rest is the unit count that would still fit if every receivable unit
                        // were added. For example, with a limit of 100, 5 receivable units and 97
                        // held, rest is 95, which is less than 97, so the dialog receives 97 - 95
                        // = 2.
                        int rest = maxUnitCount - receivableUnitCount;
                        if (rest < currentUnitCount)
                        {
                            DialogManager.Instance.ShowUnitBoxLimitDialog(currentUnitCount - rest);
                            return;
                        }

                        int currentStaminaDrug = UserManager.Instance.User.StaDrug;
                        int receivableStaminaDrug = MenuManager.Instance.GetReceivableStaDrugCount();
                        // The batch is refused when current plus receivable stamina drugs would
                        // exceed STA_DRUG_NUM_MAX; equality is allowed.
                        if (GameUtility.STA_DRUG_NUM_MAX < currentStaminaDrug + receivableStaminaDrug)
                        {
                            DialogManager.Instance.ShowSimpleDialog(StringUtility.ERROR_DRUG_LIMIT, StringUtility.YES);
                            return;
                        }

                        int currentApDrug = UserManager.Instance.User.ApDrug;
                        int receivableApDrug = MenuManager.Instance.GetReceivableApDrugCount();
                        if (GameUtility.AP_DRUG_NUM_MAX < currentApDrug + receivableApDrug)
                        {
                            DialogManager.Instance.ShowSimpleDialog(StringUtility.ERROR_DRUG_LIMIT, StringUtility.YES);
                            return;
                        }

                        // The success callback receives the number of claimed bonuses and the
                        // number of skipped gacha mails.
                        StartLumpReceive((int receivedCount, int gachaCount) =>
                        {
                            // ボーナスのない未読メールを一件ずつ既読にする
                            int noGachaCount = 0;
                            // After the batch, unread cells without a bonus are marked read here
                            // and added to the received count, so the summary covers plain
                            // messages too.
                            var count = mScrollController.Count;
                            for (int i = 0; i < count; i++)
                            {
                                GameObject obj = mScrollController.CellList[i];
                                MailItemController mailItem = obj.GetComponent<MailItemController>();
                                if (mailItem == null)
                                {
                                    continue;
                                }

                                MailModel model = mailItem.GetModel();
                                if (model.HasBonus || model.HasRead)
                                {
                                    continue;
                                }

                                noGachaCount++;
                                CheckMailState(model, mailItem);
                            }
                            receivedCount += noGachaCount;

                            // A total of zero gives the nothing-to-receive text, otherwise the
                            // formatted success count; the gacha notice is appended when any gacha
                            // mail was skipped.
                            string message = receivedCount == 0
                                                ? StringUtility.Mail.ReceiveNothingExplain
                                                : string.Format(StringUtility.MAIL_LUMP_RECEIVE_SUCCESS, receivedCount);
                            if (0 < gachaCount)
                            {
                                message += StringUtility.Mail.GachaContains;
                            }

                            // The receive button is disabled once the summary closes;
                            // CheckMailCount is not called here.
                            DialogManager.Instance.ShowSimpleDialog(message, StringUtility.OK, () =>
                            {
                                receiveButton.Disable = true;
                            });
                        }, (int receivedCount, int gachaCount) =>
                        {
                            // Reached only when the user cancels a retry dialog; a count of zero
                            // means nothing was claimed before the failure.
                            if (receivedCount == 0)
                            {
                                string message = StringUtility.MAIL_LUMP_RECEIVE_FAILED;
                                if (0 < gachaCount)
                                {
                                    message += StringUtility.Mail.GachaContains;
                                }
                                DialogManager.Instance.ShowSimpleDialog(message, StringUtility.OK);
                            }
                            else
                            {
                                string message = string.Format(StringUtility.MAIL_LUMP_RECEIVE_PARTIAL_SUCCESS, receivedCount);
                                if (0 < gachaCount)
                                {
                                    message += StringUtility.Mail.GachaContains;
                                }
                                DialogManager.Instance.ShowSimpleDialog(message, StringUtility.OK);
                            }
                        });

                    }, null,true);
    }

    /// <summary>
    /// Reused by every batch; StartLumpReceive clears it before refilling it, so leftovers from an
    /// aborted batch are dropped.
    /// </summary>
    private Stack<MailModel> lumpReceiveTempStack = new Stack<MailModel>();
    private void StartLumpReceive(Action<int, int> whenSuccess, Action<int, int> whenFailed)
    {
        lumpReceiveTempStack.Clear();
        // MenuManager fills the stack, and TryLumpReceive pops from it, so mails are processed in
        // reverse order of insertion.
        MenuManager.Instance.GetReceivableBonusMails(lumpReceiveTempStack);
        TryLumpReceive(lumpReceiveTempStack, 0, 0, whenSuccess, whenFailed);

    }

    /// <summary>
    /// Handles one mail per call and continues by calling itself from callbacks, carrying the
    /// running totals. The batch ends with whenSuccess when the stack is empty, with whenFailed
    /// when a retry is cancelled, or by returning to the title on drug limit errors.
    /// </summary>
    private void TryLumpReceive(Stack<MailModel> lumpMails, int totalReceivedCount, int totalGachaCount, Action<int, int> whenSuccess, Action<int, int> whenFailed)
    {
        // A null or empty stack gives a null mail, which ends the batch.
        MailModel mail = lumpMails == null || lumpMails.Count <= 0 ? null : lumpMails.Pop();
        if (mail == null)
        {
            // Closes the loading dialog left by the last request, then runs the battle ticket
            // tutorial check before reporting totals.
            DialogManager.Instance.Hide(() =>
            {
                MenuManager.Instance.CheckBattleTicketTutorial(() =>
                {
                    if (whenSuccess != null)
                    {
                        whenSuccess(totalReceivedCount, totalGachaCount);
                    }
                });
            });
            return;
        }

        // Gacha mails are skipped and only marked read; they add to the gacha count, not the
        // received count.
        if (mail.ContainsGacha)
        {
            // ガチャメールは一括では受け取れない
            SetMailRead(mail);
            TryLumpReceive(lumpMails, totalReceivedCount, totalGachaCount + 1, whenSuccess, whenFailed);
            return;
        }

        // Self-referencing closure so a retry dialog can resend the same mail's request with retry
        // true.
        Action<bool> attempt = null;
        attempt = retry =>
            {
                DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false, false);

                MenuManager.Instance.RequestBonusReceive(mail.mail.id, res =>
                {
                    // On success the mail is marked read and its promo dungeon and unit cut-ins
                    // are handled before the next mail, so the received count only rises after
                    // those complete.
                    SetMailRead(mail);
                    UserManager.Instance.AddPromoDungeon(res.pDungId);
                    GetPromoDungeon(res.pDungId, () =>
                    {
                        ShowNewUnit(res.units, () =>
                        {
                            TryLumpReceive(lumpMails, totalReceivedCount + 1, totalGachaCount, whenSuccess, whenFailed);
                        });
                    });
                },
                errorCode =>
                {
                    // These mail-state errors skip the mail without counting it and move on. The
                    // loading dialog stays up, because the next request or the final Hide closes
                    // it.
                    if (errorCode == WWW_ERROR_CODE.MailBonusNoInformation
                         || errorCode == WWW_ERROR_CODE.MailBonusAlreadyExpired
                         || errorCode == WWW_ERROR_CODE.MailBonusAlreadyExpiredDung
                         || errorCode == WWW_ERROR_CODE.MailBonusCantReceiveYet
                         || errorCode == WWW_ERROR_CODE.MailBonusAlreadyReceived
                         || errorCode == WWW_ERROR_CODE.MailBonusAlreadyReceivedDung)
                    {
                        WWWManager.Instance.Clear();
                        SetMailRead(mail);
                        TryLumpReceive(lumpMails, totalReceivedCount, totalGachaCount, whenSuccess, whenFailed);
                        return;
                    }
                    else if (errorCode == WWW_ERROR_CODE.StaminaDrugLimitOver
                                || errorCode == WWW_ERROR_CODE.ApDrugLimitOver)
                    {
                        // A drug limit error mid-batch shows a fatal error and returns to the
                        // title; neither callback runs.
                        DialogManager.Instance.Hide(() =>
                        {
                            WWWManager.Instance.Clear();
                            DialogManager.Instance.ShowSimpleDialog(StringUtility.ERROR_FATAL_ERROR, StringUtility.YES, () =>
                            {
                                SceneManager.Instance.GoToTitle();
                            });
                        });
                    }
                    else
                    {
                        // Other errors offer a retry of this same mail. Cancelling reports the
                        // totals reached so far through whenFailed and stops the batch.
                        DialogManager.Instance.Hide(() =>
                        {
                            DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode, () =>
                            {
                                attempt(true);
                            }, () =>
                            {
                                if (whenFailed != null)
                                {
                                    whenFailed(totalReceivedCount, totalGachaCount);
                                }
                            });
                        });
                    }
                }, retry);
            };

        attempt(false);
    }

    /// <summary>
    ///  指定したプロモーションダンジョンIDから追加クエストデータの取得
    /// </summary>
    /// <param name="_id">プロモダンジョン.</param>
    private void GetPromoDungeon(int _id, Action whenEnd)
    {
        // An id of 0, or a dungeon already present in master data, needs no fetch, so whenEnd runs
        // at once.
        if (_id == 0 || MasterManager.Instance.GetPromoDungeon(_id) != null)
        {
            if (whenEnd != null)
            {
                whenEnd();
            }
            return;
        }

        // A loading dialog is shown only when no other dialog is up, because the claim flows may
        // still have theirs open.
        if (!DialogManager.Instance.IsShowDialog)
        {
            DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false, false);
        }

        //追加クエスト取得
        MasterManager.Instance.GetPromoDungeonData(new int[] { _id }, (res, code) =>
        {
            DialogManager.Instance.Hide(() =>
            {
                if (res == WWW_RESULT.Successed)
                {
                    if (whenEnd != null)
                    {
                        whenEnd();
                    }
                }
                else
                {
                    // On failure the retry restarts the whole method, which re-checks master data
                    // first; this dialog has no cancel path, so whenEnd runs only after a
                    // successful fetch.
                    DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, code, () =>
                    {
                        GetPromoDungeon(_id, whenEnd);
                    });
                }
            });
        });
    }

    private void SetMailRead(MailModel mail)
    {
        // Returns early only for mails that are already read and carry no bonus; bonus mails
        // always go through, so their cell's unreceived flag is refreshed.
        if (mail.hasRead && !mail.HasBonus)
        {
            return;
        }

        var count = mScrollController.Count;
        for (int i = 0; i < count; i++)
        {
            GameObject obj = mScrollController.CellList[i];
            MailItemController tempCtrl = obj.GetComponent<MailItemController>();
            if (tempCtrl == null)
            {
                continue;
            }

            // Cells are matched by mail id rather than by controller, because callers such as the
            // batch only hold the model; only the first matching cell is updated.
            if (tempCtrl.GetModel().mail.id == mail.mail.id)
            {
                tempCtrl.IsNew = false;
                tempCtrl.IsNoReceive = !mail.HasReceived;
                break;
            }
        }

        // The flag and the save happen even when no cell matched, so the stored state changes
        // regardless of what is on screen.
        mail.hasRead = true;
        MenuManager.Instance.SaveMails(true);
    }

    private void TriggerLoginBonus(int x)
    {
        if (IsAnimation())
        {
            return;
        }

        // The same animation guard as the other buttons applies; the stamp preview opens with no
        // completion callback.
        OverlayManager.Instance.ShowLoginStampPreview(null);
    }

    #region Sorter

    /// <summary>
    /// Null entries sort last. Otherwise mails sort by createdAt descending, with ties broken by
    /// descending id, which puts the newest mail first.
    /// </summary>
    private int MailSorter(MailModel a, MailModel b)
    {
        if (a == null && b == null)
        {
            return 0;
        }
        else if (a == null)
        {
            return 1;
        }
        else if (b == null)
        {
            return -1;
        }
        else
        {
            // createdAt というのは日付じゃなくて UNIX TIME がいっとる
            // IDは降順
            long diff = long.Parse(b.mail.createdAt) - long.Parse(a.mail.createdAt);
            // For example, if a has createdAt 200 and b has 100, diff is -100, so a sorts before
            // b. If both have the same createdAt, a with id 5 and b with id 3 give 3 - 5 = -2, so
            // a comes first.
            if (diff == 0)
            {
                return b.mail.id - a.mail.id;
            }
            // The long difference is narrowed to int for the Comparison result; only its sign is
            // used by Sort.
            return (int)diff;
        }
    }
    #endregion
}
