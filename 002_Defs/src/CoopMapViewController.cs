/*
 * Runs the co-op event map screen. It downloads the map textures, builds the field map, and turns
 * taps on map points into camera focus moves, tutorials, dialogs and server requests. Update works
 * as a polling state machine that returns early while dialogs, overlays, view animations or
 * network loads are active. Its steps run in this order: pending realtime update, deferred
 * initialization, unit asset loading, a one-shot tutorial, co-op error handling, new-event
 * detection and received-stamp display. Opening or clearing points are queued in eventNodes and
 * replayed by the OpenNewPointProcess coroutine, under a skip button. Camera moves share the
 * prev/target position and zoom fields plus onCameraMoveCompleted; callers fill these in and
 * CameraMoveProcess consumes them, while the Save/Restore pair returns the view to where the
 * player left it.
 */
using UnityEngine;
using Ext;
using System;
using System.Collections;
using System.Collections.Generic;


public class CoopMapViewController : UIViewController
{
  /// <summary>
  /// Each object must carry a UIAnimation component. Awake caches these components into
  /// uiAnimations in the same order.
  /// </summary>
  [SerializeField]
  GameObject[] uiAnimationObjs;
  [SerializeField]
  UIDragViewController dragView;
  [SerializeField]
  DeckBarController deckBar;
  [SerializeField]
  ZoomBarController zoomBar;
  [SerializeField]
  UICutinController buttonCutin;
  [SerializeField]
  GameObject uiButtonRoot;
  [SerializeField]
  UITouchCellController findButton;
  [SerializeField]
  WeatherUIController weatherUI;
  [SerializeField]
  YellButtonController yellButton;
  /// <summary>
  /// Init pauses this timer while any dialog is shown, and ShowStampDialog disables the stamp
  /// button for 5 seconds after a stamp is sent.
  /// </summary>
  [SerializeField]
  UIButtonDisableTimer stampButtonTimer;
  [SerializeField]
  tk2dUIButton skipButton;
  /// <summary>
  /// Active only while a map effect animation plays. IsBusy, MapScrollable and MapZoomable all
  /// treat it as busy, so taps, scrolling and zooming wait for the effect to finish.
  /// </summary>
  [SerializeField]
  GameObject effectMaskObj;
  [SerializeField]
  GameObject effectRoot;
  /// <summary>
  /// Separate parents for each effect type. CreateDungeonClearEffect chooses among the S, M and L
  /// clear roots by node size.
  /// </summary>
  [SerializeField]
  GameObject effectRootLock;
  [SerializeField]
  GameObject effectRootSClear;
  [SerializeField]
  GameObject effectRootMClear;
  [SerializeField]
  GameObject effectRootLClear;
  [SerializeField]
  GameObject effectRootMapClear;
  [SerializeField]
  GameObject stampRoot;
  [SerializeField]
  GameObject teamViewRoot;
  [SerializeField]
  GameObject teamViewPrefab;
  [SerializeField]
  GameObject effMapDclr;
  [SerializeField]
  GameObject effMapMclr;
  [SerializeField]
  GameObject effMapTbox;
  [SerializeField]
  AudioClip mapClearJingle;
  [SerializeField]
  AudioClip dungeonClearJingle;
  [SerializeField]
  AudioClip bossClearJingle;
  [SerializeField]
  AudioClip messageSendSe;
  [SerializeField]
  AudioClip stampReceivedSe;
  [SerializeField]
  AudioClip requestRescueSe;
  [SerializeField]
  AudioClip unlockSe;
  [SerializeField]
  AudioClip putFlagSe;
  [SerializeField]
  AudioClip getTreasureSe;
  [SerializeField]
  AudioClip warpSe;

  /// <summary>
  /// Set by Init the first time the map is built. OnInitialize uses it to choose between a full
  /// build and a re-entry refresh, and Finish only tears down map objects when it is true.
  /// </summary>
  bool initialized;
  float zoomRatio = ZoomRatioDefault;
  CoopFieldMapController fieldMap;
  UIAnimation[] uiAnimations;
  UnitDetailViewDelegate unitDetailView;

  /// <summary>
  /// Pinch and zoom-bar limits. The focus zoom used for camera moves equals the maximum, so
  /// focusing always zooms fully in.
  /// </summary>
  static readonly float ZoomRatioMin = 0.4f;
  static readonly float ZoomRatioMax = 1f;
  static readonly float ZoomRatioDefault = 0.8f;
  static readonly float ZoomRatioFocus = CoopMapViewController.ZoomRatioMax;
  static readonly float AnimationDuration = 0.2f;
  /// <summary>
  /// Minimum gap between two stamp popups. ShowStampInternal resets stampWaitingTimer to this
  /// value, and Update counts it down before showing the next pending stamp.
  /// </summary>
  static readonly float StampDelay = 0.2f;
  static readonly float MapClearEffectDelay = 0.5f;
  static readonly float DungeonClearEffectDelay = 0.5f;
  /// <summary>
  /// Delays passed to Invoke("ActivateParticleObj"). Each effect's particles stay hidden until this
  /// long after the effect animation starts.
  /// </summary>
  static readonly float TreasureEffectDelay = 1.5f;

  /// <summary>
  /// Set by Initialize and cleared by OnRequestInitialize. While it is set, Update retries
  /// initialization once no network load is running; initializeArg and initializeAnimated carry the
  /// arguments across that wait.
  /// </summary>
  bool requestInitialize;
  int initializeArg;
  bool initializeAnimated;
  /// <summary>
  /// Set at the end of Init. While it is set, Update does nothing else until the realtime update
  /// request finishes or fails; both outcomes clear it.
  /// </summary>
  bool requestRtUpdate;
  bool requestCoop4Tutorial;
  /// <summary>
  /// Set by OnInitialize when the goal boss is cleared, the map-clear flag is missing and every
  /// treasure is open. Update then shows the quit confirmation once no event sequence is pending.
  /// </summary>
  bool requestMapClear;
  /// <summary>
  /// The per-frame animation step and its completion callback for ButtonAnimationProcess. Every
  /// Start*Button method overwrites both before restarting the coroutine, so a completion that has
  /// not yet run is dropped.
  /// </summary>
  Action<float> onButtonAnimation;
  Action onButtonAnimationCompleted;
  Action onCameraMoveCompleted;
  /// <summary>
  /// True while a treasure interaction or a new-point event sequence is running. It blocks taps,
  /// scrolling, co-op error handling and stamp display until OnEventProcessCompleted clears it.
  /// </summary>
  bool eventProcessing;
  bool openNewPointProcessing;
  bool cameraMoving;
  /// <summary>
  /// The view saved by SaveOriginalCameraPosition (or by PortalTransferProcess).
  /// RestoreCameraPosition animates back to it.
  /// </summary>
  Vector3 originalCameraPos;
  float originalZoomRatio;
  /// <summary>
  /// Inputs to CameraMoveProcess. Every caller sets the prev/target pair just before starting that
  /// coroutine.
  /// </summary>
  Vector3 prevCameraPos;
  Vector3 targetCameraPos;
  float prevZoomRatio;
  float targetZoomRatio;
  FieldMapPointController targetPortal;
  /// <summary>
  /// Seconds left before another received stamp may be shown. Zero means a stamp can be shown now.
  /// </summary>
  float stampWaitingTimer;
  /// <summary>
  /// Only one effect is tracked at a time. Creating another effect overwrites these references, and
  /// DestroyEffectObj destroys effectObj, whose child is particleObj.
  /// </summary>
  GameObject effectObj;
  GameObject particleObj;
  Action onEffectCompleted;
  /// <summary>
  /// MinValue makes the first UpdateWeather call always refresh.
  /// </summary>
  DateTime weatherUpdateAt = DateTime.MinValue;
  MpWeatherRotationModel currentWeather;
  MpWeatherRotationModel nextWeather;
  /// <summary>
  /// Points whose opening or clearing still has to be replayed, kept in the order given by
  /// SortUtility.coopMapPointSorter. OpenNewPointProcess consumes it from the front.
  /// </summary>
  List<FieldMapPointController> eventNodes = new List<FieldMapPointController>();
  AssetBundleHelper assetHelper;
  tk2dSpriteCollectionData stampSpriteCollectionData;
  TeamViewController teamView;
  /// <summary>
  /// Unit asset ids collected from the field map after initialization. Update loads them once, and
  /// the completion callback nulls the list so the load is not repeated.
  /// </summary>
  List<int> requestedAssetIds;
  Camera viewCamera;
  tk2dSpriteCollectionData [] mapSpriteCollections;
  /// <summary>
  /// Fetched from MpFactory on first use and cached for later stamps.
  /// </summary>
  tk2dSpriteCollectionData StampSpriteCollectionData {
    get {
      if(this.stampSpriteCollectionData == null) {
        this.stampSpriteCollectionData = MpFactory.Instance.GetStampSpriteCollection();
      }
      return this.stampSpriteCollectionData;
    }
  }

  bool TutorialRequested {
    get {
      return this.requestCoop4Tutorial;
    }
  }

  // public

  public override bool BackMessage(bool goToTop)
  {
    if(DialogManager.Instance.IsShowDialog) {
      return false;
    }
    if(!unitDetailView.BackMessage()) {
      return false;
    }
    CancelOpenNewPointProcess();
    StopCameraMove();
    return true;
  }

  /// <summary>
  /// Tap handler for map points. IsBusy(true) still allows taps while only cancelable network
  /// operations are running.
  /// </summary>
  public void OnMapPointSelected(GameObject obj)
  {
    if(IsBusy(true)) {
      return;
    }

    FieldMapPointController controller = obj.GetComponent<FieldMapPointController>();
    // Ignores taps whose ray first hits some other collider in front of the drag view's selection
    // collider.
    if(this.CheckLayer2Collider(controller.TouchStartPosition)) {
      return;
    }

    FmNode node = controller.Node;
    switch(node.m_info.m_eType) {
      case FmNodeInfo.eNodeType.Boss:
        // A reachable, visible boss point runs this chain: save the view, move the avatar, focus
        // the camera, tutorial 5, tutorial 6, then the dungeon dialog. Cancelling the dialog
        // returns the camera to the saved view.
        if(controller.Movable && controller.Appearable) {
          SoundManager.Instance.PlayOK();
          FmMapData.NodeBoss nodeBoss = MpUtility.GetNodeBase<FmMapData.NodeBoss>(node);
          int dungeonId = nodeBoss.m_dung_id;
          int floorId = nodeBoss.m_dung_id;
          // The view is saved before the focus move so RestoreCameraPosition can return to the
          // player's own view rather than to the focused point.
          SaveOriginalCameraPosition();
          fieldMap.SetPlayerAvatarPos(controller.MapPathId);
          StartCameraFocus(controller, true, () => {
            CheckCoop5Tutorial(node, () => {
              CheckCoop6Tutorial(() => {
                ShowBreakDungeonDialog(node, dungeonId, floorId, true, () => {
                  RestoreCameraPosition(null);
                });
              });
            });
          });
        } else if(controller.Appearable && !(controller.IsSecret && !controller.Movable)) {
          SoundManager.Instance.PlayCancel();
          ShakeController shakeController = obj.GetComponent<ShakeController>();
          shakeController.Shake();
        }
        break;
      case FmNodeInfo.eNodeType.Empty:
        if(controller.Movable && controller.Appearable) {
          SoundManager.Instance.PlayOK();
          FmMapData.NodeEmpty nodeEmpty = MpUtility.GetNodeBase<FmMapData.NodeEmpty>(node);
          int dungeonId = nodeEmpty.m_dung_id;
          int floorId = nodeEmpty.m_dung_id;
          SaveOriginalCameraPosition();
          fieldMap.SetPlayerAvatarPos(controller.MapPathId);
          StartCameraFocus(controller, true, () => {
            CheckCoop5Tutorial(node, () => {
              ShowBreakDungeonDialog(node, dungeonId, floorId, false, () => {
                RestoreCameraPosition(null);
              });
            });
          });
        } else if(controller.Appearable && !(controller.IsSecret && !controller.Movable)) {
          SoundManager.Instance.PlayCancel();
          ShakeController shakeController = obj.GetComponent<ShakeController>();
          shakeController.Shake();
        }
        break;
      // eventProcessing is set at once, before the camera moves, so no other tap or event sequence
      // can start. The normal paths below clear it through
      // RestoreCameraPosition(OnEventProcessCompleted).
      case FmNodeInfo.eNodeType.TreasureBox:
        SoundManager.Instance.PlayOK();
        this.eventProcessing = true;
        bool locked = false; /// 鍵を開けずに開ける機能が導入された場合使用
        // A box that is already open only gets a focus move, a shake and a return.
        if(controller.Opened) {
          SaveOriginalCameraPosition();
          StartCameraFocus(controller, true, () => {
            SoundManager.Instance.PlayCancel();
            ShakeController shakeController = obj.GetComponent<ShakeController>();
            shakeController.Shake();
            RestoreCameraPosition(OnEventProcessCompleted);
          });
        } else if(controller.Movable || locked) {
          SaveOriginalCameraPosition();
          StartCameraFocus(controller, true, () => {
            CheckCoop7Tutorial(() => {
              FmMapData.NodeTreasure nodeTreasure = MpUtility.GetNodeBase<FmMapData.NodeTreasure>(node);
              int treasureBoxId = nodeTreasure.m_treasureBoxId;
              MpEventMapTreasureModel treasureBox = MpUtility.GetMapMaster().GetTreasure(treasureBoxId);
              Defs.Coop.TreasureStatus treasureStatus = MpUtility.GetTreasureStatus(treasureBox);
              if(treasureStatus == Defs.Coop.TreasureStatus.NgCp) {
                DialogManager.Instance.ShowTreasureDialog(treasureBox.content, true, treasureBox, () => {
                  RestoreCameraPosition(OnEventProcessCompleted);
                });
              } else {
                CreateTreasureEffect(() => {
                  RequestMpTresureOpen(node, () => {
                    MenuManager.Instance.ForceUpdateMp();
                    RestoreCameraPosition(OnEventProcessCompleted);
                  }, false);
                });
              }
            });
          });
        } else {
          SaveOriginalCameraPosition();
          StartCameraFocus(controller, true, () => {
            CheckCoop7Tutorial(() => {
              FmMapData.NodeTreasure nodeTreasure = MpUtility.GetNodeBase<FmMapData.NodeTreasure>(node);
              int treasureBoxId = nodeTreasure.m_treasureBoxId;
              MpEventMapTreasureModel treasureBox = MpUtility.GetMapMaster().GetTreasure(treasureBoxId);
              DialogManager.Instance.ShowTreasureDialog(treasureBox.content, true, treasureBox, () => {
                RestoreCameraPosition(OnEventProcessCompleted);
              });
            });
          });
        }
        break;
      // Key points open the key dialog after tutorial 8 whether or not they are reachable.
      case FmNodeInfo.eNodeType.Key:
        SoundManager.Instance.PlayOK();
        SaveOriginalCameraPosition();
        StartCameraFocus(controller, true, () => {
          CheckCoop8Tutorial(() => {
            MenuManager.Instance.ShowCoopKeyDialog(node, () => {
              RestoreCameraPosition(null);
            });
          });
        });
        break;
      case FmNodeInfo.eNodeType.Portal:
        // If the avatar stands elsewhere, it jumps out and is moved onto the portal when the jump
        // finishes. StartPortalTransfer starts at the same time, without waiting for the jump.
        if(controller.Movable) {
          SoundManager.Instance.PlayOK();
          int portalMapPathId = controller.MapPathId;
          if(fieldMap.GetPlayerAvatarPos() != portalMapPathId) {
            fieldMap.StartPlayerAvatarJumpOut(() => {
              fieldMap.SetPlayerAvatarPos(portalMapPathId);
            });
          }
          StartPortalTransfer(controller);
        } else {
          SoundManager.Instance.PlayCancel();
          ShakeController shakeController = obj.GetComponent<ShakeController>();
          shakeController.Shake();
        }
        break;
    }
  }

  /// <summary>
  /// Long press opens the info panel for boss, empty and portal points. Reachable portals are
  /// skipped, as are points that are hidden or secret and not yet reachable; all other node types
  /// are ignored.
  /// </summary>
  public void OnMapPointLongSelected(GameObject obj)
  {
    if(IsBusy(true)) {
      return;
    }

    FieldMapPointController controller = obj.GetComponent<FieldMapPointController>();
    if(this.CheckLayer2Collider(controller.TouchStartPosition)) {
      return;
    }

    FmNode node = controller.Node;
    switch(node.m_info.m_eType) {
      case FmNodeInfo.eNodeType.Boss:
      case FmNodeInfo.eNodeType.Empty:
      case FmNodeInfo.eNodeType.Portal:
        if((node.m_info.m_eType == FmNodeInfo.eNodeType.Portal) && controller.Movable) {
          break;
        }
        if((controller.IsSecret && !controller.Movable) || !controller.Appearable) {
          break;
        }
        controller.OpenInfo();
        break;
    }
  }

  // private

  protected override void Awake()
  {
    // The unit detail delegate is rooted on this view's transform. Update, BackMessage and the
    // dungeon dialog callbacks all consult it.
    this.unitDetailView = new UnitDetailViewDelegate(this.gameObject.transform);
    // All layer-2 hit tests in this view (buttons, find button, team view, CheckLayer2Collider) go
    // through the menu tab's ContentsLayer2Camera.
    this.viewCamera = MenuManager.Instance.GetMenuTab().ContentsLayer2Camera;
    uiAnimations = new UIAnimation[uiAnimationObjs.Length];
    for(int i = 0;i < uiAnimationObjs.Length;i++) {
      uiAnimations[i] = uiAnimationObjs[i].GetComponent<UIAnimation>();
    }
  }

  protected override void Start()
  {
    // Only buttons on the same layer as the layer-2 camera are pointed at that camera, so their
    // touches are tested against the camera that draws them.
    int lv2Layer = this.viewCamera.gameObject.layer;
    tk2dUIButton[] uiButtons = this.gameObject.GetComponentsInChildren<tk2dUIButton>(true);
    if(uiButtons != null) {
      for(int i = 0; i < uiButtons.Length; ++i) {
        if(uiButtons[i].gameObject.layer == lv2Layer) {
          uiButtons[i].viewCamera = this.viewCamera;
        }
      }
    }
    this.findButton.viewCamera = this.viewCamera;
    // The find button's long press fires after 2 seconds and triggers TriggerLongFind.
    this.findButton.LongSelectTime = 2.0f;
    // Puts the UI animations at their starting pose (time 0) before the first show animation.
    ShowAnimation(0.0f);
  }

  protected override void Initialize(int arg, bool animated)
  {
    // Flags are reset so that state left over from a previous visit cannot block taps or events.
    this.requestInitialize = true;
    this.eventProcessing = false;
    this.openNewPointProcessing = false;
    this.cameraMoving = false;
    this.initializeArg = arg;
    this.initializeAnimated = animated;

    // If the map texture is already cached, initialization runs now. Otherwise Update calls
    // OnRequestInitialize once no network load is active.
    if(MpFactory.Instance.CachedMapTexture(MpManager.Instance.event_id)) {
      OnRequestInitialize();
    }

    SoundManager.Instance.PlayCoopMapBgm();
  }

  protected override void Finish(bool animated)
  {
    base.Finish(animated);
    // Map objects and the asset helper exist only after Init, so teardown is skipped when the map
    // was never built.
    if(this.initialized) {
      unitDetailView.Close();
      assetHelper.Stop();
      AbortOpeningProcess();
      // onEffectCompleted is cleared before the effect is destroyed, so an effect animation that
      // still ends later finds no callback to run.
      this.onEffectCompleted = null;
      DestroyEffectObj();
      MenuManager.Instance.OnMapLeave();
    }
    // Prevents a deferred initialization from firing in Update after the view has started leaving.
    this.requestInitialize = false;
    if(animated) {
      StartCoroutine(HideAnimationExec());
    } else {
      this.HidedCallBack();
    }
  }

  protected override void ShowAnimation(float normalizedTime)
  {
    if(this.uiAnimations != null) {
      for(int i = 0;i < this.uiAnimations.Length;i++) {
        this.uiAnimations[i].ShowAnimation(normalizedTime);
      }
    }
  }

  protected override void HideAnimation(float normalizedTime)
  {
    if(this.uiAnimations != null) {
      for(int i = 0;i < this.uiAnimations.Length;i++) {
        this.uiAnimations[i].HideAnimation(normalizedTime);
      }
    }
  }

  protected override void Update()
  {
    // Weather and time are refreshed every frame, even while a dialog is open.
    if(UpdateWeather()) {
      OnUpdateWeather(currentWeather, nextWeather);
    }
    UpdateTime();

    // ダイアログ表示中は処理しない
    if(DialogManager.Instance.IsShowDialog) {
      return;
    }
    
    if(this.requestRtUpdate) {
      if(!WWWManager.Instance.IsLoading) {
        // A kicked player gets the OnKicked callback instead of an update request. Both callbacks
        // of RequestMpUpdate clear the flag, so a failed update is not retried here.
        if(MpManager.Instance.mp_status.status == MpPlayStat.Kicked) {
          this.requestRtUpdate = false;
          MpManager.Instance.Callback.OnKicked.SafeInvoke(null);
        } else {
          MenuManager.Instance.RequestMpUpdate(() => {
            this.requestRtUpdate = false;
          }, () => {
            this.requestRtUpdate = false;
            // リクエストを中止.
          });
        }
      }
      return;
    } else if(this.requestInitialize) {
      if(!WWWManager.Instance.IsLoading) {
        OnRequestInitialize();
      }
      return;
    } else if(!TutorialRequested && !WWWManager.Instance.IsLoading && this.requestedAssetIds != null && 0 < this.requestedAssetIds.Count) {
      this.assetHelper.LoadUnitAssetBundle(this.requestedAssetIds, this.OnAssetLoaded, () => {
        this.requestedAssetIds = null;
      });
    }

    if(OverlayManager.Instance.Playing) {
      return;
    }
    if(navigation.IsViewAnimPlaying()) {
      return;
    }

    // チュートリアル4はViewAnimationを待ちたかったためここにある
    if(requestCoop4Tutorial) {
      // The flag is cleared before the dialog is shown, so the tutorial appears once per visit.
      // Clearance is saved only when the dialog reports true.
      this.requestCoop4Tutorial = false;
      int tutorialId = 1340;
      DialogManager.Instance.ShowTutorialImages(TutorialManager.GetExtTutorialAssetIds(tutorialId), false, GameUtility.DialogPosition.Middle, (bool result) => {
        if(result) {
          TutorialManager.Instance.SetExtTutorialClear(tutorialId, null);
        }
      }, false, true);
      return;
    }

    if(!eventProcessing) {
      // Co-op errors are handled only between event sequences; both handlers send the player back
      // to the coop top view.
      if(MenuManager.Instance.HandleCoopError(GotoCoopRoot, GotoCoopRoot)) {
        return;
      }
    }
    if((this.unitDetailView != null) && this.unitDetailView.isOpen) {
      return;
    }
    // New events take priority over the map-clear prompt. The view is saved, the UI buttons slide
    // out, the skip button slides in, and only then does StartSkipMode run OpenNewPointProcess.
    if(!this.eventProcessing) {
      this.CheckNewEvent();
      if(0 < this.eventNodes.Count) {
        this.eventProcessing = true;
        this.skipButton.Disable = true;
        this.SaveOriginalCameraPosition();
        this.StartHideUIButton(() => {
          this.StartShowSkipButton(StartSkipMode);
        });
        return;
      } else if(requestMapClear) {
        // The quit dialog's callbacks clear requestMapClear. Until the player answers, the open
        // dialog makes Update return early.
        ShowConfirmQuitDialog(null);
        return;
      }
    }

    if(0.0f < this.stampWaitingTimer) {
      this.stampWaitingTimer = Mathf.Max(this.stampWaitingTimer - Time.deltaTime, 0.0f);
    } else {
      if(!this.eventProcessing && 0 < MenuManager.Instance.ShowingStamps.Count) {
        // A random index is picked with Random.Range(0, Count - 1), then the dictionary is walked
        // to that position. With one pending stamp, Range(0, 0) returns 0, so that stamp is shown.
        int showingStampIndex = UnityEngine.Random.Range(0, MenuManager.Instance.ShowingStamps.Count - 1);
        foreach(KeyValuePair<int, MpRtUserStampStructModel> pair in MenuManager.Instance.ShowingStamps) {
          if(showingStampIndex-- == 0) {
            // ShowStamp resets stampWaitingTimer, so at most one received stamp appears per
            // StampDelay.
            this.ShowStamp(pair.Key, pair.Value);
            break;
          }
        }
      }
    }
  }

  void OnEnable()
  {
    // The member and map-point events only reach the field map while this view is enabled.
    MenuManager.Instance.OnMemberUpdate += OnUpdateMember;
    MenuManager.Instance.OnMapPointUpdate += OnMapPointUpdate;
  }

  void OnDisable()
  {
    // Unsubscribing is skipped while the application is quitting.
    if(UnityUtility.IsQuitting) {
      return;
    }
    MenuManager.Instance.OnMemberUpdate -= OnUpdateMember;
    MenuManager.Instance.OnMapPointUpdate -= OnMapPointUpdate;
  }

  void OnDestroy()
  {
    if(UnityUtility.IsQuitting) {
      return;
    }
    if(this.fieldMap != null) {
      // The field map's weather objects are destroyed together with this view.
      this.fieldMap.DestroyWeather();
    }
  }

  void OnRequestInitialize()
  {
    // Cleared before the request so that Update cannot start a second download while this one is
    // pending.
    this.requestInitialize = false;
    RequestDownloadMapTexture(MpManager.Instance.event_id, (mapSpriteCollections) => {
      this.mapSpriteCollections = mapSpriteCollections;
      this.OnInitialize(this.initializeArg, this.initializeAnimated);
    }, () => {
      this.FinishShowAnimation();
      navigation.PopViewController(true, 1);
    }, false);
  }

  void OnInitialize(int arg, bool animated)
  {
    // The first entry builds the map. A re-entry only reloads the saved weather setting and
    // refreshes the weather when its period has ended.
    if(!this.initialized) {
      Init(arg);
      this.fieldMap.WeatherEffect = SaveManager.Instance.LoadWeather();
      OnUpdateWeather(currentWeather, nextWeather);
      this.fieldMap.OnMapEnter(true);
    } else {
      this.fieldMap.WeatherEffect = SaveManager.Instance.LoadWeather();
      if(UpdateWeather()) {
        OnUpdateWeather(currentWeather, nextWeather);
      }
      this.fieldMap.OnMapEnter(false);
    }

    dragView.EnablePinchZoom(ZoomRatioMin, ZoomRatioMax);
    MpYellMasterModel yellMaster = MasterManager.Instance.GetYell(MpManager.Instance.selectedYellId);
    if(yellMaster != null) {
      this.yellButton.Setup(yellMaster.type);
    }
    this.HideSkipButton();
    if(animated) {
      StartCoroutine(ShowAnimationExec());
    } else {
      this.ShowedCallback();
    }

    MenuManager.Instance.OnMapEnter();
    MenuManager.Instance.OnNewMapConfirmed();
    MenuManager.Instance.ForceUpdateMp();
    this.stampWaitingTimer = 0.0f;
    if(this.assetHelper == null) {
      this.assetHelper = AssetBundleHelper.Create(this.gameObject);
    }
    // Collected here but loaded later in Update, after the realtime update and the first-visit
    // tutorial.
    this.requestedAssetIds = fieldMap.GetAssetIds();

    // Reset on every entry so that an earlier visit's map-clear prompt is not carried over.
    this.requestMapClear = false;
    FieldMapPointController fieldMapPointEnd = GetLastFieldMapPoint();
    if(MpUtility.IsDungeonType(fieldMapPointEnd.Node.m_info)) {
      // 帰還通知の後.
      MpRtMapPointModel mapPoint = MenuManager.Instance.GetRtMapPoint(fieldMapPointEnd.MapPathId);
      if(mapPoint != null && mapPoint.IsStatusFlagged(Defs.Coop.PointStatusFlag.BossCleared)
          && !mapPoint.IsStatusFlagged(Defs.Coop.PointStatusFlag.MapCleared)
          && this.AreAllTreasureOpened()) {
        // ゴールはクリア状態だがバッジが付いていない、かつすべての宝箱が開いている.
        this.requestMapClear = true;
      }
    }
  }

  /// <summary>
  /// On failure a retry dialog appears. Retry calls this method again with retry set to true;
  /// declining runs onFailed.
  /// </summary>
  void RequestDownloadMapTexture(int eventId, Action<tk2dSpriteCollectionData[]> onCompleted, Action onFailed, bool retry)
  {
    MenuManager.Instance.RequestDownloadMapTexture(eventId, onCompleted, (errorCode) => {
      DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode, () => {
        RequestDownloadMapTexture(eventId, onCompleted, onFailed, true);
      }, () => {
        onFailed.SafeInvoke();
      }, false);
    }, retry);
  }

  void ShowedCallback()
  {
    MenuManager.Instance.OnMatchingEntered();
    this.FinishShowAnimation();
  }

  void HidedCallBack()
  {
    this.FinishHideAnimation();
  }

  void Init(int arg)
  {
    // Weather is resolved first because fieldMap.Setup receives currentWeather.
    this.UpdateWeather();

    FmMapCore mapCore = MpUtility.GetMapCore();
    // AdjustMapPathId runs before the field map is created, so GameManager.Instance.MapPathId
    // names a valid point for the camera placement below.
    MpUtility.AdjustMapPathId();
    fieldMap = MenuManager.Instance.CreateFieldMap();
    fieldMap.Setup(this, mapCore, dragView, MenuManager.Instance.MapPoints, MpManager.Instance.UsersList, currentWeather, mapSpriteCollections);
    // The drag view and the deck bar both ask MapScrollable before accepting scroll input.
    dragView.SetValidator(this.MapScrollable);
    dragView.OnZoomUpdate += OnZoomUpdate;

    Vector2 mapSize = mapCore.GetMapSize();
    zoomRatio = ZoomRatioDefault;
    dragView.SetContent(fieldMap.gameObject, mapSize.x, mapSize.y, zoomRatio);
    initialized = true;
    deckBar.SetValidator(this.MapScrollable);
    this.zoomBar.Setup(ZoomRatioMin, ZoomRatioMax, ZoomRatioDefault, this.viewCamera, this.OnZoomChanged, this.MapScrollable, this.MapZoomable);
    FieldMapPointController fieldMapPoint = fieldMap.GetPoint(GameManager.Instance.MapPathId);
    // The camera starts centred on the point where the player currently stands.
    dragView.SetCameraPos(fieldMapPoint.transform.localPosition);

    this.CreateTeamView();
    this.stampButtonTimer.SetPauser(this.IsShowDialog);

    // Forces a realtime refresh through Update right after the map is built. Tutorial 1340 is
    // queued only while it has not been cleared.
    this.requestRtUpdate = true;
    if(!TutorialManager.Instance.IsExtTutorialClear(1340)) {
      this.requestCoop4Tutorial = true;
    }
  }

  /// <summary>
  /// With ignoreCancerableOperation true, a running network load counts as busy only if some
  /// running operation is not cancelable. With false, any load counts as busy.
  /// </summary>
  bool IsBusy(bool ignoreCancerableOperation = false)
  {
    if(navigation.IsViewAnimPlaying()) {
      return true;
    }
    if(DialogManager.Instance.IsShowDialog) {
      return true;
    }
    if(OverlayManager.Instance.Playing) {
      return true;
    }
    if(eventProcessing || cameraMoving) {
      return true;
    }
    if(dragView.IsZooming) {
      return true;
    }
    if(deckBar.IsAnimating) {
      return true;
    }
    if(this.effectMaskObj.activeSelf) {
      return true;
    }
    if(WWWManager.Instance.IsLoading) {
      if(!ignoreCancerableOperation) {
        return true;
      }
      if(!WWWManager.Instance.AreAllCancelableOperations()) {
        return true;
      }
    }
    return false;
  }

  /// <summary>
  /// The team view uses this strict check, so it waits for every network load, including cancelable
  /// ones.
  /// </summary>
  bool IsNotBusy()
  {
    return !IsBusy(false);
  }

  bool MapScrollable()
  {
    // Same conditions as MapZoomable, plus an active pinch zoom. This lets zooming continue while
    // scrolling is blocked.
    return !(DialogManager.Instance.IsShowDialog || OverlayManager.Instance.Playing || (this.unitDetailView != null && this.unitDetailView.isOpen) || (this.eventProcessing || this.cameraMoving || this.dragView.IsZooming) || this.effectMaskObj.activeSelf);
  }

  bool MapZoomable()
  {
    return !(DialogManager.Instance.IsShowDialog || OverlayManager.Instance.Playing || (this.unitDetailView != null && this.unitDetailView.isOpen) || (this.eventProcessing || this.cameraMoving) || this.effectMaskObj.activeSelf);
  }

  bool IsShowDialog()
  {
    return DialogManager.Instance.IsShowDialog;
  }

  void AddEventNode(FieldMapPointController eventNode)
  {
    if(eventNode == null) {
      return;
    }
    eventNodes.Add(eventNode);
  }
  
  void OnZoomChanged(float zoomRatio, bool forceUpdate)
  {
    // A forced update snaps the zoom with a duration of 0. Otherwise the drag view eases to the
    // new zoom over 0.1.
    dragView.SetZoom(zoomRatio, forceUpdate ? 0.0f : 0.1f);
  }
  
  void OnZoomUpdate(float zoomRatio)
  {
    // Keeps the zoom bar knob in step with pinch zooming.
    zoomBar.SetKnobPosition(zoomRatio);
  }

  // - UI button callbacks -

  void TriggerMenu()
  {
    if(IsBusy(true)) {
      return;
    }
    SoundManager.Instance.PlayOK();

    GameObject obj = MenuFactory.Instance.CreateCoopMenuView();
    CoopMenuViewController controller = obj.GetComponent<CoopMenuViewController>();
    // The menu view is pushed while inactive, leaving the navigation to activate it.
    obj.SetActive(false);
    navigation.PushViewController(controller, Vector3.zero, true, null);
  }

  void TriggerWeather()
  {
    if(IsBusy(true)) {
      return;
    }
    SoundManager.Instance.PlayOK();

    CheckCoop12Tutorial(() => {
      if(this.currentWeather != null) {
        // Nothing is shown when no current weather exists. When there is no next weather, its id
        // is passed as 0.
        DialogManager.Instance.ShowWeatherDialog(this.currentWeather.id, this.nextWeather != null ? this.nextWeather.id : 0);
      }
    });
  }

  void TriggerYell()
  {
    if(IsBusy(true)) {
      return;
    }
    SoundManager.Instance.PlayOK();
    
    CheckCoop13Tutorial(() => {
      DialogManager.Instance.ShowYellListDialog(MpManager.Instance.selectedYellId, (model) => {
        if(model != null) {
          int yellId = model.id;
          // A request is sent only when the chosen yell differs from the current one, and the
          // button is updated only after the request succeeds.
          if(MpManager.Instance.selectedYellId != yellId) {
            RequestMpSetYell(yellId, () => {
              yellButton.Setup(model.type);
            }, false);
          }
        }
      }, true);
    });
  }

  void TriggerMessage()
  {
    if(IsBusy(true)) {
      return;
    }
    SoundManager.Instance.PlayOK();

    // The view is saved and the camera recentred on the player's point without changing zoom
    // (isFocus false), before the message tutorial and dialog.
    this.SaveOriginalCameraPosition();
    FieldMapPointController fieldMapPoint = fieldMap.GetPoint(GameManager.Instance.MapPathId);
    this.StartCameraFocus(fieldMapPoint, false, () => {
      CheckCoop14Tutorial(this.ShowMessageDialog);
    });
  }

  void TriggerStamp()
  {
    if(IsBusy(true)) {
      return;
    }
    SoundManager.Instance.PlayOK();

    this.SaveOriginalCameraPosition();
    FieldMapPointController fieldMapPoint = fieldMap.GetPoint(GameManager.Instance.MapPathId);
    this.StartCameraFocus(fieldMapPoint, false, this.ShowStampDialog);
  }

  void TriggerFind()
  {
    if(IsBusy(true)) {
      return;
    }
    SoundManager.Instance.PlayOK();

    FieldMapPointController fieldMapPoint = fieldMap.GetPoint(GameManager.Instance.MapPathId);
    // Recentres on the player's point at the current zoom. No view is saved, so the camera stays
    // there afterwards.
    this.StartCameraFocus(fieldMapPoint, false, null);
  }

  void TriggerLongFind(GameObject obj)
  {
    UIRotateAnimation uiAnimation = obj.GetComponent<UIRotateAnimation>();
    UIAnimator uiAnimator = obj.GetComponent<UIAnimator>();
    // A long press plays the button's rotate animation over 0.2 seconds.
    uiAnimator.StartShowAnimation(uiAnimation, null, 0.2f);
  }

  void TriggerSkip()
  {
    this.SkipOpeningProcess();
  }

  void OnAssetLoaded(int assetId)
  {
    if(this.fieldMap != null) {
      this.fieldMap.OnAssetLoaded(assetId);
    }
  }

  void ShowStampDialog()
  {
    DialogManager.Instance.ShowStampListDialog(true, (model) => {
      // A null model means the stamp list was closed without choosing a stamp.
      if(model != null) {
        // プレイヤーのスタンプをセット（メモリ）.
        MenuManager.Instance.SetStamp(model.id, WWWManager.Instance.Now);
        // プレイヤーのスタンプ表示.
        this.stampButtonTimer.StartDisable(5.0f);
        this.ShowPlayerStamp(model.id);
      }
    }, () => {}, true);
  }

  void ShowMessageDialog()
  {
    // msgs holds the player's message slots. Each dialog callback indexes into it with the slot
    // number it reports.
    MpMsgSettings[] msgs = MpManager.Instance.Me.GetMsgs(); // クローンを取る

    DialogManager.Instance.ShowMessageDialog(msgs, (idx) => {
      // A null or empty slot goes straight to the message list. An occupied slot first asks
      // whether to overwrite it, and No reopens this dialog.
      bool isEmpty = (msgs[idx] == null || msgs[idx].IsEmpty());
      if(isEmpty) {
        // 空欄のときは一時保存せずに直接メッセージを送信する
        ShowMessageListDialog(idx);
      } else {
        DialogManager.Instance.ShowYesNoDialog(StringUtility.Dialogs.CoopMessageDialog.OverWriteConfirmTitle,
                                               StringUtility.Dialogs.CoopMessageDialog.OverWriteConfirmBody,
                                               StringUtility.YES, StringUtility.NO,
                                               () => {
          ShowMessageListDialog(idx);
        }, () => {
          ShowMessageDialog();
        }, true);
      }
    }, (idx) => {
      // Removal also asks for confirmation. Remove clears the slot; No reopens the message dialog.
      DialogManager.Instance.ShowYesNoDialog(StringUtility.Dialogs.CoopMessageRemoveDialog.Title,
                                             StringUtility.Dialogs.CoopMessageRemoveDialog.ConfirmBody,
                                             StringUtility.Dialogs.CoopMessageRemoveDialog.Button.Remove,
                                             StringUtility.NO, () => {
        RemoveMessage(idx);
      }, ShowMessageDialog, true);
    }, () => {}, true);
  }

  void ShowMessageListDialog(int idx)
  {
    DialogManager.Instance.ShowMessageListDialog((model) => {
      if(model != null) {
        // The slot stores the chosen message id together with the player's current map path id and
        // the current server time.
        MenuManager.Instance.SetUserMsg(idx, model.id, GameManager.Instance.MapPathId, WWWManager.Instance.Now);
        DialogManager.Instance.ShowSimpleDialog(StringUtility.Dialogs.CoopMessageDialog.CompletedBody, StringUtility.OK, () => {}, true, true);
      }
    }, () => {}, this.messageSendSe, true);
  }

  void RemoveMessage(int idx)
  {
    // 空にする.
    MenuManager.Instance.SetUserMsg(idx, 0, 0, WWWManager.Instance.Now);
    DialogManager.Instance.ShowSimpleDialog(StringUtility.Dialogs.CoopMessageRemoveDialog.CompletedBody, StringUtility.OK, this.ShowMessageDialog, true, true);
  }

  void OnMapPointUpdate(MpRtMapPointModel mapPoint)
  {
    fieldMap.OnUpdateMapPoint(mapPoint);
  }

  void AfterMapUpdate()
  {
    // Reapplies every realtime map point to the field map, in the order given by SortedMapPoints.
    List<MpRtMapPointModel> mapPoints = MenuManager.Instance.SortedMapPoints;
    for(int i = 0;i < mapPoints.Count;i++) {
      MpRtMapPointModel mapPoint = mapPoints[i];
      fieldMap.OnUpdateMapPoint(mapPoint);
    }
  }

  void OnUpdateMember(List<MpRtMemberModel> rtMembers)
  {
    fieldMap.OnUpdateMember(rtMembers);
  }

  void AbortOpeningProcess()
  {
    // Used by Finish. Points still running their open animation are cancelled and dropped from the
    // queue. Afterwards the camera is stopped and eventProcessing is cleared, whether or not a
    // sequence was running.
    if(this.openNewPointProcessing) {
      this.CancelOpenNewPointProcess();
      for(int i = 0;i < eventNodes.Count;i++) {
        var fieldMapPoint = eventNodes[i];
        if(fieldMapPoint.OpenProcessing) {
          fieldMapPoint.CancelOpenProcess();
          eventNodes.Remove(fieldMapPoint);
        }
      }
    }
    this.StopCameraMove();
    this.OnEventProcessCompleted();
  }

  FieldMapPointController GetLastFieldMapPoint()
  {
    // Converts the map core's end node index into a map path id, then looks up that point's
    // controller.
    int fieldMapPointEndId = MpManager.Instance.GetMapPathId(MpUtility.GetMapCore().m_endNodeIdx);
    return fieldMap.GetPoint(fieldMapPointEndId);
  }

  bool AreAllTreasureOpened()
  {
    // Returns true when the map has no treasure boxes at all, because the loop then never finds a
    // closed one.
    foreach(var fieldMapPoint in fieldMap.FieldMapPoints.Values) {
      if(MpUtility.IsTreasureBox(fieldMapPoint.Node) && !fieldMapPoint.Opened) {
        return false;
      }
    }
    return true;
  }

  void ShowLastBossClearDialog()
  {
    DialogManager.Instance.ShowDialog(
      StringUtility.Dialogs.CoopLastBossClearDialog.Title,
      StringUtility.Dialogs.CoopLastBossClearDialog.Body, StringUtility.OK, null, true);
  }

  void ShowConfirmQuitDialog(Action onCompleted)
  {
    // Both answers record the map clear locally through ClearMap. Quit then leaves the room; Stay
    // brings back the UI buttons and runs onCompleted.
    DialogManager.Instance.ShowYesNoDialog(
      StringUtility.Dialogs.CoopConfirmQuitDialog.Title,
      StringUtility.Dialogs.CoopConfirmQuitDialog.Body,
      StringUtility.Dialogs.CoopConfirmQuitDialog.Quit,
      StringUtility.Dialogs.CoopConfirmQuitDialog.Stay, () => {
      // MPルーム退室
      requestMapClear = false;
      MpRtMapPointModel clearedMapPointModel = MenuManager.Instance.GetRtMapPoint(this.GetLastFieldMapPoint().MapPathId);
      MenuManager.Instance.ClearMap(clearedMapPointModel);
      RequestRoomOut(false);
    }, () => {
      requestMapClear = false;
      MpRtMapPointModel clearedMapPointModel = MenuManager.Instance.GetRtMapPoint(this.GetLastFieldMapPoint().MapPathId);
      MenuManager.Instance.ClearMap(clearedMapPointModel);
      StartShowUIButton(onCompleted);
    }, true);
  }

  /// <summary>
  /// Applies the rest of the event queue at once, without animations. Opening points are opened in
  /// data, and clearing points are recorded and drawn as cleared. The final-boss dialog is kept
  /// until the camera has returned.
  /// </summary>
  void SkipOpeningProcess()
  {
    bool lastBossCleared = false;
    if(this.openNewPointProcessing) {
      this.CancelOpenNewPointProcess();
      for(int i = 0;i < eventNodes.Count;i++) {
        FieldMapPointController fieldMapPoint = eventNodes[i];
        MpRtMapPointModel rtMapPoint = MenuManager.Instance.GetRtMapPoint(fieldMapPoint.MapPathId);
        // The point's own open animation is cancelled before the data is updated, so the field map
        // is not left partway through the animation.
        if(rtMapPoint.IsOpening) {
          fieldMapPoint.CancelOpenProcess();
          // ポータルを繋げて戻る
          MenuManager.Instance.OpenCoopMapPoint(rtMapPoint);
        }
        if(rtMapPoint.IsClearing) {
          MenuManager.Instance.ClearCoopBoss(rtMapPoint);
          fieldMapPoint.ClearBoss(rtMapPoint.unlocked_by);
          if(MpUtility.IsEndNode(fieldMapPoint.Node)) {
            lastBossCleared = true;
          }
        }
      }
      this.eventNodes.Clear();
    }
    this.StartHideSkipButton();
    RestoreCameraPosition(() => {
      this.StartFinishSkipMode();
      if(lastBossCleared) {
        ShowLastBossClearDialog();
      }
    });
  }

  void OnEventProcessCompleted()
  {
    this.eventProcessing = false;
  }

  /// <summary>
  /// Rebuilds the queue from scratch. Opening points are queued only when visible; clearing points
  /// are queued even when not visible.
  /// </summary>
  void CheckNewEvent()
  {
    if(0 < eventNodes.Count) {
      eventNodes.Clear();
    }
    List<MpRtMapPointModel> mapPoints = MenuManager.Instance.SortedMapPoints;
    for(int i = 0;i < mapPoints.Count;i++) {
      MpRtMapPointModel mapPoint = mapPoints[i];
      if(mapPoint.IsOpening || mapPoint.IsClearing) {
        FieldMapPointController fieldMapPoint = fieldMap.GetPoint(mapPoint.map_path_id);
        if(fieldMapPoint.Appearable || mapPoint.IsClearing) {
          AddEventNode(fieldMapPoint);
        }
      }
    }
    if(0 < this.eventNodes.Count) {
      this.eventNodes.Sort(SortUtility.coopMapPointSorter);
    }
  }

  void StartOpenNewPointProcess()
  {
    // Started by name because StopCoroutine with a string only stops coroutines that were started
    // with that same string.
    StartCoroutine("OpenNewPointProcess");
  }

  void CancelOpenNewPointProcess()
  {
    this.openNewPointProcessing = false;
    StopCoroutine("OpenNewPointProcess");
  }

  void StartSkipMode()
  {
    // The skip button becomes usable only once the sequence is about to start, after its slide-in
    // animation.
    skipButton.Disable = false;
    this.StartOpenNewPointProcess();
  }

  void StartHideSkipButton()
  {
    skipButton.Disable = true;
    StopCoroutine("ButtonAnimationProcess");
    onButtonAnimation = ButtonHideAnimation;
    onButtonAnimationCompleted = AfterSkipButtonHidden;
    StartCoroutine("ButtonAnimationProcess");
  }

  void StartShowSkipButton(Action onCompleted)
  {
    // The menu button stays locked from the moment the skip button appears until
    // AfterSkipButtonHidden or StartShowUIButton unlocks it.
    GameManager.Instance.LockMenuButton();
    this.ShowSkipButton();
    StopCoroutine("ButtonAnimationProcess");
    onButtonAnimation = ButtonShowAnimation;
    onButtonAnimationCompleted = onCompleted;
    StartCoroutine("ButtonAnimationProcess");
  }

  void StartFinishSkipMode()
  {
    // eventProcessing is cleared only after the UI buttons have finished sliding back in.
    this.StartShowUIButton(() => {
      this.OnEventProcessCompleted();
    });
  }

  void StartShowUIButton(Action onCompleted)
  {
    this.HideSkipButton();
    GameManager.Instance.UnlockMenuButton();
    StopCoroutine("ButtonAnimationProcess");
    onButtonAnimation = UIButtonShowAnimation;
    onButtonAnimationCompleted = onCompleted;
    StartCoroutine("ButtonAnimationProcess");
  }

  void StartHideUIButton(Action onCompleted)
  {
    // A running button animation is stopped first. Its pending completion callback is replaced and
    // never runs.
    StopCoroutine("ButtonAnimationProcess");
    onButtonAnimation = UIButtonHideAnimation;
    onButtonAnimationCompleted = onCompleted;
    StartCoroutine("ButtonAnimationProcess");
  }

  void ButtonShowAnimation(float val)
  {
    buttonCutin.ShowAnimation(val);
  }

  void ButtonHideAnimation(float val)
  {
    buttonCutin.HideAnimation(val);
  }

  void UIButtonShowAnimation(float val)
  {
    buttonCutin.ShowAnimation(val);
    zoomBar.ShowAnimation(val);
  }

  void UIButtonHideAnimation(float val)
  {
    buttonCutin.HideAnimation(val);
    zoomBar.HideAnimation(val);
  }

  /// <summary>
  /// The skip button and the normal UI button root are never active together.
  /// </summary>
  void ShowSkipButton()
  {
    skipButton.gameObject.SetActive(true);
    uiButtonRoot.SetActive(false);
  }

  void HideSkipButton()
  {
    skipButton.gameObject.SetActive(false);
    uiButtonRoot.SetActive(true);
  }

  void AfterSkipButtonHidden()
  {
    HideSkipButton();
    GameManager.Instance.UnlockMenuButton();
  }

  void StopCameraMove()
  {
    // The completion callback of a move stopped here is not invoked. It stays stored until the
    // next move overwrites it.
    StopCoroutine("CameraMoveProcess");
    this.cameraMoving = false;
  }

  void RestoreCameraPosition(Action onCompleted)
  {
    // Unlike StartCameraFocus, there is no shortcut when the camera is already in place. The
    // 0.5-second move always runs, and onCompleted fires at its end.
    StopCameraMove();
    prevCameraPos = dragView.GetCameraPos();
    prevZoomRatio = dragView.GetZoom();
    targetCameraPos = originalCameraPos;
    targetZoomRatio = originalZoomRatio;
    this.onCameraMoveCompleted = onCompleted;
    StartCoroutine("CameraMoveProcess");
  }

  void SaveOriginalCameraPosition()
  {
    this.originalCameraPos = dragView.GetCameraPos();
    this.originalZoomRatio = dragView.GetZoom();
  }

  void StartCameraFocus(FieldMapPointController targetFocusPoint, bool isFocus, Action onCompleted)
  {
    StopCameraMove();
    prevCameraPos = dragView.GetCameraPos();
    prevZoomRatio = dragView.GetZoom();
    targetCameraPos = targetFocusPoint.transform.localPosition;
    targetZoomRatio = isFocus ? ZoomRatioFocus : prevZoomRatio;
    this.onCameraMoveCompleted = onCompleted;
    // Uses Unity's approximate Vector3 equality and Mathf.Approximately. If the camera already
    // sits on the target (for example, the same point with isFocus false), the callback runs at
    // once with no coroutine.
    if((prevCameraPos == targetCameraPos) && Mathf.Approximately(prevZoomRatio, targetZoomRatio)) {
      this.onCameraMoveCompleted.SafeInvoke();
      this.onCameraMoveCompleted = null;
    } else {
    StartCoroutine("CameraMoveProcess");
    }
  }

  void StartPortalTransfer(FieldMapPointController targetPortal_)
  {
    targetPortal = targetPortal_;
    StartCoroutine("PortalTransferProcess");
  }

  bool ShowStamp(int uid, MpRtUserStampStructModel rtUserStamp, bool saveImmediately = true)
  {
    FieldMapAvatarController avatar = fieldMap.GetAvatar(uid);
    // Returns false without marking the stamp as shown when the sender has no avatar on the map.
    if(avatar == null) {
      // 表示可能なアバターがない.
      return false;
    }

    // アバターにスタンプ表示.
    this.ShowStampInternal(avatar, rtUserStamp.id);

    MpStampMasterModel mpStampModel = MasterManager.Instance.GetMpStampModel(rtUserStamp.id);
    // Rescue stamps play their own sound; all other stamps, including ones with no master record,
    // play the received sound.
    if((mpStampModel != null) && mpStampModel.IsRescue) {
      SoundManager.Instance.PlayOneShot(requestRescueSe);
    } else {
      SoundManager.Instance.PlayOneShot(stampReceivedSe);
    }

    // メモリのスタンプ情報を更新する（表示済みにする).
    return MenuManager.Instance.SetStampShown(uid, rtUserStamp, saveImmediately);
  }

  void ShowPlayerStamp(int stampId)
  {
    FieldMapAvatarController avatar = fieldMap.GetAvatar(WWWManager.Instance.Uid);
    if(avatar == null) {
      // 自分のアバターが表示されていないはずはない.
      return;
    }
    // アバターにスタンプ表示.
    this.ShowStampInternal(avatar, stampId);
  }

  void ShowStampInternal(FieldMapAvatarController avatar, int stampId)
  {
    // Sending your own stamp also starts the StampDelay gap before received stamps are shown.
    this.stampWaitingTimer = CoopMapViewController.StampDelay;

    GameObject obj = MenuFactory.Instance.CreateMapStampIcon();
    obj.transform.parent = stampRoot.transform;
    obj.transform.localPosition = Vector3.zero;
    obj.transform.localScale = Vector3.one;
    // The icon is moved onto stampRoot's layer so that the same camera as the stamp root draws it.
    GameUtility.ChangeLayersRecursively(obj, stampRoot.layer);
    MapStampIconController controller = obj.GetComponent<MapStampIconController>();
    controller.Setup(stampId, this.StampSpriteCollectionData, this.dragView.ListCamera, avatar);
  }

  void ShowBreakDungeonDialog(FmNode node, int dungeonId, int floorId, bool isMpFortress, Action onCanceled)
  {
    // navigation.Push処理中でもポップアップを出すため、
    // ここでもイベントマッピングボードのMapPathIdを書き換えておく.
    int mapPathId = MpManager.Instance.GetMapPathId(node.m_index);
    MpUtility.SetMapPathId(mapPathId);
    fieldMap.SetPlayerAvatarPos(mapPathId);

    // Declared as null first so the lambdas below can call openDialog to reopen the dialog after
    // the unit detail view closes.
    Action<bool> openDialog = null;

    DungeonMasterModel dungeon = MasterManager.Instance.GetDungeon(dungeonId, false);
    MpRtMapPointModel rtMapPoint = MenuManager.Instance.GetRtMapPoint(MpManager.Instance.GetMapPathId(node.m_index));

    /*
    NG理由（技属性と技タイプ）を取得して、問題なければ通常のダンジョンダイアログを通常どおり表示する.
    NGの場合には指定のNG理由のダイアログを表示する.
    */

    bool isTechnicalDungeon = true;
    // A fortress point whose boss is already completed skips the technical restriction check. For
    // example, isMpFortress true with BossCompleted true goes straight to the normal dialog.
    bool ignoreTechnicalRestriction = isMpFortress && (rtMapPoint != null && rtMapPoint.BossCompleted);

    if(isTechnicalDungeon && !ignoreTechnicalRestriction) { // 技奪取無効対象か?
      FloorMasterModel floorModel = dungeon.GetFloor(floorId);

      // NG理由を取得.
      GameUtility.TechnicalNgReason res = UserManager.Instance.GetDeckTechnicalNgReason(floorModel.techType, floorModel.techPrm1, floorModel.techPrm2, floorModel.techPrm3, floorModel.techPrm4, floorModel.techPrm5);
      // Any NG reason shows the technical NG dialog instead of the dungeon dialog and returns.
      // Index 1 leads to the deck list, and the team view is refreshed in both cases.
      if(res != GameUtility.TechnicalNgReason.None) {
        // 技系NGダイアログ表示.
        openDialog = (animated) => {
          DialogManager.Instance.ShowTechnicalNgDialog(res, dungeon.id, floorModel.id, (index) => {
            // ゲームデータが更新されている可能性があるので、ゲーム側で更新したデータを破棄してサーバからMyパーティーを取得する.
            DialogManager.Instance.Hide(() => {
              MenuUtility.RefreshTeamView();

              if(index == 1) { // もとめるButtonが押された時.
                // デッキ編成画面へ遷移.
                MenuManager.Instance.GotoUnitDeckList();
              }
            });
          }, true, (unitModel) => {
            if(this.unitDetailView == null) {
              return;
            }

            // プレイヤーの所有しているユニットの詳細ボタンが押された時のElse処理.
            // DialogManager.Instance.Hide(() => {...}) の中は、ダイアログ終了のアニメーションが終わってから実行される.
            // ダイアログ終了のアニメーションを確認しようと思っても確認できないくらい速いので、操作感的に不自然.
            // 自然に見せるためHideNoAnimatedを使う.
            DialogManager.Instance.HideNoAnimated(() => {
              unitDetailView.Open(unitModel, () => {
                if(openDialog != null) {
                  openDialog(false);
                }
              });
            });
          }, (unitMasterModel) => {
            if(this.unitDetailView == null) {
              return;
            }

            // ユニット一覧の詳細ボタンが押された時のElse処理.
            // DialogManager.Instance.Hide(() => {...}) の中は、ダイアログ終了のアニメーションが終わってから実行される.
            // ダイアログ終了のアニメーションを確認しようと思っても確認できないくらい速いので、操作感的に不自然.
            // 自然に見せるためHideNoAnimatedを使う.
            DialogManager.Instance.HideNoAnimated(() => {
              unitDetailView.OpenMaster(unitMasterModel, 1, () => {
                if(openDialog != null) {
                  openDialog(false);
                }
              });
            });
          }, animated);
        };
        openDialog(true);
        return;
      }
    }

    // 通常ダンジョンダイアログ表示.
    openDialog = (animated) => {
      System.Action<int> okCancelCallback = (int index) => {
        DialogManager.Instance.Hide(() => {
          MenuUtility.RefreshTeamView();

          // OKが押された場合：ゲーム画面へ遷移
          if(index == 1) {
            // Index 1 is the OK button. Any other index counts as cancel, which runs onCanceled
            // and, for map taps, returns the camera.
            ValidGoToGame(dungeonId, floorId, isMpFortress);
          } else {
            onCanceled.SafeInvoke();
          }
        });
      };

      DialogManager.Instance.ShowBreakCoopDungeonDialog(node, rtMapPoint, dungeonId, floorId, okCancelCallback, true, (unitMasterModel) => {
        if(this.unitDetailView == null) {
          return;
        }

        // プレイヤーの所有しているユニットの詳細ボタンが押された時のElse処理.
        // DialogManager.Instance.Hide(() => {...}) の中は、ダイアログ終了のアニメーションが終わってから実行される.
        // ダイアログ終了のアニメーションを確認しようと思っても確認できないくらい速いので、操作感的に不自然.
        // 自然に見せるためHideNoAnimatedを使う.
        DialogManager.Instance.HideNoAnimated(() => {
          unitDetailView.OpenMaster(unitMasterModel, 1, () => {
            if(openDialog != null) {
              openDialog(false);
            }
          });
        });
      }, animated);
    };
    openDialog(true);
  }

  void ErrorHandlingWithDeleteResume(WWW_ERROR_CODE errorCode)
  {
    MpUtility.ErrorHandlingWithDeleteResume(errorCode, GotoCoopRoot, false);
  }

  void ValidGoToGame(int dungeonId, int floorId, bool isMpFortress)
  {
    // アイテム数を考慮.
    FieldMapPointController point = fieldMap.GetPoint(GameManager.Instance.MapPathId);
    // The battler bonus equals the number of avatars on the player's current point, or 1 when that
    // point cannot be found.
    int battlerBonusCount = point != null ? point.AvatarCount : 1;

    MenuUtility.CancelWWWOperationIfNeeded();
    int useStamina = MenuUtility.GetStaminaCost(dungeonId, floorId);
    // With too little stamina, the recover dialog appears first. Its first callback starts the
    // game and its second opens the shop.
    if(UserManager.Instance.GetStamina() < useStamina) {
      MenuUtility.ShowStaminaRecoverDialog(false, () => {
        MenuUtility.GoToGame(dungeonId, floorId, true, isMpFortress, battlerBonusCount, ErrorHandlingWithDeleteResume);
      }, MenuUtility.GotoShopView);
    } else {
      MenuUtility.GoToGame(dungeonId, floorId, true, isMpFortress, battlerBonusCount, ErrorHandlingWithDeleteResume);
    }
  }

  void CreateTreasureEffect(Action onCompleted)
  {
    onEffectCompleted = onCompleted;

    // The mask goes on before the effect is built, so input stays blocked until DestroyEffectObj
    // turns it off at the end of the animation.
    this.effectMaskObj.SetActive(true);
    this.effectObj = MenuFactory.Instance.CreateCoopTreasureEffect();
    effectObj.transform.parent = effectRoot.transform;
    effectObj.transform.localPosition = Vector3.zero;
    effectObj.transform.localScale = Vector3.one;

    // パーティクル
    this.particleObj = GameObject.Instantiate(effMapTbox) as GameObject;
    particleObj.transform.SetParent(effectObj.transform);
    particleObj.transform.localPosition = new Vector3(0.0f, 215.0f, -1.0f);
    particleObj.SetActive(false);
    // The particles start inactive and are switched on by name after TreasureEffectDelay seconds.
    this.Invoke("ActivateParticleObj", TreasureEffectDelay);

    GameUtility.ChangeLayersRecursively(this.effectObj, this.effectRoot.layer);
    AnimationController controller = effectObj.GetComponent<AnimationController>();
    // When the animation ends, the callback reads onEffectCompleted from the field at that moment.
    // Finish can therefore suppress it by clearing the field first.
    controller.Play("map_tbox", () => {
      DestroyEffectObj();
      onEffectCompleted.SafeInvoke();
    });
    SoundManager.Instance.PlayOneShot(getTreasureSe);
  }

  void CreateUnlockEffect(Action onCompleted)
  {
    onEffectCompleted = onCompleted;

    this.effectMaskObj.SetActive(true);
    this.effectObj = MenuFactory.Instance.CreateCoopUnlockEffect();
    effectObj.transform.parent = effectRootLock.transform;
    effectObj.transform.localPosition = Vector3.zero;
    effectObj.transform.localScale = Vector3.one;
    GameUtility.ChangeLayersRecursively(this.effectObj, this.effectRootLock.layer);
    AnimationController controller = effectObj.GetComponent<AnimationController>();
    controller.Play("map_unlock", () => {
      DestroyEffectObj();
      onEffectCompleted.SafeInvoke();
    });
    SoundManager.Instance.PlayOneShot(unlockSe);
  }

  void CreateDungeonClearEffect(FieldMapPointController.NodeSize nodeSize, Action onCompleted)
  {
    onEffectCompleted = onCompleted;

    this.effectMaskObj.SetActive(true);
    this.effectObj = MenuFactory.Instance.CreateCoopDungeonClearEffect();
    // Nodes of any other size fall back to the small clear root.
    switch(nodeSize) {
    case FieldMapPointController.NodeSize.Small:
      effectObj.transform.parent = effectRootSClear.transform;
      break;
    case FieldMapPointController.NodeSize.Medium:
      effectObj.transform.parent = effectRootMClear.transform;
      break;
    case FieldMapPointController.NodeSize.Large:
      effectObj.transform.parent = effectRootLClear.transform;
      break;
    default:
      effectObj.transform.parent = effectRootSClear.transform;
      break;
    }
    effectObj.transform.localPosition = Vector3.zero;
    effectObj.transform.localScale = Vector3.one;

    // パーティクル
    this.particleObj = GameObject.Instantiate(effMapDclr) as GameObject;
    particleObj.transform.SetParent(effectObj.transform);
    particleObj.transform.localPosition = Vector3.zero;
    particleObj.transform.localScale = Vector3.one;
    particleObj.SetActive(false);
    this.Invoke("ActivateParticleObj", DungeonClearEffectDelay);

    GameUtility.ChangeLayersRecursively(this.effectObj, this.effectRoot.layer);
    AnimationController controller = effectObj.GetComponent<AnimationController>();
    controller.Play("map_dclr", () => {
      DestroyEffectObj();
      onEffectCompleted.SafeInvoke();
    });
    // Small nodes play the dungeon jingle; medium, large and any other size play the boss jingle.
    if(nodeSize == FieldMapPointController.NodeSize.Small) {
      SoundManager.Instance.PlayOneShot(dungeonClearJingle);
    } else {
      SoundManager.Instance.PlayOneShot(bossClearJingle);
    }
  }

  void ActivateParticleObj()
  {
    // The particles are a child of effectObj, so they can already be destroyed when the delayed
    // call arrives.
    if(particleObj != null) {
      particleObj.SetActive(true);
    }
  }

  void CreateMapClearEffect(Action onCompleted)
  {
    onEffectCompleted = onCompleted;

    this.effectMaskObj.SetActive(true);
    this.effectObj = MenuFactory.Instance.CreateCoopMapClearEffect();
    effectObj.transform.parent = effectRootMapClear.transform;
    effectObj.transform.localPosition = Vector3.zero;
    effectObj.transform.localScale = Vector3.one;

    // パーティクル
    this.particleObj = GameObject.Instantiate(effMapMclr) as GameObject;
    particleObj.transform.SetParent(effectObj.transform);
    particleObj.transform.localPosition = new Vector3(0.0f, 0.0f, -1.0f);
    particleObj.transform.localScale = Vector3.one;
    particleObj.SetActive(false);
    this.Invoke("ActivateParticleObj", MapClearEffectDelay);

    GameUtility.ChangeLayersRecursively(this.effectObj, this.effectRootMapClear.layer);
    AnimationController controller = effectObj.GetComponent<AnimationController>();
    controller.Play("map_mclr", () => {
      DestroyEffectObj();
      onEffectCompleted.SafeInvoke();
    });
    SoundManager.Instance.PlayOneShot(mapClearJingle);
  }

  void DestroyEffectObj()
  {
    if(effectObj != null) {
      Destroy(effectObj);
    }
    // Turning the mask off here lets taps and scrolling resume.
    this.effectMaskObj.SetActive(false);
  }

  bool UpdateWeather()
  {
    DateTime now = WWWManager.Instance.Now;
    // Refreshes when the stored change time has passed. For example, if the current weather ends
    // at time T, then weatherUpdateAt becomes T, nextWeather is the weather at T, and nothing
    // refreshes before T. Returns true only when a refresh happened.
    if(this.weatherUpdateAt <= now) {
      MpEventMapMasterModel eventMapMaster = MpUtility.GetMapMaster();
      this.currentWeather = eventMapMaster.GetWeatherByDateTime(now);
      if(this.currentWeather == null) { // 表示するデータがないのは基本的におかしいが、落ちるよりはマシと思って.
        // With no weather data, MaxValue stops any further refresh during this visit.
        this.weatherUpdateAt = DateTime.MaxValue;
        this.nextWeather = null;
      } else {
        this.weatherUpdateAt = this.currentWeather.EndAt;
        this.nextWeather = eventMapMaster.GetWeatherByDateTime(this.weatherUpdateAt);
      }
      return true;
    } else {
      return false;
    }
  }

  void OnUpdateWeather(MpWeatherRotationModel currentWeather_, MpWeatherRotationModel nextWeather_)
  {
    // Before Init the field map does not exist yet, so only the weather UI is updated.
    if(this.fieldMap != null) {
      this.fieldMap.OnUpdateWeather(currentWeather_);
    }
    weatherUI.Setup(currentWeather_, nextWeather_);
  }

  void UpdateTime()
  {
    if(this.fieldMap != null) {
      DateTime now = WWWManager.Instance.Now;
      this.fieldMap.OnUpdateTime(now);
    }
  }

  void RequestMpTresureOpen(FmNode node, Action onCompleted, bool retry)
  {
    // Cancels cancelable network work before sending the open request.
    MenuUtility.CancelWWWOperationIfNeeded();

    int mapPathId = MpManager.Instance.GetMapPathId(node.m_index);
    MenuManager.Instance.RequestMpTresureOpen(mapPathId, () => {
      FmMapData.NodeTreasure nodeTreasure = MpUtility.GetNodeBase<FmMapData.NodeTreasure>(node);
      int treasureBoxId = nodeTreasure.m_treasureBoxId;
      MpEventMapTreasureModel treasureBox = MpUtility.GetMapMaster().GetTreasure(treasureBoxId);
      // On success, the box is marked open locally and its point is redrawn before the contents
      // dialog is shown.
      MenuManager.Instance.OpenTreasureBox(mapPathId);
      MpRtMapPointModel mapPoint = MenuManager.Instance.GetRtMapPoint(mapPathId);
      fieldMap.OnUpdateMapPoint(mapPoint);
      DialogManager.Instance.ShowTreasureDialog(treasureBox.content, false, null, () => {
        MenuManager.Instance.CheckRTDataNoMp(() => {
          DialogManager.Instance.Hide(() => {
            // MPルームで未開封の宝箱がなくなったならばマップクリア演出へ
            if(AreAllTreasureOpened()) {
              ShowConfirmQuitDialog(onCompleted);
            } else {
              onCompleted.SafeInvoke();
            }
          });
        }, true, true, 0.0f, false);
      });
    }, (errorCode) => {
      if(WWWManager.IsFatalError(errorCode)) {
        DialogManager.Instance.ShowFatalErrorDialog(errorCode, () => {
          SceneManager.Instance.GoToTitle(null);
        });
      } else if(errorCode == WWW_ERROR_CODE.MpRoomTreasureAlreadyReceived) {
        WWWManager.Instance.CancelOperations(false);
        MenuManager.Instance.OpenTreasureBox(mapPathId);
        MpRtMapPointModel mapPoint = MenuManager.Instance.GetRtMapPoint(mapPathId);
        fieldMap.OnUpdateMapPoint(mapPoint);
        DialogManager.Instance.ShowSimpleDialog(StringUtility.Dialogs.CoopTreasureDialog.ErrorTreasureAlreadyReceivedBody, StringUtility.YES, onCompleted, true, true);
      } else if(WWWManager.IsNeedBackToTitleOrCoopTop(errorCode)) {
        // Room expiry goes back to the title together with the errors that require a return to the
        // title. Other back-navigation errors go to the coop top view.
        if(WWWManager.isMpNeedReturnToTitle(errorCode) || errorCode == WWW_ERROR_CODE.MpRoomExpired) {
          DialogManager.Instance.ShowMpErrorDialog(errorCode, () => {
            MpUtility.ErrorHandling(errorCode, () => {
              SceneManager.Instance.GoToTitle(null);
            }, false);
          }, false);
        } else {
          DialogManager.Instance.ShowMpErrorDialog(errorCode, () => {
            MpUtility.ErrorHandling(errorCode, GotoCoopRoot, false);
          }, false);
        }
      } else if(errorCode == WWW_ERROR_CODE.MpTreasureBoxInvalidCondition) {
        DialogManager.Instance.ShowMpErrorDialog(errorCode, () => {
          SceneManager.Instance.GoToTitle(null);
        }, false);
      } else {
        // Declining the retry still runs onCompleted, so the camera returns and eventProcessing is
        // cleared.
        DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode, () => {
          RequestMpTresureOpen(node, onCompleted, true);
        }, onCompleted, false);
      }
    }, retry);
  }

  void RequestMpSetYell(int yellId, Action whenSuccess, bool retry)
  {
    // Only the first attempt cancels pending operations.
    if(!retry) {
      // retryの際はOperationのキャンセルはない
      MenuUtility.CancelWWWOperationIfNeeded();
    }
    MenuManager.Instance.RequestMpSetYell(yellId, whenSuccess, (errorCode) => {
      if(WWWManager.IsFatalError(errorCode)) {
        DialogManager.Instance.ShowFatalErrorDialog(errorCode, () => {
          SceneManager.Instance.GoToTitle(null);
        });
      } else if(WWWManager.IsNeedBackToTitleOrCoopTop(errorCode)) {
        if(WWWManager.isMpNeedReturnToTitle(errorCode)) {
          DialogManager.Instance.ShowMpErrorDialog(errorCode, () => {
            MpUtility.ErrorHandling(errorCode, () => {
              SceneManager.Instance.GoToTitle(null);
            }, false);
          }, false);
        } else {
          DialogManager.Instance.ShowMpErrorDialog(errorCode, () => {
            MpUtility.ErrorHandling(errorCode, GotoCoopRoot, false);
          }, false);
        }
      } else {
        // Declining the retry leaves the yell unchanged and runs nothing.
        DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode, () => {
          RequestMpSetYell(yellId, whenSuccess, true);
        }, null, false);
      }
    }, retry);
  }

  void RequestRoomOut(bool retry)
  {
    MenuManager.Instance.RequestMpRoomOut(() => {
      // After leaving the room, realtime data and user info are refreshed before going to the coop
      // top view.
      MenuManager.Instance.CheckRtDataAndUserInfoUpdate(GotoCoopRoot);
    }, (errorCode) => {
      if(WWWManager.IsFatalError(errorCode)) {
        DialogManager.Instance.ShowFatalErrorDialog(errorCode, () => {
          SceneManager.Instance.GoToTitle(null);
        });
      } else if(errorCode == WWW_ERROR_CODE.MpRoomLeaveNotAllowTime) {
        DialogManager.Instance.ShowFatalErrorDialog(errorCode, () => {
          SceneManager.Instance.GoToTitle(null);
        });
      } else if(WWWManager.IsNeedBackToTitleOrCoopTop(errorCode) || errorCode == WWW_ERROR_CODE.MpRoomNotFound) {
        // A missing room is treated like an error that requires returning to the title.
        if(WWWManager.isMpNeedReturnToTitle(errorCode) || errorCode == WWW_ERROR_CODE.MpRoomNotFound) {
          DialogManager.Instance.ShowMpErrorDialog(errorCode, () => {
            MpUtility.ErrorHandling(errorCode, () => {
              SceneManager.Instance.GoToTitle(null);
            }, false);
          }, false);
        } else { // Top画面に戻る
          DialogManager.Instance.ShowMpErrorDialog(errorCode, () => {
            MpUtility.ErrorHandling(errorCode, GotoCoopRoot, false);
          }, false);
        }
      } else {
        DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode, () => {
          RequestRoomOut(true);
        }, null, false);
      }
    }, retry);
  }

  void GotoCoopRoot() {
    // イベント専用マップから戻る場合は、「navigation.Pop」 ではなく「イベントクエスト入口に戻す」
    UIViewController homeController = MenuManager.Instance.CreateCoopTopView();
    // The coop top view is created inactive and replaces the view stack instead of popping back.
    homeController.gameObject.SetActive(false);
    navigation.ChangeViewController(homeController, Vector3.zero, true, 1, null);
  }

  void CreateTeamView()
  {
    GameObject obj = GameObject.Instantiate(teamViewPrefab) as GameObject;
    obj.transform.parent = teamViewRoot.transform;
    obj.transform.localPosition = Vector3.zero;
    GameUtility.ChangeLayersRecursively(obj, teamViewRoot.layer);

    teamView = obj.GetComponent<TeamViewController>();
    if(teamView != null) {
      teamView.SetUnitDetailViewDelegate(unitDetailView);
      teamView.SetViewCamera(this.viewCamera);
      // Team view input waits for IsNotBusy, which counts every running network load as busy.
      teamView.SetValidator(IsNotBusy);
    }
  }

  bool CheckLayer2Collider(Vector3 touchPosition)
  {
    Vector3 viewport = this.viewCamera.ScreenToViewportPoint(touchPosition);
    // Touches outside the layer-2 camera's viewport are never treated as blocked.
    if(!MenuUtility.IsViewportValid(viewport)) {
      return false;
    }

    Ray ray = this.viewCamera.ScreenPointToRay(touchPosition);
    RaycastHit hit;
    // First finds where the ray hits the selection collider, then casts again up to 0.01 before
    // that distance. For example, a hit at distance 50 tests up to 49.99, and any collider found
    // there blocks the tap.
    if(dragView.SelectViewCollider.Raycast(ray, out hit, 100000000f)) { // レイヤ２コライダにヒットしていれば
      if(Physics.Raycast(ray, out hit, hit.distance - 0.01f)) { // さらに手前にコライダがあれば、そのコライダはレイヤ２コライダではない（いまのところ）
        return true;
      }
    }
    return false;
  }

  void CheckCoop5Tutorial(FmNode node, Action whenEnd)
  {
    // 属性タイル撤去チュートリアル
    int tutorialId = 1350;
    FmNodeInfo.eAttr attr = node.m_info.GetAttr();
    // Shown only for nodes with an attribute other than None or Nothing, and only while this
    // tutorial is not cleared.
    if(attr != FmNodeInfo.eAttr.None && attr != FmNodeInfo.eAttr.Nothing && !TutorialManager.Instance.IsExtTutorialClear(tutorialId)) {
      MenuUtility.CancelWWWOperationIfNeeded();
      DialogManager.Instance.ShowTutorialImages(TutorialManager.GetExtTutorialAssetIds(tutorialId), false, GameUtility.DialogPosition.Middle, (bool result) => {
        if(result) {
          TutorialManager.Instance.SetExtTutorialClear(tutorialId, whenEnd);
        } else {
          whenEnd.SafeInvoke();
        }
      }, false, true);
    } else {
      whenEnd.SafeInvoke();
    }
  }

  void CheckCoopTutorial(int tutorialId, Action whenEnd)
  {
    // Uncleared tutorials cancel pending network work and show their images. When the result is
    // true, whenEnd is passed to SetExtTutorialClear instead of being called here. When the result
    // is false, the flow continues without saving clearance.
    if(!TutorialManager.Instance.IsExtTutorialClear(tutorialId)) {
      MenuUtility.CancelWWWOperationIfNeeded();
      DialogManager.Instance.ShowTutorialImages(TutorialManager.GetExtTutorialAssetIds(tutorialId), false, GameUtility.DialogPosition.Middle, (bool result) => {
        if(result) {
          TutorialManager.Instance.SetExtTutorialClear(tutorialId, whenEnd);
        } else {
          whenEnd.SafeInvoke();
        }
      }, false, true);
    } else {
      whenEnd.SafeInvoke();
    }
  }

  void CheckCoop6Tutorial(Action whenEnd)
  {
    // ボスマス開映チュートリアル
    int tutorialId = 1360;
    CheckCoopTutorial(tutorialId, whenEnd);
  }

  void CheckCoop7Tutorial(Action whenEnd)
  {
    // 宝箱開封チュートリアル
    int tutorialId = 1370;
    CheckCoopTutorial(tutorialId, whenEnd);
  }

  void CheckCoop8Tutorial(Action whenEnd)
  {
    // 鍵マス開封チュートリアル
    int tutorialId = 1380;
    CheckCoopTutorial(tutorialId, whenEnd);
  }

  void CheckCoop12Tutorial(Action whenEnd)
  {
    // 天候本情報表示チュートリアル
    int tutorialId = 1420;
    CheckCoopTutorial(tutorialId, whenEnd);
  }

  void CheckCoop13Tutorial(Action whenEnd)
  {
    // 伝令鳩チュートリアル
    int tutorialId = 1430;
    CheckCoopTutorial(tutorialId, whenEnd);
  }

  void CheckCoop14Tutorial(Action whenEnd)
  {
    // メッセージチュートリアル
    int tutorialId = 1440;
    CheckCoopTutorial(tutorialId, whenEnd);
  }

  // - process -

  IEnumerator ShowAnimationExec()
  {
    // The counter is advanced after each yield, so the first frame draws t = 0. For example, at 60
    // fps the 0.2-second loop draws about 12 frames, and then an exact 1.0 frame follows.
    float counter = 0.0f;
    while(counter < AnimationDuration) {
      ShowAnimation(counter / AnimationDuration);
      yield return null;
      counter += Time.deltaTime;
    }
    ShowAnimation(1.0f);
    this.ShowedCallback();
  }

  IEnumerator HideAnimationExec()
  {
    float counter = 0.0f;
    while(counter < AnimationDuration) {
      HideAnimation(counter / AnimationDuration);
      yield return null;
      counter += Time.deltaTime;
    }
    HideAnimation(1.0f);
    this.HidedCallBack();
  }

  IEnumerator OpenNewPointProcess()
  {
    // Checked by SkipOpeningProcess and AbortOpeningProcess to decide whether the queue still
    // needs handling.
    this.openNewPointProcessing = true;
    bool lastBossCleared = false;

    // The head entry is removed only after it has been fully handled, so a skip in the middle
    // still sees the current point and everything after it.
    while(0 < eventNodes.Count) {
      FieldMapPointController fieldMapPoint = eventNodes[0];
      FieldMapPointController parentFieldMapPoint = fieldMapPoint.GetParentPoint();
      MpRtMapPointModel rtMapPoint = MenuManager.Instance.GetRtMapPoint(fieldMapPoint.MapPathId);
      if(rtMapPoint.IsOpening && fieldMapPoint.Appearable) {
        if(parentFieldMapPoint != null) {
          FmNode node = fieldMapPoint.Node;
          // A warp destination opens its portal immediately, without a camera move.
          if(MpUtility.IsWarpDestination(node)) {
            fieldMapPoint.OpenPortal();
            MenuManager.Instance.OpenCoopMapPoint(rtMapPoint);
          } else {
            FmNode parentNode = parentFieldMapPoint.Node;
            prevCameraPos = dragView.GetCameraPos();
            targetCameraPos = parentFieldMapPoint.transform.localPosition;
            prevZoomRatio = dragView.GetZoom();
            targetZoomRatio = ZoomRatioFocus;
            // Cleared so that a completion callback left over from an earlier move cannot fire
            // when this nested move ends.
            this.onCameraMoveCompleted = null;
            yield return StartCoroutine("CameraMoveProcess");

            if(parentNode.m_info.m_eType == FmNodeInfo.eNodeType.Key) {
              int parentMapPathId = MpManager.Instance.GetMapPathId(parentFieldMapPoint.Node.m_index);
              MpRtMapPointModel parentMapPoint = MenuManager.Instance.GetRtMapPoint(parentMapPathId);
              if(parentMapPoint != null && !parentMapPoint.IsStatusFlagged(Defs.Coop.PointStatusFlag.KeyUnlocked)) {
                bool completed = false;
                this.CreateUnlockEffect(() => {
                  completed = true;
                });
                // Polls each frame until the unlock effect's completion callback sets the flag.
                while(!completed) {
                  yield return null;
                }

                // 鍵開封処理
                MenuManager.Instance.UnlockKey(parentMapPathId);
              }
            }

            // ポータルが解除される前に、分岐先に矢印を魔法のエフェクトを開始しておきたいので
            for(int i = 0; i < parentNode.m_next.Count; ++i) {
              int mapPathId = MpManager.Instance.GetMapPathId(parentNode.m_next[i]);
              // Other branches from the same parent that are also opening start their animations
              // now, without waiting, so they run alongside this point's own open process.
              if(fieldMapPoint.MapPathId != mapPathId) {
                MpRtMapPointModel rtMapPoint2 = MenuManager.Instance.GetRtMapPoint(mapPathId);
                if(rtMapPoint2 != null && rtMapPoint2.IsOpening) {
                  FieldMapPointController fieldMapPoint2 = fieldMap.GetPoint(mapPathId);
                  if(fieldMapPoint2.Appearable) {
                    fieldMapPoint2.StartOpenProcess(null);
                  }
                }
              }
            }
            yield return StartCoroutine(fieldMapPoint.OpenProcess());
          }
        } else {
          // ポータルを繋げて戻る
          MenuManager.Instance.OpenCoopMapPoint(rtMapPoint);
        }
      }
      if(MpUtility.IsDungeonType(fieldMapPoint.Node.m_info) && rtMapPoint.IsClearing) {
        prevCameraPos = dragView.GetCameraPos();
        targetCameraPos = fieldMapPoint.transform.localPosition;
        prevZoomRatio = dragView.GetZoom();
        targetZoomRatio = ZoomRatioFocus;
        this.onCameraMoveCompleted = null;
        yield return StartCoroutine("CameraMoveProcess");

        bool completed = false;
        // The end node plays the map clear effect and sets lastBossCleared. Other dungeon points
        // play the clear effect sized by their node.
        if(MpUtility.IsEndNode(fieldMapPoint.Node)) {
          lastBossCleared = true;
          this.CreateMapClearEffect(() => {
            completed = true;
          });
        } else {
          this.CreateDungeonClearEffect(fieldMapPoint.GetNodeSize(), () => {
            completed = true;
          });
        }
        while(!completed) {
          yield return null;
        }

        // クリア反映
        SoundManager.Instance.PlayOneShot(putFlagSe);
        fieldMapPoint.ClearBoss(rtMapPoint.unlocked_by);
        MenuManager.Instance.ClearCoopBoss(rtMapPoint);
      }

      eventNodes.RemoveAt(0);
    }
    this.StartHideSkipButton();
    this.openNewPointProcessing = false;
    // The camera returns to the saved view, then StartFinishSkipMode brings the UI back and clears
    // eventProcessing. The final-boss dialog opens right away, while the camera is still moving.
    RestoreCameraPosition(this.StartFinishSkipMode);
    if(lastBossCleared) {
      ShowLastBossClearDialog();
    }
  }

  IEnumerator ButtonAnimationProcess()
  {
    float counter = 0.0f;
    // Button cut-ins take 0.1 seconds. The last frame is always drawn at exactly 1.0.
    float duration = 0.1f;
    while(counter < duration) {
      float val = counter / duration;
      onButtonAnimation(val);
      yield return null;
      counter += Time.deltaTime;
    }
    onButtonAnimation(1.0f);
    // The callback is taken out of the field before it is called, so a callback that starts
    // another button animation keeps its own new completion.
    Action tmp = onButtonAnimationCompleted;
    onButtonAnimationCompleted = null;
    tmp.SafeInvoke();
  }

  IEnumerator CameraMoveProcess()
  {
    this.cameraMoving = true;
    // Stops any drag motion still running in the drag view before the scripted move takes over.
    dragView.Stop();
    float counter = 0.0f;
    // カメラの移動処理 移動時の補間方法はこちらで指定
    float duration = 0.5f;
    while(counter < duration) {
      float val = counter / duration;
      // Zoom and x/y are eased with SmoothStep over 0.5 seconds, while z is taken from the target.
      // For example, a zoom from 0.8 to 1.0 is at 0.9 halfway through.
      dragView.SetZoom(Mathf.SmoothStep(prevZoomRatio, targetZoomRatio, val));
      Vector3 pos = new Vector3(
        Mathf.SmoothStep(prevCameraPos.x, targetCameraPos.x, val),
        Mathf.SmoothStep(prevCameraPos.y, targetCameraPos.y, val),
        targetCameraPos.z);
      dragView.SetCameraPos(pos);
      yield return null;
      counter += Time.deltaTime;
    }
    dragView.SetZoom(targetZoomRatio);
    dragView.SetCameraPos(targetCameraPos);
    Action tmp = onCameraMoveCompleted;
    onCameraMoveCompleted = null;
    tmp.SafeInvoke();
    this.cameraMoving = false;
  }

  IEnumerator PortalTransferProcess()
  {
    this.prevCameraPos = dragView.GetCameraPos();
    this.prevZoomRatio = dragView.GetZoom();
    float startingZoomRatio = this.prevZoomRatio;
    this.targetCameraPos = this.targetPortal.transform.localPosition;
    this.targetZoomRatio = CoopMapViewController.ZoomRatioFocus;
    this.onCameraMoveCompleted = null;
    // The focus move on the source portal is skipped when the camera is already on it at focus
    // zoom.
    if((prevCameraPos == targetCameraPos) && Mathf.Approximately(prevZoomRatio, targetZoomRatio)) {
    } else {
      yield return StartCoroutine("CameraMoveProcess");
    }
    SoundManager.Instance.PlayOneShot(warpSe);
    fieldMap.StartPlayerAvatarJumpOut(null);

    // The paired portal's controller, found through GetWarpPoint; the camera moves there next.
    FieldMapPointController opponentPortal = this.targetPortal.GetWarpPoint();
    this.prevCameraPos = dragView.GetCameraPos();
    this.prevZoomRatio = dragView.GetZoom();
    this.targetCameraPos = opponentPortal.transform.localPosition;
    this.targetZoomRatio = CoopMapViewController.ZoomRatioFocus;
    yield return StartCoroutine("CameraMoveProcess");
    int opponentPortalMapPathId = opponentPortal.MapPathId;

    bool newEventExists = false;
    // Arriving at a portal that is not yet reachable opens it in data and on the map, then checks
    // for events it unlocked.
    if(opponentPortal.Movable == false) {
      MenuManager.Instance.OpenCoopMapPoint(opponentPortalMapPathId);
      MenuManager.Instance.UpdateMapPoints();
      opponentPortal.OpenPortal();
      CheckNewEvent();
      if(0 < eventNodes.Count) {
        eventProcessing = true;
        this.skipButton.Disable = true;
        // The event sequence will return to the destination portal at the zoom used before the
        // transfer.
        this.originalCameraPos = dragView.GetCameraPos();
        this.originalZoomRatio = startingZoomRatio;
        this.StartHideUIButton(() => {
          this.StartShowSkipButton(this.StartSkipMode);
        });
        newEventExists = true;
      }
    }

    // The avatar and the saved map path id move to the destination portal in every case.
    fieldMap.SetPlayerAvatarPos(opponentPortalMapPathId);
    MpUtility.SetMapPathId(opponentPortalMapPathId);

    if(!newEventExists && !Mathf.Approximately(startingZoomRatio, this.targetZoomRatio)) {
      // イベント演出が無い場合、演出前のズーム状態に戻す
      this.targetZoomRatio = startingZoomRatio;
      // Setting prevCameraPos to the target keeps the position fixed, and prevZoomRatio still
      // holds the focus zoom. For example, a start at 0.8 zooms in to 1.0 and then eases back to
      // 0.8 at the destination.
      this.prevCameraPos = this.targetCameraPos;
      yield return StartCoroutine("CameraMoveProcess");
    }
  }
}
