/*
 * Back button for the tab menu that also maps the Escape key to the same action. Each frame,
 * Update disables the button while the active view's navigation animates and creates a tutorial
 * arrow at one tutorial step. It also debounces Escape to one action per press, with a 0.3 second
 * lock afterwards. ReturnAction asks the active content view to handle back. On a non-home tab it
 * then goes home, and on the home tab via the key it offers to quit the app.
 */
using System;
using UnityEngine;

public class UITabBackButtonController : MonoBehaviour
{
	private const string TAG = "UITabBackButtonController";

	public GameObject	TabController;

	[SerializeField]
	private bool		left;
	private UITabController		tabView;
	private tk2dUIButton button;
	private GameManager gameManager;

	private static Action der;
	private static Action det;

	private bool disable;

	/// <summary>
	/// Stays set while Escape is held, so a held key acts once until it is released.
	/// </summary>
	private bool isTouchAndroidReturnKey = false;
	/// <summary>
	/// Set for a short window after each press through Invoke, so presses inside that window are
	/// ignored.
	/// </summary>
	private bool isAndroidReturnKeyLock = false;

	public bool Left
	{
		get { return left; }
	}

	public bool Disable
	{
		get { return disable; }
		set { this.disable = value; }
	}

	public void SetSprite(string name)
	{
		button.UpdateEnableSprite( name );
		button.UpdateDisableSprite( name );
		button.UpdatePressedSprite( name );
	}


	// Use this for initialization
	void Start()
	{
		tabView = TabController.GetComponent<UITabController>();
		button = this.gameObject.GetComponentInChildren<tk2dUIButton>();
		gameManager = GameManager.Instance;
	}

	// Update is called once per frame
	void Update()
	{
		// Only the contents controller and navigation are null-checked; the active view itself is
		// used directly.
		UITabViewController tabViewCntl = tabView.GetActiveView();
		if (tabViewCntl.ContentsViewController == null)
		{
			return;
		}
		UINavigationController nav = tabViewCntl.ContentsViewController.Navigation;
		if (nav == null)
		{
			return;
		}

		// スワイプバック時は、バックボタンを押せないように暫定対応
		if( nav.IsViewAnimPlaying() )
		{
			button.Disable = true;
		}
		else
		{
			button.Disable = false;
		}

		// Runs only while no arrow exists, so one arrow is created rather than one per frame.
		if ((gameManager != null) && !gameManager.HasTutorialArrow() && gameManager.IsTutorialState(GameUtility.TutorialStateNew.DeckEditDone))
		{
			CreateTutorialArrow();
		}

		// 地味に使う可能性があるのでバックボタンを有効化しておく
		if (Input.GetKey(KeyCode.Escape))
		{
			if (isTouchAndroidReturnKey)
			{
				return;
			}

			isTouchAndroidReturnKey = true;

			if (isAndroidReturnKeyLock)
			{
				return;
			}

			if (!GameManager.Instance.IsPlayTutorial && !this.button.isLocking)
			{
				ReturnAction(true);
			}

			// The lock is applied even when the action was skipped for tutorial or a locking
			// button.
			LockAndroidReturnKey();
		}
		else
		{
			isTouchAndroidReturnKey = false;
		}
	}

	void LockAndroidReturnKey(float unlockTime = 0.3f)
	{
		isAndroidReturnKeyLock = true;
		// Invoke finds the method by this string, so it must match UnLockAndroidReturnKey exactly.
		Invoke("UnLockAndroidReturnKey", unlockTime);
	}

	void UnLockAndroidReturnKey()
	{
		isAndroidReturnKeyLock = false;
	}

	void CreateTutorialArrow()
	{
		if (gameManager.isLeftHand)
		{
			// The arrow side follows handedness: to the right at +40 for left-handed, to the left
			// at -40 otherwise.
			gameManager.CreateTutorialArrow(GameUtility.Dir.Right, button.gameObject.transform, "Dialog", new Vector3(40.0f, 0.0f, -1.0f), false);
		}
		else
		{
			gameManager.CreateTutorialArrow(GameUtility.Dir.Left, button.gameObject.transform, "Dialog", new Vector3(-40.0f, 0.0f, -1.0f), false);
		}
	}

	public void ReceivedMessage()
	{
		// The same path as the button, but it never offers the quit dialog.
		ReturnAction(false);
	}

	void ReturnAction(bool isAndroidBackKey)
	{
		if (Disable)
		{
			return;
		}

		UITabViewController tabViewCntl = tabView.GetActiveView();
		UIViewController viewController = tabViewCntl.ContentsViewController;
		if (viewController != null)
		{
			bool isControllEnable = viewController.BackMessage(false);
			// When BackMessage returns false, neither going home nor the quit dialog happens.
			if (tabViewCntl.Index != 0 && isControllEnable)
			{
				tabView.GoToHome();
			}
			else if (isAndroidBackKey && tabViewCntl.Index == 0 && isControllEnable) // メニュートップからのみ
			{
				DialogManager.Instance.ShowYesNoDialog(StringUtility.APP_QUIT_TITLE, StringUtility.APP_QUIT_MESSAGE, StringUtility.APP_QUIT_OK, StringUtility.NO, () => { Application.Quit(); },
					() =>
					{
					}, true, 0);
			}
		}
	}
}
