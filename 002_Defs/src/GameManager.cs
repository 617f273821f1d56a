/*
 * Holds game-wide state behind one lazily found instance: player options, battle tuning values,
 * tutorial progress, the fever end time, the map path id, and URL-scheme and promo flags. It also
 * works out screen metrics. The Android window size minus the status bar is scaled up to cover
 * targetResolution, and a reference scaler is derived from that. These values are cached behind
 * static flags that RequestRecalcScreenSize clears, and resuming the app rechecks the size and
 * raises OnScreenSizeChanged. UI helpers find the tab bar, back button, status area and info bar
 * on first use and forward lock, sprite and arrow calls to them. Tutorial state only moves
 * forward, and the arrows created here are tracked so that advancing the state destroys them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[ExecuteInEditMode]
public class GameManager : SingletonMonoBehaviour
{
    private const string TAG = "GameManager";
    private const bool DebugDeviceLogEnable = true;

	////////////////////////////////////////////////////////////////
	// 各種定数

	public bool isLeftHand;
    int ecoMode;

    // マルチルーム用
    int map_path_id;

    public bool needBackToMapUI;

    public static readonly float DefaultScreenX = 640f;
	public static readonly float DefaultScreenY = 960f;
	/// <summary>
	/// Equals 640/960, about 0.667. GetScreenPixels compares the current aspect against it.
	/// </summary>
	public static readonly float DefaultAspect = DefaultScreenX / DefaultScreenY;
	public Vector2 screenResolution = new Vector2(DefaultScreenX, DefaultScreenY);

	/// <summary>
	/// Converts screen units to targetResolution units. It is only valid while
	/// isReferenceScalerInitialized is set.
	/// </summary>
	private float referenceScaler;
    private float screenSizeCheckCounter;
	private Vector2 actualScreenSize = Vector2.zero;
	private Vector2 screenSize = Vector2.zero;
	/// <summary>
	/// These three flags are static, but the sizes they guard are instance fields.
	/// RequestRecalcScreenSize clears all three, so the next Get call measures again.
	/// </summary>
	private static bool isScreenInitialized = false;
	private static bool isActualScreenInitialized = false;
	private static bool isReferenceScalerInitialized = false;
	public Vector2 targetResolution = new Vector2(640f, 960f);

	/// <summary>
	/// Raised through TriggerScreenSizeChanged, which CheckScreenSizeChanged calls after a resume
	/// if the measured window size differs.
	/// </summary>
	public event System.Action OnScreenSizeChanged;

    //fever発動中 or クエスト中に true になる
    bool hasBattleBonus;
    bool isHighMpRate = true;

    public enum BetStoneResultType
    {
        NoBet = 0,
        WonWithBet,
        LoseWithBet,
        ExceptWithBet,
    }
    /// <summary>
    /// Starts as NoBet, the zero member.
    /// </summary>
    BetStoneResultType betResultType;

    bool updateUserRTData;
    GameUtility.TutorialStateNew tutorialStateNew;

    public int ComboEffectStartNum = 6;

    public float strongPercent = 0.25f;

    public float attrRateWeek = 1.5f;
    public float attrRateStrong = 0.8f;

    public float subAttrLv1RateWeek = 1.1f;
    public float subAttrLv2RateWeek = 1.2f;
    public float subAttrLv3RateWeek = 1.3f;
    public float subAttrLv4RateWeek = 1.4f;

    public float subAttrLv1RateStrong = 0.9f;
    public float subAttrLv2RateStrong = 0.8f;
    public float subAttrLv3RateStrong = 0.7f;
    public float subAttrLv4RateStrong = 0.6f;

    public float comboRate01 = 1f;
    public float comboRate02 = 1.2f;
    public float comboRate03 = 1.4f;
    public float comboRate04 = 1.6f;
    public float comboRate05 = 1.7f;
    public float comboRate06 = 1.8f;
    public float comboRate07 = 1.9f;
    public float comboRate08 = 2f;

    public int CriticalPercent = 150;
    
    public float CriticalRate
    {
        // A CriticalPercent of 150 gives a CriticalRate of 1.5.
        get { return CriticalPercent / 100.0f; }
    }


    public int EcoMode
    {
        get { return ecoMode; }
        set { ecoMode = value; }
    }

    /// <summary>
    /// Restores only the left-hand, eco mode and MP-rate options; all other state is untouched.
    /// </summary>
    public void ResetOption()
    {
        isLeftHand = false;
        ecoMode = 0;
        isHighMpRate = true;
    }

    public bool HasBattleBonus
    {
        get { return hasBattleBonus; }
        set { hasBattleBonus = value; }
    }

    public BetStoneResultType BetStoneBattleResult
    {
        get { return betResultType; }
        set { betResultType = value; }
    }

    public bool MpRate
    {
        get { return isHighMpRate; }
        set { isHighMpRate = value; }
    }

    public bool UpdateUserRTData
    {
        get { return updateUserRTData; }
        set { updateUserRTData = value; }
    }
    
    public GameUtility.TutorialStateNew TutorialStateNew
    {
        get { return tutorialStateNew; }
        set { tutorialStateNew = value; }
    }

    public int MapPathId
    {
        get { return map_path_id; }
        set
        {
            // Every assignment is also written through SaveManager, including the zero resets in
            // OnRoomLeft and OnRequestClearMapPathId.
            map_path_id = value;
            //save it to saveManager
            SaveManager.Instance.SaveCoopMapPathId(value);
        }
    }

	public float ScreenAspect {
		get {
			// Uses the scaled size from GetScreen, so 640x1066.67 gives 0.6.
			Vector2 screen = GetScreen();
			return screen.x / screen.y;
		}
	}

	private static GameManager instance = null;
	static public GameManager Instance {
		get {
			// GetManager runs only while the cache is empty. OnDestroy clears the cache, so the
			// next access looks the instance up again.
			if(instance == null) {
				instance = GetManager<GameManager>();
			}
			return instance;
		}
	}

	/// <summary>
	/// IsNullInstance and InstanceAsIs read the cache without triggering the lookup that Instance
	/// does.
	/// </summary>
	public static bool IsNullInstance {
		get {
			return instance == null;
		}
	}

	public static GameManager InstanceAsIs {
		get {
			return instance;
		}
	}

	protected override void OnDestroy() {
		instance = null;
	}

    public void Dispose()
    {
        // Dropping the cached tab controller makes MenuTab search by tag again on its next use.
        menuTab = null;
    }

	/// <summary>
	/// Only clears the flags. The values are recomputed lazily on the next GetScreen,
	/// GetActualScreen or GetReferenceScaler call.
	/// </summary>
	public static void RequestRecalcScreenSize() {
		isScreenInitialized = false;
		isActualScreenInitialized = false;
		isReferenceScalerInitialized = false;
	}

	public void TriggerScreenSizeChanged() {
		if(OnScreenSizeChanged != null) {
			OnScreenSizeChanged();
		}
	}

	/// <summary>
	/// Scales the measured window by one factor, keeping its aspect, so both sides reach at least
	/// targetResolution. For example, 480x800 gives wr 1.333 and hr 1.2, so r is 1.333 and the
	/// screen becomes 640x1066.67. A window already at least that large on both sides keeps r at 1.
	/// </summary>
	public Vector2 GetScreen() {
		if(!isScreenInitialized) {
			Vector2 actualScreen = GetActualScreen();
			float wr = 1;
			float hr = 1;
			if(actualScreen.x < targetResolution.x) {
				wr = targetResolution.x / actualScreen.x;
			}
			if(actualScreen.y < targetResolution.y) {
				hr = targetResolution.y / actualScreen.y;
			}
			float r = Mathf.Max(wr, hr);
			screenSize = actualScreen * r;
			isScreenInitialized = true;
		}
		return screenSize;
	}

	/// <summary>
	/// When the aspect equals DefaultAspect, the GetScreen size is returned unchanged. Otherwise
	/// one side is pinned to 640x960 and the other stretched: aspect 0.75 gives 720x960, and 0.5625
	/// gives 640x1137.8.
	/// </summary>
	public Vector2 GetScreenPixels() {
		float overAspect = this.ScreenAspect;
		Vector2 pixels = this.GetScreen();
		if(DefaultAspect < ScreenAspect) {
			pixels.x = DefaultScreenX * overAspect / DefaultAspect;
			pixels.y = DefaultScreenY;
		} else if(ScreenAspect < DefaultAspect) {
			pixels.x = DefaultScreenX;
			pixels.y = DefaultScreenY * DefaultAspect / overAspect;
		}
		return pixels;
	}

	public Vector2 GetScaledScreen() {
		return GetScreen() * GetReferenceScaler();
	}

	public float GetReferenceScaler() {
		if(!isReferenceScalerInitialized) {
			// The flag is set before measuring, so the value is computed once per recalc request.
			isReferenceScalerInitialized = true;
			Vector2 screen = GetScreen();
			float offset = UIDeviceStatusBarHelper.Offset;
			float targetAspect = targetResolution.y / targetResolution.x;
			// This is the height left after the top and bottom status bar offsets.
			float screenHeight = screen.y - UIDeviceStatusBarHelper.Offset - UIDeviceStatusBarHelper.OffsetBottom;
			float screenAspect = screenHeight / screen.x;
			// Scales by whichever side binds. A screen taller than 960:640 after offsets scales by
			// width: 1080x1920 with no offsets gives 640/1080, about 0.593. A wider screen scales
			// by height.
			if(screenAspect <= targetAspect) {
				referenceScaler = targetResolution.y / screenHeight;
			} else {
				referenceScaler = targetResolution.x / screen.x;
			}
		}
		return referenceScaler;
	}

	public float GetScaledOffset() {
		return UIDeviceStatusBarHelper.Offset * GetReferenceScaler();
	}

	public float GetScaledOffsetBottom() {
		return UIDeviceStatusBarHelper.OffsetBottom * GetReferenceScaler();
	}

	public float GetScaledMarginTop() {
		// Takes the larger of the scaled status bar offset and the high-aspect bar margin. The bar
		// margin counts as 0 when no HighAspectBarController exists.
		float aspectBarMargin = (HighAspectBarController.Instance != null)? HighAspectBarController.Instance.MarginTop : 0;
		return Mathf.Max(GetScaledOffset(), aspectBarMargin);
	}

	public float GetScaledMarginBottom() {
		// Applies the same rule as the top margin, for the bottom.
		float aspectBarMargin = (HighAspectBarController.Instance != null)? HighAspectBarController.Instance.MarginBottom : 0;
		return Mathf.Max(GetScaledOffsetBottom(), aspectBarMargin);
	}

	/// <summary>
	/// Positions are in camera ScaledResolution units with (0,0) at the lower-left corner. Upper
	/// anchors sit below the top margin, and lower anchors sit above the bottom margin.
	/// </summary>
	public Vector2 GetAnchorPos(tk2dCustomCamera camera, tk2dCustomCameraAnchor.Anchor anchor) {
		float top = GetScaledMarginTop();
		float bottom = GetScaledMarginBottom();
		// This is half the difference between the margins, which centres the Offset anchors within
		// the free area. For example, top 40 and bottom 0 give -20, which moves the centre down by
		// 20.
		float margin = (bottom - top) * 0.5f;
		Vector2 camSize = camera.ScaledResolution;
		Vector2 anchorPos = Vector2.zero;
		
		switch(anchor) {
		case tk2dCustomCameraAnchor.Anchor.UpperLeft:
			anchorPos.Set(0, camSize.y - top);
			break;
		case tk2dCustomCameraAnchor.Anchor.UpperCenter:
			anchorPos.Set(camSize.x / 2, camSize.y - top);
			break;
		case tk2dCustomCameraAnchor.Anchor.UpperRight:
			anchorPos.Set(camSize.x, camSize.y - top);
			break;
		case tk2dCustomCameraAnchor.Anchor.MiddleLeft:
			anchorPos.Set(0, camSize.y / 2);
			break;
		case tk2dCustomCameraAnchor.Anchor.MiddleCenter:
			anchorPos.Set(camSize.x / 2, camSize.y / 2);
			break;
		case tk2dCustomCameraAnchor.Anchor.MiddleRight:
			anchorPos.Set(camSize.x, camSize.y / 2);
			break;
		case tk2dCustomCameraAnchor.Anchor.LowerLeft:
			anchorPos.Set(0, bottom);
			break;
		case tk2dCustomCameraAnchor.Anchor.LowerCenter:
			anchorPos.Set(camSize.x / 2, bottom);
			break;
		case tk2dCustomCameraAnchor.Anchor.LowerRight:
			anchorPos.Set(camSize.x, bottom);
			break;
		case tk2dCustomCameraAnchor.Anchor.MiddleLeftOffset:
			anchorPos.Set(0, camSize.y / 2 + margin);
			break;
		case tk2dCustomCameraAnchor.Anchor.MiddleCenterOffset:
			anchorPos.Set(camSize.x / 2, camSize.y / 2 + margin);
			break;
		case tk2dCustomCameraAnchor.Anchor.MiddleRightOffset:
			anchorPos.Set(camSize.x, camSize.y / 2 + margin);
			break;
		}
		return anchorPos;
	}

    void OnApplicationPause(bool pause) {
		// Re-measures only when the app resumes, not when it pauses.
		if(!pause) {
			CheckScreenSizeChanged();
		}
	}

	void Update () {
	}

	void CheckScreenSizeChanged() {
		screenSizeCheckCounter = 0;
		// Without a first measurement there is nothing to compare against, and the next GetScreen
		// call measures fresh anyway.
		if(!isActualScreenInitialized) {
			return;
		}
		// Compares the cached size with a fresh window reading. On a change, the caches are
		// cleared before listeners run, so their Get calls see the new values.
		if(actualScreenSize != GetActualScreenInternal()) {
			RequestRecalcScreenSize();
			TriggerScreenSizeChanged();
		}
	}


    //---------------------------------------------
    //関係ないところからとりあえずボタンを撃つための仕組み
    int lockLayer = -1;

    public int LockLayer
    {
        get { return lockLayer; }
        set { lockLayer = value; }
    }

    public void UnLockLayer()
    {
        lockLayer = -1;
    }



    //---------------------------------------------
    //InfoBarの管理
    UIInfoBarController infoBar;
    public UIInfoBarController InfoBar
    {
        get
        {
            // Cached after the first FindObjectOfType hit. It stays null while none exists, so
            // UpdateInfoBar needs a UIInfoBarController in the scene.
            if (infoBar == null)
            {
                infoBar = GameObject.FindObjectOfType(typeof(UIInfoBarController)) as UIInfoBarController;
            }
            return infoBar;
        }
    }

    public void UpdateInfoBar()
    {
        InfoBar.OnUpdate();
    }


    //---------------------------------------------
    //チュートリアル
    List<GameObject> tutorialArrows = new List<GameObject>();

    [SerializeField]
    bool playTutorial = true;
    [SerializeField]
    bool playExtTutorial = true;

    public bool IsPlayTutorial
    {
        // The PlayTutorial getter returns true, so this currently equals IsTutorial().
        get { return PlayTutorial && IsTutorial(); }
    }
    public bool PlayTutorial
    {
        get { return true; }
        set { playTutorial = value; }
    }

    public bool PlayExtTutorial{
        get { return true; }
        set { playExtTutorial = value; }
    }

    /// <summary>
    /// Debug buttons and panels; off in this build, like DebugManager's switches.
    /// </summary>
    public bool EnableDebugParts
    {
        get { return false; }
    }

    public bool IsTutorial() {
        // Finish and SkipTutorial both count as being out of the tutorial. Every other state, None
        // included, counts as being in it.
        return tutorialStateNew != GameUtility.TutorialStateNew.Finish &&
            tutorialStateNew != GameUtility.TutorialStateNew.SkipTutorial;
    }

    public bool IsFinishTutorial(GameUtility.TutorialStateNew state)
    {
        // Outside the tutorial every step counts as finished. Inside it, steps at or before the
        // current state count as finished, which relies on the enum's numeric order.
        if (!IsTutorial())
            return true;
        else
            return state <= tutorialStateNew;
    }

    public bool IsTutorialState(GameUtility.TutorialStateNew state)
    {
        return state == tutorialStateNew;
    }

    public void FinishTutorial(GameUtility.TutorialStateNew state)
    {
        // Finish is final, and SkipTutorial only gives way to Finish. Otherwise the state only
        // moves forward, although Finish is always accepted. A successful move destroys all
        // tracked arrows.
        if (tutorialStateNew == GameUtility.TutorialStateNew.Finish)
        {
            return;
        }

        else if (tutorialStateNew == GameUtility.TutorialStateNew.SkipTutorial)
        {
            if (state == GameUtility.TutorialStateNew.Finish)
            {
                //スキップボタンを押したものは終了時にアップデートする
                tutorialStateNew = state;
            }
            // Returns without destroying arrows, even when the state switches to Finish.
            return;
        }

        // A state equal to or earlier than the current one returns unchanged and leaves the arrows
        // in place.
        if (state != GameUtility.TutorialStateNew.Finish &&
            state <= tutorialStateNew)
        {//逆行はゆるされん！
            return;
        }
        //最新情報のみ　※ここで万が一チュートリアルちょっと逆走されると強制的にチュートリアル状況が
        //昔の状態へ戻ります
        tutorialStateNew = state;

        DestroyTutorialArrow();
    }

    /// <summary>
    /// Indexed by (int)dir, so it expects four Dir values starting at 0. Each offset sits 40 units
    /// from the target, with z at -2.
    /// </summary>
    static readonly Vector3[] TutorialArrowOffset = new Vector3[]
        {
            new Vector3( 0, 40, -2),
            new Vector3( 0, -40, -2),
            new Vector3( -40, 0, -2),
            new Vector3( 40, 0, -2)
        };

    /// <summary>
    /// Every overload ends up here. It loads the prefab from Resources, configures it and records
    /// it for DestroyTutorialArrow. With a null parent, the arrow is not parented, positioned or
    /// re-layered.
    /// </summary>
    public GameObject CreateTutorialArrow(GameUtility.Dir dir, Transform parent, string layerName,
        Vector3 offset, bool doubleTap = false)
    {
        var arrowObj = Instantiate(Resources.Load("Prefabs/Tutorial/TutorialArrow")) as GameObject;
        var tuto = arrowObj.GetComponent<TutorialArrowController>();
        tuto.Setup(dir, doubleTap);

        if (parent != null)
        {
            arrowObj.transform.parent = parent;
            arrowObj.transform.localPosition = offset;
            GameUtility.ChangeLayersRecursively(arrowObj, layerName);
        }

        tutorialArrows.Add(arrowObj);

        return arrowObj;
    }

    public GameObject CreateTutorialArrow(GameUtility.Dir dir, Transform parent, string layerName,
        float distance, bool doubleTap = false)
    {
        // Scales the direction vector by distance, then forces z to -1 whatever the vector's z
        // was.
        Vector3 offset = GameUtility.DIR_VECTOR3[(int)dir] * distance;
        offset.z = -1.0f;
        return CreateTutorialArrow(dir, parent, layerName, offset, doubleTap);
    }

    public GameObject CreateTutorialArrow(GameUtility.Dir dir, Transform parent, string layerName,
        bool doubleTap = false)
    {
        var offset = TutorialArrowOffset[(int)dir];

        return CreateTutorialArrow(dir, parent, layerName, offset, doubleTap);
    }

    public GameObject CreateTutorialArrow(GameUtility.Dir dir, Transform parent,
        Vector3 offset, bool doubleTap = false)
    {
        // Without a layer name, the arrow takes the parent's layer, or Default when there is no
        // parent.
        string layerName = "Default";
        if ( parent != null )
        {
            layerName = LayerMask.LayerToName( parent.gameObject.layer );
        }

        return CreateTutorialArrow(dir, parent, layerName, offset, doubleTap);
    }

    public GameObject CreateTutorialArrow(GameUtility.Dir dir, Transform parent,
        float distance, bool doubleTap = false)
    {
        Vector3 offset = GameUtility.DIR_VECTOR3[(int)dir] * distance;
        offset.z = -1.0f;
        return CreateTutorialArrow(dir, parent, offset, doubleTap);
    }

    public GameObject CreateTutorialArrow(GameUtility.Dir dir, Transform parent,
        bool doubleTap = false)
    {
        var offset = TutorialArrowOffset[(int)dir];

        return CreateTutorialArrow(dir, parent, offset, doubleTap);
    }

    public void DestroyTutorialArrow()
    {
        // Unity defers Destroy to the end of the frame, but the list is emptied now, so
        // HasTutorialArrow turns false at once.
        foreach (var arrow in tutorialArrows)
        {
            Destroy(arrow);
        }
        tutorialArrows.Clear();
    }

    public bool HasTutorialArrow()
    {
        return tutorialArrows.Count != 0;
    }

    public void ResetTutorial()
    {
        DestroyTutorialArrow();
    }
        
    //-----------------------------------------------------------------
    // 「さばいばる大作戦」消しに伴う、ティーチング処理へ入るための修正
    //---
    public bool FixTutorialState()
    {
        // Returns true only when an in-progress state is moved to RuleExplain. The remaps to Begin
        // and Naming leave it false.
        bool changed = false;

        // None, Finish, SkipTutorial and values at or past Max are left alone, and the old save
        // data is not deleted for them.
        if( tutorialStateNew != GameUtility.TutorialStateNew.None &&
            tutorialStateNew != GameUtility.TutorialStateNew.Finish &&
            tutorialStateNew != GameUtility.TutorialStateNew.SkipTutorial &&
            tutorialStateNew < GameUtility.TutorialStateNew.Max )
        {
            // 変換開始処理
            if ( tutorialStateNew < GameUtility.TutorialStateNew.SarBegin )
            {
                // 0～199の間：どの段階かは不明だが、一番最初からやるべきでしょう
                tutorialStateNew = GameUtility.TutorialStateNew.Begin;
            }
            else if ( tutorialStateNew < GameUtility.TutorialStateNew.SarQuestDecide )
            {
                // 200～699の間：基本ルール説明の下部に居るはず
                tutorialStateNew = GameUtility.TutorialStateNew.RuleExplain;
                changed = true;
            }
            else
            {
                // 700～999の間：ニックネーム入力の間に居るはず
                tutorialStateNew = GameUtility.TutorialStateNew.Naming;
            }

            // さばいばる大作戦を消す前のチュートリアルデータが残ってる場合は強制リセット
            SaveManager.Instance.DeleteOldTutorialData();
        }

        return changed;
    }

    //---
    //---------------------------------------------
    //グローバルタブ操作（ヘッダフッタボタン操作用）

    UITabController menuTab;
    UITabController MenuTab
    {
        get
        {
            // Found by the MenuTab tag and cached. If no such object exists it stays null, and the
            // tab methods below then throw NullReferenceException.
            if (menuTab == null)
            {
                GameObject menuTag =
                    GameObject.FindGameObjectWithTag("MenuTab");

                if (menuTag != null)
                {
                    menuTab =
                        menuTag.GetComponent<UITabController>();
                }
            }
            return menuTab;
        }
    }

    UITabBackButtonController menuBackBtn;
    UITabBackButtonController MenuBackBtn
    {
        get
        {
            // Also searches again when the cached button is inactive, since FindGameObjectWithTag
            // only returns active objects. If the search finds nothing, the old reference is kept.
            if (menuBackBtn == null || !menuBackBtn.gameObject.activeSelf)
            {
                GameObject menuBack =
                    GameObject.FindGameObjectWithTag("MenuBackBtn");

                if (menuBack != null)
                {
                    menuBackBtn =
                        menuBack.GetComponent<UITabBackButtonController>();
                }
            }
            return menuBackBtn;
        }
    }

    public void OnTabLock(GameUtility.TabType tab)
    {
        // Each tab call forwards to the controller found by MenuTab.
        MenuTab.OnLockTab(tab);
    }
    public void OffTabLock(GameUtility.TabType tab)
    {
        MenuTab.OffLockTab(tab);
    }

    public void OnTabLockExcept(GameUtility.TabType tab)
    {
        MenuTab.OnLockTabExcept(tab);
    }

    public void OnTabLockAll()
    {
        MenuTab.OnLockTabAll();
    }
    public void OffTabLockAll()
    {
        MenuTab.OffLockTabAll();
    }

    public void GoToTab(GameUtility.TabType tab)
    {
        MenuTab.GoToTab(tab, 0);
    }

    public void CreateTabArrow(GameUtility.TabType tab)
    {
        MenuTab.CreateTutorialArrow(tab);
    }

    public void OnBackLock()
    {
        MenuBackBtn.Disable = true;
    }
    public void OffBackLock()
    {
        MenuBackBtn.Disable = false;
    }

    public enum BackType
    {
        Return,
        Decision
    }

    public void SetBackType(BackType type)
    {
        // Picks the left or right sprite variant from the button's Left flag. The two checks never
        // both match, because BackType has two members.
        if (type == BackType.Return)
        {
            string sprite = MenuBackBtn.Left ? "tabl_re_a" : "tabr_re_a";
            MenuBackBtn.SetSprite(sprite);
        }
        if (type == BackType.Decision)
        {
            string sprite = MenuBackBtn.Left ? "tabl_de_a" : "tabr_de_a";
            MenuBackBtn.SetSprite(sprite);
        }
    }

    //---------------------------------------------
    //周りのUIのロック制御や必要な箇所での点滅エフェクト処理
    UserStatusController userStatus;
    UserStatusController UserStatus
    {
        get
        {
            if (userStatus == null)
            {
                // Cached after the first FindObjectOfType hit. The arrow and lock calls below
                // forward to it.
                userStatus = GameObject.FindObjectOfType(typeof(UserStatusController)) as UserStatusController;
            }
            return userStatus;
        }
    }

    public void CreateVsTicketArrow()
    {
        UserStatus.CreateVsTicketArrow();
    }
    public void CreateMailArrow()
    {
        UserStatus.CreateMailArrow();
    }

    public void LockMenuButton()
    {
        // Locks the user status area, every tab and the back button together. UnlockMenuButton
        // undoes the same three.
        UserStatus.Lock();
        OnTabLockAll();
        OnBackLock();
    }

    public void UnlockMenuButton()
    {
        UserStatus.Unlock();
        OffTabLockAll();
        OffBackLock();
    }

    int lastSelectedDungId;

    public int LastSelectedDungId
    {
        get { return lastSelectedDungId; }
        set { lastSelectedDungId = value; }
    }

    /// <summary>
    /// A tick count of 0 means no fever, since any current time is later.
    /// </summary>
    DateTime bpFeverEndTime = new DateTime( 0 );

    //Bpフィーバー中か？
    public bool IsBpFever
    {
        // Compares against WWWManager's Now rather than the device clock.
        get { return WWWManager.Instance.Now.Ticks < bpFeverEndTime.Ticks; }
    }

    void SetBpFeverTime(DateTime time)
    {
        if (bpFeverEndTime != time)
        {
            bpFeverEndTime = time;
        }
    }

    public void SetBpFeverTime(DateTime bpFeverEndTime, DateTime battleEndAt)
    {
        // Keeps the earlier of the two times. A fever ending in 10 minutes and a battle ending in
        // 5 gives a fever that ends in 5.
        if (battleEndAt.Ticks < bpFeverEndTime.Ticks)
        { //バトル終了時間の方がはやければバトル終了時間をフィーバーの終了時刻にする
            SetBpFeverTime(battleEndAt);
        }
        else
            SetBpFeverTime(bpFeverEndTime);
    }

    public TimeSpan GetBpFeverTimeLeft()
    {
        // Returns zero instead of a negative span once the end time has passed.
        if ( !IsBpFever )
        {
            return new TimeSpan( 0 );
        }

        return bpFeverEndTime.Subtract( WWWManager.Instance.Now );
    }

    public void FinishBpFever()
    {
        SetBpFeverTime( new DateTime( 0 ) );
    }

    //安全地帯に入ったらマップ位置を0に戻します。
    public void OnRoomLeft()
    {
        MapPathId = 0;
    }

    //マップ位置のリセットが要求されたら問答無用でマップ位置を0に戻します。
    public void OnRequestClearMapPathId()
    {
        MapPathId = 0;
    }

    //---------------------------------------------
    //URL Scheme
	public bool IsLanchWithURLScheme(string scheme)
	{
		// True only when the key holds 1; a missing key reads as 0.
		return (PlayerPrefs.GetInt(scheme, 0) == 1);
	}
	
	public void ResetURLScheme(string scheme)
	{
		if (PlayerPrefs.HasKey(scheme))
		{
			PlayerPrefs.DeleteKey(scheme);
		}		
	}

    //---------------------------------------------

	private Vector2 GetActualScreen() {
		// Measured once and cached until RequestRecalcScreenSize. CheckScreenSizeChanged compares
		// this cache with a fresh reading.
		if(!isActualScreenInitialized) {
			actualScreenSize = GetActualScreenInternal();
			isActualScreenInitialized = true;
		}
		return actualScreenSize;
	}
	
	private Vector2 GetActualScreenInternal() {
		Rect windowSize = UIDeviceStatusBarHelper.GetAndroidWindowRect();
		// The width is kept, and the height loses the status bar height.
		return new Vector2(windowSize.width, windowSize.height - UIDeviceStatusBarHelper.GetAndroidStatusBarHeight());
	}

    //Promocodeのチェックをするべきかどうか
    bool _needCheckPromo = true;

    /// <summary>
    /// Starts true. ActivatePromoCheckFlag sets it again, and ClearPromoCheckFlag clears it.
    /// </summary>
    public bool needCheckPromo
    {
        get
        {
            return _needCheckPromo;
        }
    }

    public void ActivatePromoCheckFlag()
    {
        _needCheckPromo = true;
    }

    public void ClearPromoCheckFlag()
    {
        _needCheckPromo = false;
    }
    
}
