/*
 * Lobby waiting screen: shows the lobby name, the waiting count, info texts and the exit and
 * reward buttons. While enabled it registers match callbacks with MpManager, and these only store
 * the latest lobby status. Update applies the stored status once no animation or dialog is active:
 * it refreshes the count, and on a match it shows a dialog, fetches fresh room status and moves to
 * the co-op top. Exit confirms and then requests lobby out, which returns to the co-op top on
 * success, while reward pushes the reward view. Request errors are routed by code to dialogs, the
 * co-op top or a retry.
 */
using Ext;
using System;
using UnityEngine;

public class CoopLobbyViewController : UIViewController
{

  [SerializeField]
  GameObject[] slideObjs;

  [SerializeField]
  tk2dTextMesh titleLabel;

  [SerializeField]
  UIShadowTextController countLabel;

  [SerializeField]
  tk2dTextMesh infoLabel;

  [SerializeField]
  tk2dTextMesh infoLabel2;

  [SerializeField]
  tk2dTextMesh exitButtonLabel;

  [SerializeField]
  tk2dTextMesh rewardButtonLabel;

  // Header
  [SerializeField]
  GameObject headerPrefab;

  ContentsHeaderViewController headerView;

  /// <summary>
  /// Set by Init on the first Initialize, so the header is built only once.
  /// </summary>
  bool isInitialized = false;

  UISlideAnimController slideAnim;

  // マッチングステータスの監視用
  MpLobbyStatusModel lobbyStatus;


  /// <summary>
  /// Registers the serialized slide objects as the slide animation's cells once.
  /// </summary>
  protected override void Awake()
  {
    slideAnim = GetComponent<UISlideAnimController>();
    slideAnim.SetCell(slideObjs);
  }

  protected override void Start()
  {
    UnityUtility.SetText(titleLabel, MpUtility.GetLobbyName());

    // Shows MpManager's waiting count until the first status update replaces it.
    UpdateLobbyCount(MpManager.Instance.nWaitingLobby);

    UnityUtility.SetText(infoLabel, StringUtility.Menu.Coop.LobbyInfo);

    // アカウントに紐づいてないことの警告メッセージ
    UnityUtility.SetText(infoLabel2, StringUtility.Menu.Coop.LobbyInfo2);

    // 退出ボタン文言
    UnityUtility.SetText(exitButtonLabel, StringUtility.Menu.Coop.LobbyExitButton);

    // 報酬ボタン文言
    UnityUtility.SetText(rewardButtonLabel, StringUtility.Menu.Coop.Button.Reward);
  }

  protected override void Update()
  {
    // While this guard holds, a status that arrives stays in lobbyStatus, and a newer arrival
    // overwrites it before it is handled.
    if (IsAnimation() || slideAnim.Playing || DialogManager.Instance.IsShowDialog)
    {
      return;
    }

    // イベント期間終了のチェック.
    MpEventDateMasterModel mpEventDate = MpUtility.GetEventMaster();
    // A null event master is treated as the event having ended, and the dialog sends the tab back
    // to its home root.
    if (mpEventDate == null)
    {
      DialogManager.Instance
        .ShowSimpleDialog(StringUtility.Menu.Coop.EventFinished,
                          StringUtility.YES, () =>
      {
        MenuManager.Instance.GetTab().HomeBackRoot();
      }, true, true);
    }

    if (lobbyStatus != null)
    {
      UpdateLobbyCount(lobbyStatus.waitings);

      if (lobbyStatus.status == MpMatchingLobbyStat.Matched)
      { // マッチング成功.
        DialogManager.Instance.ShowDialog(
          StringUtility.Menu.Coop.LobbyMatchedTitle,
          StringUtility.Menu.Coop.LobbyMatchedBody,
          StringUtility.OK,
          () =>
          {
            MenuManager.Instance.ClearMpRoomStatusCache();
            // The room status cache is cleared first, so this request fetches new data before the
            // move to the co-op top.
            RequestMpRoomStatus(GotoCoopRoot, false);
          }
        );
      }

      // Clearing the stored status means each arrival is handled on one frame only.
      lobbyStatus = null;
    }
  }

  /// <summary>
  /// Init runs only the first time; every Initialize shows the header and slides in, then starts
  /// the menu BGM.
  /// </summary>
  protected override void Initialize(int arg, bool animated)
  {
    if (!isInitialized)
    {
      Init();
    }

    headerView.Show(animated);
    slideAnim.Show(animated, FinishShowAnimation);

    // BGM再生
    MenuManager.Instance.PlayMusic(Defs.Sound.Bgm.Menu);

    MenuManager.Instance.OnNewMapConfirmed();
  }

  protected override void Finish(bool animated)
  {
    base.Finish(animated);

    headerView.Hide(animated);
    slideAnim.Hide(animated, FinishHideAnimation);
  }

  /// <summary>
  /// The match callbacks are bound only while this object is enabled; OnDisable removes them unless
  /// MpManager is already gone.
  /// </summary>
  void OnEnable()
  {
    MpManager.Instance.Callback.UpdatedLobbyMatch = UpdatedLobbyMatch;
    MpManager.Instance.Callback.FinishedLobbyMatch = FinishedLobbyMatch;
  }

  void OnDisable()
  {
    if (MpManager.IsNullInstance)
    {
      return; // ないならいい
    }

    MpManager.Instance.Callback.UpdatedLobbyMatch = null;
    MpManager.Instance.Callback.FinishedLobbyMatch = null;
  }

  void Init()
  {
    isInitialized = true;

    CreateHeader();
  }

  void CreateHeader()
  {
    var headerObj = Instantiate(headerPrefab) as GameObject;
    headerObj.transform.parent = gameObject.transform;
    headerObj.transform.localPosition = UnityEngine.Vector3.zero;

    headerView = headerObj.GetComponent<ContentsHeaderViewController>();
    headerView.Build(null, ContentsHeaderViewController.ChangeType.None, ContentsHeaderViewController.ChangeType.None);

    headerView.SetOffset(Defs.Menu.ContentsHeaderCameraOffsetX, Defs.Menu.ContentsHeaderCameraOffsetY);
    headerView.SetTilte("mcm_f_lsct", false);
  }

  /// <summary>
  /// Pending requests are cancelled first, so a request still retrying does not run alongside the
  /// lobby-out request.
  /// </summary>
  void TriggerExit(int index)
  {
    if (IsAnimation() || slideAnim.Playing || DialogManager.Instance.IsShowDialog)
    {
      return;
    }

    // リトライ中にロビーなどさまよっている可能性もあったりするのでリトライは打ち切る
    if (WWWManager.Instance.IsLoading)
    {
      WWWManager.Instance.CancelOperations(false);
    }

    DialogManager.Instance.ShowYesNoDialog(
      StringUtility.Menu.Coop.LobbyOutConfirmTitle,
      StringUtility.Menu.Coop.LobbyOutConfirmBody,
      StringUtility.Menu.Coop.LobbyOut,
      StringUtility.BACK,
      () =>
      {
        RequestMpLobbyOut(false);
      });
  }

  /// <summary>
  /// Same guards and cancellation as exit, then pushes the reward view on top of this one.
  /// </summary>
  void TriggerReward(int index)
  {
    if (IsAnimation() || slideAnim.Playing || DialogManager.Instance.IsShowDialog)
    {
      return;
    }

    if (WWWManager.Instance.IsLoading)
    {
      WWWManager.Instance.CancelOperations(false);
    }

    CreateRewardView();
  }

  /// <summary>
  /// Both callbacks only store the status; Update processes it later on the main loop.
  /// </summary>
  void UpdatedLobbyMatch(MpLobbyStatusModel lobbyStatus_)
  {
    lobbyStatus = lobbyStatus_;
  }

  void FinishedLobbyMatch(MpLobbyStatusModel lobbyStatus_)
  {
    lobbyStatus = lobbyStatus_;
  }

  /// <summary>
  /// Formats the count into the localized LobbyCount text.
  /// </summary>
  void UpdateLobbyCount(int count)
  {
    UnityUtility.SetText(countLabel, string.Format(StringUtility.Menu.Coop.LobbyCount, count));
  }

  /// <summary>
  /// Success calls onCompleted. Fatal errors only show a dialog, title or co-op-top errors go
  /// through MpUtility.ErrorHandling, and other errors retry with the same completion and retry set
  /// to true.
  /// </summary>
  void RequestMpRoomStatus(Action onCompleted, bool retry)
  {
    MenuManager.Instance.RequestMpRoomStatus(
      res =>
      {
        onCompleted.SafeInvoke();
      },
      errorCode =>
      {
        if (WWWManager.IsFatalError(errorCode))
        {
          // サーバーとの通信で想定外エラーが出たらルーム情報チェックはあきらめる
          DialogManager.Instance.ShowFatalErrorDialog(errorCode);
        }
        else if (WWWManager.IsNeedBackToTitleOrCoopTop(errorCode))
        {
          if (WWWManager.isMpNeedReturnToTitle(errorCode))
            DialogManager.Instance.ShowMpErrorDialog(errorCode, () =>
            {
              MpUtility.ErrorHandling(errorCode);
            }, false);
          else
            DialogManager.Instance.ShowMpErrorDialog(errorCode, () =>
            {
              MpUtility.ErrorHandling(errorCode, GotoCoopRoot, false);
            }, false);
        }
        else
        {
          DialogManager.Instance.ShowRetryDialog(
            StringUtility.ERROR_COMMUNICATION_TITLE,
             StringUtility.COMMUNICATION_RETRY,
             errorCode,
             () =>
             {
               RequestMpRoomStatus(onCompleted, true);
             },
             true
             );
        }
      },
      retry
      );
  }

  /// <summary>
  /// A successful lobby-out goes straight to GotoCoopRoot, and the errors are routed the same way
  /// as for room status; the retry dialog gets a null cancel action.
  /// </summary>
  void RequestMpLobbyOut(bool retry)
  {
    MenuManager.Instance.RequestMpLobbyOut(
      GotoCoopRoot,
      errorCode =>
      {
        if (WWWManager.IsFatalError(errorCode))
        {
          // サーバーとの通信で想定外エラーが出たらロビーチェックはあきらめる
          DialogManager.Instance.ShowFatalErrorDialog(errorCode);
        }
        else if (WWWManager.IsNeedBackToTitleOrCoopTop(errorCode))
        {
          if (WWWManager.isMpNeedReturnToTitle(errorCode))
            DialogManager.Instance.ShowMpErrorDialog(errorCode, () =>
            {
              MpUtility.ErrorHandling(errorCode);
            }, false);
          else
            DialogManager.Instance.ShowMpErrorDialog(errorCode, () =>
            {
              MpUtility.ErrorHandling(errorCode, GotoCoopRoot, false);
            }, false);
        }
        else
        {
          DialogManager.Instance.ShowRetryDialog(
            StringUtility.ERROR_COMMUNICATION_TITLE,
             StringUtility.COMMUNICATION_RETRY,
             errorCode,
             () =>
             {
               RequestMpLobbyOut(true);
             },
             null,
             false
             );
        }
      },
      retry
      );
  }

  void GotoCoopRoot()
  {
    var coopTop = MenuManager.Instance.CreateCoopTopView();
    coopTop.gameObject.SetActive(false);
    navigation.ChangeViewController(coopTop, Vector3.zero,
                                    true, 1, null);
  }

  /// <summary>
  /// The reward view is created inactive and pushed on top, so this lobby view stays underneath it.
  /// </summary>
  void CreateRewardView()
  {
    var rewardObj = MenuFactory.Instance.CreateCoopRewardView();
    var rewardController = rewardObj.GetComponent<CoopRewardViewController>();

    rewardObj.SetActive(false);

    navigation.PushViewController(rewardController, Vector3.zero, true);
  }
}
