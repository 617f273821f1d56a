/*
 * Lists the users invited by the player's guild, ordered by accessedAt from largest to smallest,
 * and lets each invitation be cancelled. RefreshList fetches the recruits from GuildManager, and
 * CreateList builds one user info panel per entry. UpdateInfos then applies the header toggle,
 * which switches every panel between points and achievements. Tapping a cell asks for
 * confirmation, and CancelRecruit sends the cancel request. On success or on the two handled error
 * codes the list slides out and is fetched again. The header is built once from a prefab and kept
 * across shows.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class GuildRecruitListViewController : UIViewController, IContentsHeaderView
{
	private const string TAG = "GuildRecruitListViewController";

	public GameObject headerPrefab;
	private ContentsHeaderViewController headerView;

	public GameObject noticeLabelObj;
	private UIShadowTextController noticeLabel;

	private AlphaAnimationController alphaAnimation;

	private UIScrollViewController mScrollController;
	private UISlideAnimController mSlideAnimController;

	private GameObject headerObject;
	/// <summary>
	/// Set by Init so the header and notice setup run only on the first Initialize.
	/// </summary>
	private bool isInitialized;

	/// <summary>
	/// Header toggle state: true shows points and false shows achievements. CreateList reapplies
	/// it, so it outlives list rebuilds.
	/// </summary>
	private bool userInfoBp;

	protected override void Awake()
	{
		base.Awake();
		mScrollController = GetComponentInChildren<UIScrollViewController>();
		mSlideAnimController = GetComponent<UISlideAnimController>();
		noticeLabel = noticeLabelObj.GetComponent<UIShadowTextController>();
		alphaAnimation = GetComponent<AlphaAnimationController>();
	}

	private void Init()
	{
		isInitialized = true;
		CreateHeader();
		noticeLabelObj.SetActive(false);
	}


	private void CreateHeader()
	{
		// Prevents building a second header object.
		if (headerObject != null) {
			return;
		}
		headerObject = Instantiate(headerPrefab) as GameObject;
		headerObject.transform.parent = gameObject.transform;
		headerObject.transform.localPosition = Vector3.zero;

		headerView = headerObject.GetComponent<ContentsHeaderViewController>();
		headerView.Build(this, ContentsHeaderViewController.ChangeType.Static, ContentsHeaderViewController.ChangeType.None);
		headerView.SetTilte("mbg_f_kpy");
		headerView.SetOffset(Defs.Menu.ContentsHeaderCameraOffsetX, Defs.Menu.ContentsHeaderCameraOffsetY);

		// Every new header starts on achievements, with the sprite matching that state.
		userInfoBp = false;
		SetButton(userInfoBp);
	}


	private void CreateList(GuildRequestMemberModel[] members)
	{
		mScrollController.Initialize(true);

		// Sorts by accessedAt from largest to smallest, so 200 comes before 100, because y - x is
		// positive when y is larger.
		Array.Sort(members, (x, y) => {
			return (int)(y.accessedAt - x.accessedAt);
		});

		MenuFactory factory = MenuFactory.Instance;

		foreach (GuildRequestMemberModel model in members) {
			GameObject obj = factory.CreateUserInfoPanel(true);
			UserInfoPanelController ctrl = obj.GetComponent<UserInfoPanelController>();
			ctrl.Setup(model);
			UIScrollCellController cell = obj.GetComponent<UIScrollCellController>();
			AddList(cell);
		}

		mSlideAnimController.SetCell(mScrollController.CellArray);

		if (mScrollController.CellArray.Count == 0) {
			noticeLabelObj.SetActive(true);
			noticeLabel.Text = StringUtility.GUILD_MANAGE_INVITATION_LIST_EMPTY;
		}

		// Newly built panels take the current points or achievements view.
		UpdateInfos();
	}


	private void AddList(UIScrollCellController cell)
	{
		cell.gameObject.transform.parent = gameObject.transform;
		cell.targetObject = gameObject;
		mScrollController.AddCell(cell);
	}


	protected override void Initialize(int arg, bool animated)
	{
		base.Initialize(arg, animated);

		// Init runs once, and later shows reuse the header.
		if (!isInitialized) {
			Init();
		}

		mScrollController.OnLock();

		// An animated show fetches the list and unlocks scrolling after the slide-in. A cancelled
		// retry runs the same callback, so the show still completes. A non-animated show only
		// slides in existing cells.
		if (animated) {
			RefreshList(() => {
				mScrollController.OffLock();
				FinishShowAnimation();
			});
		} else {
			mSlideAnimController.Show(mScrollController.GetShowTopIndex(), animated, () => {
				mScrollController.OffLock();
				FinishShowAnimation();
			});
		}
		// The header appears at once without waiting for the fetch.
		headerView.Show(animated, null);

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

	public void RecievedCellMessage(GameObject obj)
	{
		if (IsAnimation()) {
			return;
		}

		// Taps during the slide animation are dropped so a cell is not acted on while the list is
		// being replaced.
		if (mSlideAnimController.Playing) {
			return;
		}

		SoundManager.Instance.PlayOK();
		UserInfoPanelController ctrl = obj.GetComponent<UserInfoPanelController>();
		// The uid and mailId are read from the tapped panel's RequestModel when the dialog is
		// confirmed.
		DialogManager.Instance.ShowGuildCancelRecruitDialog(ctrl.RequestModel, () => {
			CancelRecruit(ctrl.RequestModel.uid, ctrl.RequestModel.mailId);
		});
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

		SoundManager.Instance.PlayOK();

		// Only flips the display on existing panels, with no fetch.
		userInfoBp = !userInfoBp;
		SetButton(userInfoBp);
		UpdateInfos();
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


	private void RefreshList(Action whenEnd)
	{
		// Cleared here because CreateList only ever turns the empty notice on.
		noticeLabelObj.SetActive(false);

		Action<bool> attempt = null;
		attempt = (bool retry) => {
			DialogManager.Instance.ShowLoadingDialog();
			GuildManager.Instance.RequestGuildGetRecruits(
				(GuildGetRecruitsResultModel res) => {
					DialogManager.Instance.Hide(() => {
						CreateList(res.users);

						// The new cells are snapped hidden and then slid in from index 0.
						mSlideAnimController.Hide(mScrollController.GetShowTopIndex(), false, null);
						mSlideAnimController.Show(0, true, () => {
							if (whenEnd != null) {
								whenEnd();
							}
						});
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
					whenEnd);
				});
			},
			retry);
		};
		attempt(false);
	}


	private void CancelRecruit(int userId, long mailId)
	{
		// The guild id is read once, so every retry sends the same guild.
		long guild_id = GuildManager.Instance.GuildId;

		Action<bool> attempt = null;
		attempt = (bool retry) => {
			DialogManager.Instance.ShowLoadingDialog();
			GuildManager.Instance.RequestGuildCancelInvite(
				guild_id,
				userId,
				mailId,
				() => {
					DialogManager.Instance.Hide(() => {
						// After a successful cancel the list slides out and is fetched again to
						// drop the cancelled entry.
						mSlideAnimController.Hide(mScrollController.GetShowTopIndex(), true, () => {
							RefreshList(null);
						});
					});
				},
				(WWW_ERROR_CODE errorCode) => {
					DialogManager.Instance.Hide(() => {
						// Both handled codes clear WWWManager, show the same message and then
						// refresh the list without retrying. Other errors offer a retry with no
						// cancel action.
						if (errorCode == WWW_ERROR_CODE.GuildAlreadyJoined) {
							WWWManager.Instance.Clear();
							DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_ALREADY_JOINED, StringUtility.YES, () => {
								mSlideAnimController.Hide(mScrollController.GetShowTopIndex(), true, () => {
									RefreshList(null);
								});
							});
						}else if (errorCode == WWW_ERROR_CODE.GuildMasterInviteCancelFailed) {
							WWWManager.Instance.Clear();
							DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_ALREADY_JOINED, StringUtility.YES, () => {
								mSlideAnimController.Hide(mScrollController.GetShowTopIndex(), true, () => {
									RefreshList(null);
								});
							});
						}else {
							DialogManager.Instance.ShowRetryDialog(
								StringUtility.ERROR_COMMUNICATION_TITLE,
								StringUtility.COMMUNICATION_RETRY,
								errorCode,
								() => {
									attempt(true);
								},
								null);
						}
					});
				},
				retry);
		};
		attempt(false);
	}


	private void SetButton(bool onBp)
	{
		string[] sprites = { "mbg_b_syogo", "mbg_b_kakutoku" };
		// true selects the first sprite and false the second.
		headerView.SetChangeButtonSprite(onBp ? sprites[0] : sprites[1]);
	}


	private void UpdateInfos()
	{
		if (userInfoBp) {
			ShowPoints();
		}else {
			ShowAhievements();
		}
	}


	private void ShowPoints()
	{
		// Walks every built cell, and each cell object carries a UserInfoPanelController because
		// CreateList builds them that way.
		List<GameObject> list = mScrollController.CellArray;
		for (int i = 0; i < list.Count; i++) {
			GameObject obj = list[i];
			UserInfoPanelController ctrl = obj.GetComponent<UserInfoPanelController>();
			ctrl.ShowPoints();
		}
	}


	private void ShowAhievements()
	{
		List<GameObject> list = mScrollController.CellArray;
		for (int i = 0; i < list.Count; i++) {
			GameObject obj = list[i];
			UserInfoPanelController ctrl = obj.GetComponent<UserInfoPanelController>();
			ctrl.ShowAchievements();
		}
	}
}
