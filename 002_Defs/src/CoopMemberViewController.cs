/*
 * Shows the members of the current co-op room as a scrolling list. Awake builds the shared list
 * view and wires its callbacks. Initialize asks the server for the room status. On success the
 * response is stored, the room code and member count are filled in, the view fades in, and the
 * list delegate is started, which calls back into OnCreateItems to build one user panel per
 * member. Touching a panel pushes a detail view for that member. Failed requests lead to a kicked
 * dialog, an error dialog that returns to title or the co-op top, or a retry dialog.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CoopMemberViewController : UIViewController
{
	[SerializeField] RoomCodeController roomCode;
	[SerializeField] UIShadowTextController memberNumTitleLabel;
	[SerializeField] UIShadowTextController memberNumBodyLabel;

	[SerializeField] GameObject commonListViewPrefab;
	[SerializeField] GameObject anchor;

	private AlphaAnimationController alphaAnimation;
	private const float ItemHeight = 130f;
	/// <summary>
	/// Owns the list's lifecycle; Initialize, Finish and AddList on it are only called after Awake
	/// has assigned it.
	/// </summary>
	private CommonMenuListViewDelegate commonListViewDelegate;
	/// <summary>
	/// Null until the first successful status response; OnCreateItems returns early while it is
	/// null.
	/// </summary>
	private MpRoomStatusModel roomModel;
	/// <summary>
	/// Set in OnCreateItems before sorting, because MemberSorter reads it during the sort and
	/// OnCellTouch later passes it to the detail view.
	/// </summary>
	private int roomCreatedBy;

	protected override void Awake()
	{
		base.Awake();
		GameObject view = MenuFactory.Instance.CreateCommonMenuListView(anchor);
		CommonMenuListViewController controller = view.GetComponent<CommonMenuListViewController>();
		commonListViewDelegate = CommonMenuListViewDelegate.Create(controller, ItemHeight);
		commonListViewDelegate.onCreateHeader = OnCreateHeader;
		commonListViewDelegate.onCreateItems = OnCreateItems;
		commonListViewDelegate.onFinishShowAnimation = FinishShowAnimation;
		commonListViewDelegate.onFinishHideAnimation = FinishHideAnimation;
		commonListViewDelegate.onCellTouch = OnCellTouch;
		commonListViewDelegate.isAnimation = IsAnimation;

		alphaAnimation = gameObject.GetComponent<AlphaAnimationController>();
	}

	protected override void Start()
	{
		base.Start();
		UnityUtility.SetText(memberNumTitleLabel, StringUtility.Menu.Coop.MemberCountTitle);
	}

	protected override void Initialize(int arg, bool animated)
	{
		base.Initialize(arg, animated);
		// Starting fully transparent means the StartAppear call in the success callback fades the
		// view in from zero.
		if (animated)
			alphaAnimation.SetAlpha(0);

		// The first request passes retry as false; only the retry dialog re-issues it with true.
		RequestMpRoomStatus(animated, false);
	}

	protected override void Finish(bool animated)
	{
		base.Finish(animated);
		if (animated)
		{
			alphaAnimation.StartDisappear(null);
		}
		commonListViewDelegate.Finish(animated);
	}

	private void OnCreateHeader(ContentsHeaderViewController headerView)
	{
		headerView.SetTilte("map_f_mbl", false);
	}

	private void OnCreateItems()
	{
		if (roomModel == null || roomModel.members == null)
			return;

		IList<MpRoomStatusMemberInfo> members = null;

		if (!MpUtility.IsAutoMatching())
		{	
			// Must be assigned before list.Sort below, since MemberSorter compares each uid
			// against this field.
			roomCreatedBy = roomModel.room.created_by;

			// Sorting a copy leaves the order of roomModel.members untouched.
			List<MpRoomStatusMemberInfo> list = new List<MpRoomStatusMemberInfo>(roomModel.members);
			list.Sort(MemberSorter);

			members = list;
		}
		else
		{
			// In auto-matching the creator is passed as 0 and the server's order is kept unsorted.
			roomCreatedBy = 0;
			members = roomModel.members;
		}

		for (int i = 0; i < members.Count; i++)
		{
			MpRoomStatusMemberInfo memberModel = members[i];
			// Each panel is set up with the creator uid, and its scroll cell is handed to the list
			// delegate in sorted order.
			GameObject memberPanel = MenuFactory.Instance.CreateUserInfoPanel(true);
			UserInfoPanelController controller = memberPanel.GetComponent<UserInfoPanelController>();
			controller.SetupCoopMember(memberModel, roomCreatedBy);

			UIScrollCellController scrollCell = memberPanel.GetComponent<UIScrollCellController>();
			commonListViewDelegate.AddList(scrollCell);
		}
	}

	private void OnCellTouch(GameObject obj)
	{
		// Touches during a show or hide transition are ignored, so no detail view is pushed
		// mid-animation.
		if (IsAnimation()) return;

		SoundManager.Instance.PlayOK();
		UserInfoPanelController controller = obj.GetComponent<UserInfoPanelController>();
		// Uses the roomCreatedBy value and room code from the last successful response, so it
		// depends on OnCreateItems having run.
		GameObject go = MenuFactory.Instance.CreateCoopMemberDetailView(controller.CoopMemberModel, roomCreatedBy, roomModel.room.code);
		UIViewController uiView = go.GetComponent<UIViewController>();
		navigation.PushViewController(uiView, Vector3.zero, true, null);
	}

	private void RequestMpRoomStatus(bool animated, bool retry)
	{
		MenuManager.Instance.RequestMpRoomStatus(
			(res) =>
			{
				roomModel = res;
				roomCode.Setup(roomModel.room.code);
				// For example, 3 members gives "3/" followed by Defs.Coop.RoomMemberMax.
				UnityUtility.SetText(memberNumBodyLabel, string.Format("{0}/{1}",roomModel.members.Length,Defs.Coop.RoomMemberMax));
				alphaAnimation.StartAppear(null);
				commonListViewDelegate.Initialize(animated);
			}
			, (errorCode) =>
			{
				if (errorCode == WWW_ERROR_CODE.MpMatchingStatusIsKicked)
				{
					// The show animation is ended before the dialog appears, because the list
					// never gets initialized on this path.
					FinishShowAnimation();
					DialogManager.Instance.ShowSimpleDialog(StringUtility.Dialogs.CoopErrorDialog.BodyKicked, StringUtility.YES,
						() =>
						 {
							 GotoCoopRoot();
						 }, true, true);
				}
				else if(WWWManager.IsNeedBackToTitleOrCoopTop(errorCode))
				{
					// In the dialog callback, errors that need the title screen go there; the rest
					// return to the co-op top, each after MpUtility.ErrorHandling.
					DialogManager.Instance.ShowMpErrorDialog(errorCode, () =>
					{
						if (WWWManager.isMpNeedReturnToTitle(errorCode))
							MpUtility.ErrorHandling(errorCode, () => SceneManager.Instance.GoToTitle());
						else
							MpUtility.ErrorHandling(errorCode, GotoCoopRoot);
					}, false);
				}
				else
				{
					DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode, () =>
					{
						RequestMpRoomStatus(animated, true);
					}, () =>
					{
						// Cancelling the retry ends the show animation and pops this view off the
						// navigation stack.
						FinishShowAnimation();
						navigation.PopViewController(true);
					}, true);
				}
			}, retry);
	}

    /// <summary>
    /// Moves the creator to the front and ranks every other pair as equal. For example, with
    /// creator uid 7 and members [3, 7, 5], member 7 sorts first; 3 and 5 compare as 0.
    /// </summary>
    private int MemberSorter(MpRoomStatusMemberInfo x,MpRoomStatusMemberInfo y)
    {
        if (x.uid==y.uid) return 0;

        if (x.uid==roomCreatedBy) return -1;

        if (y.uid==roomCreatedBy) return 1;
    
        return 0;
    }

	private void GotoCoopRoot()
	{
		// The co-op top view is created inactive and then swapped in through
		// navigation.ChangeViewController.
		UIViewController uiView = MenuManager.Instance.CreateCoopTopView();
		uiView.gameObject.SetActive(false);
		navigation.ChangeViewController(uiView, Vector3.zero, true, 3, null);
	}
}
