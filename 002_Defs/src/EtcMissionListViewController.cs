/*
 * Shows the player's missions in three lists (achieved but unclaimed, in progress, and received)
 * at 20 entries per page, and claims rewards either one mission at a time or for every cell on the
 * page. Initialize fetches the mission data from the server on each show and then builds the page.
 * Most later rebuilds follow the same order: lock scrolling, hide the cells with the slide
 * animation, then call RefreshList in its callback, which rebuilds the cells, slides them in and
 * unlocks. The mode, page and page count live in fields shared by CreateList, the paging handlers
 * and the header buttons. Reward claims check local possession limits before any request, then
 * show the reward dialog and unit cut-ins and reload the list. Building the in-progress list also
 * records the next moment a time-limited mission starts or ends, and Update rebuilds the list when
 * server time reaches it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Ext;

// 任務リスト表示コントローラー
public class EtcMissionListViewController : UIViewController, IContentsHeaderView
{
    #region 定数

    private const string TAG = "EtcMissionListViewController";
    /// <summary>
    /// Entries per page. The first entry of page p is index p * 20, and the page count is the entry
    /// count divided by 20 rounded up. So 45 entries give 3 pages, and the last page (index 2)
    /// shows entries 40 to 44.
    /// </summary>
    private static readonly int PAGE_ITEM_MAX = 20;     // 1ページの最大表示数

    #endregion

    #region 変数

    // ヘッダービュー
    private ContentsHeaderViewController headerView;

    // 空表示ラベル
    [SerializeField]
    private GameObject noticeLabelObj;

    /// <summary>
    /// Text component of noticeLabelObj, cached in Awake; CreateList fills it with the mode's
    /// empty-list message when a page has no cells.
    /// </summary>
    private UIShadowTextController noticeLabel;

    // ユニット獲得CutInViewのPrefab
    [SerializeField]
    private GameObject unitGetCutInViewPrefab;

    /// <summary>
    /// Cut-in controller of the most recent instance made by CreateNewUnitInfo. ShowNewUnit calls
    /// SetUp on it right after creating the instance, so the two calls must stay paired.
    /// </summary>
    private UnitGetCutinViewController unitGetCutInView;

    // 一覧をスライドさせるためのアニメーションスクリプト
    private UISlideAnimController mSlideAnimController;

    // スクロール表示コントローラ
    private UIScrollViewController mScrollController;

    // 自分自身のアルファアニメーションスクリプト
    private AlphaAnimationController alphaAnimation;

    /// <summary>
    /// Unit detail popup opened from list items. While its isOpen is true, the header and paging
    /// handlers, Update and reward taps all return early; back input is handed to it entirely.
    /// </summary>
    private UnitDetailViewDelegate unitDetailView;

    // AssetBundle取得
    private AssetBundleHelper assetHelper;

    // 初期化されたか
    private bool isInitialized;

    // 任務データ保存
    private MissionUserResultModel missionUser;

    // 一覧を再度表示するかどうか
    private bool needUpdate;

    // 再表示を行う時刻
    private DateTime updateTime;

    // 注意文
    [SerializeField]
    private GameObject cautionObj;
    /// <summary>
    /// Text inside cautionObj. It is shown only in Receive mode, where it tells how many more
    /// missions can be received before the cap.
    /// </summary>
    private tk2dTextMesh caution;

    // アスペクト比補正調整コンポーネント
    private UIAspectFitController aspect;

    // 後ろのフレーム
    [SerializeField]
    private GameObject frameObj;
    /// <summary>
    /// Background frame sprite resized per mode; it stays null when frameObj is not assigned, and
    /// the resize is then skipped.
    /// </summary>
    private tk2dSlicedSprite frameSprite;

    // 選択ボタンのﾋﾞｭｰ
    [SerializeField]
    private GameObject selectView;
    /// <summary>
    /// Collider of the selection area, resized together with the frame per mode; null when
    /// selectView is not assigned.
    /// </summary>
    private BoxCollider selectCollider;

    // リスト用のビューObj
    [SerializeField]
    private GameObject listViewObj;
    /// <summary>
    /// Paging bar with previous/next buttons and page text. Init binds its onNext and onPrev to
    /// OnNext and OnPrev, and its button flags are set from HasPrev and HasNext.
    /// </summary>
    private MissionListViewController listView;

    // ページ番号
    private int currentPage;
    /// <summary>
    /// Number of pages in the list CreateList last built, 0 when the list is empty. currentPage is
    /// the 0-based page shown, and CreateList keeps it below maxPage.
    /// </summary>
    private int maxPage;

    /// <summary>
    /// Root of the paging bar, placed at the same position in every mode.
    /// </summary>
    [SerializeField]
    private GameObject pagingObj;

    /// <summary>
    /// Display modes. The numeric values of Achieve, Progres and Receive index the sprite name
    /// arrays in SetChangeButton and UpdateHeaderTitle and set the order NextMode cycles through.
    /// None (-1) must therefore be replaced by Init before those methods run.
    /// </summary>
    private enum eMODE
    {
        /// <summary>
        /// Value until Init picks a starting mode; eModeToStatus maps it to MissionStatus.None.
        /// </summary>
        None = -1,
        Achieve,
        Progres,
        Receive,

        /// <summary>
        /// Count of real modes; NextMode wraps to Achieve when it reaches this value.
        /// </summary>
        Max
    };

    // 現在の表示モード
    private eMODE eMode = eMODE.None;

    #endregion

    #region /戻るボタン

    /// <summary>
    /// 戻る処理
    /// </summary>
    public override bool BackMessage(bool goToTop = false)
    {
        // The list itself takes no action on back input; the result is whatever the unit detail
        // view reports.
        return unitDetailView.BackMessage();
    }

    /// <summary>
    /// Handles the header's change buttons: index 0 cycles to the next mode and any other index
    /// starts the bulk receive. Taps during this view's animation or the header's animation, or
    /// while the unit detail is open, are ignored without a sound.
    /// </summary>
    public void ChangeMessage(int index)
    {
        if (IsAnimation() || unitDetailView.isOpen ||
            headerView.IsAnimation)
        {
            return;
        }

        SoundManager.Instance.PlayOK();

        if (index == 0)
        {
            ChangeList();
        }
        else
        {
            // Only asks for confirmation; the claims start in RetrieveAllSub after Yes.
            RetrieveAll();
        }
    }

    /// <summary>
    /// Scrolls the list to its top, passing the page flag through; ignored during animation or
    /// while the unit detail is open. BottomMessage does the same toward the end.
    /// </summary>
    public void TopMessage(bool page)
    {
        if (IsAnimation() || unitDetailView.isOpen)
        {
            return;
        }
        mScrollController.Top(page, true);
    }

    public void BottomMessage(bool page)
    {
        if (IsAnimation() || unitDetailView.isOpen)
        {
            return;
        }
        mScrollController.Bottom(page, true);
    }

    #endregion

    #region / Monobehaviour

    /// <summary>
    /// 初期化
    /// </summary>
    protected override void Awake()
    {
        // 基底を呼ぶ
        base.Awake();

        mSlideAnimController = GetComponent<UISlideAnimController>();
        mScrollController = GetComponentInChildren<UIScrollViewController>();

        noticeLabel = noticeLabelObj.GetComponent<UIShadowTextController>();

        alphaAnimation = GetComponent<AlphaAnimationController>();

        // The unit detail delegate is built on this transform; Update and every input handler read
        // its isOpen flag.
        unitDetailView = new UnitDetailViewDelegate(gameObject.transform);

        aspect = GetComponent<UIAspectFitController>();

        // frameObj, selectView and cautionObj are optional. When they are unassigned, their cached
        // components stay null and the per-mode layout code skips them.
        if (frameObj != null)
        {
            frameSprite = frameObj.GetComponent<tk2dSlicedSprite>();
        }
        if (selectView != null)
        {
            selectCollider = selectView.GetComponent<BoxCollider>();
        }

        if (cautionObj != null)
        {
            caution = cautionObj.GetComponentInChildren<tk2dTextMesh>();
            // The caution stays hidden until Receive mode is shown.
            UnityUtility.Deactive(cautionObj);
        }

        // listViewObj is read without a null check, so it must be assigned in the scene; Init
        // still checks the resulting component.
        listView = listViewObj.GetComponent<MissionListViewController>();
    }

    /// <summary>
    /// 表示開始
    /// </summary>
    /// <param name="arg">Argument.</param>
    protected override void Initialize(int arg, bool animated)
    {
        // 基本クラスを呼ぶ
        base.Initialize(arg, animated);

        // 初回だけ初期化
        if (isInitialized == false)
        {
            // Init runs only on the first show. It creates the header, the asset helper and the
            // paging hooks, and picks the starting mode. It must come before SetChangeButton and
            // UpdateHeaderTitle, which index arrays by eMode.
            Init();
            isInitialized = true;
        }

        if (cautionObj != null)
        {
            // Hidden on every show because the caution belongs to Receive mode only, and the mode
            // kept from an earlier visit may differ.
            UnityUtility.Deactive(cautionObj);
        }

        // モードの初期値を決める
        SetChangeButton();

        UpdateHeaderTitle();
        headerView.Show(true);
        // Scrolling stays locked through the request and the slide-in; it is released only in the
        // innermost callback below, after the mission tutorial check.
        mScrollController.OnLock();

        // 見た目を出す
        alphaAnimation.StartAppear(null);

        // 通信して受け取る
        RequestMissionUser(
            (res) =>
            {
                // 任務データを保存
                this.missionUser = res;
				// 任務オブジェクトを作成
				this.CreateList(this.eMode, 0);
				// 表示ボタンの更新
				this.UpdateListViewButton();
				// 見た目を動かす
				this.mSlideAnimController.Show(0, true, () =>
				{
					// The page is built and the paging buttons set before the slide-in. After the
					// slide-in finishes, the mission tutorial check runs, and only then is
					// scrolling unlocked and the show animation finished.
					MenuManager.Instance.CheckMissionTutorial(() =>
					{
						// CreateList has already read HasConfirmed for each achieved item before
						// this update runs, so the new marks on this page are decided first.
						MenuManager.Instance.UpdateConfirmedMissions();
						MenuManager.Instance.RenewalMissionCount();
						this.mScrollController.OffLock();
						this.FinishShowAnimation();
					});
				});
			},
            (errorCode) =>
            {
                // Reached when the retry dialog is cancelled: the show animation is closed out and
                // this view is popped from navigation.
                FinishShowAnimation();
                navigation.PopViewController(true);
            }
        );

		// Each visit starts on the first page; CreateList in the success callback is also passed
		// page 0.
		currentPage = 0;
	}

    /// <summary>
    /// 終了演出の開始
    /// </summary>
    /// <param name="animated">If set to <c>true</c> animated.</param>
    protected override void Finish(bool animated)
    {
        // 基本クラスを呼ぶ
        base.Finish(animated);

        // headerView is null if Init never ran.
        if(headerView != null)
        {
            headerView.Hide(animated);
        }

        // 見た目を消す
        alphaAnimation.StartDisappear(null);

        // The unit detail is closed together with the list.
        unitDetailView.Close();

        mScrollController.OnLock();
        // Cells slide out from the current top index; hidedCallBack then unlocks scrolling and
        // finishes the hide animation.
        mSlideAnimController.Hide(mScrollController.GetShowTopIndex(), animated, hidedCallBack);
    }

    /// <summary>
    /// 更新
    /// </summary>
    protected override void Update()
    {
        base.Update();

        // 動いて無ければ動かさない
        if (IsAnimation() ||
            unitDetailView.isOpen ||
            mSlideAnimController.Playing ||
            needUpdate == false)
        {
            // Nothing happens while animating, while the unit detail is open, while cells are
            // sliding, or when no update time is pending.
            return;
        }

        // 再更新時刻になったか
        if (updateTime <= WWWManager.Instance.Now)
        {
            // The flag is cleared before the rebuild so following frames do not start another
            // hide. Only building the in-progress list sets it again, so a time recorded there
            // still triggers one rebuild even if another mode is showing by then. Example: one
            // mission starts in 5 minutes and another ends in 30; the first rebuild comes at 5
            // minutes and records the 30-minute end for the next.
            needUpdate = false;
            // The timed rebuild always returns to the first page.
            currentPage = 0;

            mSlideAnimController.Hide(mScrollController.GetShowTopIndex(), true, () =>
            {
                RefreshList();
            });
        }
    }

    #endregion

    #region / 初期化

    /// <summary>
    /// 初期化
    /// </summary>
    void Init()
    {
        // ヘッダー作成
        CreateHeader();

        // ラベルを消去
        noticeLabelObj.SetActive(false);

        // Helper on this object that ShowNewUnit uses to load unit asset bundles before cut-ins.
        assetHelper = AssetBundleHelper.Create(gameObject);

        // list用Viewの初期化
        if (listView != null)
        {
            // The paging bar's next and previous buttons call back into this controller.
            listView.onNext = OnNext;
            listView.onPrev = OnPrev;
        }

        //モードの初期値を決める
        eMode = eMODE.Achieve;
        // Starts on Achieve when there are achieved missions not yet received, and on Progres
        // otherwise; a count of 0 opens the in-progress list.
        int AchievedMissionCount = UserManager.Instance.AchievedMissionWithoutReceivedCount;
        if (AchievedMissionCount == 0)
        {
            eMode = eMODE.Progres;
        }
    }

    /// <summary>
    /// Hideアニメーション完了時に呼ばれるコールバック
    /// </summary>
    void hidedCallBack()
    {
        // Scrolling locked by Finish is released when the slide-out completes.
        mScrollController.OffLock();
        FinishHideAnimation();
    }

    #endregion

    #region / 情報表示

    /// <summary>
    /// ヘッダー作成
    /// </summary>
    void CreateHeader()
    {
        // Creates the shared header under this object at its local origin, hands it this
        // controller through SetUp, and applies the content header camera offsets.
        GameObject headerObj = MenuFactory.Instance.CreateHeaderView();
        headerObj.transform.parent = gameObject.transform;
        headerObj.transform.localPosition = Vector3.zero;
        headerView = headerObj.GetComponent<ContentsHeaderViewController>();
        
        headerView.SetUp(this
            ,ContentsHeaderViewController.ChangeType.Static
            , ContentsHeaderViewController.ChangeType.Static);

        headerView.SetOffset(
            Defs.Menu.ContentsHeaderCameraOffsetX
            , Defs.Menu.ContentsHeaderCameraOffsetY);

    }

    /// <summary>
    /// 一覧作成
    /// </summary>
    private void AddList(MissionMasterModel model, string achievedAt, GameUtility.MissionStatus status)
    {
        // A null master is skipped without a cell, so a page can show fewer cells than the entries
        // CreateList counted for it.
        if (model == null)
        {
            return;
        }

        // Each item gets its own object from the menu factory. Only Achieved entries can be
        // flagged new, and only when MenuManager has not recorded the mission id as confirmed.
        GameObject itemObj = MenuFactory.Instance.CreateMissionListItem();
        var item = itemObj.GetComponent<MissionListItemController>();

        // 新規フラグ
        bool newFlg = false;

        // 達成済み一覧である
        if (status == GameUtility.MissionStatus.Achieved)
        {
            // 確認済みリストに含まれていないなら
            newFlg = !MenuManager.Instance.HasConfirmed(model.id);
        }

        // The item receives the in-progress data, the achieved time, a flag that is true for every
        // status except Achieved, the list camera, and OpenUnitDetail and RecievedCellMessage as
        // its tap callbacks.
        item.Setup(model, status, newFlg, missionUser.inProgress, achievedAt, status != GameUtility.MissionStatus.Achieved, mScrollController.ListCamera, OpenUnitDetail, RecievedCellMessage);
        itemObj.transform.parent = gameObject.transform;

        // The cell is registered with the scroll controller in the order AddList is called;
        // RetrieveAllSub later walks CellArray in that order.
        var cell = itemObj.GetComponent<UIScrollCellController>();
        mScrollController.AddCell(cell);
    }

    /// <summary>
    /// Pairs a mission master with the achieved timestamp string from the user data. In-progress
    /// entries use the one-argument constructor, so their achievedAt stays null.
    /// </summary>
    private class MissionMasterAndDateTime
    {
        public MissionMasterModel master;
        public string achievedAt;

        public MissionMasterAndDateTime(MissionMasterModel master_)
        {
            this.master = master_;
        }

        public MissionMasterAndDateTime(MissionMasterModel master_, string achievedAt_)
        {
            this.master = master_;
            this.achievedAt = achievedAt_;
        }
    }
    /// <summary>
    /// 一覧作成
    /// </summary>
    /// <param name="eMode">表示モード</param>
    /// <param name="sPage">ページ番号</param>
    void CreateList(eMODE eMode, int sPage = 0)
    {
        // 開始ページ番号を計算
        int sPageNo = (sPage * PAGE_ITEM_MAX);

        // Index of the last entry in sortedMasters, count - 1 once a list is read; the cell loop
        // below stops at it.
        int endPageNo = 0;

        // 表示する任務数
        int dispNum = 0;
        //全体数
        int allCount = 0;

        // Filled in display order by the mode branch; indexes into it are entry numbers, not
        // positions on the page.
        List<MissionMasterAndDateTime> sortedMasters = new List<MissionMasterAndDateTime>();

        // 子オブジェクトの削除
        mScrollController.Initialize(true);

        // Each branch fills sortedMasters, sets allCount to the number of entries kept, and sets
        // endPageNo to the last index.
        switch (eMode)
        {
        case eMODE.Achieve:
            {
                // Achieved missions keep their achieved time so it can be shown on the item and
                // sent with the receive request.
                var list = MissionHelper.GetSortedMissionAchieved();
                if (list != null)
                {
                    int count = list.Count;
                    for (int missionIndex=0; missionIndex<list.Count; missionIndex++)
                    {
                        var mission = list[missionIndex];
                        sortedMasters.Add(new MissionMasterAndDateTime(
                            MasterManager.Instance.GetMission(mission.id),
                            mission.achieved));
                    }
                    allCount = count;
                    endPageNo = count - 1;
                }
            }
            break;
        case eMODE.Progres:
            {
                // Read once so every mission is compared against the same instant.
                var now = WWWManager.Instance.Now;

                // 更新時刻につかう変数初期化
                this.needUpdate = false;

                // The in-progress list is filtered by time below, and the next moment it changes
                // is stored in updateTime and needUpdate.
                var list = MissionHelper.GetSortedMissionProgress(UserManager.Instance.MissionInProgress, false);
                if (list != null)
                {
                    int count = 0;
                    for (int missionIndex = 0; missionIndex < list.Count; missionIndex++)
                    {
                        // Only time-limited missions with a begin time are filtered. Before its
                        // begin time a mission is hidden and the begin time becomes a candidate.
                        // After its end time it is hidden unless endless. While it runs, its end
                        // time becomes a candidate. Example: A begins in 10 minutes and B ends in
                        // 3, so A is hidden, B is shown and updateTime becomes now plus 3 minutes.
                        MissionMasterModel mission = list[missionIndex];

                        // 更新時刻計算
                        if (GameUtility.IsTimeLimitedMission(mission) && !string.IsNullOrEmpty(mission.beginAt))
                        {
                            // 開始時刻より前だったら
                            if (now < mission.BeginAt)
                            {
                                // 更新予定時刻がなければ
                                if (!this.needUpdate)
                                {
                                    // 更新時刻設定
                                    this.updateTime = mission.BeginAt;
                                    // The first candidate sets the time and marks an update
                                    // pending.
                                    this.needUpdate = true;
                                }
                                else
                                {
                                    // 新しいほうの時間を設定
                                    if (mission.BeginAt < this.updateTime)
                                    {
                                        // Later candidates can only move the time earlier, so
                                        // updateTime ends up as the earliest change.
                                        this.updateTime = mission.BeginAt;
                                    }
                                }

                                // 次へ
                                continue;
                            }
                            // 開始時刻以降だが
                            else
                            {
                                // エンドレスだったら
                                if (mission.IsEndless)
                                {
                                    // 時間計算しない
                                }
                                // 終了時刻より後だったら
                                else if (mission.EndAt <= now)
                                {
                                    // 表示しない
                                    continue;
                                }
                                else
                                {
                                    // 更新予定時刻がなければ
                                    if (!this.needUpdate)
                                    {
                                        // 更新時刻設定
                                        this.updateTime = mission.EndAt;
                                        this.needUpdate = true;
                                    }
                                    else
                                    {
                                        // 新しいほうの時間を設定
                                        if (mission.EndAt < this.updateTime)
                                        {
                                            // The same earliest-time rule applies to end times.
                                            this.updateTime = mission.EndAt;
                                        }
                                    }
                                }
                            }
                        }

                        // Only missions that pass the filter are counted, so page numbers follow
                        // the visible entries.
                        sortedMasters.Add(new MissionMasterAndDateTime(mission));
                        count++;
                    }

                    allCount = count;
                    endPageNo = count - 1;
                }
            }
            break;
        case eMODE.Receive:
            {
                var list = MissionHelper.GetSortedMissionReceived(UserManager.Instance.ReceivedMission);
                if (list != null)
                {
                    int count = 0;
                    for (int missionIndex = 0; missionIndex < list.Count; missionIndex++)
                    {
                        var mission = list[missionIndex];
                        sortedMasters.Add(new MissionMasterAndDateTime(
                            MasterManager.Instance.GetMission(mission.id),
                            mission.achieved));
                        count++;
                        // Received entries are capped at MISSION_NUM_MAX; the caution text in
                        // ChangeListHideCallBack counts with the same cap.
                        if (count >= GameUtility.MISSION_NUM_MAX)
                        {
                            break;
                        }
                    }

                    allCount = count;
                    endPageNo = count - 1;
                }
            }
            break;
        default:
            break;
        }

        // 最大ページ数を計算
        maxPage = allCount / PAGE_ITEM_MAX;

        // 最後のページに余りがあったら
        if ((allCount % PAGE_ITEM_MAX) > 0)
        {
            // ページを足す
            maxPage++;
        }

        // 表示数以上のページ番号だったら
        if (currentPage >= maxPage)
        {
            // ページが先頭以外なら
            if (currentPage > 0)
            {
                // 最終ページにする
                currentPage = maxPage - 1;
            }

            // When the current page is past the end, for instance after a claim shrinks the list,
            // the start moves to the last page and overrides the sPage argument. Example: 41
            // entries give 3 pages; on page index 2, one claim leaves 40 entries and 2 pages, so
            // the page becomes 1 and the start index 20. With 0 pages the page stays 0.
            sPage = currentPage;
            sPageNo = sPage * PAGE_ITEM_MAX;
        }

        // 最大ページよりも大きければ
        if (sPage > maxPage)
        {
            // 最大ページに修正
            sPage = maxPage;
            sPageNo = sPage * PAGE_ITEM_MAX;
        }

		// セル作成、最大数まで作成したら終了
		GameUtility.MissionStatus status = this.eModeToStatus(eMode);
		// Cells are created from the page's first index up to the last entry, stopping after 20.
		// Example: 45 entries on page index 2 give i = 40 to 44, five cells.
		for (int i = sPageNo; i <= endPageNo; i++)
		{
            var info = sortedMasters[i];

			this.AddList(info.master, info.achievedAt, status);

			dispNum++;
			if (dispNum >= PAGE_ITEM_MAX)
			{
				break;
			}
		}

		// ページテキストを更新
		this.UpdatePageText();

       
        // The slide animation takes the new cells and hides them at once without animation, so the
        // caller's Show slides them in from hidden.
        mSlideAnimController.SetCell(mScrollController.CellArray);
        mSlideAnimController.Hide(mScrollController.GetShowTopIndex(), false, null);

        // セルが0だったら
        if (0 == mScrollController.CellArray.Count)
        {
            // 空表示ラベルを出す
            noticeLabelObj.SetActive(true);

            // 文言を取得
            noticeLabel.Text = this.GetMissionListEmptyStr(eMode);

            // In Achieve mode the second header button, which starts the bulk receive, is disabled
            // for an empty list and enabled otherwise. Other modes leave it alone because
            // SetChangeButton hides it.
            if (eMode == eMODE.Achieve)
            {
                headerView.SetChange2ButtonDisable(true);
            }
        }
        else if (eMode == eMODE.Achieve)
        {
            headerView.SetChange2ButtonDisable(false);
        }
    }

    #endregion

    /// <summary>
    /// Tap handler for an item's receive action. Local limits for the reward type are checked
    /// first, and a dialog replaces the request when one would be exceeded; reward types not listed
    /// here go straight to the request.
    /// </summary>
    void RecievedCellMessage(GameObject obj)
    {
        if (IsAnimation() || unitDetailView.isOpen || mSlideAnimController.Playing)
        {
            return;
        }
        var item = obj.GetComponent<MissionListItemController>();
        var model = item.MasterModel;

        if (model.ReType == GameUtility.RewardType.Monster)
        {
            var currentUnitNum = UserManager.Instance.User.UnitCount;
            var rewardNum = model.reCnt;
            // The box must have room for the whole reward. Example: MonMax 100, a reward of 3 and
            // 98 units give 97 < 98, and the dialog reports 1 unit over.
            var remainedUnitNum = UserManager.Instance.User.MonMax - rewardNum;
            if (remainedUnitNum < currentUnitNum)
            {
                DialogManager.Instance.ShowUnitBoxLimitDialog(currentUnitNum - remainedUnitNum, UnitBoxLimitType.Mission);
                return;
            }
        }
        else if (model.ReType == GameUtility.RewardType.BoxExpander)
        {
            if (!UserManager.Instance.IsMonBoxExpandable)
            {
                DialogManager.Instance.ShowSimpleDialog(StringUtility.ERROR_MONSTER_BOX_LIMIT, StringUtility.YES);
                return;
            }
        }
        else if (model.ReType == GameUtility.RewardType.StaDrug)
        {
            // Refused only when the total would exceed the maximum; reaching it exactly is
            // allowed. The AP drug and coin checks below use the same rule.
            if (GameUtility.STA_DRUG_NUM_MAX < UserManager.Instance.User.StaDrug + model.reCnt)
            {
                DialogManager.Instance.ShowSimpleDialog(StringUtility.ERROR_DRUG_LIMIT, StringUtility.YES);
                return;
            }
        }
        else if (model.ReType == GameUtility.RewardType.ApDrug)
        {
            if (GameUtility.AP_DRUG_NUM_MAX < UserManager.Instance.User.ApDrug + model.reCnt)
            {
                DialogManager.Instance.ShowSimpleDialog(StringUtility.ERROR_DRUG_LIMIT, StringUtility.YES);
                return;
            }
        }
        else if (model.ReType == GameUtility.RewardType.Coin)
        {
            if (GameUtility.COIN_COUNT_LIMIT < UserManager.Instance.User.Coin + model.reCnt)
            {
                DialogManager.Instance.ShowSimpleDialog(StringUtility.ERROR_COIN_LIMIT, StringUtility.YES);
                return;
            }
        }

        // Values are copied out before the closure so every retry sends the same mission, achieved
        // time and daily flag.
        int missionID = model.id;
        var achievedAt = item.AchievedAt;
        bool isContinuous = model.IsDaily;

        // Declared as null first so the lambda can call itself from the retry dialog; the flag is
        // false on the first try and true on retries.
        Action<bool> attempt = null;
        attempt = (retry) =>
        {
            // 通信開始

            DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING);

            MenuManager.Instance.RequestReceiveMissionReward(missionID, achievedAt, isContinuous,
                (res) =>
                {
                    // On success the loading dialog closes and the reward dialog shows. After the
                    // player confirms, cut-ins for new units play, the battle ticket tutorial
                    // check runs, and UpdateList reloads the page.
                    DialogManager.Instance.Hide(() =>
                    {
                        DialogManager.Instance.ShowRewardDialog(
                            model.ReType,
                            model.reId,
                            null,
                            model.reCnt,
                            model.reOpt2,
                            model.reBadges,
                           StringUtility.MISSION_REWARD_RECEIVE_TITLE,
                           StringUtility.MISSION_REWARD_RECEIVE_EXPLAIN,
                           StringUtility.YES,
                            // はい,OKを押した
                            ()=>
                            {
								// 表示
								ShowNewUnit(res.unit, () =>
								{
									MenuManager.Instance.CheckBattleTicketTutorial(UpdateList);
								});
							},
                            true);
                    });
                }
                ,
                (errorCode) =>
                {
                    DialogManager.Instance.Hide(() =>
                    {
                        // Already received, not found and not achieved are treated as fatal: the
                        // request state is cleared and the player is sent to the title after the
                        // dialog.
                        if (errorCode == WWW_ERROR_CODE.MissionAlreadyReceived)
                        {
                            WWWManager.Instance.Clear();
                            DialogManager.Instance.ShowSimpleDialog(StringUtility.ERROR_FATAL_ERROR, StringUtility.YES, () =>
                            {
                                SceneManager.Instance.GoToTitle();
                            });
                        }
                        else if (errorCode == WWW_ERROR_CODE.MissionNotFound)
                        {
                            WWWManager.Instance.Clear();
                            DialogManager.Instance.ShowSimpleDialog(StringUtility.ERROR_FATAL_ERROR, StringUtility.YES, () =>
                            {
                                SceneManager.Instance.GoToTitle();
                            });
                        }
                        else if (errorCode == WWW_ERROR_CODE.MissionNotAchieved)
                        {
                            WWWManager.Instance.Clear();
                            DialogManager.Instance.ShowSimpleDialog(StringUtility.ERROR_FATAL_ERROR, StringUtility.YES, () =>
                            {
                                SceneManager.Instance.GoToTitle();
                            });
                        }
                        else if (errorCode == WWW_ERROR_CODE.StaminaDrugLimitOver || errorCode == WWW_ERROR_CODE.ApDrugLimitOver)
                        {
                            // Drug limit errors only show a message; the list is not reloaded.
                            WWWManager.Instance.Clear();
                            DialogManager.Instance.ShowSimpleDialog(StringUtility.ERROR_DRUG_LIMIT, StringUtility.OK);
                        }
                        else if (errorCode == WWW_ERROR_CODE.MissionAlreadyReceivedDung)
                        {
                            // For dungeon rewards already received or expired, the message shows
                            // and the list reloads after OK; the already-received message names
                            // the dungeon from reId.
                            WWWManager.Instance.Clear();

                            int dungeonId = model.reId;
                            string dungeonName = MenuUtility.GetDungeonName(dungeonId, StringUtility.Menu.DefaultDungeonName);
                            string message = string.Format(StringUtility.Menu.Etc.Mission.DungeonAlreadyReceived, dungeonName);

                            DialogManager.Instance.ShowSimpleDialog(message, StringUtility.OK, UpdateList);
                        }
                        else if (errorCode == WWW_ERROR_CODE.MissionAlreadyExpiredDung)
                        {
                            WWWManager.Instance.Clear();

                            DialogManager.Instance.ShowSimpleDialog(StringUtility.Menu.Etc.Mission.DungeonAlreadyExpired, StringUtility.OK, UpdateList);
                        }
                        else
                        {
                            // Any other error offers a retry that repeats the request with the
                            // retry flag; cancel passes null, so nothing more happens.
                            DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode, () =>
                            {
                                attempt(true);
                            }, null);
                        }
                    });
                }
                ,
                retry);
        };

        // Monster rewards ask for confirmation before the first request; other rewards are
        // requested right away.
        if (model.ReType == GameUtility.RewardType.Monster)
        {
            DialogManager.Instance.ShowYesNoDialog(StringUtility.MISSION_NAME, StringUtility.SLATE_RECEIVE_CONFIRM_EXPLAIN, StringUtility.YES, StringUtility.NO, () => { attempt(false); });
        }
        else
        {
            attempt(false);
        }
    }

    /// <summary>
    /// ユニットの詳細を開く
    /// </summary>
    /// <param name="model">Model.</param>
    void OpenUnitDetail(UnitModel model)
    {
        // Opens the detail popup at max level for a unit shown on an item.
        unitDetailView.OpenWithMaxLv(model, null);
    }

    #region / 更新

    /// <summary>
    /// 表示オブジェクト作成
    /// </summary>
    /// <returns>The cut-in view.</returns>
    GameObject CreateNewUnitInfo()
    {
        // Each call instantiates a new cut-in view and repoints unitGetCutInView at it.
        var obj = Instantiate(unitGetCutInViewPrefab) as GameObject;
        unitGetCutInView = obj.GetComponent<UnitGetCutinViewController>();

        return obj;
    }

    /// <summary>
    /// ユニット取得の演出表示
    /// </summary>
    /// <param name="_units">Units.</param>
    /// <param name="whenEnd">Callback.</param>
    void ShowNewUnit(AddUnitModel[] _units, Action whenEnd)
    {
        // With no units the callback runs at once and no bundle is loaded.
        if (_units == null || _units.Length == 0)
        {
            ActionUtility.SafeInvoke(whenEnd);
            return;
        }

        // Master ids of all reward units are loaded together before any cut-in.
        List<int> ids = new List<int>();
        for (int index = 0; index < _units.Length; index++)
        {
            AddUnitModel res = _units[index];
            ids.Add(res.mid);
        }

        // Index of the unit being processed, shared by the recursive attempt steps.
        int cnt = 0;

        Action<Action> attempt = null;
        // Handles one unit per call and recurses. New units, and units with a badge while
        // IsExtTutorialClear(1050) is false, get an overlay cut-in whose close callback advances;
        // null and other units advance directly. Example: [new, known, badged] before that
        // tutorial gives two cut-ins, then _end.
        attempt = (_end) =>
        {
            // 終了。
            if (cnt == _units.Length)
            {
                ActionUtility.SafeInvoke(_end);
                return;
            }

            AddUnitModel unit = _units[cnt];

            // 現在取得リストに取得したユニットがあるかチェック
            if (unit != null)
            {
                if (unit.IsNew)
                {
                    OverlayManager.Instance.ShowOverlay(
                        (start) =>
                        {
                            var obj = CreateNewUnitInfo();
                            unitGetCutInView.SetUp(unit.muid, false, false, false, false, false);
                            start(obj);
                        },
                        () =>
                        {
                            cnt++;
                            attempt(_end);
                        });

                    return;
                }
                else if(unit.HasBadge && !TutorialManager.Instance.IsExtTutorialClear(1050))
                {
                    OverlayManager.Instance.ShowOverlay(
                        (start) =>
                        {
                            var obj = CreateNewUnitInfo();
                            unitGetCutInView.SetUp(unit.muid, false, false, false, false, false);
                            start(obj);
                        },
                        () =>
                        {
                            cnt++;
                            attempt(_end);
                        });

                    return;
                }
            }

            cnt++;
            attempt(_end);
        };

        // The loading dialog is reused when one is already showing, as during the receive
        // requests.
        if (!DialogManager.Instance.IsShowDialog)
        {
            DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING);
        }

        // Cut-ins start only after the bundles load and the dialog hides; a failed load skips them
        // and goes straight to whenEnd.
        this.assetHelper.LoadUnitAssetBundleComplite(ids, (res, code) =>
        {
            DialogManager.Instance.Hide(() =>
            {
                if (res == WWW_RESULT.SUCCEEDED)
                {
                    attempt(() =>
                    {
                        ActionUtility.SafeInvoke(whenEnd);
                    });
                }
                else
                {
                    ActionUtility.SafeInvoke(whenEnd);
                }
            });
        });
    }

    /// <summary>
    /// ヘッダーのボタンを更新する
    /// </summary>
    void SetChangeButton()
    {
        // The button sprite is chosen with eMode as an index. The second change button, used for
        // bulk receive, is shown only in Achieve mode.
        string[] SpriteName1 = {
            "mei_button03",
            "mei_button02",
            "mei_button04"
        };
        headerView.SetChangeButtonSprite(SpriteName1[(int)eMode]);
        if(eMode == eMODE.Achieve)
        {
            headerView.SetChange2ButtonActive(true);
            headerView.SetChange2ButtonSprite("meo_uketori");
        }
        else
        {
            headerView.SetChange2ButtonActive(false);
        }
    }

    /// <summary>
    /// 表示モードを切り替える
    /// </summary>
    void ChangeList()
    {
        //次のモードに変更
        NextMode();
        // A new mode always starts on its first page.
        currentPage = 0;

        //一覧スクロールを止める
        mScrollController.Stop();

        // ヘッダー隠すアニメーション
        if (headerView != null)
        {
            // The rest of the switch (layout, rebuild and header reveal) runs in
            // ChangeListHideCallBack once the header has hidden; without a header it does not run.
            headerView.Hide(true, ChangeListHideCallBack);
        }

        // ラベルを消す
        noticeLabelObj.SetActive(false);

        mScrollController.OnLock();
        // Cells slide out at the same time as the header. Scrolling stays locked until RefreshList
        // unlocks it after the new cells slide in.
        mSlideAnimController.Hide(mScrollController.GetShowTopIndex(), true, null);
    }

    /// <summary>
    /// 表示モード切り替え処理用のCallback
    /// </summary>
    void ChangeListHideCallBack()
    {
        // Lays out the frame, selection area, paging bar and list camera for the new mode. Achieve
        // and Progres share one layout. Receive moves the frame and selection area up 14, shortens
        // them, and narrows the camera rect height from 590 to 556.
        switch (eMode)
        {
        // 達成済み一覧
        case eMODE.Achieve:
            //一覧ウィンドウ変更
            if (selectCollider != null)
            {
                selectView.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
                    selectCollider.size = new Vector3(436.0f, 588.0f, 1.0f);
            }

            //一覧背景ウィンドウ変更
            if (frameSprite != null)
            {
                frameObj.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f); ;
                frameSprite.dimensions = new Vector2(460.0f, 608.0f);
            }

            // ページング表示も調整
            if (pagingObj != null)
            {
                pagingObj.transform.localPosition = new Vector3(0.0f, -331.0f, 0.0f);
            }

            if(cautionObj != null)
            {
                UnityUtility.Deactive(cautionObj);
            }


			//通知ウィンドウ範囲変更
			mScrollController.SetListCameraRect(440.0f, 590.0f
					, -50.0f, -35.0f, () =>
					{
						// Aspect fitting is reset after the camera rect is applied, when the
						// component exists.
						if (aspect == null)
						{
							return;
						}
						aspect.Reset();
					});
			break;

            //進行中一覧
        case eMODE.Progres:
            //一覧ウィンドウ変更
            if (selectCollider != null)
            {
                selectView.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f); ;
                selectCollider.size = new Vector3(436.0f, 588.0f, 1.0f);
            }

            //一覧背景ウィンドウ変更
            if (frameSprite != null)
            {
                frameObj.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f); ;
                frameSprite.dimensions = new Vector2(460.0f, 608.0f);
            }


            // ページング表示も調整
            if (pagingObj != null)
            {
                pagingObj.transform.localPosition = new Vector3(0.0f, -331.0f, 0.0f);
            }

            if (cautionObj != null)
            {
                UnityUtility.Deactive(cautionObj);
            }

            //通知ウィンドウ範囲変更
            mScrollController.SetListCameraRect(440.0f, 590.0f
                , -50.0f, -35.0f, () =>
                {
                    if (aspect == null)
                    {
                        return;
                    }
                    aspect.Reset();
                });
            break;

        case eMODE.Receive:
            //一覧ウィンドウ変更
            if (selectCollider != null)
            {
                selectView.transform.localPosition = new Vector3(0.0f, 14.0f, 0.0f); ;
                selectCollider.size = new Vector3(436.0f, 554.0f, 1.0f);
            }

            //一覧背景ウィンドウ変更
            if (frameSprite != null)
            {
                frameObj.transform.localPosition = new Vector3(0.0f, 14.0f, 0.0f); ;
                frameSprite.dimensions = new Vector2(460.0f, 575.0f);
            }
            
            // ページング表示も調整
            if (pagingObj != null)
            {
                pagingObj.transform.localPosition = new Vector3(0.0f, -331.0f, 0.0f);
            }

            //通知ウィンドウ範囲変更
            mScrollController.SetListCameraRect(440.0f, 556.0f
                , -50.0f, -20.0f, () =>
                {
                    if (aspect == null)
                    {
                        return;
                    }
                    aspect.Reset();
                });
            break;

        default:
            break;
        }

        // Header buttons are updated after the layout, using the new mode.
        SetChangeButton();

        // ヘッダーを表示
        headerView.Hide(false);

        // Rebuilds for the new mode. After the cells slide in, Receive mode shows the caution text
        // and the header is revealed.
        RefreshList(() =>
        {
            // 受け取りモード時だけ注意文を出す
            if (eMode == eMODE.Receive && cautionObj != null)
            {
                UnityUtility.Active(cautionObj);

                // Counts received missions up to the same cap CreateList uses. Example: with a cap
                // of 100 and 37 received, the caution shows 63 remaining; at 100 or more it shows
                // the count in the max format.
                int receivedMissionCount = 0;
                var list = MissionHelper.GetSortedMissionReceived(UserManager.Instance.ReceivedMission);
                if (list != null)
                {
                    for (int missionIndex = 0; missionIndex < list.Count; missionIndex++)
                    {
                        receivedMissionCount++;

                        // 最大数まで
                        if (receivedMissionCount >= GameUtility.MISSION_NUM_MAX)
                        {
                            break;
                        }
                    }
                }

                // 上限値以上ならMAX表記
                if(receivedMissionCount >= GameUtility.MISSION_NUM_MAX)
                {
                    caution.text = string.Format(StringUtility.MISSION_COUNT_CAUTION_FORMAT_MAX, UnityUtility.NumString(receivedMissionCount) );
                }
                else
                {
                    caution.text = string.Format(StringUtility.MISSION_COUNT_CAUTION_FORMAT, UnityUtility.NumString(GameUtility.MISSION_NUM_MAX - receivedMissionCount));
                }

                // Commit applies the new text to the tk2d text mesh.
                caution.Commit();
            }

            headerView.Show(true);
        });
    }

    private void ChangeListShowCallBack()
    {
        mScrollController.OffLock();
    }

    /// <summary>
    /// リスト更新を行う
    /// </summary>
    private void RefreshList(System.Action whenEnd = null)
    {
        // ヘッダー更新
        UpdateHeaderTitle();

        // 一覧作成
        CreateList(eMode, currentPage);

        // 一覧スライドさせるアニメーション開始
        mSlideAnimController.Show(0, true, () =>
        {
            // whenEnd runs before scrolling unlocks.
            ActionUtility.SafeInvoke(whenEnd);
            mScrollController.OffLock();
        });

        // Paging buttons are set as soon as CreateList has settled currentPage and maxPage,
        // without waiting for the slide-in.
        UpdateListViewButton();
    }

    /// <summary>
    /// 取得する
    /// </summary>
    /// <param name="whenEnd"></param>
    /// <param name="whenFailed"></param>
    private void RequestMissionUser( Action<MissionUserResultModel> whenEnd, Action<WWW_ERROR_CODE> whenFailed)
    {
        // Requests all mission lists behind a loading dialog. An error offers retry, which repeats
        // the request with the retry flag, or cancel, which calls whenFailed with the error code.
        Action<bool> attempt = null;
        attempt = ( retry ) =>
        {
            DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING);

            MenuManager.Instance.RequestMissionUser(
                MissionListType.All ,
                (res) =>
                {
                    DialogManager.Instance.Hide(() =>
                    {
                        // whenEnd receives the result only after the loading dialog has closed.
                        ActionUtility.SafeInvoke(whenEnd, res);
                    });
                }
                ,
                (errorCode) =>
                {
                    DialogManager.Instance.Hide(() =>
                    {
                        DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode, () =>
                        {
                            attempt( true );
                        }, () =>
                        {
                            ActionUtility.SafeInvoke(whenFailed, errorCode);
                        });
                    });
                }
                ,
                retry);
        };
        attempt( false );
    }

    /// <summary>
    /// Reloads the current mode after a claim: stops and locks scrolling, slides the cells out, and
    /// rebuilds in the callback. currentPage is kept, and CreateList pulls it back if that page no
    /// longer exists.
    /// </summary>
    private void UpdateList()
    {
        // 一覧スクロールを止める
        mScrollController.Stop();
        // 一覧のアニメションをスクロール操作させない
        mScrollController.OnLock();

        mSlideAnimController.Hide(mScrollController.GetShowTopIndex(), true, () =>
        {
            RefreshList();
        });
    }

    /// <summary>
    /// タイトルアイコンを更新する
    /// </summary>
    void UpdateHeaderTitle()
    {
        // The title sprite is picked with eMode as an index, in the same order as the modes.
        string[] SpriteName = {
            "mei_f_tms",
            "mei_f_msn",
            "mei_f_szm"
        };

        headerView.SetTilte(SpriteName[(int)eMode], false);
    }

    #endregion

    #region スライドボタン

    /// <summary>
    /// 次へ進む
    /// </summary>
    void OnNext()
    {
        // Blocked during animation, sliding or a network load, and when the paging bar's next flag
        // is off, so the flag set from HasNext gates the tap.
        if (IsAnimation() || !listView.NextButton || mSlideAnimController.Playing ||
            WWWManager.Instance.IsLoading)
        {
            return;
        }

        //次へ行く
        currentPage++;

        // Kept within maxPage; CreateList later pulls a page past the end back to the last page.
        if (currentPage > maxPage)
        {
            currentPage = maxPage;
        }

        //SEを再生
        SoundManager.Instance.PlayOK();

        //一覧スクロールを止める
        mScrollController.Stop();

        // Cells slide out and the rebuild runs on completion; scrolling is locked right after the
        // hide starts.
        mSlideAnimController.Hide(mScrollController.GetShowTopIndex(), true, () =>
        {
            RefreshList();
        });

        // 一覧のアニメションをスクロール操作させない
        mScrollController.OnLock();
    }

    /// <summary>
    /// 前へ戻る
    /// </summary>
    void OnPrev()
    {
        // Mirror of OnNext, moving toward page 0.
        if (IsAnimation() || !listView.PrevButton || mSlideAnimController.Playing || 
            WWWManager.Instance.IsLoading)
        {
            return;
        }

        //一つ前に戻る
        currentPage--;

        if (currentPage < 0)
        {
            currentPage = 0;
        }

        //SEを再生
        SoundManager.Instance.PlayOK();

        //一覧スクロールを止める
        mScrollController.Stop();

        mSlideAnimController.Hide(mScrollController.GetShowTopIndex(), true, () =>
        {
            RefreshList();
        });

        mScrollController.OnLock();
    }

    /// <summary>
    /// 次へボタンが表示出来るか
    /// </summary>
    /// <returns>あればtrue.</returns>
    bool HasNext()
    {
        // There is no next page on the last page or when there are no pages. Example: maxPage 3
        // gives a next page on pages 0 and 1 only.
        if (currentPage == maxPage - 1 || maxPage == 0)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// 前へボタンが表示出来るか
    /// </summary>
    /// <returns>あればtrue.</returns>
    bool HasPrev()
    {
        // Only page 0 has no previous page.
        if (currentPage == 0)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// ボタン表示を更新
    /// </summary>
    void UpdateListViewButton()
    {
        if (listView != null)
        {
            // Both flags are recomputed from currentPage and maxPage; the setters also show or
            // hide the buttons.
            listView.PrevButton = HasPrev();
            listView.NextButton = HasNext();
        }
    }

    /// <summary>
    /// ページテキストを更新
    /// </summary>
    void UpdatePageText()
    {
        // Empty text for an empty list; otherwise a 1-based position, so page index 1 of 3 shows
        // 2/3.
        if (maxPage == 0)
        {
            listView.SetPageText(string.Empty);
        }
        else
        {
            listView.SetPageText((currentPage + 1) + "/" + maxPage);
        }
    }

    private String GetMissionListEmptyStr(eMODE eMode)
    {
        switch (eMode)
        {
        case eMODE.Achieve:
            return StringUtility.ACHIEVE_MISSION_LIST_EMPTY;
        case eMODE.Progres:
            return StringUtility.MISSION_LIST_EMPTY;
        case eMODE.Receive:
            return StringUtility.RECEIVED_MISSION_LIST_EMPTY;
        }

        // None has no empty message.
        return null;
    }

    #endregion

    /// <summary>
    /// Cycles Achieve, Progres, Receive and back to Achieve, the order the change button walks.
    /// </summary>
    private void NextMode()
    {
        int next = (int)eMode;

        if (++next >= (int)eMODE.Max)
        {
            next = 0;
        }

        eMode = (eMODE)next;
    }

    /// <summary>
    /// Maps a display mode to the status given to each item; None maps to MissionStatus.None.
    /// </summary>
    GameUtility.MissionStatus eModeToStatus( eMODE mode )
    {
        switch (mode)
        {
        case eMODE.Progres:
            return GameUtility.MissionStatus.InProgress;

        case eMODE.Achieve:
            return GameUtility.MissionStatus.Achieved;

        case eMODE.Receive:
            return GameUtility.MissionStatus.Received;
        }

        return GameUtility.MissionStatus.None;
    }

    #region / 一括受け取り

    private void RetrieveAll()
    {
        DialogManager.Instance.ShowYesNoDialog(
            StringUtility.Dialogs.MissionRetrieveAllDialog.Title,
            StringUtility.Dialogs.MissionRetrieveAllDialog.Body,
            StringUtility.YES,
            StringUtility.NO,
            RetrieveAllSub);
    }

    /// <summary>
    /// Collects every cell currently on the page, up to 20, as the claims to make, in reverse of
    /// the on-screen order: cells A, B, C become C, B, A.
    /// </summary>
    private void RetrieveAllSub()
    {
        var missionList = new List<UserAchievedMisModel>();

        // 何故か、逆順にしないと「クリア！」を受け取った後に「体力納豆」が２枚もらえてしまう。
        foreach (var cell in mScrollController.CellArray)
        {
            MissionListItemController item = cell.GetComponent<MissionListItemController>();
            var userAchievedMission = new UserAchievedMisModel(item.MasterModel.id, item.AchievedAt);
            missionList.Insert(0, userAchievedMission);
        }

        // Starts with nothing received, no units skipped and no retry.
        this.RetrieveAllRecursively(missionList, 0, 0, false);
    }

    /// <summary>
    /// Claims the head of missionList and calls itself for the rest. Each step removes the head
    /// when it is claimed or skipped, and keeps it when retrying. receivedCount counts steps that
    /// moved on after a request, and unreceivableUnitCount sums the units of monster rewards
    /// skipped for lack of box space.
    /// </summary>
    private void RetrieveAllRecursively(List<UserAchievedMisModel> missionList, int receivedCount, int unreceivableUnitCount, bool retry)
    {

        // When the list is empty, the loading dialog closes. If any unit rewards were skipped, a
        // dialog first reports their total; then the battle ticket check and the reload run.
        if (missionList == null || missionList.Count == 0)
        {
            DialogManager.Instance.Hide(() =>
            {
                if (0 < unreceivableUnitCount)
                {
                    DialogManager.Instance.ShowSimpleDialog(
                        string.Format(StringUtility.Dialogs.MissionRetrieveAllDialog.UnitUnrecievableBody, unreceivableUnitCount),
                        StringUtility.OK,
                        AfterRetrieveAllRecursively);
                }
                else
                {
                    AfterRetrieveAllRecursively();
                }
            });
            return;
        }

        var mission = missionList[0];

        var missionMaster = MasterManager.Instance.GetMission(mission.id);
        // The same local limit checks as a single claim, but a failing mission is dropped without
        // a dialog and the chain continues. For monster rewards, the reward count is added to the
        // skipped total.
        if (missionMaster.ReType == GameUtility.RewardType.Monster)
        {
            var currentUnitNum = UserManager.Instance.User.UnitCount;
            var rewardNum = missionMaster.reCnt;
            var remainedUnitNum = UserManager.Instance.User.MonMax - rewardNum;

            // マスターデータと、モンスターの所持数から、モンスターボックスが満杯で
            // これ以上ユニットが受け取れない場合は
            if (remainedUnitNum < currentUnitNum)
            {
                // 現在のミッションの受け取りを「あきらめて」、
                missionList.RemoveAt(0);
                // 次のミッションの受け取りを再試行する。
                RetrieveAllRecursively(missionList, receivedCount, unreceivableUnitCount + rewardNum, false);
                return;
            }
        }
        else if (missionMaster.ReType == GameUtility.RewardType.BoxExpander)
        {
            if (!UserManager.Instance.IsMonBoxExpandable)
            {
                // 現在のミッションの受け取りを「あきらめて」、
                missionList.RemoveAt(0);
                // 次のミッションの受け取りを再試行する。
                RetrieveAllRecursively(missionList, receivedCount, unreceivableUnitCount, false);
                return;
            }
        }
        else if (missionMaster.ReType == GameUtility.RewardType.StaDrug)
        {
            if (GameUtility.STA_DRUG_NUM_MAX < UserManager.Instance.User.StaDrug + missionMaster.reCnt)
            {
                // 現在のミッションの受け取りを「あきらめて」、
                missionList.RemoveAt(0);
                // 次のミッションの受け取りを再試行する。
                this.RetrieveAllRecursively(missionList, receivedCount, unreceivableUnitCount, false);
                return;
            }
        }
        else if (missionMaster.ReType == GameUtility.RewardType.ApDrug)
        {
            if (GameUtility.AP_DRUG_NUM_MAX < UserManager.Instance.User.ApDrug + missionMaster.reCnt)
            {
                // 現在のミッションの受け取りを「あきらめて」、
                missionList.RemoveAt(0);
                // 次のミッションの受け取りを再試行する。
                this.RetrieveAllRecursively(missionList, receivedCount, unreceivableUnitCount, false);
                return;
            }
        }
        else if (missionMaster.ReType == GameUtility.RewardType.Coin)
        {
            if (GameUtility.COIN_COUNT_LIMIT < UserManager.Instance.User.Coin + missionMaster.reCnt)
            {
                // 現在のミッションの受け取りを「あきらめて」、
                missionList.RemoveAt(0);
                // 次のミッションの受け取りを再試行する。
                this.RetrieveAllRecursively(missionList, receivedCount, unreceivableUnitCount, false);
                return;
            }
        }


        // Success and onNext both drop the head and count it; onRetry repeats it with the retry
        // flag. Cancel ends the chain, reports how many were received, and reloads, leaving the
        // rest unclaimed.
        this.RequestReceiveMissionReward(mission ,false,
            (result)=>
            {
                missionList.RemoveAt(0);
                this.RetrieveAllRecursively(missionList, receivedCount + 1, unreceivableUnitCount, false);
            },
            ()=>
            {
                missionList.RemoveAt(0);
                this.RetrieveAllRecursively(missionList, receivedCount + 1, unreceivableUnitCount, false);
            },
            ()=>
            {
                this.RetrieveAllRecursively(missionList, receivedCount, unreceivableUnitCount, true);
            },
            () =>
            {
                DialogManager.Instance.ShowSimpleDialog(
                    string.Format(StringUtility.Dialogs.MissionRetrieveAllDialog.CancelBody, receivedCount),
                    StringUtility.OK,
                    AfterRetrieveAllRecursively);
            });
    }

    /// <summary>
    /// Sends one receive request behind a loading dialog. On success the unit cut-ins play before
    /// onSuccess; errors close the dialog and go through HandleMissionError. A missing master makes
    /// the daily flag false.
    /// </summary>
    private void RequestReceiveMissionReward(
        UserAchievedMisModel mission, bool retry ,
        System.Action<MissionReceiveRewardResultModel> onSuccess,
        System.Action onNext, System.Action onRetry, System.Action onCanceled)
    {
        DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING);

        var missionMaster = MasterManager.Instance.GetMission(mission.id);
        bool isDaily = ( null != missionMaster ) ? missionMaster.IsDaily : false;

        MenuManager.Instance.RequestReceiveMissionReward(mission.id, mission.achieved, isDaily ,
            (res) =>
            {
                // The loading dialog is not closed here. ShowNewUnit closes it after loading
                // bundles; when there are no units it stays up into the next step until the final
                // step hides it.
                this.ShowNewUnit(res.unit , ()=>
                {
                    ActionUtility.SafeInvoke(onSuccess, res);
                });
            },
            (errorCode) =>
            {
                DialogManager.Instance.Hide(() =>
                {
                    // onFailed is null here, so a drug limit error ends the chain at its dialog.
                    this.HandleMissionError(missionMaster, errorCode, onNext, onRetry, null, onCanceled);
                });
            },
            retry);
    }

    private void AfterRetrieveAllRecursively()
    {
        // Runs the battle ticket tutorial check, then reloads the list through UpdateList.
        MenuManager.Instance.CheckBattleTicketTutorial(UpdateList);
    }

    /// <summary>
    /// Same error handling as the single claim, but through callbacks. Fatal errors go to the
    /// title, drug limits call onFailed, dungeon errors call onNext after their message, and
    /// anything else offers retry or cancel.
    /// </summary>
    private void HandleMissionError(MissionMasterModel missionMaster, WWW_ERROR_CODE errorCode,
        System.Action onNext, System.Action onRetry, System.Action onFailed, System.Action onCanceled)
    {
        if (errorCode == WWW_ERROR_CODE.MissionAlreadyReceived)
        {
            WWWManager.Instance.Clear();
            DialogManager.Instance.ShowSimpleDialog(StringUtility.ERROR_FATAL_ERROR, StringUtility.YES, () =>
            {
                SceneManager.Instance.GoToTitle();
            });
        }
        else if (errorCode == WWW_ERROR_CODE.MissionNotFound)
        {
            WWWManager.Instance.Clear();
            DialogManager.Instance.ShowSimpleDialog(StringUtility.ERROR_FATAL_ERROR, StringUtility.YES, () =>
            {
                SceneManager.Instance.GoToTitle();
            });
        }
        else if (errorCode == WWW_ERROR_CODE.MissionNotAchieved)
        {
            WWWManager.Instance.Clear();
            DialogManager.Instance.ShowSimpleDialog(StringUtility.ERROR_FATAL_ERROR, StringUtility.YES, () =>
            {
                SceneManager.Instance.GoToTitle();
            });
        }
        else if (errorCode == WWW_ERROR_CODE.StaminaDrugLimitOver || errorCode == WWW_ERROR_CODE.ApDrugLimitOver)
        {
            WWWManager.Instance.Clear();
            DialogManager.Instance.ShowSimpleDialog(StringUtility.ERROR_DRUG_LIMIT, StringUtility.OK, onFailed);
        }
        else if (errorCode == WWW_ERROR_CODE.MissionAlreadyReceivedDung)
        {
            WWWManager.Instance.Clear();

            // The dungeon name comes from the mission's reward id.
            int dungeonId = missionMaster.reId;
            string dungeonName = MenuUtility.GetDungeonName(dungeonId, StringUtility.Menu.DefaultDungeonName);
            string message = string.Format(StringUtility.Menu.Etc.Mission.DungeonAlreadyReceived, dungeonName);

            DialogManager.Instance.ShowSimpleDialog(message, StringUtility.OK, onNext);
        }
        else if (errorCode == WWW_ERROR_CODE.MissionAlreadyExpiredDung)
        {
            WWWManager.Instance.Clear();

            DialogManager.Instance.ShowSimpleDialog(StringUtility.Menu.Etc.Mission.DungeonAlreadyExpired, StringUtility.OK, onNext);
        }
        else
        {
            DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode, onRetry, onCanceled);
        }
    }

    #endregion
}
