/*
 * Shows a paged guild ranking list in two modes, one for the page holding the player's own guild
 * and one for the list from the top, and the header's change button switches between them. Each
 * page change or mode switch first hides the current cells. RefreshList then either builds the
 * page from the cached server result or requests a block of ranking entries from GuildManager.
 * UpdateList rebuilds the cells and replays the slide-in. The last drawn mode and page are kept so
 * a failed or abandoned request can restore the previous view, and the scroll view stays locked
 * through each transition until its animation completes.
 */
using System;

using UnityEngine;

public class GuildRankingListViewController : UIViewController, IContentsHeaderView
{
	private const string TAG = "GuildRankingListViewController";

	private ContentsHeaderViewController headerView;

	public GameObject listViewObj;
	private RankingListViewController listView;

	public GameObject noticeLabelObj;
	private UIShadowTextController noticeLabel;

	public GameObject noteLabelObj;
	private UIShadowTextController noteLabel;

	private AlphaAnimationController alphaAnimation;

	private UIScrollViewController mScrollController;
	private UISlideAnimController mSlideAnimController;

	/// <summary>
	/// Self starts at page 0, which RefreshList treats as a request for the server to choose the
	/// page; Top starts at page 1. The enum values also index the sprite array in SetButton.
	/// </summary>
	private enum Mode {
		Self,
		Top,
	}
	private Mode mode;
	/// <summary>
	/// lastMode and lastPage hold the mode and page last drawn by UpdateList, so RevertList can
	/// return to them after a failed fetch.
	/// </summary>
	private Mode lastMode;

	private int currentPage;
	private int lastPage;

	/// <summary>
	/// Last server result, holding ranking entries for consecutive pages starting at sPage;
	/// HasCache, CreateList and HasNext all index its ranking array relative to sPage.
	/// </summary>
	private GuildGetRankingResultModel resultModel;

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

	public void SetUp(ContentsHeaderViewController hView)
	{
		headerView = hView;
	}

	protected override void Start()
	{
		// Players without a joined guild or with rank 0 have no own position, so they open on the
		// top list.
		if (HasMyRanking()) {
			currentPage = 0;
			mode = Mode.Self;
		}
		else {
			currentPage = 1;
			mode = Mode.Top;
		}

		mSlideAnimController.Hide(0, false, null);
		listView.onNext = OnNext;
		listView.onPrev = OnPrev;
		noticeLabelObj.SetActive(false);
		noteLabel.Text = string.Empty;
		alphaAnimation.SetAlpha(0);

		base.Start();
	}


	protected override void Initialize(int arg, bool animated)
	{
		base.Initialize(arg, animated);
		CreateHeader();

		// A Self mode left over from an earlier show falls back to Top when the player no longer
		// has a rank.
		if (!HasMyRanking() && mode == Mode.Self) {
			currentPage = 1;
			mode = Mode.Top;
		}

		mScrollController.OnLock();

		// An animated show fetches fresh data before revealing the header, and if the player gives
		// up on the retry dialog the view pops itself. A non-animated show only slides in the
		// cells already built.
		if (animated) {
			RefreshList(() => {
				headerView.Show(animated, null);
				FinishShowAnimation();
			}, () => {
				FinishShowAnimation();
				navigation.PopViewController(true);
			});
		} else {
			headerView.Show(animated, null);
			mSlideAnimController.Show(mScrollController.GetShowTopIndex(), animated, () => {
				mScrollController.OffLock();
				FinishShowAnimation();
			});
		}

		alphaAnimation.StartAppear(null);
	}


	protected override void Finish(bool animated)
	{
		base.Finish(animated);
		mScrollController.Stop();
		mScrollController.OnLock();

		if (headerView != null) {
			headerView.Hide(animated, null);
		}
		alphaAnimation.StartDisappear(null);
		mSlideAnimController.Hide(mScrollController.GetShowTopIndex(),animated, hidedCallBack);
	}


	private void hidedCallBack()
	{
		mScrollController.OffLock();
		FinishHideAnimation();
	}


	private void CreateHeader()
	{
		headerView.SetUp(this, ContentsHeaderViewController.ChangeType.Static, ContentsHeaderViewController.ChangeType.None);
		headerView.SetOffset(Defs.Menu.ContentsHeaderCameraOffsetX, Defs.Menu.ContentsHeaderCameraOffsetY);
		SetButton(mode);
	}


	private void CreateList()
	{
		mScrollController.Initialize(true);

		// With no data the method returns before SetCell, so the slide controller keeps its
		// previous cell list.
		if (!resultModel.HasData) {
			noticeLabelObj.SetActive(true);
			noticeLabel.Text = StringUtility.RANKING_LIST_EMPTY;
			return;
		}
		else {
			MenuFactory factory = MenuFactory.Instance;

			// Page numbers are absolute while the cached array starts at page sPage. Example:
			// sPage 3, per 10, 45 entries and page 7 give sIndex 40 and eIndex 45, so only five
			// cells are built.
			int sIndex = (currentPage - resultModel.sPage) * resultModel.per;
			int eIndex = Math.Min(sIndex + resultModel.per, resultModel.ranking.Length);

			for (int i = sIndex; i < eIndex; i++) {

				GuildRankingListModel model = resultModel.ranking[i];

				GameObject obj = factory.CreateRankingListItem(model.rank);
				RankingListItemController ctrl = obj.GetComponent<RankingListItemController>();
				ctrl.Setup(model);
				UIScrollCellController cell = obj.GetComponent<UIScrollCellController>();
				AddList(cell);
			}
		}

		mSlideAnimController.SetCell(mScrollController.CellArray);

		if (mScrollController.CellArray.Count == 0) {
			noticeLabelObj.SetActive(true);
			noticeLabel.Text = StringUtility.RANKING_LIST_EMPTY;
		}
	}


	private void AddList(UIScrollCellController cell)
	{
		cell.gameObject.transform.parent = gameObject.transform;
		cell.targetObject = gameObject;
		mScrollController.AddCell(cell);
	}

	public void RecievedCellMessage(GameObject obj)
	{
		if (IsAnimation()) {
			return;
		}
	}

	public void RecievedCellLongMessage(GameObject obj)
	{
		if (IsAnimation()) {
			return;
		}
	}

	public void ChangeMessage(int index)
	{
		if (IsAnimation()) {
			return;
		}

		// Input is ignored while cells slide or a request is in flight, so the mode and page
		// cannot change under a pending RefreshList.
		if (mSlideAnimController.Playing) {
			return;
		}

		if (WWWManager.Instance.IsLoading) {
			return;
		}

		SoundManager.Instance.PlayOK();

		// Index 0 is the mode toggle. Switching from Top to Self without an own ranking would have
		// nothing to show, so a dialog is shown instead.
		if (index == 0) {
			if (mode == Mode.Top && !HasMyRanking()) {
				DialogManager.Instance.ShowSimpleDialog(StringUtility.RANKING_GUILD_NOT_FOUND, StringUtility.YES);
			}else {
				ChangeList();
			}
		}
	}


	public void TopMessage(bool page)
	{
		if (IsAnimation()) {
			return;
		}

		mScrollController.Top(page, true);
	}


	public void BottomMessage(bool page)
	{
		if (IsAnimation()) {
			return;
		}

		mScrollController.Bottom(page, true);
	}


	private void OnNext()
	{
		if (IsAnimation()) {
			return;
		}

		if (!listView.NextButton) {
			return;
		}

		if (mSlideAnimController.Playing) {
			return;
		}

		if (WWWManager.Instance.IsLoading) {
			return;
		}

		// The page moves before the request; if the fetch fails and the retry dialog is dismissed,
		// RevertList restores the page saved by UpdateList.
		currentPage++;

		SoundManager.Instance.PlayOK();

		mScrollController.Stop();
		noticeLabelObj.SetActive(false);
		mSlideAnimController.Hide(mScrollController.GetShowTopIndex(), true, () => {
			RefreshList(
				null,
				() => {
					RevertList();
				});
		});
		// Scrolling stays locked until the slide-in callback in UpdateList unlocks it.
		mScrollController.OnLock();
	}


	private void OnPrev()
	{
		if (IsAnimation()) {
			return;
		}

		if (!listView.PrevButton) {
			return;
		}

		if (mSlideAnimController.Playing) {
			return;
		}

		if (WWWManager.Instance.IsLoading) {
			return;
		}

		// Mirrors OnNext: the page changes first and is reverted on failure. PrevButton is only
		// set above page 1, so this handler never steps below page 1.
		currentPage--;

		SoundManager.Instance.PlayOK();

		mScrollController.Stop();
		noticeLabelObj.SetActive(false);
		mSlideAnimController.Hide(mScrollController.GetShowTopIndex(), true, () => {
			RefreshList(
				null,
				() => {
					RevertList();
				});
		});
		mScrollController.OnLock();
	}



	private void SetButton(Mode _mode)
	{
		// Indexed by Mode, so the order must match the enum: Self shows the first sprite and Top
		// the second.
		string[] sprites = { "mbr_b_jyoi", "mbr_b_jibun" };
		headerView.SetChangeButtonSprite(sprites[(int)_mode]);
	}


	private void ChangeList()
	{
		// Flips between the two modes through the modulus of 2.
		mode = (Mode)(((int)mode + 1) % 2);

		if (mode == Mode.Self) {
			currentPage = 0;
		}
		else if (mode == Mode.Top) {
			currentPage = 1;
		}

		mScrollController.Stop();
		mScrollController.OnLock();
		noticeLabelObj.SetActive(false);
		mSlideAnimController.Hide(mScrollController.GetShowTopIndex(), true, () => {
			RefreshList(
				null,
				() => {
					RevertList();
				});
		});
	}


	private void RefreshList(Action whenEnd, Action whenFailed)
	{
		if (HasCache()) {
			UpdateList(whenEnd);
			return;
		}

		int crawl_page = currentPage;
		// A page before the cached block is fetched by asking for an earlier page, stepped back by
		// one block of total / per pages less one and never below 1. Example: total 50, per 10,
		// sPage 8 and page 7 request page max(7 - 5 + 1, 1) = 3.
		if (0 < currentPage && resultModel != null && resultModel.HasData && currentPage < resultModel.sPage) {
			crawl_page = Math.Max(crawl_page - resultModel.total / resultModel.per + 1, 1);
		}

		// attempt refers to itself so the retry dialog can rerun the same request with retry set
		// to true.
		Action<bool> attempt = null;
		attempt = (bool retry) => {
			DialogManager.Instance.ShowLoadingDialog();
			GuildManager.Instance.RequestGuildGetRanking(
				crawl_page,
			(GuildGetRankingResultModel res) => {
				// The title is set as soon as the response arrives, and the rest waits for the
				// loading dialog's hide callback.
				UpdateHeaderTitle(res.totFlg);
				DialogManager.Instance.Hide(() => {
					CacheSave(res);
					// Page 0 comes from Self mode, and the block's first page becomes the current
					// page, so CreateList draws it from index 0.
					if (currentPage == 0 && res.HasData) {
						currentPage = res.sPage;
					}
					UpdateList(whenEnd);
				});
			},
			(WWW_ERROR_CODE errorCode) => {
				DialogManager.Instance.Hide(() => {
					DialogManager.Instance.ShowRetryDialog(
					StringUtility.ERROR_COMMUNICATION_TITLE,
					StringUtility.COMMUNICATION_RETRY,
					errorCode,
					() => {
						attempt(true);
					},
					whenFailed);
				});
			},
			retry);
		};
		attempt(false);
	}


	private bool HasMyRanking()
	{
		if (!GuildManager.Instance.HasJoined) {
			return false;
		}

		// Rank 0 is treated as having no ranking position.
		if (GuildManager.Instance.Guild.rank == 0) {
			return false;
		}

		return true;
	}


	private void UpdateHeaderTitle(int totFlg)
	{
		// Each totFlg value picks a header title sprite and a note text, and for 0 and 1 the note
		// also depends on whether UserManager reports a battle period. Unknown values are logged
		// and leave the note empty.
		if (totFlg == 0) {
			headerView.SetTilte("mbr_f_ran");
			if (UserManager.Instance.IsBattlePeriod()) {
				noteLabel.Text = StringUtility.RANKING_NOTE;
			}
			else {
				noteLabel.Text = StringUtility.RANKING_NOTE_NO_DATA;
			}
		}
		else if (totFlg == 1) {
			if (UserManager.Instance.IsBattlePeriod()) {
				headerView.SetTilte("mbr_f_ran");
				noteLabel.Text = StringUtility.RANKING_NOTE;
			}else {
				headerView.SetTilte("mbr_f_ran2");
				noteLabel.Text = StringUtility.RANKING_NOTE_TOTALING;
			}
		}
		else if (totFlg == 2) {
			headerView.SetTilte("mbr_f_ran2");
			noteLabel.Text = StringUtility.RANKING_NOTE_FINISHED;
		}
		else if (totFlg == 999) {
			headerView.SetTilte("mbr_f_ran");
			noteLabel.Text = StringUtility.RANKING_NOTE_ERROR;
		}
		else {
			Debug.LogError("totFlg error:" + totFlg);
			headerView.SetTilte("mbr_f_ran");
			noteLabel.Text = string.Empty;
		}
	}


	private void UpdateList(Action whenEnd)
	{
		// Prev is enabled above page 1, but Next only while the cached array has entries past this
		// page. Stepping back before the cached block is possible and triggers a fetch, but
		// stepping forward past it is not.
		listView.PrevButton = (1 < currentPage);
		listView.NextButton = HasNext();
		// Saved before building so RevertList can return here if the next change fails.
		lastMode = mode;
		lastPage = currentPage;
		SetButton(mode);
		CreateList();
		// The new cells are snapped hidden without animation and then slid in from index 0, and
		// the scroll lock set by the caller is released when that finishes.
		mSlideAnimController.Hide(mScrollController.GetShowTopIndex(), false, null);
		mSlideAnimController.Show(0, true, () => {
			if (whenEnd != null)	{
				whenEnd();
			}
			mScrollController.OffLock();
		});
	}


	private void RevertList()
	{
		// Goes straight to UpdateList without a fetch, redrawing the last drawn page from the
		// existing resultModel.
		mode = lastMode;
		currentPage = lastPage;
		UpdateList(null);
	}


	private void CacheSave(GuildGetRankingResultModel res)
	{
		resultModel = res;
	}


	private bool HasCache()
	{
		// Page 0 is never cached because only the server resolves which page it stands for.
		if (resultModel == null) {
			return false;
		}
		if (currentPage == 0) {
			return false;
		}
		if (!resultModel.HasData) {
			return false;
		}
		if (currentPage < resultModel.sPage) {
			return false;
		}
		if (currentPage == resultModel.sPage) {
			return true;
		}

		// On the block's last page, sPage + total / per, the page counts as cached only when at
		// least two entries remain from its start index, while other pages need one. Example:
		// sPage 1, per 10, total 50 and 51 entries make page 6 start at 50, which is not below 50,
		// so it is fetched.
		if (currentPage == resultModel.sPage + resultModel.total / resultModel.per) {
			return (currentPage - resultModel.sPage) * resultModel.per < resultModel.ranking.Length - 1;
		}
		return (currentPage - resultModel.sPage) * resultModel.per < resultModel.ranking.Length;
	}


	private bool HasNext()
	{
		if (!resultModel.HasData) {
			return false;
		}

		// True while entries remain after this page. Example: with sPage 3, per 10 and 50 entries,
		// page 6 gives 40 < 50, while page 7 gives 50, which is not less, so Next turns off.
		return (currentPage - resultModel.sPage + 1) * resultModel.per < resultModel.ranking.Length;
	}
}
