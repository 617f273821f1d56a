/*
 * Lists the room's members other than its creator and lets the user kick one. Initialize requests
 * the room status, and the list delegate is initialized only in the response callback, so
 * OnCreateItems sees the fetched model. Touching a row opens a confirmation dialog whose OK sends
 * the kick request, and success rebuilds the list. Both requests share the error routing: fatal
 * errors go to the title, errors that need leaving go to the title or the co-op top view, and the
 * rest offer a retry.
 */
using System;
using System.Collections;
using UnityEngine;

public class CoopKickListViewController : UIViewController
{
  /// <summary>
  /// Row height handed to the common list delegate.
  /// </summary>
  private static readonly float ItemHeight = 130f;
  [SerializeField]
  private GameObject commonListViewPrefab;
  [SerializeField]
  private GameObject anchor;
  private CommonMenuListViewDelegate commonListViewDelegate;
  private MpRoomStatusModel roomModel;

  /// <summary>
  /// Creates the list view and wires every delegate callback before Initialize can start the status
  /// request.
  /// </summary>
  protected override void Awake()
  {
    base.Awake();
    GameObject listViewObject = MenuFactory.Instance.CreateCommonMenuListView(this.anchor);
    CommonMenuListViewController listView = listViewObject.GetComponent<CommonMenuListViewController>();
    this.commonListViewDelegate = CommonMenuListViewDelegate.Create(listView, CoopKickListViewController.ItemHeight);
    this.commonListViewDelegate.onCreateHeader = new Action<ContentsHeaderViewController>(this.OnCreateHeader);
    this.commonListViewDelegate.onCreateItems = new Action(this.OnCreateItems);
    this.commonListViewDelegate.onFinishShowAnimation = new Action(this.FinishShowAnimation);
    this.commonListViewDelegate.onFinishHideAnimation = new Action(this.FinishHideAnimation);
    this.commonListViewDelegate.isAnimation = new Func<bool>(this.IsAnimation);
    this.commonListViewDelegate.onCellTouch = new Action<GameObject>(this.OnCellTouch);
  }

  protected override void Initialize(int arg, bool animated)
  {
    base.Initialize(arg, animated);
    // The list is not initialized here; the status response does it.
    this.RequestMpRoomStatus(animated, false);
  }

  protected override void Finish(bool animated)
  {
    base.Finish(animated);
    this.commonListViewDelegate.Finish(animated);
  }

  private void OnCreateHeader(ContentsHeaderViewController headerView)
  {
    headerView.SetTilte("map_f_mbr", false);
  }

  /// <summary>
  /// Does nothing until the status has arrived. The creator's uid is filtered out so that only
  /// kickable members are listed, and it is also passed to each panel.
  /// </summary>
  private void OnCreateItems()
  {
    if (this.roomModel == null || this.roomModel.members == null)
      return;
    int createdBy = this.roomModel.room.created_by;
    for (int index = 0; index < this.roomModel.members.Length; ++index)
    {
      MpRoomStatusMemberInfo member = this.roomModel.members[index];
      if (member.uid != createdBy)
      {
        GameObject panelObject = MenuFactory.Instance.CreateUserInfoPanel(true);
        panelObject.GetComponent<UserInfoPanelController>().SetupCoopMember(member, createdBy);
        UIScrollCellController cell = panelObject.GetComponent<UIScrollCellController>();
        this.commonListViewDelegate.AddList(cell);
      }
    }
  }

  private void OnCellTouch(GameObject obj)
  {
    SoundManager.Instance.PlayOK();
    // Reads back the member model that SetupCoopMember stored on the panel.
    MpRoomStatusMemberInfo model = obj.GetComponent<UserInfoPanelController>().GetModel<MpRoomStatusMemberInfo>();
    this.ShowKickMemberDialog(model);
  }

  private void ShowKickMemberDialog(MpRoomStatusMemberInfo kickUser)
  {
    // The confirm callback captures the uid, and the first attempt is sent with retry false.
    DialogManager.Instance.ShowCoopRoomKickConfirmDialog(kickUser, () => this.RequestMpKickMember(kickUser.uid, false), true);
  }

  /// <summary>
  /// The retry flag goes to the request, and the retry dialog calls this again with true.
  /// Cancelling the retry finishes the show animation and pops one view.
  /// </summary>
  private void RequestMpRoomStatus(bool animated, bool retry)
  {
    MenuManager.Instance.RequestMpRoomStatus(res =>
    {
      this.roomModel = res;
      this.commonListViewDelegate.Initialize(animated);
    }, errorCode =>
    {
      if (WWWManager.IsFatalError(errorCode))
      {
        DialogManager.Instance.ShowFatalErrorDialog(errorCode, () => SceneManager.Instance.GoToTitle());
      }
      else
      {
        if (WWWManager.IsNeedBackToTitleOrCoopTop(errorCode))
        {
          if (WWWManager.isMpNeedReturnToTitle(errorCode))
            DialogManager.Instance.ShowMpErrorDialog(errorCode, () => MpUtility.ErrorHandling(errorCode, null, false), false);
          else
            DialogManager.Instance.ShowMpErrorDialog(errorCode, () => MpUtility.ErrorHandling(errorCode, new Action(this.GotoCoopRoot), false), false);
        }
        else
          DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode, () => this.RequestMpRoomStatus(animated, true), () =>
          {
            this.FinishShowAnimation();
            this.navigation.PopViewController(true, 1);
          }, true);
      }
    }, retry);
  }

  private void RequestMpKickMember(int kickUserId, bool retry)
  {
    // Success recreates the list.
    MenuManager.Instance.RequestMpKickMember(kickUserId, () => this.commonListViewDelegate.Recreate(false), errorCode =>
    {
      if (WWWManager.IsFatalError(errorCode))
      {
        DialogManager.Instance.ShowFatalErrorDialog(errorCode, () => SceneManager.Instance.GoToTitle());
      }
      else
      {
        // A member who is already gone gets a simple dialog, then the list is recreated.
        if (errorCode == WWW_ERROR_CODE.MpRoomMemberNotFound)
        {
          DialogManager.Instance.ShowSimpleDialog(StringUtility.Dialogs.CoopRoomKickDialog.ErrorMemberNotFound, StringUtility.OK, () => this.commonListViewDelegate.Recreate(false), true, true);
        }
        else
        {
          // MpRoomNotFound is routed like the errors that return to the title.
          if (WWWManager.IsNeedBackToTitleOrCoopTop(errorCode) || errorCode == WWW_ERROR_CODE.MpRoomNotFound)
          {
            if (WWWManager.isMpNeedReturnToTitle(errorCode) || errorCode == WWW_ERROR_CODE.MpRoomNotFound)
              DialogManager.Instance.ShowMpErrorDialog(errorCode, () => MpUtility.ErrorHandling(errorCode, () => SceneManager.Instance.GoToTitle(), false), false);
            else
              DialogManager.Instance.ShowMpErrorDialog(errorCode, () => MpUtility.ErrorHandling(errorCode, new Action(this.GotoCoopRoot), false), false);
          }
          else
            DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode, () => this.RequestMpKickMember(kickUserId, true), null, true);
        }
      }
    }, retry);
  }

  private void GotoCoopRoot()
  {
    // The co-op top view is created inactive and handed to the navigation to switch to.
    UIViewController coopTopView = MenuManager.Instance.CreateCoopTopView();
    coopTopView.gameObject.SetActive(false);
    this.navigation.ChangeViewController(coopTopView, Vector3.zero, true, 4, null);
  }
}
