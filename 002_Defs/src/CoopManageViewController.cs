/*
 * Room management menu built on a shared common list view. Awake creates the list and wires the
 * header and item builders and the animation hooks into CommonMenuListViewDelegate. Initialize
 * reads whether the room accepts joins, then initializes the list or rebuilds it. The list has
 * three items: kick members, toggle the room open or closed, and quit. The toggle and quit items
 * send server requests whose errors go to the title, the co-op top or a retry.
 */
using UnityEngine;

public class CoopManageViewController : UIViewController
{
  /// <summary>
  /// Row height handed to the list delegate when it is created.
  /// </summary>
  static readonly float ItemHeight = 120f;

  [SerializeField]
  GameObject commonListViewPrefab;

  [SerializeField]
  GameObject anchor;

  private CommonMenuListViewDelegate commonListViewDelegate;

  /// <summary>
  /// Mirrors the server room state: set from DenyJoining in Initialize and changed only after a
  /// successful status change.
  /// </summary>
  bool isRoomOpen = true; // ルーム開放のON/OFF

  protected override void Awake()
  {
    base.Awake();

    GameObject itemObj = MenuFactory.Instance.CreateCommonMenuListView(anchor);
    CommonMenuListViewController commonListView = itemObj.GetComponent<CommonMenuListViewController>();
    commonListViewDelegate = CommonMenuListViewDelegate.Create(commonListView, ItemHeight);
    commonListViewDelegate.onCreateHeader = OnCreateHeader;
    commonListViewDelegate.onCreateItems = OnCreateItems;
    commonListViewDelegate.onFinishShowAnimation = FinishShowAnimation;
    commonListViewDelegate.onFinishHideAnimation = FinishHideAnimation;
    commonListViewDelegate.isAnimation = IsAnimation;
  }

  protected override void Initialize(int arg, bool animated)
  {
    base.Initialize(arg, animated);

    isRoomOpen = !MpManager.Instance.roomStat.room.DenyJoining;

    // When the delegate's Initialize returns false, the list is rebuilt with Recreate(true).
    if (!commonListViewDelegate.Initialize(animated))
    {
      commonListViewDelegate.Recreate(true);
    }
  }

  protected override void Finish(bool animated)
  {
    base.Finish(animated);

    commonListViewDelegate.Finish(animated);
  }

  void OnCreateHeader(ContentsHeaderViewController headerView)
  {
    headerView.SetTilte("map_f_rkm", false);
  }

  void OnCreateItems()
  {
    MenuItemDescription desc = null;

    desc = new MenuItemDescription(
        () => StringUtility.Menu.Coop.Button.Kick,
        () =>
        {
          CreateMemberKickListView();
        }
    )
    {
      // Kicking is disabled unless the room has at least two members: a count of 1 disables it and
      // 2 enables it.
      disabled = MpUtility.GetRoomMemberCount() <= 1
    };
    commonListViewDelegate.AddList(desc);

    // The label comes from GetRoomStatusButtonText, which names the action opposite to the current
    // state.
    desc = new MenuItemDescription(
        GetRoomStatusButtonText,
        () =>
        {
          ChangeRoomStatus();
        }
    )
    {
      // Once the last boss has been defeated, the open and close toggle is disabled.
      disabled = MenuManager.Instance.HasDefeatedLastBoss()
    };
    commonListViewDelegate.AddList(desc);

    desc = new MenuItemDescription(
        StringUtility.Menu.Coop.Button.Quit,
        () =>
        {
          ShowQuitMapDialog();
        },
        null,
        null,
        null,
        MpUtility.GetRoomLeavableAtTitle,
        MpUtility.GetRoomLeavableAtBody
    )
    {
      // The quit item is drawn with the red button color and typed as RoomExit.
      bgColor = Defs.Colors.Menu.RedButton,
      type = MenuItemDescription.ItemType.RoomExit
    };
    commonListViewDelegate.AddList(desc);
  }

  void CreateMemberKickListView()
  {
    GameObject kickListObj = MenuFactory.Instance.CreateCoopKickListView();
    CoopKickListViewController kickListController = kickListObj.GetComponent<CoopKickListViewController>();
    kickListObj.SetActive(false);
    navigation.PushViewController(kickListController, Vector3.zero, true);
  }

  /// <summary>
  /// Requests the opposite state. If isRoomOpen is true, false is sent; on success isRoomOpen
  /// becomes false, the close message is shown and the button label turns to RoomOpen. A failure
  /// leaves the state and the label unchanged.
  /// </summary>
  void ChangeRoomStatus()
  {
    RequestChangeRoomStatus(!isRoomOpen, false);
  }

  void RequestChangeRoomStatus(bool roomOpen, bool retry)
  {
    MenuManager.Instance.RequestMpChangeStatus(roomOpen, () =>
    {
      isRoomOpen = roomOpen;
      string body = isRoomOpen ? StringUtility.Dialogs.CoopRoomStatusDialog.BodyRoomOpen :
        StringUtility.Dialogs.CoopRoomStatusDialog.BodyRoomClose;
      DialogManager.Instance.ShowSimpleDialog(body,
                                              StringUtility.YES,
                                              null);
    }, errorCode =>
    {
      if (WWWManager.IsFatalError(errorCode))
      {
        // サーバーとの通信で想定外エラーが出たら、あきらめてタイトルに戻ることを促す
        DialogManager.Instance.ShowFatalErrorDialog(errorCode,
                                                    () =>
                                                    {
                                                      SceneManager.Instance.GoToTitle();
                                                    });
      }
      else if (WWWManager.IsNeedBackToTitleOrCoopTop(errorCode))
      {
        if (WWWManager.isMpNeedReturnToTitle(errorCode))
        { //タイトルに戻す時だけメッセージ変更
          DialogManager.Instance.ShowMpErrorDialog(errorCode, () =>
          {
            MpUtility.ErrorHandling(errorCode, () =>
            {
              SceneManager.Instance.GoToTitle();
            });
          }, false);
        }
        else
        {
          DialogManager.Instance.ShowMpErrorDialog(errorCode, () =>
          {
            MpUtility.ErrorHandling(errorCode, GotoCoopRoot);
          },false);
        }
      }
      else
      {
        DialogManager.Instance.ShowRetryDialog(
          StringUtility.ERROR_COMMUNICATION_TITLE,
          StringUtility.COMMUNICATION_RETRY,
          errorCode,
          () =>
          {
            // The retry resends the same target value instead of toggling again.
            RequestChangeRoomStatus(roomOpen, true);
          });
      }
    }, retry);
  }

  string GetRoomStatusButtonText()
  {
    return isRoomOpen ? StringUtility.Menu.Coop.Button.RoomClose : StringUtility.Menu.Coop.Button.RoomOpen;
  }

  void ShowQuitMapDialog()
  {
    // ルーム退出許可時間判定
    if (!MpUtility.IsRoomLeavable())
    {
      MenuManager.Instance.ShowRoomLeaveNotAllowTimeErrorDialog();
    }
    else
    {
      // The quit text warns when openable treasure remains; the leave-time check has to pass
      // before any dialog is shown.
      var body = MpUtility.AnyOpenableTreasureLeft() ?
        StringUtility.Dialogs.CoopRoomQuitDialog.BodyTreasureNotice :
        StringUtility.Dialogs.CoopRoomQuitDialog.Body;

      DialogManager.Instance.ShowYesNoDialog(
        StringUtility.Dialogs.CoopRoomQuitDialog.Title,
        body,
        StringUtility.Dialogs.CoopRoomQuitDialog.Quit,
        StringUtility.BACK,
        () =>
        {
          RequestRoomOut(false);
        });
    }
  }

  /// <summary>
  /// On success the real-time data and user info are checked before moving to the co-op top. A
  /// leave-time error cancels pending requests and shows the not-allowed dialog. A room-not-found
  /// error is handled like a return-to-title error.
  /// </summary>
  void RequestRoomOut(bool retry)
  {
    MenuManager.Instance.RequestMpRoomOut(
      () =>
      {
        MenuManager.Instance.CheckRtDataAndUserInfoUpdate(
          GotoCoopRoot
          );
      },
      errorCode =>
      {
        if (WWWManager.IsFatalError(errorCode))
        {
          // サーバーとの通信で想定外エラーが出たら、現在の進行状態を無にしてタイトルに戻ることを促す
          DialogManager.Instance.ShowFatalErrorDialog(errorCode, () =>
          {
            SceneManager.Instance.GoToTitle();
          });
        }
        //ルーム退出時間切れ中。入り直し。
        else if (errorCode == WWW_ERROR_CODE.MpRoomLeaveNotAllowTime)
        {
          WWWManager.Instance.CancelOperations(false);
          MenuManager.Instance.ShowRoomLeaveNotAllowTimeErrorDialog();
        }
        else if (WWWManager.IsNeedBackToTitleOrCoopTop(errorCode) || errorCode == WWW_ERROR_CODE.MpRoomNotFound)
        {
          if (WWWManager.isMpNeedReturnToTitle(errorCode)
            || errorCode == WWW_ERROR_CODE.MpRoomNotFound //ルームが見つからない
          )
          { //タイトルに戻す時だけメッセージ変更
            DialogManager.Instance.ShowMpErrorDialog(errorCode, () =>
            {
              MpUtility.ErrorHandling(errorCode, () =>
              {
                SceneManager.Instance.GoToTitle();
              });
            },false);
          }
          else
          {
            DialogManager.Instance.ShowMpErrorDialog(errorCode, () =>
            {
              MpUtility.ErrorHandling(errorCode, GotoCoopRoot);
            }, false);
          }
        }
        else
        {
          DialogManager.Instance.ShowRetryDialog(
            StringUtility.ERROR_COMMUNICATION_TITLE,
            StringUtility.COMMUNICATION_RETRY,
            errorCode,
            () =>
            {
              RequestRoomOut(true);
            });
        }
      },
      retry
      );
  }

  /// <summary>
  /// Replaces this view with a fresh co-op top view, which is created inactive.
  /// </summary>
  void GotoCoopRoot()
  {
    var coopTop = MenuManager.Instance.CreateCoopTopView();
    coopTop.gameObject.SetActive(false);
    navigation.ChangeViewController(coopTop, Vector3.zero,
                                    true, 3, null);
  }
}
