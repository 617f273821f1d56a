/*
 * Shows the main menu for a co-op room. Awake wires a shared list view to this controller's
 * callbacks. Initialize builds the list at once if room status is already cached, and otherwise
 * requests it first; show and hide animations drive a cut-in. The list holds four fixed entries
 * plus a fifth that depends on the player's role: a manage entry for the room master, or a red
 * quit entry for everyone else. Quitting runs a leavability check, a confirmation dialog and a
 * room-out request, then refreshes data and changes to the co-op top view. Both server requests
 * map errors to title, co-op top or retry flows.
 */
using UnityEngine;
using System;
using Ext;

public class CoopMenuViewController : UIAnimationViewController
{
	[SerializeField] GameObject commonListViewPrefab;
	[SerializeField] GameObject anchor;
	[SerializeField] UICutinController lapsCutin;

	private const float ItemHeight = 120f;
	private CommonMenuListViewDelegate commonListViewDelegate;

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
		// onCellTouch is left unassigned here; each entry carries its own action in its
		// MenuItemDescription.
		commonListViewDelegate.isAnimation = IsAnimation;
	}

	protected override void Initialize(int arg, bool animated)
	{
		base.Initialize(arg, animated);

		// With cached room status the list is built immediately; otherwise
		// commonListViewDelegate.Initialize runs only from the success callback of the status
		// request.
		if (MpUtility.RoomStatusExists())
		{
			commonListViewDelegate.Initialize(animated);
		}
		else
		{
			RequestRoomStatus(false, delegate
			{
				commonListViewDelegate.Initialize(animated);
			});
		}

		// The show animation starts right away either way, so it can run while the status request
		// is still pending.
		if (animated)
			StartShowAnimation(null, DefaultAnimationDuration);
	}

	protected override void Finish(bool animated)
	{
		base.Finish(animated);
		commonListViewDelegate.Finish(animated);
		if (animated)
			StartHideAnimation(null, DefaultAnimationDuration);
	}

	protected override void ShowAnimation(float normalizedTime)
	{
		// The normalized time from the base class is forwarded to the cut-in for both showing and
		// hiding.
		lapsCutin.ShowAnimation(normalizedTime);
	}

	protected override void HideAnimation(float normalizedTime)
	{
		lapsCutin.HideAnimation(normalizedTime);
	}

	private void OnCreateHeader(ContentsHeaderViewController headerView)
	{
		headerView.SetTilte("map_f_cmm", false);
	}

	private void OnCreateItems()
	{
		// One variable is reused for each entry; AddList is called after each assignment, so the
		// entries appear in the order they are added.
		MenuItemDescription description = null;

		description = new MenuItemDescription(
			() => StringUtility.Menu.Coop.Button.MemberList,
			CreateMemberListView
			);
		commonListViewDelegate.AddList(description);

		description = new MenuItemDescription(
			() => StringUtility.Menu.Coop.Button.Reward,
			CreateRewardView
			);
		commonListViewDelegate.AddList(description);

		description = new MenuItemDescription(
			() => StringUtility.Menu.Coop.Button.Option,
			ShowOptionDialog
			);
		commonListViewDelegate.AddList(description);

		description = new MenuItemDescription(
			() => StringUtility.Menu.Coop.Button.HowTo,
			ShowHowToDialog
			);
		commonListViewDelegate.AddList(description);

		// Exactly one of manage or quit is added, so the list always has five entries.
		if(MpUtility.IsRoomMaster())
		{
			description = new MenuItemDescription(
				() => StringUtility.Menu.Coop.Button.Manage,
				CreateManageView
				);
			commonListViewDelegate.AddList(description);
		}
		else
		{
			// Unlike the other entries, the label is passed as a plain string, and the last two
			// arguments are MpUtility.GetRoomLeavableAtTitle and MpUtility.GetRoomLeavableAtBody.
			// The initializer sets a red background and the RoomExit type.
			description = new MenuItemDescription(
				StringUtility.Menu.Coop.Button.Quit,
				ShowQuitMapDialog,null,null,null,MpUtility.GetRoomLeavableAtTitle,MpUtility.GetRoomLeavableAtBody)
			{
				bgColor = Defs.Colors.Menu.RedButton,
				type = MenuItemDescription.ItemType.RoomExit
			};
			commonListViewDelegate.AddList(description);
		}
	}

	private void CreateMemberListView()
	{
		GameObject uiObject = MenuFactory.Instance.CreateCoopMemberView();
		CoopMemberViewController controller = uiObject.GetComponent<CoopMemberViewController>();
		// Each pushed view is deactivated first and handed to navigation.PushViewController
		// inactive, the same order as in CreateRewardView and CreateManageView.
		uiObject.SetActive(false);
		navigation.PushViewController(controller, Vector3.zero, true);
	}

	private void CreateRewardView()
	{
		GameObject uiObject = MenuFactory.Instance.CreateCoopRewardView();
		CoopRewardViewController controller = uiObject.GetComponent<CoopRewardViewController>();
		uiObject.SetActive(false);
		navigation.PushViewController(controller, Vector3.zero, true);
	}

	private void ShowOptionDialog()
	{
		DialogManager.Instance.ShowCoopOptionDialog();
	}

	private void ShowHowToDialog()
	{
		DialogManager.Instance.ShowNativeBrowser(GameUtility.URL_COOP_MAP);
	}

	private void CreateManageView()
	{
		GameObject uiObject = MenuFactory.Instance.CreateCoopManageView();
		CoopManageViewController controller = uiObject.GetComponent<CoopManageViewController>();
		uiObject.SetActive(false);
		navigation.PushViewController(controller, Vector3.zero, true);
	}

	private void ShowQuitMapDialog()
	{
		// This local check stops the confirmation from opening at all; the server can still refuse
		// with MpRoomLeaveNotAllowTime, which RequestRoomOut handles.
		if(!MpUtility.IsRoomLeavable())
		{
			MenuManager.Instance.ShowRoomLeaveNotAllowTimeErrorDialog();
			return;
		}

		// The warning version of the body is used while any openable treasure remains.
		string DialogBody = MpUtility.AnyOpenableTreasureLeft() ?
			StringUtility.Dialogs.CoopRoomQuitDialog.BodyTreasureNotice : StringUtility.Dialogs.CoopRoomQuitDialog.Body;

		DialogManager.Instance.ShowYesNoDialog(
			StringUtility.Dialogs.CoopRoomQuitDialog.Title,
			DialogBody,
			StringUtility.Dialogs.CoopRoomQuitDialog.Quit,
			StringUtility.BACK,
			() => RequestRoomOut(false)
			);
	}


	/// <summary>
	/// onCompleted runs only on success. The retry dialog re-issues the request with retry true and
	/// the same callback, and its cancel action is null.
	/// </summary>
	private void RequestRoomStatus(bool retry,Action onCompleted)
	{
		MenuManager.Instance.RequestMpRoomStatus(
			(roomStatus) => 
			{ 
				ActionUtility.SafeInvoke(onCompleted);
			},
			(errorCode) =>
			{
				// Fatal errors are checked first and always go to the title screen. Multiplayer
				// errors go to the title or the co-op top depending on isMpNeedReturnToTitle.
				if(WWWManager.IsFatalError(errorCode))
				{
					DialogManager.Instance.ShowFatalErrorDialog(errorCode, () => SceneManager.Instance.GoToTitle());
				}
				else if(WWWManager.IsNeedBackToTitleOrCoopTop(errorCode))
				{
					if(WWWManager.isMpNeedReturnToTitle(errorCode))
					{
						DialogManager.Instance.ShowMpErrorDialog(errorCode, () =>
							MpUtility.ErrorHandling(errorCode, () => SceneManager.Instance.GoToTitle()), false);
					}
					else
					{
						DialogManager.Instance.ShowMpErrorDialog(errorCode, () =>
							MpUtility.ErrorHandling(errorCode, () => GotoCoopRoot()), false);
					}
				}
				else
				{
					DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode, () =>
					{
						RequestRoomStatus(true, onCompleted);
					}, null, false);
				}
			}, retry);
	}

	private void RequestRoomOut(bool retry)
	{
		MenuManager.Instance.RequestMpRoomOut(() => 
		{
			// After leaving, real-time data and user info are checked before the co-op top view
			// replaces this one.
			MenuManager.Instance.CheckRtDataAndUserInfoUpdate(() =>GotoCoopRoot());
		}
		,(errorCode) =>
		{
			if (WWWManager.IsFatalError(errorCode))
			{
				DialogManager.Instance.ShowFatalErrorDialog(errorCode, () => SceneManager.Instance.GoToTitle());
			}
			else if (errorCode == WWW_ERROR_CODE.MpRoomLeaveNotAllowTime)
			{
				// Pending operations are cancelled before the not-allowed-time dialog is shown,
				// and the player stays in this menu.
				WWWManager.Instance.CancelOperations(false);
				MenuManager.Instance.ShowRoomLeaveNotAllowTimeErrorDialog();
			}
			else if (WWWManager.IsNeedBackToTitleOrCoopTop(errorCode) || errorCode == WWW_ERROR_CODE.MpRoomNotFound)
			{
				if (WWWManager.isMpNeedReturnToTitle(errorCode) || errorCode == WWW_ERROR_CODE.MpRoomNotFound)
				{
					DialogManager.Instance.ShowMpErrorDialog(errorCode, () =>
					MpUtility.ErrorHandling(errorCode, () => SceneManager.Instance.GoToTitle()), false);
				}
				else
				{
					DialogManager.Instance.ShowMpErrorDialog(errorCode, () =>
					MpUtility.ErrorHandling(errorCode, () => GotoCoopRoot()), false);
				}
			}
			else
			{
				// Other failures offer a retry that calls RequestRoomOut with retry true; there is
				// no cancel action.
				DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode, () =>
				{
					RequestRoomOut(true);
				}, null, false);
			}
		}
		,retry
		);
	}

	private void GotoCoopRoot()
	{
		UIViewController uiView = MenuManager.Instance.CreateCoopTopView();
		uiView.gameObject.SetActive(false);
		navigation.ChangeViewController(uiView, Vector3.zero, true, 2, null);
	}
}
