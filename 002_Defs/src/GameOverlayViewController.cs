/*
 * Manages one active overlay view at a time in the game scene: it loads the view's prefab by enum
 * name, parents it under this object and fades a full-screen mask in or out. OverlayViewName and
 * maskViews are indexed by OverlayView, so the enum order, the prefab names and the mask flags
 * must stay aligned. Show builds and shows a view only when none is active. Hide waits for the
 * view's animation, hides it, destroys it unless it reports itself cached, and frees the slot.
 * Update drives the mask fades that Show and Hide start through the shared animationTimer.
 */
using System;
using System.Collections;
using UnityEngine;

public class GameOverlayViewController : MonoBehaviour
{
	public enum OverlayView
	{
		Result,
		BattleResult,
		GvmResult,
		Continue,
		BossWarning,
		NextAreaWarning,
		LastBossWarning,
		Menu,
		BattleMenu,
		GvmMenu,
		BuyMStone,
		UnitCutIn,
		UnitChange,
		BlackMistComingWarning,
		Awaken,
		AwakenShort,
		MpMenu,
		MpFortressMenu,
		MpResultView,
		MpFortressResultView,
		Num,
		None = -1
	}

	public GameObject mask;

	private tk2dSlicedSprite maskSprite;

	private GameObject activeView;

	/// <summary>
	/// None (-1) means no view is open; IsMpMenu also checks activeView itself.
	/// </summary>
	private GameOverlayViewController.OverlayView activeViewType = GameOverlayViewController.OverlayView.None;

	private bool isMaskShow;

	private bool isMaskHide;

	private float animationTimer;

	/// <summary>
	/// This fade length is restored on every Show; DoHide can raise animationTime to 0.8 for an
	/// opaque mask.
	/// </summary>
	private readonly float initAnimationTime = 0.2f;

	private float animationTime;

	/// <summary>
	/// The mask color for the current show; each Show resets it from initDefaultColor, and
	/// initPureBlackMask makes it fully opaque.
	/// </summary>
	private Color defaultColor;

	private Color initDefaultColor;

	protected string prefabPath = "Prefabs/Game/OverlayView/";

	private readonly string[] OverlayViewName = new string[]
	{
		"ResultView",
		"BattleResultView",
		"GvmResultView",
		"ContinueView",
		"BossWarningView",
		"NextAreaWarningView",
		"LastBossWarningView",
		"GameMenu",
		"GameBattleMenu",
		"GameGvmMenu",
		"BuyMStoneView",
		"UnitCutInView",
		"UnitChangeCutIn",
		"BlackMistComingCutInView",
		"UnitAwakenCutInView",
		"UnitAwakenCutInViewShort",
		"MpGameMenu",
		"MpGameFortressMenu",
		"MpResultView",
		"MpFortressResultView"
	};

	/// <summary>
	/// Whether each view, by OverlayView index, dims the screen; for example index 3 (Continue) and
	/// indexes 4 and 5 (the boss and next-area warnings) are false.
	/// </summary>
	private readonly bool[] maskViews = new bool[]
	{
		true,
		true,
		true,
		false,
		false,
		false,
		true,
		true,
		true,
		true,
		true,
		true,
		false,
		false,
		true,
		true,
		true,
		true,
		true,
		true
	};

	private GameObject lastBossWarningView;

	private GameObject unitCutInView;

	private UnitAwakenCutInViewController unitAwakenCutInViewShort;

	private UnitAwakenCutInViewController unitAwakenCutInView;

	public bool IsMpMenu
	{
		get
		{
			// True only while an Mp menu or an Mp fortress menu is actually open.
			return activeView != null && (this.activeViewType == GameOverlayViewController.OverlayView.MpMenu || this.activeViewType == GameOverlayViewController.OverlayView.MpFortressMenu);
		}
	}

	private void OnDestroy()
	{
		if (this.activeView != null)
		{
			UnityEngine.Object.Destroy(this.activeView);
			this.activeView = null;
			this.activeViewType = GameOverlayViewController.OverlayView.None;
		}
		if (this.lastBossWarningView != null)
		{
			UnityEngine.Object.Destroy(this.lastBossWarningView);
			this.lastBossWarningView = null;
		}
		if (this.unitCutInView != null)
		{
			UnityEngine.Object.Destroy(this.unitCutInView);
			this.unitCutInView = null;
		}
	}

	private void Awake()
	{
		this.maskSprite = this.mask.GetComponent<tk2dSlicedSprite>();
	}

	private void Start()
	{
		// The mask is sized to the screen so that it covers the whole view.
		this.maskSprite.dimensions = new Vector2(GameManager.Instance.GetScreen().x, GameManager.Instance.GetScreen().y);
		// The mask's original color is kept as the base that each Show resets to.
		this.initDefaultColor = this.maskSprite.color;
		this.mask.SetActive(false);
		this.Cached();
	}

	private void Cached()
	{
		// Preloaded and left inactive, so Show can use these instances instead of loading at
		// display time.
		this.lastBossWarningView = (UnityEngine.Object.Instantiate(Resources.Load(this.prefabPath + this.OverlayViewName[(int)GameOverlayViewController.OverlayView.LastBossWarning])) as GameObject);
		this.lastBossWarningView.SetActive(false);
		this.unitCutInView = (UnityEngine.Object.Instantiate(Resources.Load(this.prefabPath + this.OverlayViewName[(int)GameOverlayViewController.OverlayView.UnitCutIn])) as GameObject);
		this.unitCutInView.SetActive(false);
	}

	private void Update()
	{
		float deltaTime = Time.deltaTime;
		this.MaskShowAnimation(deltaTime);
		this.MaskHideAnimation(deltaTime);
	}

	private void MaskShowAnimation(float deltaTime)
	{
		if (!this.isMaskShow)
		{
			return;
		}
		this.animationTimer += Time.deltaTime;
		if (this.animationTimer < this.animationTime)
		{
			// Alpha eases along the sine of 0 to 90 degrees; at half the time it is sin 45°, about
			// 0.71 of the target.
			float d = Mathf.Sin(90f * this.animationTimer / this.animationTime * 0.017453292f);
			this.maskSprite.color = new Color(this.defaultColor.r, this.defaultColor.g, this.defaultColor.b, this.defaultColor.a * d);
		}
		else
		{
			// At the end the exact target color is set and the fade stops.
			this.maskSprite.color = this.defaultColor;
			this.animationTimer = 0f;
			this.isMaskShow = false;
		}
	}

	private void MaskHideAnimation(float deltaTime)
	{
		if (!this.isMaskHide)
		{
			return;
		}
		this.animationTimer += Time.deltaTime;
		if (this.animationTimer < this.animationTime)
		{
			float d = Mathf.Sin(90f * this.animationTimer / this.animationTime * 0.017453292f);
			// This mirrors the fade-in with 1 minus the sine, so at half the time alpha is about
			// 0.29 of the target.
			this.maskSprite.color = new Color(this.defaultColor.r, this.defaultColor.g, this.defaultColor.b, this.defaultColor.a * (1f - d));
		}
		else
		{
			this.maskSprite.color = new Color(this.defaultColor.r, this.defaultColor.g, this.defaultColor.b, 0f);
			this.animationTimer = 0f;
			this.isMaskHide = false;
			// The mask is deactivated only after the fade-out completes.
			this.mask.SetActive(false);
		}
	}

	public void SetupUnitCutIn(int unit_id, int cutin_id, bool withLogo)
	{
		// If the preloaded cut-in is missing, the setup is skipped.
		if (this.unitCutInView == null)
		{
			return;
		}
		UnitCutInViewController cutInView = this.unitCutInView.GetComponent<UnitCutInViewController>();
		cutInView.Setup(unit_id, cutin_id, withLogo);
	}

	/// <summary>
	/// Instantiates a fresh full or short awaken cut-in and stores its controller for Show to use.
	/// It returns whether the controller's setup succeeded. On any failure the object is destroyed
	/// and the stored field is cleared.
	/// </summary>
	public bool SetupAwakenUnitCutIn(int unit_id_before, int unit_id_after, bool isShortVer = false)
	{
		UnitAwakenCutInViewController unitAwakenCutInViewController = null;
		GameObject cutInObj = null;
		if (isShortVer)
		{
			cutInObj = (UnityEngine.Object.Instantiate(Resources.Load(this.prefabPath + this.OverlayViewName[(int)GameOverlayViewController.OverlayView.AwakenShort])) as GameObject);
			if (cutInObj == null)
			{
				return false;
			}
			this.unitAwakenCutInViewShort = cutInObj.GetComponent<UnitAwakenCutInViewController>();
			if (this.unitAwakenCutInViewShort == null)
			{
				UnityEngine.Object.Destroy(cutInObj);
				cutInObj = null;
				return false;
			}
			unitAwakenCutInViewController = this.unitAwakenCutInViewShort.GetComponent<UnitAwakenCutInViewController>();
		}
		else
		{
			cutInObj = (UnityEngine.Object.Instantiate(Resources.Load(this.prefabPath + this.OverlayViewName[(int)GameOverlayViewController.OverlayView.Awaken])) as GameObject);
			if (cutInObj == null)
			{
				return false;
			}
			this.unitAwakenCutInView = cutInObj.GetComponent<UnitAwakenCutInViewController>();
			if (this.unitAwakenCutInView == null)
			{
				UnityEngine.Object.Destroy(cutInObj);
				cutInObj = null;
				return false;
			}
			unitAwakenCutInViewController = this.unitAwakenCutInView.GetComponent<UnitAwakenCutInViewController>();
		}
		bool setupOk = unitAwakenCutInViewController.Setup(unit_id_before, unit_id_after);
		if (!setupOk && cutInObj != null)
		{
			if (isShortVer)
			{
				this.unitAwakenCutInViewShort = null;
			}
			else
			{
				this.unitAwakenCutInView = null;
			}
			UnityEngine.Object.Destroy(cutInObj);
			cutInObj = null;
		}
		return setupOk;
	}

	public void Show(GameOverlayViewController.OverlayView v, IGameMain helper, Action callback, bool animated = true, Action effectCallback = null)
	{
		// Only one overlay can be open; a Show while one is active is ignored, and its callback is
		// not called.
		if (this.activeView != null)
		{
			return;
		}
		GameObject viewObj = null;
		bool isBattleMenu = false;
		// The fade time and color are reset because an earlier warning may have made the mask
		// opaque.
		this.animationTime = this.initAnimationTime;
		this.defaultColor = this.initDefaultColor;
		if (v == GameOverlayViewController.OverlayView.UnitCutIn)
		{
			viewObj = this.unitCutInView;
			global::UnityUtility.Active(viewObj);
			isBattleMenu = true;
		}
		// SetupAwakenUnitCutIn must have succeeded beforehand, because the stored controller is
		// used directly here.
		if (v == GameOverlayViewController.OverlayView.Awaken)
		{
			viewObj = this.unitAwakenCutInView.gameObject;
			global::UnityUtility.Active(viewObj);
			isBattleMenu = false;
		}
		if (v == GameOverlayViewController.OverlayView.AwakenShort)
		{
			viewObj = this.unitAwakenCutInViewShort.gameObject;
			global::UnityUtility.Active(viewObj);
			isBattleMenu = false;
		}
		if (v == GameOverlayViewController.OverlayView.LastBossWarning)
		{
			viewObj = this.lastBossWarningView;
			// The instance made in Cached serves the first show; the hide destroys it, so a later
			// show loads a new one.
			if (viewObj == null)
			{
				viewObj = (UnityEngine.Object.Instantiate(Resources.Load(this.prefabPath + this.OverlayViewName[(int)v])) as GameObject);
			}
			viewObj.SetActive(true);
			this.lastBossWarningView = null;
			BossWarningViewController bossWarning = viewObj.GetComponent<BossWarningViewController>();
			// The mask appears only if the warning view asks for one, and it is made pure black
			// when the stage changes.
			if (bossWarning.HasMask)
			{
				if (this.isChangeStageID())
				{
					this.initPureBlackMask();
				}
				this.ShowMask(animated);
			}
		}
		else if (v == GameOverlayViewController.OverlayView.NextAreaWarning || v == GameOverlayViewController.OverlayView.BossWarning)
		{
			// These warnings get an opaque mask when the stage changes; otherwise their maskViews
			// flag decides, and both flags are false.
			if (this.isChangeStageID())
			{
				this.initPureBlackMask();
				this.ShowMask(animated);
			}
			else if (this.maskViews[(int)v])
			{
				this.ShowMask(animated);
			}
		}
		else if (this.maskViews[(int)v])
		{
			this.ShowMask(animated);
		}
		// Views that were neither preloaded nor set up in advance are loaded fresh from the prefab
		// path.
		if (viewObj == null)
		{
			viewObj = (UnityEngine.Object.Instantiate(Resources.Load(this.prefabPath + this.OverlayViewName[(int)v])) as GameObject);
		}
		viewObj.transform.parent = base.gameObject.transform;
		viewObj.transform.localPosition = Vector3.zero;
		// Every overlay prefab must carry an IGameOverlayView component, since Build and Show are
		// called on it.
		IGameOverlayView gameOverlayView = viewObj.GetComponent(typeof(IGameOverlayView)) as IGameOverlayView;
		gameOverlayView.Build(helper, isBattleMenu);
		gameOverlayView.Show(delegate
		{
			if (callback != null)
			{
				callback();
			}
		}, animated, effectCallback);
		this.activeView = viewObj;
		this.activeViewType = v;
	}

	private bool isChangeStageID()
	{
		AreaMasterModel beforeArea = GamePlayManager.Instance.BeforeArea;
		AreaMasterModel area = GamePlayManager.Instance.Area;
		// True only when both areas are known and their stage IDs differ.
		return beforeArea != null && area != null && beforeArea.StageId != area.StageId;
	}

	private void initPureBlackMask()
	{
		this.defaultColor.a = 1f;
		this.animationTime = 0.2f;
	}

	public void Hide(Action callback)
	{
		if (this.activeView == null)
		{
			return;
		}
		// Hide does nothing when no view is open, and its callback is not called.
		base.StartCoroutine(this.DoHide(callback));
	}

	private IEnumerator DoHide(Action callback)
	{
		IGameOverlayView view = this.activeView.GetComponent(typeof(IGameOverlayView)) as IGameOverlayView;
		// Waits frame by frame for the view's own animation to end, so the hide does not cut it
		// short.
		while (view.AnimPlaying)
		{
			yield return new WaitForEndOfFrame();
		}
		view.Hide(delegate
		{
			// The awaken cut-in fields are cleared after use, so every awaken show needs a new
			// SetupAwakenUnitCutIn.
			if (this.unitAwakenCutInViewShort != null && this.activeView == this.unitAwakenCutInViewShort.gameObject)
			{
				this.unitAwakenCutInViewShort = null;
			}
			else if (this.unitAwakenCutInView != null && this.activeView == this.unitAwakenCutInView.gameObject)
			{
				this.unitAwakenCutInView = null;
			}
			// Views reporting Cached are only hidden; all others are destroyed.
			if (!view.Cached)
			{
				UnityEngine.Object.Destroy(this.activeView);
			}
			this.activeView = null;
			this.activeViewType = GameOverlayViewController.OverlayView.None;
			if (callback != null)
			{
				callback();
			}
		});
		// The mask fade-out starts at once, alongside the view's hide, and an opaque mask fades
		// over 0.8 seconds.
		if (this.mask.activeSelf)
		{
			this.animationTimer = 0f;
			this.isMaskHide = true;
			if (this.defaultColor.a == 1f)
			{
				this.animationTime = 0.8f;
			}
		}
		yield break;
	}

	private void ShowMask(bool animated = true)
	{
		this.mask.SetActive(true);
		this.isMaskHide = false;
		if (animated)
		{
			// When animated, the mask starts transparent and Update fades it to defaultColor;
			// otherwise it appears at full color at once.
			this.maskSprite.color = new Color(this.defaultColor.r, this.defaultColor.g, this.defaultColor.b, 0f);
			this.animationTimer = 0f;
			this.isMaskShow = true;
		}
		else
		{
			this.maskSprite.color = this.defaultColor;
			this.animationTimer = 0f;
			this.isMaskShow = false;
		}
	}
}
