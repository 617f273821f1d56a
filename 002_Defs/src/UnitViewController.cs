/*
 * Drives one battle unit's panel on screen: the portrait, the skill countdown or "go" marker,
 * charge level, seal and skill-ready effects, leader, friend-skill and soul icons, and the awaken
 * orb. Awake caches components and finds a camera, and Build then binds the panel to a
 * GameUnitModel and the popup callbacks. Each Update reads touches by raycasting against box
 * colliders, which either fires the skill callback or shows and hides the info popups. It then
 * advances the timer-driven animations and copies the model's state back onto the icons.
 * StartShowAnimation, Continue or EndShowAnimation set `showed`, which gates the skill display and
 * death handling, while Stop and StopToPlay toggle `isStop` to hold back the mask and ready
 * effects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UnitViewController : UITouchController, IGameGuiShowAnimation {

	public int ViewIndex {
		get { return viewIndex; }
		set { viewIndex = value; }
	}
	private int viewIndex;
	
	public GameObject Anchor;
	
	public GameObject unitIcon;
	/// <summary>
	/// Tinted by the dead and revive fades, and its clip rect's y is set in Build.
	/// </summary>
	private tk2dCustomSprite unitSprite;

	public GameObject FriendObj;

	public GameObject SkillTextObj;
	private tk2dTextMesh skillText;

	public GameObject LeaderSkillObj;
	private UnitViewLeaderIconController leaderSkillIcon;

	public GameObject FriendSkillObj;
	private UnitViewLeaderIconController friendLeaderSkillIcon;

	public GameObject SoulObj;
	private UnitViewSoulIconController soulIcon;

	public GameObject sealObj;
	private tk2dSprite sealIconSprite;

	public GameObject maskIcon;
	private tk2dSlicedSprite maskSprite;

	public GameObject skillReadyIcon;
	private tk2dCustomSprite skillReadySprite;

	public GameObject goText;
	private tk2dSprite goTextSprite;

	public GameObject SkillFrame;

	/// <summary>
	/// Every tk2d sprite and text mesh under this object, inactive ones included, gathered once in
	/// Awake so SetAlpha can fade the whole panel. Anything created later is not in these arrays.
	/// </summary>
	private tk2dBaseSprite[] sprites;
	private tk2dTextMesh[] texts;

	private GameUnitModel model;

	public int Uid {
		get { return model.Uid; }
	}

	public int Skill {
		get { return model.CurrentSkill; }
	}

	public int SoulIconIndex { get; set; }

	private GameUtility.UnitStand Stand {
		get { return model.Stand; }
	}

	public bool useOnHpGaugeParts = false;

	public GameObject chargeObj;
	private UnitViewChargeController chargeController;

    public GameObject obj_awakenableFrame;
    public GameObject obj_awakenOrb;
    UnitViewAwakenIconController orb;

	public Camera viewCamera;
	private BoxCollider boxCollider;
	private BoxCollider leaderSkillCollider;
	private BoxCollider friendSkillCollider;
	private BoxCollider soulCollider;

	/// <summary>
	/// Only Normal and Dead are assigned here. OnDead enters Dead and OnRevive leaves it, so each
	/// runs once per transition even though Update calls both every frame.
	/// </summary>
	private UnitViewState state;

	public UnitViewLSkillSubInfoCtrl lSkillSubInfoCtrl;

	private GameMainController gmc;

	private bool isShowLeaderSkill;
	private bool isShowSoul;

	/// <summary>
	/// Reused buffer filled each UpdateLeaderSkill: index 0 is the unit's own leader icon, index 1
	/// the friend icon.
	/// </summary>
	private UnitViewLeaderIconController[] icons = new UnitViewLeaderIconController[2];

	public enum UnitViewState {
		Normal = 0,
		Selected = 1,
		Dead = 2,
	}
	
	// Vars.
	private readonly string TAG = "UnitViewController";
	private int skillPoint = 0;
	private bool isPause = false;

	/// <summary>
	/// Negative values are stored as 0, so setting -3 leaves the countdown at 0 and UpdateShowObjs
	/// shows the "go" state.
	/// </summary>
	public int SkillPoint {
		get { return skillPoint; }
		set {
			if (skillPoint != value) {
				skillPoint = value;
				if (skillPoint < 0) {
					skillPoint = 0;
				}
			}
		}
	}
	
	/// <summary>
	/// Freezes all of Update (touch, animations, model sync) and forwards the flag to the charge
	/// and orb controllers. Needs Awake to have run, since chargeController is used without a
	/// check.
	/// </summary>
	public void Pause (bool flag) {
		isPause = flag;
		chargeController.IsPause = flag;
        if (orb != null)
        {
            orb.Pause(flag);
        }
    }
    
	/// <summary>
	/// Chooses one of three displays. While charging, the number is cleared and the "go" marker
	/// shows only when ChargeLv is above 0. With a countdown above 0, the number shows unless the
	/// use limit is spent. At 0, the "go" marker shows, or nothing if the limit is spent. Example:
	/// useLimit 2 and SkillUseCount 2 count as spent, and useLimit 0 never does.
	/// </summary>
	private void UpdateShowObjs () {
		if (SkillCharging) {
			goText.SetActive(SkillChargeLv != 0);
			skillText.text = string.Empty;
			skillText.Commit();
		} else if (skillPoint > 0) {
			if (!SkillTextObj.activeSelf) {
				SkillTextObj.SetActive(true);
			}
			if (goText.activeSelf) {
				goText.SetActive(false);
			}
			var skillMasterModel = MasterManager.Instance.GetSkill (model.Skill);
			if (skillMasterModel != null && skillMasterModel.useLimit >= 1 && model.SkillUseCount >= skillMasterModel.useLimit) {
				skillText.text = string.Empty;
			} else {
				skillText.text = UnityUtility.NumString(skillPoint);
			}
			skillText.Commit ();
		} else {
			var skillMasterModel = MasterManager.Instance.GetSkill (model.Skill);
			if (skillMasterModel != null && skillMasterModel.useLimit >= 1 && model.SkillUseCount >= skillMasterModel.useLimit) {
				skillText.text = string.Empty;
				skillText.Commit ();
				if (SkillTextObj.activeSelf) {
					SkillTextObj.SetActive(false);
				}
				if (goText.activeSelf) {
					goText.SetActive(false);
				}
			} else {
				if (SkillTextObj.activeSelf) {
					SkillTextObj.SetActive(false);
				}
				if (!goText.activeSelf) {
					goText.SetActive(true);
				}
			}
		}
	}

	public bool SkillCharging {
		get { return model.SkillCharging; }
	}

	public int SkillChargeLv {
		get { return model.ChargeLv; }
	}

	public int SkillReady {
		get { return model.SkillReady; }
	}
	
	public bool SkillReadyIsAwaken {
		get { return model.SkillReadyIsAwaken; }
	}
	
	public int SkillTurn {
		get { return model.SkillTurn; }
	}
	
	/// <summary>
	/// Reads the large-skill table for units that are not normal size. Returns the remaining uses
	/// clamped at 0, or -1 when there is no limit. Example: useLimit 3 gives 2 after one use and 0
	/// after five.
	/// </summary>
	public int SkillRestUseCount {
		get {
			var skillMasterModel = UnityUtility.isNormal(model.Size) ? MasterManager.Instance.GetSkill (model.Skill) : MasterManager.Instance.GetLargeSkill (model.Skill);
			if (skillMasterModel != null && skillMasterModel.useLimit > 0) {
				int count = skillMasterModel.useLimit - model.SkillUseCount;
				return count <= 0 ? 0 : count;
			} else {
				// 限りなし
				return -1;
			}
		}
	}

	/// <summary>
	/// Same count for the first awaken skill, using AwakenSkillUseCount. Units that are not normal
	/// size always get -1.
	/// </summary>
	public int ASkillRestUseCount
    {
		get
        {
            // limit check
            if (UnityUtility.isNotNormal(model.Size))
            {
                return -1;
            }

            var skillMasterModel = MasterManager.Instance.GetSkill (model.AwakenSkill1);
            if (skillMasterModel != null && skillMasterModel.useLimit > 0) {
                int count = skillMasterModel.useLimit - model.AwakenSkillUseCount;
                return count <= 0 ? 0 : count;
			} else {
				// 限りなし
				return -1;
			}
		}
	}

	/// <summary>
	/// Example: a unit with a skill, countdown 0, not charging, SkillReady 0 and unlimited uses
	/// (-1, which is not 0) gives true. Charging with ChargeLv 0 gives false.
	/// </summary>
	public bool CanPressSkillFireBtn { get {
			return Skill != 0
				&& ((SkillPoint == 0 && !SkillCharging && SkillRestUseCount != 0)
				|| (SkillCharging && SkillChargeLv > 0))
				&& SkillReady == 0
				&& SkillRestUseCount != 0;
		} }

	/// <summary>
	/// Durations in seconds for the sine-eased hide, dead and revive fades. sealMinAlpha is the
	/// lowest alpha the seal pulse reaches.
	/// </summary>
	private float hideAnimationTime = 0.3f;
	private float sealMinAlpha = 0.6f;
	private float deadAnimationTime = 0.3f;
	private float reviveAnimationTime = 0.3f;

	private readonly float shakeAnimationTime = 0.2f;
	/// <summary>
	/// Number of vertical bounces per shake. Each bounce lasts shakeAnimationTime.
	/// </summary>
	private readonly int maxShakeCount = 2;

	/// <summary>
	/// Set from outside and read by SkillReadyAnimation as the gray/alpha value for the bottom and
	/// top vertex pairs.
	/// </summary>
	public float SkillReadyTopBlinkTime {
		set {
			skillReadyTopBlinkTime = value;
		}
	}

	public float SkillReadyBottomBlinkTime {
		set {
			skillReadyBottomBlinkTime = value;
		}
	}

	/// <summary>
	/// Filled in by Build, except hideCallBack, which Hide stores for the end of the fade.
	/// </summary>
	private Action<UnitViewController> onSkill;
	private Action<UnitViewController> hideCallBack;
	private Action<int, bool> showLeaderSkill;
	private Action hideLeaderSkill;
	private Action<int> showSoul;
	private Action hideSoul;

	/// <summary>
	/// Must come after Awake, because unitSprite and the orb objects are used directly. The
	/// portrait's clip y becomes BfY/100, so BfY 25 gives 0.25. The countdown starts at SkillTurn.
	/// The awaken frame is shown for awaken-dash or awakened units, the orb only for awakened ones,
	/// and SkillWaitAnimation re-decides the orb every frame. Until gmc is set, the touch code
	/// treats the game as unlocked.
	/// </summary>
	public void Build (GameUnitModel model, int index, Action<UnitViewController> skillCallBack, Action<int, bool> _showleaderSkill, Action _hideLeaderSkill, Action<int> _showSoul, Action _hideSoul, int unitIndex, GameMainController gmcontroller) {
		this.model = model;
		viewIndex = index;
        this.SoulIconIndex = unitIndex;
        
        if (!useOnHpGaugeParts)
        {
            model.SetUnitIcon(unitSprite, model.isAwakenDash);

            var r = unitSprite.ClipRect;
            unitSprite.ClipRect = new UnityEngine.Rect(r.x, (model.BfY / 100f), r.width, r.height);
            unitSprite.Commit();
        }
        onSkill = skillCallBack;
		showLeaderSkill = _showleaderSkill;
		hideLeaderSkill = _hideLeaderSkill;
		showSoul = _showSoul;
		hideSoul = _hideSoul;

		if (FriendObj != null) {
			FriendObj.SetActive (model.Friend);
		}
		
		if (Skill != 0) {
			SkillPoint = SkillTurn;
		}

        obj_awakenableFrame.Deactive();
        obj_awakenOrb.Deactive();

        if (model.isAwakenDash || model.IsAwaken)
        {
            obj_awakenableFrame.Active();
        }

        if (model.IsAwaken)
        {
            obj_awakenOrb.Active();
        }

		InitSkillCounter();
		gmc = gmcontroller;
	}

	/// <summary>
	/// In gauge-part mode, hides the leader, friend, portrait and mask objects, so only the
	/// counters remain.
	/// </summary>
	void  InitSkillCounter ()
	{
		if (useOnHpGaugeParts) {
			if (LeaderSkillObj != null) LeaderSkillObj.SetActive (false);
			if (FriendSkillObj != null) FriendSkillObj.SetActive (false);
			unitIcon.SetActive (false);
			maskIcon.SetActive (false);
		}
	}

	/// <summary>
	/// Deactivating the object stops its coroutines, so a press coroutine could end with buttonDown
	/// still true. It is cleared here. A stopped panel reapplies StopAction so the mask and ready
	/// icon stay hidden.
	/// </summary>
	private void OnEnable ()
	{
		buttonDown = false;
		if (isStop) {
			StopAction ();
		}
	}
	
	/// <summary>
	/// Caches the child components before Build or Initialize can use them. The skill text and "go"
	/// marker start hidden until UpdateShowObjs decides what to show.
	/// </summary>
	private void Awake ()
	{
        unitSprite = unitIcon.GetComponent<tk2dCustomSprite>();
        maskSprite = maskIcon.GetComponent<tk2dSlicedSprite>();
		skillText = SkillTextObj.GetComponent<tk2dTextMesh>();
        skillReadySprite = skillReadyIcon.GetComponent<tk2dCustomSprite>();
		goTextSprite = goText.GetComponent<tk2dSprite>();

		chargeController = chargeObj.GetComponent<UnitViewChargeController>();

        if (LeaderSkillObj != null) leaderSkillIcon = LeaderSkillObj.GetComponent<UnitViewLeaderIconController>();
		if (FriendSkillObj != null) friendLeaderSkillIcon = FriendSkillObj.GetComponent<UnitViewLeaderIconController>();

		if (SoulObj != null) soulIcon = SoulObj.GetComponent<UnitViewSoulIconController>();

        if (obj_awakenOrb != null) orb = obj_awakenOrb.GetComponent<UnitViewAwakenIconController>();

        sprites = gameObject.GetComponentsInChildren<tk2dBaseSprite> (true);
		texts = gameObject.GetComponentsInChildren<tk2dTextMesh> (true);
		
		SkillTextObj.SetActive (false);
		goText.SetActive(false);
		
		// カメラがセットされていない場合は検索してセットしておく
		if (viewCamera == null) {
			// Walks up the parent chain to the first object carrying a Camera.
			Transform check = transform;
			while (check != null && check.GetComponent<Camera> () == null) {
				check = check.parent;
			}
			if (check && check.GetComponent<Camera> () != null) {
				viewCamera = check.GetComponent<Camera> ();
			}
			// 親にセットされていない場合はとりあえずメインカメラをセット JIRA ENH1-2056
			if (viewCamera == null) {
				viewCamera = Camera.main;
			}
		}
		boxCollider = gameObject.GetComponent<BoxCollider> ();
		// In gauge-part mode the icon colliders are disabled, so the CheckLeaderSkill raycasts
		// never hit them.
		if (LeaderSkillObj != null) {
			leaderSkillCollider = LeaderSkillObj.GetComponent<BoxCollider> ();
			leaderSkillCollider.enabled = !useOnHpGaugeParts;
		}

		if (FriendSkillObj != null) {
			friendSkillCollider = FriendSkillObj.GetComponent<BoxCollider> ();
			friendSkillCollider.enabled = !useOnHpGaugeParts;
		}
		
		if (SoulObj != null) {
			soulCollider = SoulObj.GetComponent<BoxCollider> ();
			soulCollider.enabled = !useOnHpGaugeParts;
		}

		if (!useOnHpGaugeParts) {
			// Calls OnLock on every UITouchController on this object and its children, this one
			// included.
			var ctrls = gameObject.GetComponentsInChildren<UITouchController>();
			foreach (var ctrl in ctrls) {
				ctrl.OnLock();
			}
		}
	}
	/// <summary>
	/// Resets the panel to a live, unsealed look and sets alpha 0, ready for a show animation or
	/// Continue. The seal sprite is cached here, so SealAnimation does nothing before the first
	/// Initialize.
	/// </summary>
	private void Initialize () {
		maskIcon.SetActive(false);
		skillReadyIcon.SetActive(false);
		sealIconSprite = sealObj.GetComponent<tk2dSprite>();
		sealObj.SetActive(false);
		unitSprite.color = Color.white;
		
		state = UnitViewState.Normal;
		
		SkillFrame.SetActive(Skill != 0);
		
		SetAlpha(0);
	}
	
	/// <summary>
	/// Uses fixed sizes. The body collider is only created when none exists, and an existing one
	/// keeps its size.
	/// </summary>
	public void FixColliders () {
		if (leaderSkillCollider != null) {
			leaderSkillCollider.center = new Vector3 (0, 0, 0);
			leaderSkillCollider.size = new Vector3 (60, 34, 1);
		}
		
		if (boxCollider == null) {
			boxCollider = gameObject.AddComponent<BoxCollider> ();
			boxCollider.center = new Vector3 (0, 0, 0);
			boxCollider.size = new Vector3 (140, 80, 1);
			boxCollider.isTrigger = false;
		}
	}

	/// <summary>
	/// Ignores the press while the game is locked, untouchable, just after a touch end, or while a
	/// unit is being picked up. buttonDown stays true from the press until the finger lifts: first
	/// for pressedWaitTime, then checked every 0.1s. This keeps Update from starting a second
	/// press.
	/// </summary>
	IEnumerator coHandleButtonPress()
	{
		if (gmc != null && (gmc.IsLocked || gmc.isUntouchableTime || gmc.TouchEndAfterFrame > 0 || GameMainController.IsPickupUnit)) {
			yield break;
		}

		if (!useOnHpGaugeParts) {
			buttonDown = true;
			if (!useOnHpGaugeParts && !model.Dead && !model.Grave && model.HasSkill ()) {
				onSkill (this);
			}
			if (gameObject.activeSelf) {
				yield return StartCoroutine (LocalWaitForSeconds (pressedWaitTime));
			}
			while (TouchUtility.IsTouching ()) {
				if (gameObject.activeSelf) {
					yield return StartCoroutine (LocalWaitForSeconds (0.1f));
				}
			}
			buttonDown = false;
		}
	}

	/// <summary>
	/// Touch is checked first, then the animations, then the model sync. An early return skips the
	/// whole frame, animations included.
	/// </summary>
	private void Update () {
		if (isPause) return;

		if (gmc != null && !gmc.CanLongPress) {
			CheckLeaderSkill(false);
		} else if (!useOnHpGaugeParts && IsTouchOK () && !isLock) {
			// Skips frames where the camera does not render this object's layer. Example: layer 8
			// needs bit 256 set in the culling mask.
			if (((1 << gameObject.layer) & viewCamera.cullingMask) == 0) {
				return;
			}
			if (TouchUtility.HasTouchStarted () && boxCollider != null && !buttonDown) {
				var ray = viewCamera.ScreenPointToRay (TouchUtility.GetPosition ());
				RaycastHit hitInfo;
				// Counts the press only if this collider is hit and no other collider lies in
				// front of it. The 0.01 margin keeps this collider's own hit out of the second
				// raycast.
				if (boxCollider.Raycast (ray, out hitInfo, 1e8f) && !Physics.Raycast (ray, hitInfo.distance - 0.01f)) {
					StartCoroutine(coHandleButtonPress());
				}
			}
			CheckLeaderSkill(true);
		} else {

			CheckLeaderSkill(false);
		}
		
		// アニメーション中の場合は各アニメーションを許可する
		float deltaTime = Time.deltaTime;
		HideAnimation(deltaTime);
		SkillWaitAnimation(deltaTime);
		SkillReadyAnimation(deltaTime);
		SealAnimation(deltaTime);
		ReviveAnimation(deltaTime);
		DeadAnimation(deltaTime);
		ShakeAnimation(deltaTime);
		
		UpdateSKill();
		UpdateSoul();
		UpdateLeaderSkill();

		//いやいや蘇生した時のエフェクトも使うでしょ
		OnRevive(true);
		OnDead(true);
        
		// The flag is cleared after use, so each critical triggers one shake.
		if (model.IsCriticalOn){
			OnShake();
			model.IsCriticalOn = false;
		}
	}

	public bool IsShowingSomeTouchInfo {
		get { return isShowLeaderSkill || isShowSoul; }
	}

	/// <summary>
	/// When gmc blocks touches, any open leader or soul popup is closed. Otherwise the touched icon
	/// is found, and later checks override earlier ones: soul beats friend, and friend beats
	/// leader. With isOn, touching an icon opens its popup, and touching nothing changes nothing.
	/// Without isOn, popups close only once no icon is touched.
	/// </summary>
	private void CheckLeaderSkill (bool isOn) {
		if (useOnHpGaugeParts) return;
		if (gmc != null) {
			if (gmc.IsUntouchableTimeWithoutIsShowingSomeTouchInfo || gmc.TouchEndAfterFrame > 0 || GameMainController.IsPickupUnit) {
				if (isShowLeaderSkill && hideLeaderSkill != null) {
					hideLeaderSkill ();
				}
				isShowLeaderSkill = false;
				if (isShowSoul && hideSoul != null) {
					hideSoul ();
				}
				isShowSoul = false;
				return;
			}
		}

		int ii = 0; //0=none, 1=LS, 2=FS, -1=Soul
		if (TouchUtility.IsTouching ()) {
			var ray = viewCamera.ScreenPointToRay (TouchUtility.GetPosition ());
			RaycastHit hitInfo;
			if (leaderSkillCollider != null && leaderSkillCollider.Raycast (ray, out hitInfo, 1e8f) && !Physics.Raycast (ray, hitInfo.distance - 0.01f)) {
				ii = 1;
			}
			if (friendSkillCollider != null && friendSkillCollider.Raycast (ray, out hitInfo, 1e8f) && !Physics.Raycast (ray, hitInfo.distance - 0.01f)) {
				ii = 2;
			}
			if (soulCollider != null && soulCollider.Raycast (ray, out hitInfo, 1e8f) && !Physics.Raycast (ray, hitInfo.distance - 0.01f)) {
				ii = -1;
			}
		}

		if(isOn){
			if (ii > 0) {
				if (showLeaderSkill != null) {
					showLeaderSkill (SoulIconIndex, (ii == 2));
				}
				// The popup callback has already fired, but while a unit is being picked up the
				// panel does not record it as shown.
				if (!GameMainController.IsPickupUnit) {
					isShowLeaderSkill = true;
				}
				if (isShowSoul && hideSoul != null) {
					hideSoul ();
				}
				isShowSoul = false;
			} else if (ii < 0) {
				if (isShowLeaderSkill && hideLeaderSkill != null) {
					hideLeaderSkill ();
				}
				isShowLeaderSkill = false;
				if (showSoul != null) {
					showSoul (SoulIconIndex);
				}
				isShowSoul = true;
			}
		} else if (ii == 0) {
			if (isShowLeaderSkill && hideLeaderSkill != null) {
				hideLeaderSkill ();
			}
			isShowLeaderSkill = false;
			if (isShowSoul && hideSoul != null) {
				hideSoul ();
			}
			isShowSoul = false;
		}
	}
	
	/// <summary>
	/// Only runs after the panel has been shown. The charge level, countdown and text are refreshed
	/// from the model each frame.
	/// </summary>
	private void UpdateSKill () {
		if (showed) {
			chargeController.SetLv (model.ChargeLv, model.ChargeMaxLv);
			if (Skill != 0) {
				SkillPoint = model.SkillPoint;
			}
			UpdateShowObjs ();
		}
	}
	
	/// <summary>
	/// Shown only for units with a badge. When the model's soul flag is on, the icon plays once and
	/// its callback clears the flag, so later frames fall back to OffMask.
	/// </summary>
	private void UpdateSoul () {
		UnitViewSoulIconController unitViewSoulIcon = soulIcon;
		bool isOn = false;
		if (unitViewSoulIcon != null) {
			if (HasSoul ()) {
				unitViewSoulIcon.gameObject.Active ();
				isOn = model.IsSoulOn;
			} else {
				unitViewSoulIcon.gameObject.Deactive ();
			}
			if(isOn){
				if(!unitViewSoulIcon.Playing){
					if (IsSoulOn) {
						unitViewSoulIcon.Play (delegate {
							OffSoul ();
						});
					} else {
						unitViewSoulIcon.OffMask ();
					}
				}
			} else {
				unitViewSoulIcon.OffMask ();
			}
		}
	}

	/// <summary>
	/// A static leader skill shows its icon from the unit's Leader or Friend flag. Otherwise the
	/// icon appears only while the model has the matching buff. A visible icon plays when its model
	/// flag is on, and the play callback clears that flag, so each activation plays once.
	/// </summary>
	private void UpdateLeaderSkill () {
		if (useOnHpGaugeParts) return;
		icons [0] = leaderSkillIcon;
		icons [1] = friendLeaderSkillIcon;

		for (int i = 0; i < 2; i++) {
			bool isOn = false;
			bool isFriend = i > 0;
			UnitViewLeaderIconController icon = icons [i];
			if (icon == null)
				continue;
			if (IsStaticLeaderSkill (isFriend)) {
				if (isFriend) {
					if (model.Friend) {
						icon.SetSprite (true);
						isOn = true;
					} else {
						icon.gameObject.Deactive ();
					}
				} else {
					if (model.Leader) {
						icon.SetSprite (true);
						isOn = true;
					} else {
						icon.gameObject.Deactive ();
					}
				}
			} else {
				if (HasLeaderSkillBuff (isFriend)) {
					icon.gameObject.Active ();
					icon.SetSprite (false);
					isOn = true;
				} else {
					icon.gameObject.Deactive ();
				}
			}
			if (isOn) {
				if (!icon.Playing) {
					if (IsLeaderSkillOn (isFriend)) {
						if (isFriend) {
							icon.Play(CB_FSIconOnAfter);
						} else {
							icon.Play(CB_LSIconOnAfter);
						}
					} else {
						icon.OffMask ();
					}
				}
			}
		}
	}
	/// <summary>
	/// Completion callbacks for the icon play. They clear the model's leader or friend flag.
	/// </summary>
	void CB_LSIconOnAfter(){
		OffLeaderSkill(false);
	}
	void CB_FSIconOnAfter(){
		OffLeaderSkill(true);
	}

	private bool HasSoul () {
		return model.HasBadge;
	}
	
	/// <summary>
	/// Reads the player side or the enemy side from GamePlayManager, depending on the unit's Stand.
	/// </summary>
	private bool IsStaticLeaderSkill (bool isFriend) {
		if (useOnHpGaugeParts) return false;
		if (UnityUtility.isPlayer (model.Stand)) {
			if (isFriend) {
				return GamePlayManager.Instance.Player.IsStaticFriendLeaderSkill;
			} else {
				return GamePlayManager.Instance.Player.IsStaticLeaderSkill;
			}
		} else {
			if (isFriend) {
				return GamePlayManager.Instance.Enemy.IsStaticFriendLeaderSkill;
			} else {
				return GamePlayManager.Instance.Enemy.IsStaticLeaderSkill;
			}
		}
	}

	private bool HasLeaderSkillBuff (bool isFriend) {
		if (useOnHpGaugeParts) return false;
		if (isFriend) {
			return model.HasFriendLeaderSkillBuff();
		} else {
			return model.HasLeaderSkillBuff();
		}
	}
	private bool IsLeaderSkillOn (bool isFriend) {
		if (useOnHpGaugeParts) return false;
		if (isFriend) {
			return model.IsFriendLeaderSkillOn;
		} else {
			return model.IsLeaderSkillOn;
		}
	}

	private bool IsSoulOn {
		get { return model.IsSoulOn; }
	}

	private void OffSoul () {
		model.IsSoulOn = false;
	}

	private void  OffLeaderSkill (bool isFriend)
	{
		if (useOnHpGaugeParts) return;
		if (isFriend) {
			model.IsFriendLeaderSkillOn = false;
		} else {
			model.IsLeaderSkillOn = false;
		}
	}

	/// <summary>
	/// Opaque 30% gray used as the dead portrait tint.
	/// </summary>
	UnityEngine.Color deadColor = new UnityEngine.Color (0.3f, 0.3f, 0.3f, 1.0f);
	float deadAnimationTimer;

	private bool isDeadAnimation;

	/// <summary>
	/// Does nothing unless the model is dead, the state is not already Dead and the panel has been
	/// shown. A panel shown without animation catches an already-dead unit through
	/// StartShowAnimation calling OnDead(false). StopAction hides the mask and ready icon at once.
	/// </summary>
	private void OnDead (bool animated) {
		if (!model.Dead) {
			return;
		}
		if (state == UnitViewState.Dead) {
			return;
		}
		if (!showed) {
			return;
		}
		
		state = UnitViewState.Dead;
		
		StopAction();
		
		if (animated) {
			deadAnimationTimer = 0;
			isDeadAnimation = true;
		} else {
			if (!useOnHpGaugeParts) unitSprite.color = deadColor;
		}
	}

	float reviveAnimationTimer;

	private bool isReviveAnimation;

	/// <summary>
	/// Mirror of OnDead: only acts when the model is alive again and the state is still Dead.
	/// </summary>
	private void OnRevive (bool animated) {
		if (model.Dead) {
			return;
		}
		if (state != UnitViewState.Dead) {
			return;
		}
		if (!showed) {
			return;
		}
		
		state = UnitViewState.Normal;
		
		if (animated) {
			reviveAnimationTimer = 0;
			isReviveAnimation = true;
		} else {
			if (!useOnHpGaugeParts) unitSprite.color = UnityEngine.Color.white;
		}
	}

	/// <summary>
	/// Eases out with a sine. At 0.15s of 0.3s the rate is sin 45° ≈ 0.71, giving alpha ≈ 0.29.
	/// When the timer reaches the duration, alpha is 0 and the stored callback receives this panel.
	/// </summary>
	private void HideAnimation (float deltaTime) {
		if (!isHideAnimation || useOnHpGaugeParts) {
			return;
		}
		
		hideAnimationTimer += deltaTime;
		
		if (hideAnimationTimer < hideAnimationTime) {
			float rate = Mathf.Sin (90 * hideAnimationTimer / hideAnimationTime * Mathf.Deg2Rad);
			SetAlpha (1 - rate);
		} else {
			SetAlpha (0);
			hideAnimationTimer = 0;
			isHideAnimation = false;
			if (hideCallBack != null) {
				hideCallBack (this);
			}
		}
	}

	/// <summary>
	/// The orb mode is re-decided every frame from the model, and stops its effect while the unit
	/// is dead or in the grave. The mask pulses only while the skill can fire, and when it cannot,
	/// the early return also skips the "go" pulse. Gauge-part mode skips straight to the "go"
	/// pulse.
	/// </summary>
	private void SkillWaitAnimation (float deltaTime) {
        var flashSpeed = 1.5f;

        if (!useOnHpGaugeParts)
        {
            if (this.obj_awakenOrb != null && orb != null)
            {
                if (model.isAwakenDash && model.canTransAwaken)
                {
                    this.obj_awakenOrb.Active();
                    orb.SetMode(UnitViewAwakenIconController.Mode.ReadyTrans);
                    orb.isStop = (model.Dead || model.Grave);
                }
                else if (model.IsAwaken)
                {
                    this.obj_awakenOrb.Active();
                    orb.SetMode(UnitViewAwakenIconController.Mode.Awaken);
                    orb.isStop = (model.Dead || model.Grave);
                }
                else
                {
                    this.obj_awakenOrb.Deactive();
                    orb.SetMode(UnitViewAwakenIconController.Mode.None);
                }
            }


            if (!CanPressSkillFireBtn || model.Dead || model.Grave || isStop) {
				if (maskIcon.activeSelf) {
					maskIcon.SetActive (false);
				}
				return;
			}

			if (!maskIcon.activeSelf) {
				maskIcon.SetActive (true);
			}
			
			// Cosine at 1.5 Hz, giving alpha between 0 and 0.4.
			float alpha = Mathf.Cos(Time.time * Mathf.PI * 2 * flashSpeed) * 0.2f + 0.2f;
			maskSprite.color = new Color(1f,1f,1f, alpha);
		}

		if (goText.activeSelf) {
			float intensity = UnityEngine.Mathf.Cos (UnityEngine.Time.time * UnityEngine.Mathf.PI * 2 * flashSpeed);
			// Only the positive half of the cosine scales the marker, up to 1.2. During the
			// negative half it stays at 1.
			if (intensity > 0.0f) {
				goTextSprite.transform.localScale = new Vector3 (intensity * 0.2f + 1, intensity * 0.2f + 1, 1);
			} else {
				goTextSprite.transform.localScale = Vector3.one;
			}
		}
	}
	
	private float skillReadyTopBlinkTime;
	private float skillReadyBottomBlinkTime;

	/// <summary>
	/// Shown while SkillReady is at least 1, the unit is alive and not stopped, and the ready state
	/// comes from awakening or the skill is not sealed.
	/// </summary>
	private void SkillReadyAnimation (float deltaTime) {
		if (SkillReady < 1 || model.Dead || model.Grave || isStop || (! SkillReadyIsAwaken && ! IsNotSealedSkill)) {
			if (skillReadyIcon.activeSelf) {
				skillReadyIcon.SetActive (false);
			}
			return;
		}

		if (!skillReadyIcon.activeSelf) {
			skillReadyIcon.SetActive (true);
		}

		// The first two vertex colors take the bottom blink value and the last two take the top
		// one, with alpha equal to gray.
		Color[] colors = {
			new Color (skillReadyBottomBlinkTime, skillReadyBottomBlinkTime, skillReadyBottomBlinkTime, skillReadyBottomBlinkTime),
			new Color (skillReadyBottomBlinkTime, skillReadyBottomBlinkTime, skillReadyBottomBlinkTime, skillReadyBottomBlinkTime),
			new Color (skillReadyTopBlinkTime, skillReadyTopBlinkTime, skillReadyTopBlinkTime, skillReadyTopBlinkTime),
			new Color (skillReadyTopBlinkTime, skillReadyTopBlinkTime, skillReadyTopBlinkTime, skillReadyTopBlinkTime)
		};
		
		skillReadySprite.quadVertexColors = colors;
		skillReadySprite.Commit ();
	}

	/// <summary>
	/// Blends white toward deadColor with the same sine easing, then holds deadColor.
	/// </summary>
	private void DeadAnimation (float deltaTime) {
		if (!isDeadAnimation) {
			return;
		}
		
		deadAnimationTimer += deltaTime;
		
		if (deadAnimationTimer < deadAnimationTime) {
			float rate = Mathf.Sin (90 * deadAnimationTimer / deadAnimationTime * Mathf.Deg2Rad);
			if (!useOnHpGaugeParts) unitSprite.color = UnityEngine.Color.Lerp (UnityEngine.Color.white, deadColor, rate);
		} else {
			if (!useOnHpGaugeParts) unitSprite.color = deadColor;
			deadAnimationTimer = 0;
			isDeadAnimation = false;
		}
	}

	private void ReviveAnimation (float deltaTime) {
		if (!isReviveAnimation) {
			return;
		}
		
		reviveAnimationTimer += deltaTime;
		
		if (reviveAnimationTimer < reviveAnimationTime) {
			float rate = Mathf.Sin (90 * reviveAnimationTimer / reviveAnimationTime * Mathf.Deg2Rad);
			if (!useOnHpGaugeParts) unitSprite.color = UnityEngine.Color.Lerp (deadColor, UnityEngine.Color.white, rate);
		} else {
			if (!useOnHpGaugeParts) unitSprite.color = UnityEngine.Color.white;
			reviveAnimationTimer = 0;
			isReviveAnimation = false;
		}
	}

	private float sealAnimationTimer = 0;

	/// <summary>
	/// Visible only while the unit is alive and sealed, either by a SealSkill buff or a charge
	/// seal.
	/// </summary>
	private void SealAnimation (float deltaTime) {
		if (model.Dead || model.Grave || IsNotSealedSkill) {
			if (sealObj.activeSelf) {
				sealObj.SetActive (false);
			}
			return;
		}

		if (sealIconSprite == null || sealObj == null) {
			return;
		}
		
		if (!sealObj.activeSelf) {
			sealObj.SetActive (true);
		}

		sealAnimationTimer += deltaTime;
		
		float flashSpeed = 0.25f;
        // With sealMinAlpha 0.6 this runs from 0.6 to 1.4 over a 4-second cycle. The clamp holds
        // it at 1 for part of each cycle, and it dips to 0.6 in the rest.
        float sealAlpha = (Mathf.Cos(Time.time * Mathf.PI * 2 * flashSpeed) + 1) * (1f - sealMinAlpha) + sealMinAlpha;
		if (sealAlpha > 1f) {
			sealAlpha = 1f;
		} else if (sealAlpha < 0f) {
			sealAlpha = 0f;
		}
		sealIconSprite.color = new Color(1f, 1f, 1f, sealAlpha);
	}

	bool onShake = false;
	float shakeAnimationTimer;
	float shakeWAnimationTimer;
	int shakeCount;

	/// <summary>
	/// The horizontal wobble runs 1440° over shakeAnimationTime × maxShakeCount: 4 full cycles in
	/// 0.4s, 5 units wide. Each vertical bounce is one full sine lasting 0.2s with height 10 ×
	/// shakeCount, so 20 and then 10. At the end the Anchor returns to zero, which also clears any
	/// OnActive lift.
	/// </summary>
	private void ShakeAnimation (float deltaTime) {
		if (!onShake || useOnHpGaugeParts) {
			return;
		}

		shakeWAnimationTimer += deltaTime;
		float rateW = Mathf.Sin (1440 * shakeWAnimationTimer / (shakeAnimationTime * maxShakeCount) * Mathf.Deg2Rad);
		float posW = rateW * 5;
		
		shakeAnimationTimer += deltaTime;
		
		if (shakeAnimationTimer < shakeAnimationTime) {
			float rate = Mathf.Sin (360 * shakeAnimationTimer / shakeAnimationTime * Mathf.Deg2Rad);
			float posH = 10 * shakeCount * rate;
			Anchor.transform.localPosition = new UnityEngine.Vector3 (posW, posH, 0);
		} else {
			shakeCount--;
			if (shakeCount > 0) {
				shakeAnimationTimer = 0;
			} else {
				Anchor.transform.localPosition = UnityEngine.Vector3.zero;
				shakeWAnimationTimer = 0;
				shakeAnimationTimer = 0;
				onShake = false;
			}
		}
	}

	/// <summary>
	/// True only when there is no SealSkill buff and no charge seal.
	/// </summary>
	private bool IsNotSealedSkill {
		get {
			return !model.HasBuff (BuffType.SealSkill) && !model.IsChargeSealed;
		}
	}

	/// <summary>
	/// Shows the panel at once at full alpha with no show animation, resumes the effects and
	/// refreshes the soul and leader icons. SetAlpha(1) only reaches objects that are active after
	/// Initialize.
	/// </summary>
	public void Continue () {
		Initialize ();
		
		SetAlpha (1);
		
		StopToPlay ();
		
		showed = true;
		
		UpdateSoul ();
		UpdateLeaderSkill ();
	}

	private bool showed = false;

	private float defaultPosY;
	
	/// <summary>
	/// Records the base Y that UpdateShowAnimation offsets from. Animated: the panel is stopped and
	/// not yet shown, and the caller then drives UpdateShowAnimation and EndShowAnimation.
	/// Otherwise it becomes visible immediately, and a dead unit is grayed without a fade.
	/// </summary>
	public void StartShowAnimation (bool animated) {
		Initialize ();
		
		defaultPosY = gameObject.transform.localPosition.y;
		
		if (animated) {
			Stop ();
			
			showed = false;
		} else {
			showed = true;
			
			SetAlpha (1);
			UpdateSKill ();
			OnDead (false);
		}
	}
	
	/// <summary>
	/// Player units move up by offsetY and enemy units move down. Example: base Y 100 with offset
	/// 20 gives 120 or 80.
	/// </summary>
	public void UpdateShowAnimation (float alpha, float offsetY) {
		UnityEngine.Vector3 a = gameObject.transform.localPosition;
		gameObject.transform.localPosition = new UnityEngine.Vector3 (gameObject.transform.localPosition.x, defaultPosY + offsetY * (UnityUtility.isPlayer (Stand) ? 1f : -1f), gameObject.transform.localPosition.z);
		SetAlpha (alpha);
	}
	
	public void EndShowAnimation () {
		StopToPlay ();
		
		showed = true;
	}

	/// <summary>
	/// Animated hides start fading after delayTime through Invoke by method name, so HideAfterDelay
	/// must keep that name. A non-animated hide sets alpha 0 at once and never calls m.
	/// </summary>
	public void Hide (float delayTime, bool animated, Action<UnitViewController> m) {
		Stop ();
		
		if (animated) {
			hideCallBack = m;

			Invoke ("HideAfterDelay", delayTime);
		} else {
			SetAlpha (0);
		}
	}

	private float hideAnimationTimer;

	void  HideAfterDelay()
	{
		hideAnimationTimer = 0;
		isHideAnimation = true;
	}

	private bool isHideAnimation;

	/// <summary>
	/// Skips inactive objects, so an object activated later keeps its old alpha. Text meshes need
	/// Commit for the color to show.
	/// </summary>
	public void  SetAlpha(float alpha)
	{
		if (sprites != null) {
			for (int i = 0; i < sprites.Length; ++i) {
				var sprite = sprites [i];
				
				if (sprite == null || !sprite.gameObject.activeInHierarchy) {
					continue;
				}
				var color = sprite.color;
				sprite.color = new Color (color.r, color.g, color.b, alpha);
			}
		}
		if (texts != null) {
			for (int i = 0; i < texts.Length; ++i) {
				var text = texts [i];
				
				if (text == null || !text.gameObject.activeInHierarchy) {
					continue;
				}
				var color = text.color;
				text.color = new Color (color.r, color.g, color.b, alpha);
				text.Commit ();
			}
		}
		
		chargeController.SetAlpha (alpha);
	}

	private bool isStop = false;
	
	/// <summary>
	/// While stopped, the mask, skill-ready and orb-related effects stay hidden. StopToPlay lifts
	/// this without restoring anything itself; the per-frame animations bring the effects back.
	/// </summary>
	public void Stop () {
		isStop = true;
		StopAction ();
	}
	
	public void StopToPlay () {
		isStop = false;
	}
	
	/// <summary>
	/// Alphas are zeroed before deactivating so a later reactivation does not flash the old color.
	/// </summary>
	private void  StopAction ()
	{
		if (!useOnHpGaugeParts && maskIcon.activeSelf) {
			maskSprite.color = new Color (1, 1, 1, 0);
		}
		maskIcon.SetActive (false);
		
		if (skillReadyIcon.activeSelf) {
			Color[] colors = {
				new Color (1, 1, 1, 0),
				new Color (1, 1, 1, 0),
				new Color (1, 1, 1, 0),
				new Color (1, 1, 1, 0)
			};
			
			skillReadySprite.quadVertexColors = colors;
			skillReadySprite.Commit ();

			skillReadyIcon.SetActive (false);
		}
	}

	#region Button

	/// <summary>
	/// Lifts the panel's contents by 10 units. A shake resets the Anchor to zero when it ends.
	/// </summary>
	public void OnActive () {
		Anchor.transform.localPosition = new UnityEngine.Vector3 (0, 10, 0);
	}

	public void OffActive () {
		Anchor.transform.localPosition = UnityEngine.Vector3.zero;
	}

	/// <summary>
	/// Ignored while a shake is running, so repeated criticals do not restart it.
	/// </summary>
	public void OnShake () {
		if (onShake || useOnHpGaugeParts) {
			return;
		}
		shakeAnimationTimer = 0;
		shakeWAnimationTimer = 0;
		shakeCount = maxShakeCount;
		onShake = true;
	}

	#endregion Button
}
