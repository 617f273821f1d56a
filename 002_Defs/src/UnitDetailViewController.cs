/*
 * Shows a unit's detail panel using three window controllers: one for ordinary units and two for
 * units with an awakened form, which slide side by side when the tab's switch button is pressed.
 * Setup picks the active windows and configures the tab switch. Show and the animation overrides
 * fade all three windows together through SetAlpha. Opening the badge editor hides this view, and
 * closing it shows the view again with FromBadgeEditArg so Initialize treats the return
 * differently. Awake must run before Setup or SetAlpha, since it fills detailWindows.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UnitDetailViewController : UIViewController
{
	private static readonly string TAG = "UnitDetailViewController";

	private static readonly float AnimationTime = 0.1f;

	/// <summary>
	/// Horizontal distance between the two awaken windows; the window out of view sits at this x,
	/// and SwitchingWindow mirrors it for left-handed layouts.
	/// </summary>
	private static readonly float AwakenWindowOffsetX = -471f;

	/// <summary>
	/// Passed to Show when returning from the badge editor, so Initialize neither plays the OK
	/// sound nor deactivates the badge window before the fade-in completes.
	/// </summary>
	private static readonly int FromBadgeEditArg = 1;

	private int uid = GameUtility.INVALID_UID;

	/// <summary>
	/// Index 0 is the ordinary window, 1 the awaken window for the original form, 2 a clone of 1
	/// for the awakened form.
	/// </summary>
	private UnitDetailWindowController[] detailWindows;

	private BadgeEditWindowController badgeEditWindow;

	private GameManager gameManager;

	private bool showing;

	/// <summary>
	/// True when Setup chose windows 1 and 2 instead of 0; isAwaken then says which of the two is
	/// in front.
	/// </summary>
	private bool isAwakening;

	private bool isAwaken;

	private bool switching;

	private bool dispMaxStatus;

	private float switchingTime;

	private UITabBackButtonController backBtn;

	/// <summary>
	/// Recomputed from isAwakening and isAwaken before each use; HideBadgeEditView relies on the
	/// value stored by ShowBadgeEditView's hide callback.
	/// </summary>
	private int currentWindowIndex;

	private float alphaValue = -1f;

	public bool Showing
	{
		get
		{
			return showing;
		}
	}

	public bool Switching
	{
		get
		{
			return switching;
		}
	}

	public bool DispMaxStatus
	{
		get
		{
			return dispMaxStatus;
		}
		set
		{
			dispMaxStatus = value;
		}
	}

	public void Dispose()
	{
		SetAlpha(0f);
		UITabController tab = MenuManager.Instance.GetTab();
		tab.SetDetailSwitchActive(false);
		StopCoroutine("SwitchingWindow");
	}

	/// <summary>
	/// Animated shows start from alpha 0 so ShowAnimation can fade in; otherwise the windows are
	/// fully visible at once.
	/// </summary>
	public override void Show(int arg, bool animated, Action m)
	{
		if (animated)
		{
			SetAlpha(0f);
		}
		else
		{
			SetAlpha(1f);
		}
		base.Show(arg, animated, m);
	}

	/// <summary>
	/// uid is taken from the incoming model before any substitution, so the badge editor works on
	/// the owned unit even when its master form is displayed.
	/// </summary>
	public void Setup(UnitModel model, bool isMaster, bool showOwendCount_, bool showMaxLv_, bool isAwaken_)
	{
		UnitDetailWindowController unitDetailWindowController = null;
		UnitDetailWindowController awakenOrigWindow = null;
		UnitDetailWindowController awakenNewWindow = null;
		uid = model.Uid;
		// An awakened unit is replaced by the master model that gupm points to, keeping its SLv
		// and forcing master display.
		if (model.isAwakenUnit)
		{
			UnitModel unitModel = UnitModel.GetUnitModel(MasterManager.Instance.GetUnit(model.Master.gupm));
			unitModel.SLv = model.SLv;
			model = unitModel;
			isMaster = true;
		}
		UITabController tab = MenuManager.Instance.GetTab();
		if (model.isAwakenDashUnit)
		{
			bool awakenUnlocked = UnitUtility.IsAwakenUnitUnlocked(model.Id);
			// The awakened side starts in front only if it was requested and is unlocked. Reset
			// deactivates every window and sets isAwaken, which the next two lines read.
			Reset(isAwaken_ && awakenUnlocked);
			awakenOrigWindow = detailWindows[1];
			awakenNewWindow = detailWindows[2];
			awakenOrigWindow.gameObject.SetActive(!isAwaken);
			awakenNewWindow.gameObject.SetActive(isAwaken);
			awakenOrigWindow.Setup(model, isMaster, showOwendCount_, showMaxLv_);
			awakenNewWindow.Setup(UnitUtility.GetAwaken(model), isMaster, showOwendCount_, showMaxLv_);
			tab.SetDetailSwitchActive(true);
			tab.SetDetailSwitch(awakenUnlocked, isAwaken);
			isAwakening = true;
		}
		else
		{
			Reset(false);
			unitDetailWindowController = detailWindows[0];
			unitDetailWindowController.gameObject.SetActive(true);
			unitDetailWindowController.Setup(model, isMaster, showOwendCount_, showMaxLv_);
			tab.SetDetailSwitchActive(false);
			isAwakening = false;
		}
	}

	/// <summary>
	/// Looks the back button up again by tag when the cached one is missing or inactive, and
	/// forwards the message only while no slide is running.
	/// </summary>
	public void HideMessage(GameObject target)
	{
		if (backBtn == null || !backBtn.gameObject.activeSelf)
		{
			GameObject backBtnObj = GameObject.FindGameObjectWithTag("MenuBackBtn");
			backBtn = backBtnObj.GetComponent<UITabBackButtonController>();
		}
		if (!Switching)
		{
			backBtn.ReceivedMessage();
		}
	}

	/// <summary>
	/// Closes the badge editor first if it is open, otherwise hides the whole view; presses during
	/// an animation are ignored. The result is always false.
	/// </summary>
	public bool BackMessage(bool animated, Action onCompleted)
	{
		if (badgeEditWindow.gameObject.activeSelf)
		{
			if (!IsAnimation())
			{
				HideBadgeEditView();
			}
		}
		else if (!IsAnimation())
		{
			Hide(animated, onCompleted);
		}
		return false;
	}

	/// <summary>
	/// Stopping before starting leaves only one slide moving the windows; switchingTime is reset to
	/// 0 so a press in mid-slide starts a new full slide toward the other side.
	/// </summary>
	public void OnSwitchButton()
	{
		switching = true;
		isAwaken = !isAwaken;
		MenuManager.Instance.GetTab().SetDetailSwitch(true, isAwaken);
		switchingTime = 0f;
		UnitDetailWindowController unitDetailWindowController = detailWindows[isAwaken ? 2 : 1];
		unitDetailWindowController.gameObject.SetActive(true);
		unitDetailWindowController.Refresh();
		unitDetailWindowController.OnRestart();
		StopCoroutine("SwitchingWindow");
		StartCoroutine("SwitchingWindow");
	}

	/// <summary>
	/// The view fades out while the badge window stays active; only after the fade is the current
	/// window index saved and that window deactivated.
	/// </summary>
	public void ShowBadgeEditView()
	{
		badgeEditWindow.gameObject.SetActive(true);
		badgeEditWindow.Initialize(uid, HideBadgeEditView);
		Hide(true, delegate
		{
			currentWindowIndex = (isAwakening ? (isAwaken ? 2 : 1) : 0);
			UnitDetailWindowController unitDetailWindowController = detailWindows[currentWindowIndex];
			unitDetailWindowController.gameObject.SetActive(false);
		});
	}

	/// <summary>
	/// Both awaken windows refresh their badges because either one may be brought to the front
	/// later.
	/// </summary>
	public void HideBadgeEditView()
	{
		badgeEditWindow.BeforeHide();
		detailWindows[currentWindowIndex].gameObject.SetActive(true);
		if (isAwakening)
		{
			detailWindows[1].RefreshEquipBadges();
			detailWindows[2].RefreshEquipBadges();
			MenuManager.Instance.GetTab().SetDetailSwitchActive(true);
		}
		else
		{
			detailWindows[0].RefreshEquipBadges();
		}
		detailWindows[currentWindowIndex].OnRestart();
		// The badge window is finished and deactivated only after the fade-in completes.
		Show(FromBadgeEditArg, true, delegate
		{
			badgeEditWindow.Finish();
			badgeEditWindow.gameObject.SetActive(false);
		});
	}

	public void SwitchMaxStatus()
	{
		currentWindowIndex = (isAwakening ? (isAwaken ? 2 : 1) : 0);
		UnitDetailWindowController unitDetailWindowController = detailWindows[currentWindowIndex];
		unitDetailWindowController.SwitchMaxStatus();
	}

	public void SetLeaderSkillTab()
	{
		currentWindowIndex = (isAwakening ? (isAwaken ? 2 : 1) : 0);
		UnitDetailWindowController unitDetailWindowController = detailWindows[currentWindowIndex];
		unitDetailWindowController.SetLeaderSkillTab();
	}

	/// <summary>
	/// Window 2 is cloned from the Awaken window and placed under the same parent so that both
	/// slide in the same space.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		detailWindows = new UnitDetailWindowController[3];
		detailWindows[0] = base.transform.Find("Anchor/Normal").GetComponent<UnitDetailWindowController>();
		detailWindows[1] = base.transform.Find("Anchor/Awaken").GetComponent<UnitDetailWindowController>();
		detailWindows[2] = UnityEngine.Object.Instantiate(detailWindows[1]);
		detailWindows[2].gameObject.name = "Awaken2";
		detailWindows[2].transform.parent = detailWindows[1].transform.parent;
		badgeEditWindow = base.transform.Find("Anchor/BadgeEdit").GetComponent<BadgeEditWindowController>();
		badgeEditWindow.gameObject.SetActive(false);
		AssetBundleHelper.Create(base.gameObject);
	}

	protected override void Initialize(int arg, bool animated)
	{
		if (arg != FromBadgeEditArg)
		{
			SoundManager.Instance.PlayOK();
			badgeEditWindow.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Quarter-sine ease-in: at 0.05 s of the 0.1 s, f = π/4, sin ≈ 0.707, so alpha ≈ 0.71. When
	/// time is up, alpha is set to 1 and FinishShowAnimation is deferred to the end of the frame.
	/// </summary>
	protected override void ShowAnimation(float deltaTime)
	{
		animationTimer += deltaTime;
		if (animationTimer < AnimationTime)
		{
			float f = (float)Math.PI / 2f * animationTimer / AnimationTime;
			float t = Mathf.Sin(f);
			float alpha = Mathf.Lerp(0f, 1f, t);
			SetAlpha(alpha);
		}
		else
		{
			SetAlpha(1f);
			StartCoroutine("FinishShowAnimationAfterDelay");
		}
	}

	protected override void FinishShowAnimation()
	{
		showing = true;
		base.FinishShowAnimation();
	}

	protected override void Finish(bool animated)
	{
		showing = false;
		MenuManager.Instance.GetTab().SetDetailSwitchActive(false);
		base.Finish(animated);
	}

	/// <summary>
	/// Mirrors ShowAnimation from 1 to 0; FinishHideAnimation sets the final alpha to 0.
	/// </summary>
	protected override void HideAnimation(float deltaTime)
	{
		animationTimer += deltaTime;
		if (animationTimer < AnimationTime)
		{
			float f = (float)Math.PI / 2f * animationTimer / AnimationTime;
			float t = Mathf.Sin(f);
			float alpha = Mathf.Lerp(1f, 0f, t);
			SetAlpha(alpha);
		}
		else
		{
			StartCoroutine("FinishHideAnimationAfterDelay");
		}
	}

	protected override void FinishHideAnimation()
	{
		SetAlpha(0f);
		base.FinishHideAnimation();
	}

	/// <summary>
	/// Sets the game manager's LockLayer to 0, notifies all three windows and leaves the map;
	/// OnDisable reverses these steps.
	/// </summary>
	private void OnEnable()
	{
		gameManager = GameManager.Instance;
		gameManager.LockLayer = 0;
		detailWindows[0].OnEnabled();
		detailWindows[1].OnEnabled();
		detailWindows[2].OnEnabled();
		MenuManager.Instance.OnMapLeave();
	}

	private void OnDisable()
	{
		// Cleanup is skipped while the application is quitting.
		if (UnityUtility.IsQuitting)
		{
			return;
		}
		if (gameManager != null)
		{
			gameManager.UnLockLayer();
		}
		detailWindows[0].OnDisabled();
		detailWindows[1].OnDisabled();
		detailWindows[2].OnDisabled();
		MenuManager.Instance.OnMapEnter();
	}

	private IEnumerator FinishShowAnimationAfterDelay()
	{
		yield return new WaitForEndOfFrame();
		FinishShowAnimation();
	}

	private IEnumerator FinishHideAnimationAfterDelay()
	{
		yield return new WaitForEndOfFrame();
		FinishHideAnimation();
	}

	/// <summary>
	/// Applied to inactive windows too, so a window activated later already has the current alpha.
	/// </summary>
	private void SetAlpha(float alpha)
	{
		alphaValue = alpha;
		detailWindows[0].SetAlpha(alphaValue);
		detailWindows[1].SetAlpha(alphaValue);
		detailWindows[2].SetAlpha(alphaValue);
	}

	/// <summary>
	/// Waits one frame, makes both awaken windows opaque, then eases over 0.2 s, keeping window 2
	/// at window 1's x plus windowOffset. Right-handed, switching to awakened: windowOffset = -471,
	/// window 1 goes 0 → 471 and window 2 goes -471 → 0. Finally, the window now out of view is
	/// deactivated.
	/// </summary>
	private IEnumerator SwitchingWindow()
	{
		yield return null;
		detailWindows[1].SetAlpha(1f);
		detailWindows[2].SetAlpha(1f);
		float duration = 0.2f;
		float windowOffset = (GameManager.Instance.isLeftHand ? (0f - AwakenWindowOffsetX) : AwakenWindowOffsetX);
		float startX = (isAwaken ? 0f : (0f - windowOffset));
		float endX = (isAwaken ? (0f - windowOffset) : 0f);
		while (switchingTime < duration)
		{
			float x = EasingUtility.EaseInSine(startX, endX, switchingTime / duration);
			detailWindows[1].transform.localPosition = new Vector3(x, 0f, 0f);
			detailWindows[2].transform.localPosition = new Vector3(x + windowOffset, 0f, 0f);
			yield return null;
			switchingTime += Time.deltaTime;
		}
		switching = false;
		detailWindows[1].transform.localPosition = new Vector3(endX, 0f, 0f);
		detailWindows[2].transform.localPosition = new Vector3(endX + windowOffset, 0f, 0f);
		UnitDetailWindowController hiddenWindow = detailWindows[(!isAwaken) ? 2 : 1];
		hiddenWindow.gameObject.SetActive(false);
	}

	/// <summary>
	/// Clears switching and dispMaxStatus and places the awaken windows for the requested side
	/// without animation.
	/// </summary>
	private void Reset(bool isAwaken_)
	{
		isAwaken = isAwaken_;
		switching = false;
		dispMaxStatus = false;
		if (isAwaken)
		{
			detailWindows[1].transform.localPosition = new Vector3(AwakenWindowOffsetX, 0f, 0f);
			detailWindows[2].transform.localPosition = new Vector3(0f, 0f, 0f);
		}
		else
		{
			detailWindows[1].transform.localPosition = new Vector3(0f, 0f, 0f);
			detailWindows[2].transform.localPosition = new Vector3(AwakenWindowOffsetX, 0f, 0f);
		}
		detailWindows[0].gameObject.SetActive(false);
		detailWindows[1].gameObject.SetActive(false);
		detailWindows[2].gameObject.SetActive(false);
	}
}
