/*
 * Lists the guild's members other than the current user and lets the user ask the server to make
 * one of them guild master. Initialize fetches every member through GuildManager, with a retry
 * dialog on failure. RefreshList then rebuilds the cells through CreateList and slides them in.
 * Tapping a cell opens a confirmation dialog and sends the change request, and a long press pushes
 * a player detail view. The header's change button flips userInfoBp, which decides whether every
 * panel shows points or achievements. The scroll controller is locked while data loads or cells
 * animate, and the completion callbacks unlock it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GuildChangeMasterViewController : UIViewController, IContentsHeaderView
{
	private const string TAG = "GuildChangeMasterViewController";
	public GameObject headerPrefab;
	private ContentsHeaderViewController headerView;
	public GameObject listViewObj;
	private SimpleListViewController listView;
	private AlphaAnimationController alphaAnimation;
	public GameObject noticeLabelObj;
	private UIShadowTextController noticeLabel;
	private UIScrollViewController mScrollController;
	private UISlideAnimController mSlideAnimController;
	/// <summary>
	/// Set by Init so the header and list setup run only on the first Initialize; later Initialize
	/// calls reuse them.
	/// </summary>
	private bool isInitialized;
	/// <summary>
	/// False shows achievements and true shows points. CreateHeader resets it to false and
	/// ChangeMessage flips it.
	/// </summary>
	private bool userInfoBp;
	
	protected override void Awake()
	{
		base.Awake();
		mScrollController = base.GetComponentInChildren<UIScrollViewController>();
		mSlideAnimController = base.GetComponent<UISlideAnimController>();
		listView = listViewObj.GetComponent<SimpleListViewController>();
		noticeLabel = noticeLabelObj.GetComponent<UIShadowTextController>();
		alphaAnimation = base.GetComponent<AlphaAnimationController>();
	}
	
	private void Init()
	{
		isInitialized = true;
		CreateHeader();
		listView.SetupSimple();
		noticeLabelObj.SetActive(false);
	}
	
	private void CreateHeader()
	{
		GameObject headerObject = UnityEngine.Object.Instantiate(headerPrefab);
		headerObject.transform.parent = base.gameObject.transform;
		headerObject.transform.localPosition = Vector3.zero;
		headerView = headerObject.GetComponent<ContentsHeaderViewController>();
		headerView.Build(this, ContentsHeaderViewController.ChangeType.Static, ContentsHeaderViewController.ChangeType.None);
		headerView.SetTilte("mbg_f_gmh", false, null, null, null);
		headerView.SetOffset(Defs.Menu.ContentsHeaderCameraOffsetX, Defs.Menu.ContentsHeaderCameraOffsetY);
		userInfoBp = false;
		SetButton(userInfoBp);
	}
	
	private void CreateList()
	{
		// Passing true to Initialize starts a fresh cell set for the rebuilt list.
		mScrollController.Initialize(true);
		MenuFactory factory = MenuFactory.Instance;
		GuildManager guildManager = GuildManager.Instance;
		GuildMemberListModel members = GuildManager.Instance.Members;
		foreach (GuildMemberModel current in members.MemberList)
		{
			// The current user's own entry is skipped, so the user never appears as a candidate.
			if (current.uid == WWWManager.Instance.Uid)
			{
				continue;
			}
			GameObject panelObject = factory.CreateUserInfoPanel(true);
			UserInfoPanelController panel = panelObject.GetComponent<UserInfoPanelController>();
			panel.Setup(current);
			// Members for whom IsMasterChangable is false still get a cell, but both the panel and
			// the scroll cell are flagged disabled.
			bool disabled = !guildManager.IsMasterChangable(current);
			panel.Disabled = disabled;
			UIScrollCellController cell = panelObject.GetComponent<UIScrollCellController>();
			cell.Disabled = disabled;
			AddList(cell);
		}
		// If no member qualified, the slide controller gets an empty list and the notice label
		// explains that the list is empty.
		mSlideAnimController.SetCell<List<GameObject>>(mScrollController.CellArray);
		if (mScrollController.CellArray.Count == 0)
		{
			noticeLabelObj.SetActive(true);
			noticeLabel.Text = StringUtility.GUILD_MEMBER_LIST_EMPTY;
		}
		// Applies the current points or achievements mode to the newly built panels.
		UpdateInfos();
	}
	
	private void AddList(UIScrollCellController cell)
	{
		cell.gameObject.transform.parent = base.gameObject.transform;
		// Points the cell's targetObject at this view.
		cell.targetObject = base.gameObject;
		mScrollController.AddCell(cell);
	}
	
	protected override void Initialize(int arg, bool animated)
	{
		base.Initialize(arg, animated);
		if (!isInitialized)
		{
			Init();
		}
		headerView.Show(animated, null);
		alphaAnimation.StartAppear(null);
		// Scrolling stays locked until showedCallback runs, either after the list is shown or when
		// the retry dialog is cancelled.
		mScrollController.OnLock();
		// attempt is declared before it is assigned so the lambda can call itself from the retry
		// button, passing true as the retry flag.
		Action<bool> attempt = null;
		attempt = delegate(bool retry)
		{
			DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false, false, false);
			GuildManager.Instance.RequestGuildGetMembersAll(delegate(GuildGetMembersResultModel res)
			{
				DialogManager.Instance.Hide(delegate
				{
					RefreshList(new Action(showedCallback));
				});
			}, delegate(WWW_ERROR_CODE errorCode)
			{
				DialogManager.Instance.Hide(delegate
				{
					DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode, delegate
					{
						attempt(true);
					}, delegate
					{
						// Cancelling the retry still ends the show state and unlocks scrolling
						// before this view is popped.
						showedCallback();
						navigation.PopViewController(true, 1);
					}, true);
				});
			}, retry);
		};
		attempt(false);
	}
	
	protected override void Finish(bool animated)
	{
		base.Finish(animated);
		mScrollController.Stop();
		mScrollController.OnLock();
		if (headerView != null)
		{
			headerView.Hide(animated, null);
		}
		alphaAnimation.StartDisappear(null);
		// Cells slide out from the top visible index, and hidedCallBack unlocks scrolling and
		// completes the hide.
		mSlideAnimController.Hide(mScrollController.GetShowTopIndex(), animated, new Action(hidedCallBack));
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
		// Taps are ignored during view transitions and while cells are sliding.
		if (IsAnimation())
		{
			return;
		}
		if (mSlideAnimController.Playing)
		{
			return;
		}
		SoundManager.Instance.PlayOK();
		UserInfoPanelController ctrl = obj.GetComponent<UserInfoPanelController>();
		string explain = string.Format(StringUtility.GUILD_MASTER_CHANGE_EXPLAIN, ctrl.Model.name);
		DialogManager.Instance.ShowGuildMemberDialog(ctrl.Model, StringUtility.GUILD_MASTER_CHANGE_TITLE, explain, StringUtility.YES, StringUtility.NO, delegate
		{
			Action<bool> attempt = null;
			attempt = delegate(bool retry)
			{
				DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false, false, false);
				GuildManager.Instance.RequestGuildChangeMaster(ctrl.Model.uid, delegate
				{
					DialogManager.Instance.Hide(delegate
					{
						DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_MASTER_CHANGE_SUCCESS, StringUtility.YES, delegate
						{
							// On success, dismissing the dialog moves to the Guild tab instead of
							// returning to this list.
							GameManager.Instance.GoToTab(GameUtility.TabType.Guild);
						}, true, true);
					});
				}, delegate(WWW_ERROR_CODE errorCode)
				{
					DialogManager.Instance.Hide(delegate
					{
						// GuildChangeMasterFailed clears WWWManager and rebuilds the list after
						// the dialog. GuildChangeMasterDismissStFailed clears it and pops the
						// view. Any other error offers a retry with no cancel action.
						if (errorCode == WWW_ERROR_CODE.GuildChangeMasterFailed)
						{
							WWWManager.Instance.Clear();
							DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_MASTER_CHANGE_FAILURE, StringUtility.YES, delegate
							{
								UpdateList();
							}, true, true);
						}
						else if (errorCode == WWW_ERROR_CODE.GuildChangeMasterDismissStFailed)
						{
							WWWManager.Instance.Clear();
							DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_MASTER_CHANGE_FAILURE, StringUtility.YES, delegate
							{
								navigation.PopViewController(true, 1);
							}, true, true);
						}
						else
						{
							DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode, delegate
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
		UserInfoPanelController panel = obj.GetComponent<UserInfoPanelController>();
		GameObject prefab = MenuFactory.Instance.CreatePlayerDetailView(panel.Model);
		UIViewController detailView = prefab.GetComponent<UIViewController>();
		navigation.PushViewController(detailView, Vector3.zero, true, null);
	}
	
	public void ChangeMessage(int index)
	{
		if (IsAnimation())
		{
			return;
		}
		SoundManager.Instance.PlayOK();
		// The header button toggles between the two display modes and reapplies the mode to the
		// existing cells.
		userInfoBp = !userInfoBp;
		SetButton(userInfoBp);
		UpdateInfos();
	}
	
	public void TopMessage(bool page)
	{
		if (IsAnimation())
		{
			return;
		}
		mScrollController.Top(page, true);
	}
	
	public void BottomMessage(bool page)
	{
		if (IsAnimation())
		{
			return;
		}
		mScrollController.Bottom(page, true);
	}
	
	private void ChangeListShowCallBack()
	{
		mScrollController.OffLock();
	}
	
	private void UpdateList()
	{
		// The old cells slide out before RefreshList rebuilds them. The lock set after Hide starts
		// is released by RefreshList's Show callback.
		mScrollController.Stop();
		mSlideAnimController.Hide(mScrollController.GetShowTopIndex(), true, delegate
		{
			RefreshList(null);
		});
		mScrollController.OnLock();
	}
	
	private void RefreshList(Action whenEnd)
	{
		// The new cells are hidden instantly (animated false) so the Show from index 0 slides them
		// in. whenEnd runs before scrolling is unlocked, and it is null when called from
		// UpdateList.
		CreateList();
		mSlideAnimController.Hide(mScrollController.GetShowTopIndex(), false, null);
		mSlideAnimController.Show(0, true, delegate
		{
			if (whenEnd != null)
			{
				whenEnd();
			}
			mScrollController.OffLock();
		});
	}
	
	private void SetButton(bool onBp)
	{
		// The header's change-button sprite follows the display mode.
		string spriteName = (!onBp) ? "mbg_b_kakutoku" : "mbg_b_syogo";
		headerView.SetChangeButtonSprite(spriteName);
	}
	
	private void UpdateInfos()
	{
		if (userInfoBp)
		{
			ShowPoints();
		}
		else
		{
			ShowAhievements();
		}
	}
	
	private void ShowPoints()
	{
		// Every cell in CellArray is expected to carry a UserInfoPanelController.
		List<GameObject> cellArray = mScrollController.CellArray;
		int i = 0;
		int count = cellArray.Count;
		while (i < count)
		{
			GameObject cell = cellArray[i];
			UserInfoPanelController panel = cell.GetComponent<UserInfoPanelController>();
			panel.ShowPoints();
			i++;
		}
	}
	
	private void ShowAhievements()
	{
		List<GameObject> cellArray = mScrollController.CellArray;
		int i = 0;
		int count = cellArray.Count;
		while (i < count)
		{
			GameObject cell = cellArray[i];
			UserInfoPanelController panel = cell.GetComponent<UserInfoPanelController>();
			panel.ShowAchievements();
			i++;
		}
	}
}
