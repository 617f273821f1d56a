/*
 * Lists the guild's pending join requests as scrollable user-info panels and lets the viewer
 * accept or cancel each request. The first Initialize runs Init, which copies
 * GuildManager.Instance.Requests.users into guildRequestMembers and builds the header and the
 * list; later calls reuse both. A cell tap opens an accept/cancel dialog. A successful server
 * call, or one of certain error codes, removes the member from guildRequestMembers and calls
 * UpdateList. UpdateList slides the cells out and rebuilds them through RefreshList and
 * CreateList. The scroll controller is locked during every transition and unlocked only from
 * slide-animation callbacks.
 */
using System.Collections.Generic;
using UnityEngine;

public class GuildAcceptListViewController : UIViewController, IContentsHeaderView
{
	/** タグ */
	private const string TAG = "GuildAcceptListViewController";

	/** ヘッダープレハブ */
	public GameObject headerPrefab;
	/** ヘッダー */
	private ContentsHeaderViewController headerView;

	/** リストビュー */
	public GameObject listViewObj;
	private SimpleListViewController listView;

	/** α管理 */
	public GameObject alphaAnimationObj;
	private AlphaAnimationController alphaAnimation;

	/** 通知ラベル */
	public GameObject noticeLabelObj;
	private UIShadowTextController noticeLabel;

	/** リストスクロールビューコントローラ */
	private UIScrollViewController mScrollController;
	/** スライドアニメコントローラ */
	private UISlideAnimController mSlideAnimController;
	/** 初期化済みかどうか */
	private bool isInitialized = false;
	/** ポイント表示かどうか（true:ポイント表示/false:実績表示） */
	private bool userInfoBp = false;

	/// <summary>
	/// A separate list filled in Init from the manager's request users. Accept and cancel remove
	/// entries here only, and CreateList rebuilds the cells from this list.
	/// </summary>
	private List<GuildRequestMemberModel> guildRequestMembers = new List<GuildRequestMemberModel>();

	/// <summary>
	/// Caches the components that the rest of the class uses without null checks, so each
	/// serialized object must carry its component.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		mScrollController = GetComponentInChildren<UIScrollViewController>();
		mSlideAnimController = GetComponent<UISlideAnimController>();
		listView = listViewObj.GetComponent<SimpleListViewController>();
		alphaAnimation = alphaAnimationObj.GetComponent<AlphaAnimationController>();
		noticeLabel = noticeLabelObj.GetComponent<UIShadowTextController>();
	}

	private void Init()
	{
		GuildGetRequestsResultModel result = GuildManager.Instance.Requests;
		// Clearing first keeps a repeated Init from duplicating members.
		guildRequestMembers.Clear();
		foreach (GuildRequestMemberModel member in result.users) {
			guildRequestMembers.Add(member);
		}

		// ヘッダ生成
		CreateHeader();

		// 通知ラベルの設定
		noticeLabel.Text = StringUtility.GUILD_ACCEPT_LIST_EMPTY;
		// Hidden for now; CreateList sets the real visibility from the member count.
		noticeLabelObj.SetActive(false);

		CreateList();

        // Hides the cells at once, without animation, so that Initialize can slide them in later.
        mSlideAnimController.Hide(0, false, null);
        listView.SetupSimple();
    }

    /// <summary>
    /// ヘッダー生成
    /// </summary>
    private void CreateHeader()
    {
		GameObject headerObject = Instantiate(headerPrefab) as GameObject;
        headerObject.transform.parent = gameObject.transform;
        headerObject.transform.localPosition = Vector3.zero;
        headerView = headerObject.GetComponent<ContentsHeaderViewController>();
        headerView.Build(this, ContentsHeaderViewController.ChangeType.Static, ContentsHeaderViewController.ChangeType.None);
		headerView.SetTilte("mbg_f_ssn", false, null, null, null);
		headerView.SetOffset(Defs.Menu.ContentsHeaderCameraOffsetX, Defs.Menu.ContentsHeaderCameraOffsetY);
		// Each header build starts in achievements mode, and SetButton shows the matching toggle
		// sprite.
		userInfoBp = false;
		SetButton(userInfoBp);
	}

	/// <summary>
	/// リスト生成
	/// </summary>
	private void CreateList() {
		// The empty-list notice shows only when there are no pending requests.
		noticeLabelObj.SetActive(guildRequestMembers.Count == 0);

		mScrollController.Initialize(true);

		MenuFactory factory = MenuFactory.Instance;
		// Each remaining request gets one user-info panel, added to the scroll controller through
		// AddList.
		foreach (GuildRequestMemberModel item in guildRequestMembers) {
			GameObject obj = factory.CreateUserInfoPanel(true);
			UserInfoPanelController cell = obj.GetComponent<UserInfoPanelController>();
			cell.Setup(item);
			UIScrollCellController scroll = obj.GetComponent<UIScrollCellController>();
            AddList(scroll);
		}

		// The slide controller must receive the fresh cell array, or Hide and Show would animate
		// the old cells.
		mSlideAnimController.SetCell(mScrollController.CellArray);
		// New cells are switched to whichever mode, points or achievements, userInfoBp currently
		// holds.
		UpdateInfos();
	}

    /// <summary>
    /// リストにセルを追加
    /// </summary>
    private void AddList(UIScrollCellController cell)
    {
        // Parents the cell under this view and makes this object the cell's target before
        // registering it with the scroll controller.
        cell.gameObject.transform.parent = gameObject.transform;
        cell.targetObject = gameObject;
        mScrollController.AddCell(cell);
    }

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="arg"></param>
    /// <param name="animated">Animated.</param>
    protected override void Initialize(int arg, bool animated)
    {
        base.Initialize(arg, animated);

		// Init runs only on the first Initialize, so the request list is not reloaded from
		// GuildManager on later shows.
		if (!isInitialized) {
			Init();
			isInitialized = true;
		}
		
		// Scrolling stays locked until the show animation ends. RefreshList's callback or
		// showedCallback releases it.
		mScrollController.OnLock();
		// When animated, the list is rebuilt and slid in from index 0, then the guild notification
		// is hidden. When not animated, the existing cells are shown from the current top index.
		if (animated)
		{
			RefreshList(() => {
				FinishShowAnimation();
                GuildManager.Instance.HideNotification();
			});
	        
		}
        else
        {
			mSlideAnimController.Show(mScrollController.GetShowTopIndex(), animated, showedCallback);
        }

        headerView.Show(animated, null);
		alphaAnimation.StartAppear(null);
    }

    /// <summary>
    /// 終了
    /// </summary>
    /// <param name="animated">Animated.</param>
    protected override void Finish(bool animated)
    {
        // Stops and locks the scroll, hides the header and fades out, then slides the cells out.
        // hidedCallBack then unlocks the scroll and finishes the hide.
        base.Finish(animated);
		//スクロール停止
		mScrollController.Stop();

		//リスト操作を無効にする
		mScrollController.OnLock();

		//共通ヘッダを非表示にする
		if (headerView != null) {
			headerView.Hide(animated, null);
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
    /// セルがタップされた時の処理
    /// </summary>
    /// <param name="obj">Object.</param>
    public void RecievedCellMessage(GameObject obj) {
		// Taps are ignored while the view or the cell slide animation is running.
		if (IsAnimation()) {
			return;
		}

		if (mSlideAnimController.Playing) {
			return;
		}

		SoundManager.Instance.PlayOK();
		// With the guild already full, only a notice appears and no accept/cancel dialog opens.
		if (GuildManager.Instance.Guild.IsMemberFull) {
			DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_ACCEPT_LIMIT_OVER, StringUtility.YES, null, true, true);
			return;
		}

		UserInfoPanelController cell = obj.GetComponent<UserInfoPanelController>();
		GuildRequestMemberModel model = cell.RequestModel;

		// 加入許可か取り消しかを選択
		DialogManager.Instance.ShowGuildAcceptDialog(model, delegate {
			// attempt is declared before it is assigned so the lambda can call itself from the
			// retry dialog. Its argument is passed on as the request's retry flag.
			System.Action<bool> attempt = null;
			attempt = delegate(bool retry) {
				DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false, false, false);
				GuildManager.Instance.RequestGuildAccept (model, delegate {
					// ステータスを更新して、該当者を削除
					DialogManager.Instance.Hide(delegate {
						 guildRequestMembers.Remove(model);
						 DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_ACCEPT_SUCCESS, StringUtility.YES, UpdateList, true, true);
					 });
				}, (WWW_ERROR_CODE errorCode) => {
					// ステータスを更新
					DialogManager.Instance.Hide(delegate {
						// An accept failure is treated as final: the WWW state is cleared, the
						// member is dropped and the list is rebuilt after the dialog. A full guild
						// returns to the root view. Any other code offers a retry.
						if (errorCode == WWW_ERROR_CODE.GuildAcceptFailed) {
							WWWManager.Instance.Clear();
							guildRequestMembers.Remove(model);
							DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_ACCEPT_FAILED, StringUtility.YES, UpdateList, true, true);
						} else if (errorCode == WWW_ERROR_CODE.GuildMemberFull) {
							WWWManager.Instance.Clear();
							DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_MEMBER_FULL, StringUtility.YES, () => {
								navigation.PopToRootViewController(true, null);
							}, true, true);
						} else {
							DialogManager.Instance.ShowRetryDialog(
								StringUtility.ERROR_COMMUNICATION_TITLE,
								StringUtility.COMMUNICATION_RETRY,
								errorCode,
								new System.Action(() => {
									attempt(true);
								})
							);
						}
					});
				}, retry);
			};
			attempt(false);
		}, delegate {
			System.Action<bool> attempt = null;
			attempt = delegate(bool retry) {
				DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false, false, false);
				// A successful cancel removes the member and rebuilds the list without a
				// confirmation dialog.
				GuildManager.Instance.RequestGuildCancelRequest(model.uid, () => {
					// ステータスを更新して、該当者を削除
					DialogManager.Instance.Hide(delegate {
						 guildRequestMembers.Remove(model);
						 UpdateList();
					 });
				}, (WWW_ERROR_CODE errorCode) => {
					// ステータスを更新
					DialogManager.Instance.Hide(delegate {
						// Either of these two codes is treated like a success: the member is
						// removed silently and the list is rebuilt.
						if (errorCode == WWW_ERROR_CODE.GuildJoinCancelFailed || errorCode == WWW_ERROR_CODE.GuildAcceptFailed) {
							// エラーコード系の場合
							WWWManager.Instance.Clear();
							guildRequestMembers.Remove(model);
							UpdateList();
						}
						else {
							DialogManager.Instance.ShowRetryDialog(
								StringUtility.ERROR_COMMUNICATION_TITLE,
								StringUtility.COMMUNICATION_RETRY,
								errorCode,
								new System.Action(() => {
									attempt(true);
								})
							);
						}
					});
				}, retry);
			};
			attempt(false);
		}, true);
	}

	// 長押しイベント
	public void RecievedCellLongMessage(GameObject obj) {
		// The long press has no action beyond the animation check.
		if (IsAnimation()) {
			return;
		}
	}

	/// <summary>
	/// 表示切替タップされた時の処理
	/// </summary>
	/// <param name="index"></param>
	public void ChangeMessage(int index) {
		if (IsAnimation()) {
			return;
		}

		SoundManager.Instance.PlayOK();

		// Flips between points and achievements. The header sprite and every cell are then updated
		// to match.
		userInfoBp = !userInfoBp;

		SetButton(userInfoBp);

		UpdateInfos();
	}

	/// <summary>
	/// リスト上へ移動（タップされた時の処理）
	/// </summary>
	/// <param name="page"></param>
	public void TopMessage(bool page) {
		if (IsAnimation()) {
			return;
		}
		mScrollController.Top(page, true);
	}

	/// <summary>
	/// リスト最下部へ移動（タップされた時の処理）
	/// </summary>
	/// <param name="page"></param>
	public void BottomMessage(bool page) {
		if (IsAnimation()) {
			return;
		}
		mScrollController.Bottom(page, true);
	}

	private void ChangeListShowCallBack()
    {
		mScrollController.OffLock();
	}

	/// <summary>
	/// Slides the current cells out, then rebuilds them in RefreshList. The lock set right after
	/// starting the hide is released only in RefreshList's show callback.
	/// </summary>
	private void UpdateList() {
		mScrollController.Stop();
		mSlideAnimController.Hide(mScrollController.GetShowTopIndex(), true, delegate() {
			RefreshList (null);
		});
		mScrollController.OnLock();
	}

	/// <summary>
	/// リスト更新
	/// </summary>
	/// <param name="whenEnd"></param>
	private void RefreshList(System.Action whenEnd) {
		// Rebuilds the cells, hides them at once so they start off-screen, then slides them in
		// from index 0. whenEnd runs before the scroll is unlocked.
		CreateList();
        mSlideAnimController.Hide(mScrollController.GetShowTopIndex(), false, null);
		mSlideAnimController.Show(0, true, delegate() {
			if (whenEnd != null) {
				whenEnd();
			}
			mScrollController.OffLock();
		});
	}

	/// <summary>
	/// ボタンテキスト設定
	/// </summary>
	/// <param name="onBp"></param>
	private void SetButton(bool onBp) {
		// The sprite names the other mode's button: true (points) picks the first sprite, false
		// picks the second.
		string changeTitleSpriteName = (onBp) ? "mbg_b_syogo" : "mbg_b_kakutoku";
		headerView.SetChangeButtonSprite (changeTitleSpriteName);
	}

	/// <summary>
	/// 表示を更新する
	/// </summary>
	private void UpdateInfos() {
		// true shows points on every cell, and false shows achievements.
		if (userInfoBp) {
			ShowPoints();
			return;
		}
		ShowAhievements();
	}

	/// <summary>
	/// 得点表示
	/// </summary>
	private void ShowPoints() {
		List<GameObject> list = mScrollController.CellArray;
		for (int i = 0; i < list.Count; ++i) {
			var item = list [i];
			UserInfoPanelController cell = item.GetComponent<UserInfoPanelController>();
			cell.ShowPoints();
		}
	}

	/// <summary>
	/// 実績表示
	/// </summary>
	private void ShowAhievements() {
		List<GameObject> list = mScrollController.CellArray;
		for (int i = 0; i < list.Count; ++i) {
			var item = list [i];
			UserInfoPanelController cell = item.GetComponent<UserInfoPanelController>();
			cell.ShowAchievements();
		}
	}
}
