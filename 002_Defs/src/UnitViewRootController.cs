/*
 * Builds and drives the row of per-unit panels for one side of the battle. Setup finds the input
 * controller among the parents, and SetUnit creates one panel per occupied slot. SetUnit also
 * records each slot's home position, indexes panels by uid, and hands each panel the dialog
 * callbacks below. Tapping a panel opens the skill dialog, and Update plays the open or close
 * slide using selectedUnitView, targetMoveVector and one shared timer. Update also runs the
 * skill-ready blink and refreshes awaken views. The soul and leader skill dialogs take the input
 * lock when shown and release it when hidden.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class UnitViewRootController : GameMainSubController
{
	public delegate void UnitViewRootHandler();
	public delegate void DelegateHideLS();

	[SerializeField] 
	private GameObject unitViewNormalPfb;
	[SerializeField]
	private GameObject unitViewNormalLPfb;
	[SerializeField]
	private GameObject unitViewFlatPfb;
	[SerializeField]
	private GameObject unitViewFlatLPfb;

	private GameInputController input;
	/// <summary>
	/// Indexed by slot from 0 to UNIT_MAX_NUM-1, like actives and defaultViewPosition. unitViews
	/// instead holds the built panels packed in unit list order, and unitViewTable maps uid to
	/// panel.
	/// </summary>
	private GameObject[] unitViewObjects						= new GameObject[GameUtility.UNIT_MAX_NUM];
	private Hashtable unitViewTable								= new Hashtable();
	private UnitViewController[] unitViews;
	public UnitViewController[] UnitViews {
		get { return unitViews; }
	}

	/// <summary>
	/// Home localPosition of each slot's panel; slot 0's entry is where the selected panel slides
	/// to while the skill dialog is open.
	/// </summary>
	private Vector3[] defaultViewPosition;

	private SkillDialogViewController dialog;
	private LeaderSkillDialogViewController lskillDialog;

	private SoulDialogViewController[] soulDialog;

	/// <summary>
	/// Skill-ready blink state for SkillWaitingUpdate: the two phase timers, whether phase 2 has
	/// begun, whether a blink is running, the 0.6 s length of each phase, and the 2 s pause between
	/// blinks.
	/// </summary>
	private float skillWaiting01Timer							= 0.0f;
	private float skillWaiting02Timer							= 0.0f;
	private float skillWaitingIntervalTimer						= 0.0f;
	private bool skillWaiting02Starting							= false;
	private bool skillWaitingAnimation							= false;
	private float skillWaitingTime								= 0.6f;
	private float skillWaitingInterval							= 2.0f;

	private bool isShowSkillDialogAnimation						= false;
	private bool isHideSkillDialogAnimation						= false;
	/// <summary>
	/// Shared by the show and hide slides; starting either slide resets it to zero.
	/// </summary>
	private float skillDialogAnimationTimer						= 0.0f;
	private readonly float skillDialogAnimationTime				= 0.3f;

	private UnitViewController selectedUnitView;
	public UnitViewController SelectedUnitView {
		get { return selectedUnitView; }
	}

	/// <summary>
	/// Offset for the selected panel: slot 0's home minus its own home while opening, and the
	/// reverse while closing.
	/// </summary>
	private Vector3 targetMoveVector;

	private bool[] actives;
	private UnitViewRootHandler hideCallBack;

	private DelegateHideLS dlgtHideLS;

	private UnitViewLSkillSubInfoCtrl lSkillSubInfoCtrl;

	/// <summary>
	/// Number of panels whose animated hide has not reported back yet.
	/// </summary>
	private int countingSemaphore;
	public AudioClip SkillDialogSE;

	private bool hidInputOff;
	private GameMainController gmc;
	public bool IsPlayer		= true;

	/// <summary>
	/// Distance the unselected panels drop while the skill dialog is open.
	/// </summary>
	private float otherMoveLengh								= 320f; 
	public SkillDialogViewController SkillDialogView {
		get { return dialog; }
	}

	private readonly string TAG		= "UnitViewRootController";

	protected override void Awake ()
	{
		base.Awake ();

		// Only the player side looks up its skill and leader skill dialogs here; the enemy side
		// gets a leader skill dialog in SetGameMainController.
		if (IsPlayer) {
			this.dialog					= base.gameObject.GetComponentInChildren<SkillDialogViewController>();
			this.dialog.gameObject.SetActive(false);
		}
		if (IsPlayer) {
			this.lskillDialog			= base.gameObject.GetComponentInChildren<LeaderSkillDialogViewController>();
			this.lskillDialog.Hide();
		}

		this.soulDialog					= base.gameObject.GetComponentsInChildren<SoulDialogViewController>();
		if (this.soulDialog != null) {
			foreach (var item in this.soulDialog) {
				item.Hide();
			}
		}

		this.lSkillSubInfoCtrl			= base.gameObject.GetComponentInChildren<UnitViewLSkillSubInfoCtrl>();
	}

	public void Setup(GameMainController gmcontroller)
	{
		this.SetGameMain();
		// A controller set earlier, for example through SetGameMainController, is kept.
		if (this.gmc == null) {
			this.gmc					= gmcontroller;
		}
		if (this.input == null) {
			Transform parent			= base.transform;
			// Walks up from this transform until a parent with a GameInputController is found or
			// the root is passed; input stays null when none is found.
			while (parent && parent.GetComponent<GameInputController>() == null) {
				parent					= parent.parent;
			}
			if (parent && parent.GetComponent<GameInputController>() != null) {
				this.input				= parent.GetComponent<GameInputController>();
			}
		}
		this.SetUnit();
	}

	/// <summary>
	/// ゲーム中の スキル/お供ボタン を一括表示アニメーションするために登録
	/// </summary>
	/// <param name="bottomGuis"></param>
	public void RegisterGameBottomGui(List<IGameGuiShowAnimation> bottomGuis)
	{
		for (int i = 0; i < GameUtility.UNIT_MAX_NUM; i++)
		{
			// Only occupied slots that have a built panel are registered.
			if (!this.actives[i]) {
				continue;
			}
			GameObject go				= this.unitViewObjects[i];
			if (go == null) {
				continue;
			}
			UnitViewController unitView = go.GetComponent<UnitViewController> ();
			if(unitView != null)
			{
				bottomGuis.Add(unitView);
			}
		}
	}

	/// <summary>
	/// アウェイクンユニットの置き換わり
	/// </summary>
	public void ReplaceAwaken(int before_uid, int after_uid)
	{
		List<GameUnitModel> units				= this.IsPlayer ? GamePlayManager.Instance.Player.Units(0, true) : GamePlayManager.Instance.Enemy.Units(0, true);
		// Counts the active panels before the matching one, which gives its packed index into both
		// the unit list and unitViews.
		int unitCnt = 0;
		for (int i = 0; i < GameUtility.UNIT_MAX_NUM; i++)
		{
			if (!this.actives[i]) {
				continue;
			}
			GameObject go			= this.unitViewObjects[i];
			if (go == null) {
				continue;
			}
			UnitViewController unitView = go.GetComponent<UnitViewController> ();
			if(unitView.Uid != before_uid)
			{
				unitCnt++;
				continue;
			}
			//置き換える
			if(unitViewTable.ContainsKey(before_uid)){
				// 無くす
				unitViewTable.Remove(before_uid);
			}
			
			unitView.Build(
				units[unitCnt], i,
				OpenSkillDialog,
				ShowLeaderSkill, HideLeaderSkill,
				ShowSoul, HideSoul, unitCnt,
				gmc);
			this.unitViews[unitCnt]		= unitView;
			unitViewTable[unitView.Uid]	= unitView;
			unitCnt++;
			// Only the first panel whose Uid is before_uid is replaced.
			break;
		}
	}

	private void SetUnit()
	{
		this.actives					= new bool[GameUtility.UNIT_MAX_NUM];
		List<GameUnitModel> units		= this.IsPlayer ? GamePlayManager.Instance.Player.Units(0, true) : GamePlayManager.Instance.Enemy.Units(0, true);
		for (int i = 0; i < units.Count; ++i)
		{
			// Marks each occupied slot by the unit's Index. The k-th marked slot in ascending
			// order is built from units[k], so the list is expected to be in that same order.
			this.actives[units[i].Index]= true;
		}
		this.unitViews					= new UnitViewController[units.Count];
		this.defaultViewPosition		= new Vector3[GameUtility.UNIT_MAX_NUM];
		int unitCnt						= 0;
		bool isMpMode					= GamePlayManager.Instance.IsMpMode;
		// Flat prefabs serve the enemy side and every side in multiplayer. The local isPlayer
		// means the player side in multiplayer, whose panels sit 20 higher and get enlarged
		// colliders.
		bool isFlatUnitView				= !this.IsPlayer || isMpMode;
		bool isPlayer					= this.IsPlayer && isMpMode;

		for (int i = 0; i < GameUtility.UNIT_MAX_NUM; i++)
		{
			if (!this.actives[i]) {
				continue;
			}

			GameObject pfb = null;
			if (isFlatUnitView)
			{
				// Slot 0 uses the L variant of the chosen prefab.
				if (i == 0) {
					pfb = (GameObject)GameObject.Instantiate (this.unitViewFlatLPfb);
				} else {
					pfb = (GameObject)GameObject.Instantiate (this.unitViewFlatPfb);
				}
			}
			else
			{
				if (i == 0) {
						pfb = (GameObject)GameObject.Instantiate (this.unitViewNormalLPfb);
				}
				else
				{
						pfb = (GameObject)GameObject.Instantiate (this.unitViewNormalPfb);
				}
			}

			if (pfb == null) {
				continue;
			}
			
			pfb.transform.SetParent(base.gameObject.transform);
			float posX = 0;
			// Slot x positions are -238, -79 and 79, and 238 for every slot from 3 up.
			if (i == 0)			{ posX = -238f;		}
			else if (i == 1)	{ posX = -79f;		}
			else if (i == 2)	{ posX = 79f;		}
			else				{ posX = 238f;		}
			float posY = isPlayer ? 20f : 0f;
			pfb.transform.localPosition = new Vector3(posX, posY, 0f);
			this.unitViewObjects[i] = pfb;

			UnitViewController unitView = pfb.GetComponent<UnitViewController>();
			unitView.Build(units[unitCnt], i,
				OpenSkillDialog,
				ShowLeaderSkill, HideLeaderSkill,
				ShowSoul, HideSoul, unitCnt,
				gmc);
			if (isPlayer)
			{
				/// プレイヤー側はコライダの大きさを拡大しておく
				unitView.FixColliders();
			}

			this.unitViews[unitCnt]			= unitView;
			this.unitViewTable[unitView.Uid]= unitView;
			// Stored after placement so that the dialog slides can return panels here.
			this.defaultViewPosition[i]		= pfb.transform.localPosition;
			unitCnt++;
		}

		if (this.lSkillSubInfoCtrl != null) {
			// Hands the game main object to the HP text controller so that its texts can reach the
			// units.
			this.lSkillSubInfoCtrl.SetUp (this.gameMain);
		}
	}

	/// <summary>
	/// いずれ結果表示中は true を返す
	/// </summary>
	public bool IsShowingSomeTouchInfo {
		get {
			for (int i = 0; i < GameUtility.UNIT_MAX_NUM; i++)
			{
				if (!this.actives[i]) {
					continue;
				}
				GameObject go			= this.unitViewObjects[i];
				if (go == null) {
					continue;
				}
				UnitViewController unitView = go.GetComponent<UnitViewController> ();
				if(unitView != null &&
				   unitView.IsShowingSomeTouchInfo)
				{
					return true;
				}
			}
			return false;
		}
	}

	public void Continue()
	{
		foreach (UnitViewController unt in this.unitViews) {
			unt.Continue();
		}
	}

	public void Hide(bool animated, UnitViewRootHandler m)
	{
		this.hideCallBack = m;
		// Each panel's hide callback decrements this count. When it falls below 1, for example on
		// the fourth report with four panels, the root deactivates and calls m.
		this.countingSemaphore = this.unitViews.Length;
		foreach (UnitViewController unt in this.unitViews) {
            unt.Hide(0f, animated, this.HideCallBack);
        }
        // Without animation, the root is switched off and m runs here at once.
        if (!animated)
        {
            base.gameObject.SetActive (false);
            this.hideCallBack ();
        }

		AutoPlayModule.Instance.OnHideSkillWindow ();
    }

    /// <summary>
    /// ユニットHide時処理後のコールバック. 引数はユニット
    /// </summary>
    private void HideCallBack(UnitViewController view)
    {
        if((this.countingSemaphore-= 1) < 1)
        {
            base.gameObject.SetActive (false);
            if (this.hideCallBack != null) {
                this.hideCallBack ();
            }
        }
    }

    private void Update ()
    {
		// One frame time drives the blink and both slides, and awaken views refresh every frame.
		float frameTime = Time.deltaTime;
		this.SkillWaitingUpdate (frameTime);
		this.ShowSkillDialogAnimation (frameTime);
		this.HideSkillDialogAnimation (frameTime);
		this.updateAwakenView ();
    }

	private void SkillWaitingUpdate(float deltaTime)
	{
		if (this.skillWaitingAnimation) {
			float alpha = 1f;
			this.skillWaiting01Timer += deltaTime;
			// Phase 2 starts 0.3 s into phase 1, so the two blinks overlap by half a phase.
			if (!this.skillWaiting02Starting && this.skillWaiting01Timer > 0.3f) {
				this.skillWaiting02Starting = true;
			}
			if (this.skillWaiting01Timer < skillWaitingTime) {
				// Alpha falls from 1 to 0 at mid-phase and rises back to 1; at 0.15 s it is 1 -
				// sin 45° ≈ 0.29. After 0.6 s, phase 1 holds alpha 1 until phase 2 finishes.
				alpha = 1f - Mathf.Sin (180f * this.skillWaiting01Timer / this.skillWaitingTime * Mathf.Deg2Rad);
			}
			foreach (UnitViewController unitView in this.unitViews) {
				unitView.SkillReadyBottomBlinkTime = alpha;
			}
			if (this.skillWaiting02Starting) {
				float alpha2 = 1f;
				this.skillWaiting02Timer += deltaTime;
				if (this.skillWaiting02Timer < skillWaitingTime) {
					alpha2 = 1f - Mathf.Sin (180f * this.skillWaiting02Timer / this.skillWaitingTime * Mathf.Deg2Rad);
				}
				else
				{
					// Finishing phase 2 ends the blink and lets the 2 s pause run again, so one
					// full cycle lasts about 2.9 s.
					this.skillWaiting02Timer = 0f;
					this.skillWaiting01Timer = 0f;
					this.skillWaiting02Starting = false;
					this.skillWaitingAnimation = false;
				}
				foreach (UnitViewController unitView2 in this.unitViews) {
					unitView2.SkillReadyTopBlinkTime = alpha2;
				}
			}
		} else {
			// The pause timer advances only while no blink is running.
			this.skillWaitingIntervalTimer += deltaTime;
			if (this.skillWaitingIntervalTimer > this.skillWaitingInterval) {
				this.skillWaitingIntervalTimer = 0f;
				this.skillWaitingAnimation = true;
			}
		}
	}

	private void ShowSkillDialogAnimation(float deltaTime)
	{
		if (!this.isShowSkillDialogAnimation) {
			return;
		}
		// With no panels or no selection, the slide is dropped.
		if (this.unitViews == null || this.selectedUnitView == null) {
			this.isShowSkillDialogAnimation = false;
			return;
		}

		this.skillDialogAnimationTimer += deltaTime;
		if (this.skillDialogAnimationTimer < this.skillDialogAnimationTime) {
			// Quarter-sine easing makes t rise quickly at first; at half time (0.15 s), t is about
			// 0.71.
			float t = Mathf.Sin (90f * this.skillDialogAnimationTimer / this.skillDialogAnimationTime * Mathf.Deg2Rad);
			float alpha = Mathf.Lerp (1f, 0f, t);
			foreach (UnitViewController unitView in this.unitViews) {
				if (unitView.ViewIndex == this.selectedUnitView.ViewIndex) {
					// The selected panel moves from its home toward slot 0's home, while the
					// others drop by otherMoveLengh and fade out.
					unitView.gameObject.transform.localPosition = this.defaultViewPosition [unitView.ViewIndex] + this.targetMoveVector * t;
				} else {
					Vector3 basePosition = this.defaultViewPosition[unitView.ViewIndex];
					unitView.gameObject.transform.localPosition = new Vector3(basePosition.x, basePosition.y - this.otherMoveLengh * t, basePosition.z);
					unitView.SetAlpha (alpha);
				}
			}
		} else {
			foreach (UnitViewController unitView2 in this.unitViews) {
				if (unitView2.ViewIndex == this.selectedUnitView.ViewIndex) {
					// At the end, positions are set exactly: the selected panel rests at slot 0's
					// home and the others sit faded out below.
					unitView2.gameObject.transform.localPosition = this.defaultViewPosition [0];
				} else {
					Vector3 basePosition2 = this.defaultViewPosition[unitView2.ViewIndex];
					unitView2.gameObject.transform.localPosition = new Vector3(basePosition2.x, basePosition2.y - this.otherMoveLengh, basePosition2.z);
					unitView2.SetAlpha (0f);
				}
			}
			this.isShowSkillDialogAnimation = false;
		}
	}

	private void HideSkillDialogAnimation(float deltaTime)
	{
		if (!this.isHideSkillDialogAnimation) {
			return;
		}
		
		this.skillDialogAnimationTimer += deltaTime;
		if (this.skillDialogAnimationTimer < this.skillDialogAnimationTime) {
			float t = Mathf.Sin (90f * this.skillDialogAnimationTimer / this.skillDialogAnimationTime * Mathf.Deg2Rad);
			float alpha = Mathf.Lerp (0f, 1f, t);
			foreach (UnitViewController unitView in this.unitViews) {
				if (unitView.ViewIndex == this.selectedUnitView.ViewIndex) {
					// Reverse path: the selected panel starts at slot 0's home and moves by
					// targetMoveVector back to its own slot, while the others rise from the
					// lowered position and fade in.
					unitView.gameObject.transform.localPosition = this.defaultViewPosition [0] + this.targetMoveVector * t;
				} else {
					Vector3 baseLocalPos = this.defaultViewPosition[unitView.ViewIndex];
					unitView.gameObject.transform.localPosition = new Vector3(baseLocalPos.x, baseLocalPos.y - this.otherMoveLengh + this.otherMoveLengh * t, baseLocalPos.z);
					unitView.SetAlpha (alpha);
				}
			}
		} else {
			foreach (UnitViewController unitView2 in this.unitViews) {
				if (unitView2.ViewIndex == this.selectedUnitView.ViewIndex) {
					unitView2.gameObject.transform.localPosition = this.defaultViewPosition [this.selectedUnitView.ViewIndex];
				} else {
					unitView2.gameObject.transform.localPosition = this.defaultViewPosition [unitView2.ViewIndex];
					unitView2.SetAlpha (1f);
				}
				// Every panel, the selected one included, is restarted when the close finishes.
				unitView2.StopToPlay ();
			}
			// Input is unlocked here only for a close started by SkillNo; OnAwaken unlocks input
			// through its completion callback instead.
			if(this.input != null && this.hidInputOff)
			{
				this.input.OffLock ();
			}
			if(this.gmc != null)
			{
				this.gmc.LockStampAndYellButton(false);
			}
			this.isHideSkillDialogAnimation = false;
			this.selectedUnitView = null;
			AutoPlayModule.Instance.OnHideSkillWindow ();
		}
	}

	public UnitViewController GetUnitView(int uid)
	{
		// An unknown uid yields null from the Hashtable, and the cast keeps it null.
		return (UnitViewController)this.unitViewTable[uid];
	}

	/// <summary>
	/// gmcが操作できなくなっているかどうかを返す
	/// </summary>
	private bool isUntouchGmc
	{
		get {
			if(gmc != null){
				// Any of these conditions blocks the dialog buttons; with no gmc, nothing blocks.
				if(gmc.isUntouchableTime ||
				   gmc.TouchEndAfterFrame > 0 ||
				   GameMainController.IsPickupUnit)
				{
					return true;
				}
			}
			return false;
		}
	}

	/// <summary>
	/// gmcが操作できなくなっているかどうか（Lock中で）を返す
	/// </summary>
	private bool isUntouchGmcWithLocked
	{
		get {
			if(gmc != null)
			{
				return gmc.IsLocked;
			}
			return false;
		}
	}

	private void OpenSkillDialog(UnitViewController unitView)
	{
		// A refused tap leaves the other panels running.
		if(this.isUntouchGmcWithLocked){
			return;
		}
		// Taps are ignored while the dialog is still animating or input is already locked; these
		// checks run before any panel is stopped.
		if(this.dialog != null && this.dialog.isAnimation)
		{
			return;
		}

		if (this.input != null && this.input.IsLocked()) {
			return;
		}
		// Pauses every other panel while the dialog is up; each failing path below restarts them
		// through StopToPlayOthers.
		foreach (UnitViewController unt in this.unitViews) {
			if(unitView.Uid == unt.Uid)
			{
				continue;
			}
			unt.Stop();
		}

		byte type						= 0;
		UnitController unit				= gameMain.UnitRoot.GetUnitController (unitView.Uid);
		if (unit == null) {
			this.StopToPlayOthers(unitView);
			return;
		}
		// Type is 1 when the ready skill is the awaken one; every other case, including no ready
		// skill, gives 0.
		if (unit.SkillReady > 0) {
			if (unit.SkillReadyIsAwaken) {
				type					= 1;
			} else {
				type					= 0;
			}
		}
		// Moves the selected panel onto slot 0's home; for slot 2 the x offset is -238 - 79 =
		// -317.
		this.targetMoveVector			= this.defaultViewPosition[0] - this.defaultViewPosition[unitView.ViewIndex];
		this.selectedUnitView			= unitView;

		// Only a true result from Show starts the slide, plays the sound and takes the input,
		// stamp and yell locks.
		if(this.dialog.Show(type, gameMain.UnitRoot.GetUnitWithDead(unitView.Uid),
			this.OnSkillFire, this.SkillNo, this.OnCancel, this.OnAwaken, this.OnTabChaged,
			unitView.SkillTurn, unitView.SkillRestUseCount, unitView.ASkillRestUseCount,
			this.SkillDialogSE))
		{
			this.gameMain.ShowTargetSkillRange(unitView.Uid, this.dialog.IsSelectedAwakenSkillPage(this.dialog.TabIndex));
			this.skillDialogAnimationTimer	= 0f;
			this.isShowSkillDialogAnimation = true;
			SoundManager.Instance.PlayOneShot(this.SkillDialogSE);
			if (this.input != null && !this.input.IsLocked()) {
				this.input.OnLock();
			}
			AutoPlayModule.Instance.OnShowSkillWindow ();
			if(this.gmc != null)
			{
				this.gmc.LockStampAndYellButton(true);
			}
		}
		else
		{
			this.StopToPlayOthers(unitView);
		}
	}

	/// <summary>Restarts the panels that OpenSkillDialog stopped, when the dialog does not open.</summary>
	private void StopToPlayOthers(UnitViewController unitView)
	{
		foreach (UnitViewController unt in this.unitViews) {
			if(unitView.Uid != unt.Uid) {
				unt.StopToPlay();
			}
		}
	}

	private void OnSkillFire(bool isAwakenSkill)
	{
		if(this.isUntouchGmc || this.selectedUnitView == null)
		{
			return;
		}

		gameMain.ReadyUnitSkill(selectedUnitView.Uid, isAwakenSkill);
		gameMain.HideTargetSkillRange (this.selectedUnitView.Uid);
		// Fire and cancel close the dialog without releasing the input lock that opening took.
		this.StartSkillDialogViewHide (false);
	}

	private void OnAwaken()
	{
		if(this.isUntouchGmc || this.selectedUnitView == null)
		{
			return;
		}
		
		// When the awaken finishes, the callback calls ResumeSave and releases the input lock,
		// passing 0.2.
		gameMain.DoAwaken(selectedUnitView.Uid, () => {
			gameMain.ResumeSave(true);
			// input may be null when no input controller was found among the parents.
			if (input != null) {
				input.OffLock(0.2f);
			}
		});
		gameMain.HideTargetSkillRange (this.selectedUnitView.Uid);
		this.StartSkillDialogViewHide (false);
	}

	private void OnTabChaged(byte _tabIndex)
	{
		if(this.selectedUnitView == null || this.selectedUnitView == null) {
			return;
		}
		UnitController unit				= gameMain.UnitRoot.GetUnitController (this.selectedUnitView.Uid);
		if (unit == null) {
			return;
		}
		
		bool IsAwakenSkill = false;
		if (unit.SkillReady > 0) {
			// IsAwakenSkill ends up true when the ready skill's kind differs from the chosen tab:
			// tab 0 with an awaken skill ready, or tab 1 with a normal one. Any other tab value
			// leaves it false.
			if (_tabIndex == 0) {
				//スキル選択
				IsAwakenSkill				= unit.SkillReadyIsAwaken;
			} else if (_tabIndex == 1) {
				//アウェイクンスキル選択
				IsAwakenSkill				= !unit.SkillReadyIsAwaken;
			}
		} 
		if (IsAwakenSkill) {
			// スキルを変更しようした場合はキャンセルしてから次の処理を行う
			gameMain.CancelSkill (this.selectedUnitView.Uid, false);
		}
		// The range is always cleared and then redrawn for the page of the new tab.
		gameMain.HideTargetSkillRange(this.selectedUnitView.Uid);
		
		gameMain.ShowTargetSkillRange (this.selectedUnitView.Uid, dialog.IsSelectedAwakenSkillPage(_tabIndex));
	}
	
	private void SkillNo()
	{
		if(this.isUntouchGmc || this.selectedUnitView == null)
		{
			return;
		}
		gameMain.HideTargetSkillRange (this.selectedUnitView.Uid);
		// Passing true makes the close animation release the input lock when it ends.
		this.StartSkillDialogViewHide (true);
	}

	private void OnCancel(byte selectedTabPage)
	{
		if(this.isUntouchGmc || this.selectedUnitView == null)
		{
			return;
		}
		gameMain.CancelSkill(this.selectedUnitView.Uid, true);
		gameMain.HideTargetSkillRange (this.selectedUnitView.Uid);
		this.StartSkillDialogViewHide (false);
	}

	private void StartSkillDialogViewHide(bool inputOff)
	{
		// Reverse of the opening offset; each caller has already checked selectedUnitView for
		// null.
		this.targetMoveVector			= this.defaultViewPosition[this.selectedUnitView.ViewIndex] - this.defaultViewPosition[0];
		this.hidInputOff				= inputOff;
		this.skillDialogAnimationTimer	= 0f;
		this.isHideSkillDialogAnimation = true;
	}

	private void ShowSoul(int iUnit)
	{
		if(this.isUntouchGmc){
			return;
		}
		// Returns while input is locked; otherwise takes the lock that HideSoul releases.
		if (this.input != null) {
			if (this.input.IsLocked()) {
				return;
			} else {
				this.input.OnLock();
			}
		}
		List<GameUnitModel> units		= this.IsPlayer ? GamePlayManager.Instance.Player.Units(0, true) : GamePlayManager.Instance.Enemy.Units(0, true);

		if (this.soulDialog != null) {
			float height = 120;
			for (int i = 0; i < this.soulDialog.Length; i++)
			{
				SoulDialogViewController soul	= this.soulDialog[i];
				// Dialogs beyond the unit's badge count are hidden; iUnit indexes the unit list,
				// not the slot.
				if(i < units[iUnit].Badges.Count) {
					soul.Show (units[iUnit].Badges[i]);
					if(i == 0){
						// The first dialog's height sets the spacing for the rest; 120 is used
						// only until that height is read.
						height = soul.UpdateUniqueSoulHeight();
					}
					float posY;
					// Player dialogs stack upward: with a height of 120 they sit at 100, 240 and
					// 380. Enemy dialogs stack downward from 500, at 500, 360 and 220.
					if (this.IsPlayer) {
						posY = height - 20f + i * 140f;
					} else {
						posY = 500f;
						if(i > 0){
							posY -= height + 20f + (i - 1) * 140f;
						}
					}
					Vector3 basePos			= soul.transform.localPosition;
					soul.transform.localPosition = new Vector3(basePos.x, posY, basePos.z);
				} else {
					soul.Hide();
				}
			}
		}
	}
	private void HideSoul()
	{
		// Releases input without checking, pairing with the lock that ShowSoul takes.
		if (this.input != null) {
			this.input.OffLock();
		}
		if (this.soulDialog != null) {
			for (int i = 0; i < this.soulDialog.Length; i++)
			{
				this.soulDialog[i].Hide();
			}
		}
	}
	private void ShowLeaderSkill(int index, bool isFriend)
	{
		if(this.isUntouchGmc){
			return;
		}
		if (this.input != null) {
			if (this.input.IsLocked()) {
				return;
			} else {
				this.input.OnLock();
			}
		}
		List<GameUnitModel> units		= this.IsPlayer ? GamePlayManager.Instance.Player.Units(0, true) : GamePlayManager.Instance.Enemy.Units(0, true);
		if (this.lskillDialog != null) {
			// index selects from the unit list, as in ShowSoul.
			this.lskillDialog.Show(index, units[index], isFriend);
		}
	}
	private void HideLeaderSkill()
	{
		if (this.input != null) {
			this.input.OffLock();
		}
		// The registered hook runs before the dialog hides.
		if (this.dlgtHideLS != null) {
			this.dlgtHideLS ();
		}
		this.lskillDialog.Hide();
	}
	public void SetDelegateHideLS(DelegateHideLS dlgt)
	{
		this.dlgtHideLS = dlgt;
	}
	public void ActiveView(int uid)
	{
		UnitViewController view = (UnitViewController)this.unitViewTable [uid];
		if (view != null) {
			view.OnActive ();
		}
	}
	public void InactiveView()
	{
		if (this.unitViews == null) {
			return;
		}
		for (int i = 0; i < this.unitViews.Length; i++) {
			UnitViewController unitView = this.unitViews[i];
			if(unitView != null){
				unitView.OffActive ();
			}
		}
	}

	/// <summary>
	/// LSKILL副情報を表示
	/// </summary>
	public void ShowLSkillSubInfo(bool bShow = true)
	{
		// Passing false starts the hide through StartHideWait rather than hiding directly.
		if(lSkillSubInfoCtrl != null)
		{
			if (bShow == true)
			{
				lSkillSubInfoCtrl.Show();
			}	
			else
			{
				lSkillSubInfoCtrl.StartHideWait();
			}
		}
	}

	public void SetGameMainController(GameMainController gmcontroller)
	{
		this.gmc				= gmcontroller;
		if (this.dialog != null) {
			this.dialog.SetGameController(gmcontroller);
		}
		// The enemy side found no leader skill dialog in Awake, so it uses the controller's one.
		if (!this.IsPlayer && this.lskillDialog == null) {
			this.lskillDialog	= this.gmc.LsDialog;
		}
	}

	private void updateAwakenView ()
	{
		// Refreshes every unit UnitRoot returns, on each frame.
		List<UnitController> units = gameMain.UnitRoot.GetUnits ();
		for (int iCnt = 0; iCnt < units.Count; iCnt++) {
			UnitController m = units[iCnt];
			if (m != null && m.AwkCtrl != null) {
				m.AwkCtrl.UpdateView ();
			}
		}
	}
}
