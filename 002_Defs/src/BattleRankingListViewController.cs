/*
 * Shows the battle ranking page by page in two modes. Self starts at the page containing the
 * player's rank, and Top starts at page 1. Each server response is a block of entries beginning at
 * page sPage with per entries per page. It is kept in resultModel, and HasCache decides whether
 * currentPage can be cut from that block or RefreshList must request it. UpdateList records
 * lastMode and lastPage, sets the prev/next arrows and rebuilds the cells; when a fetch fails or
 * is cancelled, RevertList restores those values. Header buttons switch mode or toggle
 * points/achievements, and the list arrows step pages. Input is guarded by animation and loading
 * checks.
 */
using System;
using UnityEngine;

//=========================================================================================

public class BattleRankingListViewController : UIViewController, IContentsHeaderView
{
	private const string TAG = "BattleRankingListViewController";

	// ヘッダサンプル.
	ContentsHeaderViewController headerView;

	public GameObject listViewObj;
	RankingListViewController listView;


	public GameObject noticeLabelObj;
	UIShadowTextController noticeLabel;

	public GameObject noteLabelObj;
	UIShadowTextController noteLabel;

	AlphaAnimationController alphaAnimation;

	UIScrollViewController mScrollController;
	UISlideAnimController mSlideAnimController;

	// 表示モード.

	private enum Mode
	{
		/// <summary>
		/// Self is 0 and Top is 1. ChangeList toggles with (mode+1)%2, and SetButton(Mode) indexes
		/// its sprite array by this value, so the order matters.
		/// </summary>
		Self,	// 自分のランキング一覧.
		Top		// ランキング一覧.

	}
	/// <summary>
	/// mode and currentPage are the requested state, while lastMode and lastPage are the last one
	/// displayed successfully. Page 0 stands for the player's own page before the server has
	/// resolved it.
	/// </summary>
	private Mode mode = Mode.Self;
	private Mode lastMode = Mode.Self;
	private int currentPage = 0;
	private int lastPage = 0;

	// ランキングモデル.
	BattleGetRankingResultModel resultModel = null;

	// 称号or獲得で表示切り替え.
	private bool userInfoBp = true;
	
	//
	//---------------------------------------------------------------------------------------
	protected override void Awake()
	{
		base.Awake();
		
		mScrollController = GetComponentInChildren<UIScrollViewController>();
		mSlideAnimController = GetComponent<UISlideAnimController>();
		listView = listViewObj.GetComponent<RankingListViewController>();
		noticeLabel = noticeLabelObj.GetComponent<UIShadowTextController>();
		noteLabel = noteLabelObj.GetComponent<UIShadowTextController>();
		alphaAnimation = GetComponent<AlphaAnimationController>();
	}

	//
	//---------------------------------------------------------------------------------------
	public void SetUp(ContentsHeaderViewController hView)
	{
		headerView = hView;
	}

	//
	//---------------------------------------------------------------------------------------
	protected override void Start()
	{
		// bRank 0 means there is no own ranking, so the view opens in Top mode at page 1 instead
		// of Self.
		if(HasMyRanking())
		{
			currentPage = 0;
			mode = Mode.Self;
		}
		else
		{
			currentPage = 1;
			mode = Mode.Top;
		}

		CreateHeader();

		// Connects the list view's next/prev arrows to this controller's paging handlers.
		listView.onNext = OnNext;
		listView.onPrev = OnPrev;

		// Cells are hidden instantly, the notice is turned off and the alpha is set to 0, so the
		// view stays blank until Initialize fetches and animates.
		mSlideAnimController.Hide(0, false, null);

		noticeLabelObj.SetActive(false);
		noteLabel.Text = string.Empty;

		alphaAnimation.SetAlpha(0.0f);

		base.Start();
	}

	// 
	//---------------------------------------------------------------------------------------
	protected override void Initialize(int arg, bool animated)
	{
		base.Initialize(arg, animated);

		// Checked on every Initialize, so Self mode without a rank falls back to Top page 1.
		if(!HasMyRanking() && mode == Mode.Self)
		{
			currentPage = 1;
			mode = Mode.Top;
		}

		mScrollController.OnLock();

		if(animated)
		{
			// Animated open: the header appears after the fetch, UpdateList releases the lock, and
			// a failed or cancelled fetch pops the view. Non-animated open: the header shows at
			// once and the existing cells slide in.
			RefreshList(() => {
				headerView.Show(animated);
				FinishShowAnimation();
			}, () => {
				FinishShowAnimation();
				navigation.PopViewController(true);
			});
		}
		else
		{
			headerView.Show(animated);
			mSlideAnimController.Show(mScrollController.GetShowTopIndex(), animated, () => {
				showedCallback();
			});
		}

		alphaAnimation.StartAppear(null);
	}

	//
	//---------------------------------------------------------------------------------------
	void showedCallback()
	{
		mScrollController.OffLock();

		FinishShowAnimation();
	}

	// 
	//---------------------------------------------------------------------------------------
	protected override void Finish(bool animated)
	{
		base.Finish(animated);

		mScrollController.Stop();
		mScrollController.OnLock();

		if(headerView != null)
		{
			headerView.Hide(animated);
		}

		alphaAnimation.StartDisappear(null);

		mSlideAnimController.Hide(mScrollController.GetShowTopIndex(), animated, hidedCallBack);
	}

	//
	//---------------------------------------------------------------------------------------
	void hidedCallBack()
	{
		mScrollController.OffLock();

		FinishHideAnimation();
	}

	private void CreateHeader()
	{
		// ヘッダー更新.
		headerView.SetUp(this, ContentsHeaderViewController.ChangeType.Static, ContentsHeaderViewController.ChangeType.Static);
		headerView.SetOffset(Defs.Menu.ContentsHeaderCameraOffsetX, Defs.Menu.ContentsHeaderCameraOffsetY);
		// SetButton(Mode) sets the first header button and SetButton(bool) the second. userInfoBp
		// is reset to true so points are shown first.
		SetButton(mode);

		userInfoBp = true;
		SetButton(userInfoBp);
	}

	//
	//---------------------------------------------------------------------------------------
	void CreateList()
	{
		// 初期化
		mScrollController.Initialize(true);

		// ランキングユーザーデータがなし.
		if(resultModel.HasData == false)
		{
			// データ無しテキストを表示
			noticeLabelObj.SetActive(true);
			// An empty response shows the notice text and builds no cells, returning before the
			// slide animator or info display is updated.
			noticeLabel.Text = StringUtility.RANKING_LIST_EMPTY;
			return;
		}

		MenuFactory menuFactory = MenuFactory.Instance;
		// Converts the page into an index into ranking. Example: sPage 3, per 20, currentPage 4
		// gives offset 20. With 35 entries, count is min(40, 35) = 35, so rows 20 to 34 are built.
		int offset = (currentPage - resultModel.sPage) * resultModel.per;
		var count = Math.Min(offset + resultModel.per, resultModel.ranking.Length);
		for(int i = offset; i < count; i++)
		{
			var user = resultModel.ranking[i];
			var obj = menuFactory.CreateRankingListItem(user.rank);
			var controller = obj.GetComponent<RankingListItemController>();
			controller.Setup(user);

			UIScrollCellController cellController = obj.GetComponent<UIScrollCellController>();
			AddList(cellController);
		}
		
		mSlideAnimController.SetCell(mScrollController.CellArray);

		// The notice also appears when the page slice itself holds no entries.
		if(mScrollController.CellArray.Count == 0)
		{
			noticeLabelObj.SetActive(true);
			noticeLabel.Text = StringUtility.RANKING_LIST_EMPTY;
		}

		UpdateInfos();
	}

	// 
	//---------------------------------------------------------------------------------------
	void AddList(UIScrollCellController cell)
	{
		cell.gameObject.transform.parent = gameObject.transform;
		cell.targetObject = gameObject;

		// リストに追加.
		mScrollController.AddCell(cell);
	}


	//=========================================================================================
	#region Windowメッセージ通知.

	//
	//---------------------------------------------------------------------------------------
	public void RecievedCellMessage(GameObject obj)
	{
		if(IsAnimation())
		{
			return;
		}
	}

	//
	//---------------------------------------------------------------------------------------
	public void RecievedCellLongMessage(GameObject obj)
	{
		if(IsAnimation())
		{
			return;
		}
	}
	//
	//---------------------------------------------------------------------------------------
	public void ChangeMessage(int index)
	{
		if(IsAnimation())
		{
			return;
		}

		// Ignored while cells slide or a request is loading, so fetches do not overlap.
		if(mSlideAnimController.Playing)
		{
			return;
		}

		if(WWWManager.Instance.IsLoading)
		{
			return;
		}

		SoundManager.Instance.PlayOK();

		if(index == 0)
		{
			// From Top with no own rank, switching to Self is refused with a dialog. Switching
			// from Self to Top has no such check.
			if(mode == Mode.Top && HasMyRanking() == false)
			{
				DialogManager.Instance.ShowSimpleDialog(StringUtility.RANKING_MYRANK_NOT_FOUND, StringUtility.YES, null, true);
				return;
			}

			ChangeList();
		}
		else
		{
			userInfoBp = !userInfoBp;
			SetButton (userInfoBp);
			UpdateInfos ();
		}
	}

	private void ChangeList()
	{
		// After toggling, Self asks for page 0 (the own page) and Top starts at page 1.
		mode = (Mode)(((int)mode + 1) % 2); // 0・・・自分　1・・・ランク

		if(mode == Mode.Self)
		{
			currentPage = 0;
		}
		else
		{
			currentPage = 1;
		}

		mScrollController.Stop();
		mScrollController.OnLock();

		noticeLabelObj.SetActive(false);

		// The cells slide out first. A successful refresh unlocks through UpdateList. A failure or
		// cancel restores the previous mode and page through RevertList and rebuilds from the
		// cached block.
		mSlideAnimController.Hide(mScrollController.GetShowTopIndex(), true, () => {
			RefreshList(null, () => {
				RevertList();
			});
		});
	}

	//
	//---------------------------------------------------------------------------------------
	public void TopMessage(bool page)
	{
		if(IsAnimation())
		{
			return;
		}

		mScrollController.Top(page, true);
	}

	//
	//---------------------------------------------------------------------------------------
	public void BottomMessage(bool page)
	{
		if(IsAnimation())
		{
			return;
		}

		mScrollController.Bottom(page, true);
	}

	private void OnNext()
	{
		if(IsAnimation())
		{
			return;
		}

		// NextButton was set from HasNext by the last UpdateList, so the arrow does nothing when
		// there is no next page.
		if(!listView.NextButton)
		{
			return;
		}

		if(mSlideAnimController.Playing)
		{
			return;
		}

		if(WWWManager.Instance.IsLoading)
		{
			return;
		}

		// The page is advanced before fetching. If the fetch fails, RevertList restores lastPage.
		currentPage++;

		SoundManager.Instance.PlayOK();

		mScrollController.Stop();
		noticeLabelObj.SetActive(false);

		mSlideAnimController.Hide(mScrollController.GetShowTopIndex(), true, () => {
			RefreshList(null, () => {
				RevertList();
			});
		});

		// The lock is placed after the hide starts and released at the end of UpdateList's
		// slide-in.
		mScrollController.OnLock();
	}

	private void OnPrev()
	{
		if(IsAnimation())
		{
			return;
		}

		if(!listView.PrevButton)
		{
			return;
		}

		if(mSlideAnimController.Playing)
		{
			return;
		}

		if(WWWManager.Instance.IsLoading)
		{
			return;
		}

		currentPage--;

		SoundManager.Instance.PlayOK();

		mScrollController.Stop();
		noticeLabelObj.SetActive(false);

		mSlideAnimController.Hide(mScrollController.GetShowTopIndex(), true, () => {
			RefreshList(null, () => {
				RevertList();
			});
		});

		mScrollController.OnLock();
	}
	#endregion

	#region リスト更新.

	void RefreshList(Action whenEnd, Action whenFailed)
	{
		// キャッシュがヒット.
		if(HasCache())
		{
			// Cache hit: the page is rebuilt from resultModel without a request.
			UpdateList(whenEnd);
			return;
		}

		// 更新対象とするページ.
		int crawl_page = currentPage;

		// For a positive page before the cached block, an earlier page is requested. Example:
		// total 50, per 20, sPage 5, currentPage 4 gives 4 - 2 + 1 = 3. currentPage 1 gives 0,
		// which Max raises to 1.
		if(0 < currentPage && resultModel != null && resultModel.HasData && currentPage < resultModel.sPage)
		{
			crawl_page = Math.Max(crawl_page - resultModel.total / resultModel.per + 1, 1);
		}

		Action<bool> attempt = null;
		// ダイアログを表示する関数.
		attempt = (bool retry) => {
			DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING);

			MenuManager.Instance.RequestBattleGetRanking(
				crawl_page,
				(BattleGetRankingResultModel res) => {
					// The cache is replaced and the header title updated before the loading dialog
					// hides.
					CacheSave(res);		// キャッシュに保存.
					UpdateHeaderTitle(res.totFlg);

					DialogManager.Instance.Hide(() => {
						

						// Page 0 (Self) is resolved to the response's sPage so later paging and
						// HasCache work with real page numbers. An empty response leaves it at 0.
						if(currentPage == 0 && res.HasData)
						{
							currentPage = res.sPage;
						}

						UpdateList(whenEnd);
					});
				},
				(WWW_ERROR_CODE errorCode) => {
					DialogManager.Instance.Hide(() => {
						// Retrying calls attempt(true). Cancelling passes control to whenFailed,
						// which is RevertList for mode and page changes and popping the view for
						// the first open.
						DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode, () => {
							attempt(true);
						},
						whenFailed);
					});
				}, retry);
		};

		attempt(false);
	}

	void UpdateList(Action whenEnd)
	{
		// Prev is enabled only above page 1, and Next only when HasNext finds more entries in the
		// cached block.
		listView.PrevButton = 1 < currentPage;
		listView.NextButton = HasNext();

		// Records the state now being shown so RevertList can return to it after a failed change.
		lastMode = mode;
		lastPage = currentPage;

		SetButton(mode);
		CreateList();

		mSlideAnimController.Hide(mScrollController.GetShowTopIndex(), false, null);
		mSlideAnimController.Show(0, true, () => {

			if(whenEnd != null)
			{
				whenEnd();
			}

			mScrollController.OffLock();
		});
	}

	void RevertList()
	{
		mode = lastMode;
		currentPage = lastPage;

		UpdateList(null);
	}

	#endregion

	#region Button制御.
	void SetButton(Mode _mode)
	{
		string[] spriteNames = { "mbr_b_jyoi", "mbr_b_jibun" };
		headerView.SetChangeButtonSprite(spriteNames[(int)_mode]);
	}

	#endregion

	#region その他.

	bool HasMyRanking()
	{
		return GuildManager.Instance.User.bRank != 0;
	}

	/// ヘッダータイトル更新.
	void UpdateHeaderTitle(int totFlg)
	{
		// totFlg picks the title sprite and note text. For 0 the note depends on the battle
		// period; for 1 both title and note do. 2 and 999 have fixed notes, and any other value is
		// logged and clears the note.
		if(totFlg == 0)
		{
			headerView.SetTilte("mbr_f_ran", false);

			// 対戦期間外だったらランキング結果.
			if(UserManager.Instance.IsBattlePeriod())
			{noteLabel.Text = StringUtility.RANKING_NOTE;}
			else
			{noteLabel.Text = StringUtility.RANKING_NOTE_NO_DATA;}
		}
		else if(totFlg == 1)
		{
			if(UserManager.Instance.IsBattlePeriod())
			{
				headerView.SetTilte("mbr_f_ran", false);
				noteLabel.Text = StringUtility.RANKING_NOTE;
			}
			else
			{
				headerView.SetTilte("mbr_f_ran2", false);
				noteLabel.Text = StringUtility.RANKING_NOTE_TOTALING;
			}
		}
		else if(totFlg == 2)
		{
			headerView.SetTilte("mbr_f_ran2", false);
			noteLabel.Text = StringUtility.RANKING_NOTE_FINISHED;
		}
		else if(totFlg == 999)
		{
			headerView.SetTilte("mbr_f_ran", false);
			noteLabel.Text = StringUtility.RANKING_NOTE_ERROR;
		}
		else
		{
			Debug.LogError("totFlg error:" + totFlg);
			headerView.SetTilte("mbr_f_ran", false);
			noteLabel.Text = string.Empty;
		}
	}

	// ランキングページのキャッシュを保存..
	private void CacheSave(BattleGetRankingResultModel res)
	{
		// 結果.
		resultModel = res;
	}

	// 指定されたページが保存されているかをチェック.
	private bool HasCache()
	{
		// キャッシュ無し.
		if(resultModel == null)
		{
			return false;
		}

		// Top追従を期待しているとき.
		// マイランキングがあるときにMyRankingリクエストよりも前にTopRankingRequestを発行した場合.
		if(currentPage == 0)
		{
			return false;
		}

		// 受信したデータが空っぽの場合.
		if(resultModel.HasData == false)
		{
			return false;
		}
		
		// 自分のランキングが含まれているページよりも、低いランキングをリクエストしているとき.
		if(currentPage < resultModel.sPage)
		{
			return false;
		}

		if(currentPage == resultModel.sPage)
		{
			return true;
		}

		// 存在する最後のページを選択、かつ、ランキングの数が最低数未満の場合.
		if(currentPage == resultModel.sPage + resultModel.total / resultModel.per)
		{
			return (currentPage - resultModel.sPage) * resultModel.per < resultModel.ranking.Length - 1;
		}
		else
		{
			return (currentPage - resultModel.sPage) * resultModel.per < resultModel.ranking.Length;
		}
	}

	private bool HasNext()
	{
		// 受信したデータが空っぽの場合.
		if(resultModel.HasData == false)
		{
			return false;
		}

		// True when entries exist past the current page inside the cached block. With the block
		// above, page 4 gives (4-3+1)*20 = 40 < 50, true. Page 5 gives 60 < 50, false.
		return (currentPage - resultModel.sPage + 1) * resultModel.per < resultModel.ranking.Length;
	}

	#endregion

	#region UIの更新.

	void SetButton(bool onBp)
	{
		string[] spriteName = new string[2]
		{
			"mbg_b_syogo",
			"mbg_b_kakutoku"
		};
		// True selects the first sprite name and false the second.
		headerView.SetChange2ButtonSprite(onBp ? spriteName[0] : spriteName[1]);
	}

	void UpdateInfos()
	{
		// 獲得称号表示.
		if (userInfoBp)
		{
			ShowPoints();
		}
		else
		{
			ShowAhievements();
		}
	}

	// ポイント表示.
	void ShowPoints()
	{
		// Each cell in the scroll list is read through its UserInfoPanelController component.
		var list = mScrollController.CellArray;
		for (int i = 0; i < list.Count; i++)
		{
			GameObject obj = list[i];
			UserInfoPanelController ctrl = obj.GetComponent<UserInfoPanelController>();
			ctrl.ShowPoints();
		}
	}

	// 獲得称号表示.
	void ShowAhievements()
	{
		var list = mScrollController.CellArray;
		for (int i = 0; i < list.Count; i++)
		{
			GameObject obj = list[i];
			UserInfoPanelController ctrl = obj.GetComponent<UserInfoPanelController>();
			ctrl.ShowAchievements();
		}
	}
	#endregion
}
