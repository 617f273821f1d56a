/*
 * Shows a scrolling list of co-op lobbies fetched from the server and lets the player confirm
 * joining one. Initialize builds the header once, locks scrolling and fades in, then requests the
 * list. When the list arrives it builds one cell per lobby and plays the slide-in, whose callback
 * unlocks scrolling and runs a one-time tutorial check before finishing the show animation. Finish
 * reverses this: it hides the header, unlocks scrolling, fades out and slides out. Joining goes
 * through a confirm dialog and a lobby-in request, and on success the navigation switches to the
 * lobby view; each request routes its error codes to the title, the co-op top, a pop or a retry
 * dialog.
 */
using Ext;
using System;
using UnityEngine;

public class CoopLobbyListViewController : UIViewController, IContentsHeaderView
{

  [SerializeField]
  GameObject headerPrefab;

  /// <summary>
  /// Created lazily by CreateHeader and kept afterwards, so a later Initialize reuses the same
  /// header instead of instantiating another.
  /// </summary>
  ContentsHeaderViewController headerView;

  [SerializeField]
  UIShadowTextController infoLabel;

  /// <summary>
  /// These three components are looked up in Awake from this object (the scroll controller from its
  /// children); Initialize and Finish use them without null checks.
  /// </summary>
  UISlideAnimController mSlideAnimController;
  UIScrollViewController mScrollController;

  AlphaAnimationController alphaAnimation;

  #region -- easy scroll --------
  public void ChangeMessage(int index)
  {
  }

  /// <summary>
  /// Ignored while the view is animating; TriggerTop passes true and TriggerTopLong passes false,
  /// and the flag goes unchanged to the scroll controller along with true as its second argument.
  /// </summary>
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
  #endregion

  protected override void Awake()
  {
    base.Awake();

    mSlideAnimController = GetComponent<UISlideAnimController>();
    mScrollController = GetComponentInChildren<UIScrollViewController>();
    alphaAnimation = GetComponent<AlphaAnimationController>();
  }

  /// <summary>
  /// Initialize shows the header and the fade first, and the slide-in only after the server list
  /// has arrived and the cells exist.
  /// </summary>
  protected override void Initialize(int arg, bool animated)
  {
    base.Initialize(arg, animated);

    CreateHeader();

    // Scrolling stays locked until ShowedCallback unlocks it once the slide-in ends.
    mScrollController.OnLock();

    headerView.Show(animated, null);
    if (animated)
    {
      alphaAnimation.StartAppear(null);
    }
    else
    {
      alphaAnimation.SetAlpha(1f);
    }

    // The first request passes retry as false; this completion runs only from the success path of
    // RefreshList, so on an error no cells are built here.
    RefreshList(false, res =>
    {
      CreateItems(res);

      // The slide-in is given the scroll controller's top visible index and ends in
      // ShowedCallback.
      mSlideAnimController.Show(mScrollController.GetShowTopIndex(), animated, ShowedCallback);
    });
  }

  protected override void Finish(bool animated)
  {
    base.Finish(animated);

    // Finish can run before Initialize has created the header, so it is checked for null here.
    if (headerView != null)
    {
      headerView.Hide(animated, null);
    }

    mScrollController.OffLock();

    // The slide-out ends in HidedCallBack, which unlocks scrolling again and finishes the hide
    // animation.
    alphaAnimation.StartDisappear(null);
    mSlideAnimController.Hide(mScrollController.GetShowTopIndex(), animated, HidedCallBack);
  }

  protected override void Start()
  {
    UnityUtility.SetText(infoLabel, StringUtility.Menu.Coop.LobbyListInfo);
  }

  /// <summary>
  /// Returns early when the header exists, so it is built at most once per controller.
  /// </summary>
  void CreateHeader()
  {
    if (headerView != null)
    {
      return;
    }
    GameObject headerObj = Instantiate(headerPrefab);
    headerObj.transform.parent = gameObject.transform;
    headerObj.transform.localPosition = UnityEngine.Vector3.zero;
    headerView = headerObj.GetComponent<ContentsHeaderViewController>();
    // This controller is passed as the header's IContentsHeaderView.
    headerView.Build(this, ContentsHeaderViewController.ChangeType.None, ContentsHeaderViewController.ChangeType.None);
    headerView.SetTilte("mcm_f_lsct", false);
    headerView.SetOffset(Defs.Menu.ContentsHeaderCameraOffsetX, Defs.Menu.ContentsHeaderCameraOffsetY);
  }

  /// <summary>
  /// Resets the scroll controller, then adds one cell per model in array order. Invalid lobbies are
  /// still listed but disabled: three models, one invalid, give three cells, one disabled. A null
  /// array leaves the list empty, yet SetCell is still called with the current cell array.
  /// </summary>
  void CreateItems(MpLobbyListModel[] res)
  {
    mScrollController.Initialize(true);

    if (res != null)
    {
      for (int i = 0; i < res.Length; i++)
      {
        MpLobbyListModel item = res[i];

        GameObject itemObj = MenuFactory.Instance.CreateCoopLobbyListItem();
        CoopLobbyListItemController itemController = itemObj.GetComponent<CoopLobbyListItemController>();
        itemController.Setup(item);
        itemObj.transform.parent = gameObject.transform;

        UIScrollCellController cell = itemObj.GetComponent<UIScrollCellController>();
        // Points the cell at this view's object.
        cell.targetObject = gameObject;
        cell.Disabled = !item.IsValid;
        mScrollController.AddCell(cell);
      }
    }
    mSlideAnimController.SetCell(mScrollController.CellArray);
  }

  /// <summary>
  /// Scrolling is unlocked before the tutorial check, and FinishShowAnimation is passed as the
  /// continuation, so the show animation counts as finished only after the tutorial path ends.
  /// </summary>
  void ShowedCallback()
  {
    mScrollController.OffLock();

    // 解放されたタイミングでのチュートリアル表示
    CheckCoop2Tutorial(FinishShowAnimation);
  }

  void HidedCallBack()
  {
    mScrollController.OffLock();
    FinishHideAnimation();
  }

  /// <summary>
  /// The retry flag is passed through to the request. Errors are checked in order: fatal first,
  /// then title or co-op top, then a vanished guild, and anything else gives a retry dialog.
  /// </summary>
  void RefreshList(bool retry, Action<MpLobbyListModel[]> onCompleted)
  {
    MenuManager.Instance.RequestMpLobbyGet(
      res =>
      {
        ActionUtility.SafeInvoke(onCompleted, res);
      },
      errorCode =>
      {
        // A fatal error ends at the title screen once the dialog closes.
        if (WWWManager.IsFatalError(errorCode))
        {
          // サーバーとの通信で想定外エラーが出たらロビーチェックはあきらめる
          DialogManager.Instance.ShowFatalErrorDialog(errorCode, () =>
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
                MpUtility.ErrorHandling(errorCode, GotoCoopRoot, false);
              },false);
          }
        }
        else if (errorCode == WWW_ERROR_CODE.GuildHasGone)
        {
          // The pending communication state is cleared before the dialog is shown.
          WWWManager.Instance.Clear();

          DialogManager.Instance.ShowSimpleDialog(
            StringUtility.GUILD_HAS_GONE,
            StringUtility.YES,
            () =>
              {
                // The slide-in never ran because the list failed, so the show animation is
                // finished here before popping one level.
                FinishShowAnimation();
                navigation.PopViewController(true, 1);
              });
        }
        else
        {
          DialogManager.Instance.ShowRetryDialog(
            StringUtility.ERROR_COMMUNICATION_TITLE,
            StringUtility.COMMUNICATION_RETRY,
            errorCode,
            () =>
            {
              // Retrying keeps the same completion, so a later success still builds the cells for
              // the first Initialize.
              RefreshList(true, onCompleted);
            },
            () =>
                 {
                   FinishShowAnimation();   // ダイアログ出たときにinfoLabelをタップ禁止状態にしないよう、前のタブに戻る時にアニメさせる
                   navigation.PopViewController(true, 1);
                },
            false
            );
        }
      },
      retry
      );
  }

  /// <summary>
  /// Ignored while the view animates or any dialog is open. Reads the lobby model stored on the
  /// given item and shows a join confirmation that names that lobby.
  /// </summary>
  void RecievedCellMessage(GameObject obj)
  {
    if (IsAnimation() || DialogManager.Instance.IsShowDialog)
    {
      return;
    }

    CoopLobbyListItemController itemController = obj.GetComponent<CoopLobbyListItemController>();
    MpLobbyListModel lobbyModel = itemController.ListModel;
    DialogManager.Instance.ShowYesNoDialog(
      StringUtility.Dialogs.CoopLobbyJoinConfirmDialog.Title,
      string.Format(StringUtility.Dialogs.CoopLobbyJoinConfirmDialog.Body, lobbyModel.name),
      StringUtility.Dialogs.CoopLobbyJoinConfirmDialog.Join,
      StringUtility.BACK,
      () =>
        {
          // The lobby name is stored in MpManager before the join request is sent.
          MpManager.Instance.UpdateLobbyName(lobbyModel.name);

          RequestMpLobbyIn(lobbyModel.type,false);
        });
  }

  void TriggerTop(GameObject obj)
  {
    TopMessage(true);
  }

  void TriggerTopLong(GameObject obj)
  {
    TopMessage(false);
  }

  /// <summary>
  /// On success an OK dialog leads to the lobby view. A not-ready status refreshes the list, an
  /// unmet room condition pops back one level, and title or co-op-top errors go through
  /// MpUtility.ErrorHandling. Timeouts and other codes give a retry dialog that calls this again
  /// with retry set to true.
  /// </summary>
  void RequestMpLobbyIn(int lobbyType, bool retry)
  {
    MenuManager.Instance.RequestMpLobbyIn(lobbyType,
      () =>
      {
        DialogManager.Instance.ShowDialog(
          StringUtility.Menu.Coop.LobbyInSuccessTitle,
          StringUtility.Menu.Coop.LobbyInSuccessBody,
          StringUtility.OK,
          () =>
          {
            GameObject lobbyObj = MenuFactory.Instance.CreateCoopLobbyView();
            var lobbyView = lobbyObj.GetComponent<UIViewController>();
            // The lobby view is created inactive and then handed to the navigation.
            lobbyObj.SetActive(false);
            navigation.ChangeViewController(lobbyView, Vector3.zero, true, 2, null);
          });
      },
      errorCode =>
      {
        if (WWWManager.IsFatalError(errorCode))
        {
          DialogManager.Instance.ShowFatalErrorDialog(errorCode, () =>
          {
            SceneManager.Instance.GoToTitle();
          });
        }
        else if (errorCode == WWW_ERROR_CODE.MpMatchingStatusIsNotReady)
        {
          WWWManager.Instance.Clear();

          DialogManager.Instance.ShowSimpleDialog(StringUtility.Menu.Coop.LobbyInFailed, StringUtility.YES, () =>
                    {
                      // This refresh passes no completion, and CreateItems is called only from
                      // Initialize, so the existing cells are not rebuilt by it.
                      RefreshList(false, null);
                    });
        }
        else if (errorCode == WWW_ERROR_CODE.MpRoomConditionNotPass)
        {
          WWWManager.Instance.Clear();

          DialogManager.Instance.ShowSimpleDialog(StringUtility.Menu.Coop.LobbyInFailed, StringUtility.YES, () =>
          {
            navigation.PopViewController(true, 1);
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
            },false);
          }
          else
          {
            DialogManager.Instance.ShowMpErrorDialog(errorCode, () =>
            {
              MpUtility.ErrorHandling(errorCode, GotoCoopRoot);
            },false);
          }
        }
        else if (errorCode == WWW_ERROR_CODE.Timeout || errorCode == WWW_ERROR_CODE.Normal)
        {
          // For Timeout and Normal the retry dialog gets no cancel action. Other codes get an
          // empty cancel action, so closing that dialog leaves the player on this list.
          DialogManager.Instance.ShowRetryDialog(
            StringUtility.ERROR_COMMUNICATION_TITLE,
            StringUtility.COMMUNICATION_RETRY,
            errorCode,
            () =>
            {
              RequestMpLobbyIn(lobbyType, true);
            },
            false
            );
        }
        else
        {
          DialogManager.Instance.ShowRetryDialog(
            StringUtility.ERROR_COMMUNICATION_TITLE,
             StringUtility.COMMUNICATION_RETRY,
             errorCode,
             () =>
             {
               RequestMpLobbyIn(lobbyType, true);
             },
             () =>
             {
             },
             false
             );
        }
      },
      retry
      );
  }

  /// <summary>
  /// Uses a fixed tutorial id. If it has not been cleared, the tutorial images are shown. A true
  /// result marks it cleared and hands whenEnd to the tutorial manager; otherwise whenEnd runs
  /// here, as it also does when the tutorial was already cleared.
  /// </summary>
  void CheckCoop2Tutorial(Action whenEnd)
  {
    int tutorialId = 1320;

    if (!TutorialManager.Instance.IsExtTutorialClear(tutorialId))
    {
      DialogManager.Instance.ShowTutorialImages(
        TutorialManager.GetExtTutorialAssetIds(tutorialId),
        false,
        GameUtility.DialogPosition.Middle,
        (bool result) =>
        {
          if (result)
          {
            TutorialManager.Instance.SetExtTutorialClear(tutorialId, whenEnd);
          }
          else
          {
            whenEnd.SafeInvoke();
          }
        },
        false,
        true
        );
    }
    else
    {
      whenEnd.SafeInvoke();
    }
  }

  /// <summary>
  /// Replaces this view with a fresh co-op top view, which is created inactive.
  /// </summary>
  void GotoCoopRoot()
  {
    var coopTop = MenuManager.Instance.CreateCoopTopView();
    coopTop.gameObject.SetActive(false);
    navigation.ChangeViewController(coopTop, Vector3.zero,
        true, 2, null);
  }
}
