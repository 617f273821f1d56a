/*
 * Shows the rewards from an exploration with a staggered reveal and an experience message. Setup
 * stores the result, fills the first currentCount item slots, writes the experience text and
 * shrinks the frame for unused rows. Start builds one login star per slot, hides every item at
 * zero alpha, disables the buttons and hooks the reveal to ShowedEvent. The reveal chains timers,
 * scale tweens and animation events, and the buttons come back only after the last shown item
 * finishes scaling and the experience label's cut-in ends.
 */
using UnityEngine;

public class UnitExploreDialogController : UIDialogViewController , IAnimationReceiver
{
	[System.Serializable]
	private class TextLabel
	{
		[SerializeField]
		public tk2dTextMesh title;
		[SerializeField]
		public tk2dTextMesh button;

		public void Setup()
		{
			UnityUtility.SetText(this.title, StringUtility.Dialogs.UnitExploreDialog.TITLE);
			UnityUtility.SetText(this.button, StringUtility.CONFIRM);
		}
	}
	[SerializeField]
	private TextLabel textLabel;

	private const string TAG = "UnitExploreDialogController";

	public GameObject[] buttonObjs;
	private tk2dUIButton[] buttons;

	public GameObject expLabelObj;
	private UIShadowTextController expLabel;

	public GameObject[] itemObjs;

	private GameObject[] loginStarObjs;

	public GameObject baseObj;
	private tk2dSlicedSprite baseSprite;

	public GameObject base2Obj;
	private tk2dSlicedSprite base2Sprite;

	public GameObject[] upperObjs;
	public GameObject[] lowerObjs;
	private const float EXTEND_HEIGHT = 138.0f;

	private const float CurrentItemWidth = 120.0f;
	private const float CurrentItemMargine = 21f;
	private const float CurrentItemShowTime = 0.3f;
	private const float NextItemWidth = 75f;
	private const float NextItemMargine = 16f;
	private const float NextItemShowTime = 0.3f;
	private const float ItemAppearInterval = 0.15f;

	public AudioClip seBonusLogin;

	void Awake()
	{
		this.buttons = new tk2dUIButton[buttonObjs.Length];
		for (int i = 0; i < buttons.Length; ++i)
		{
			this.buttons[i] = buttonObjs[i].GetComponent<tk2dUIButton>();
		}
		this.expLabel = expLabelObj.GetComponent<UIShadowTextController>();
		this.baseSprite = baseObj.GetComponent<tk2dSlicedSprite>();
		this.base2Sprite = base2Obj.GetComponent<tk2dSlicedSprite>();
	}

	protected override void Start()
	{
		base.Start();

		// Start hides every item again, including those Setup activated; the reveal reactivates
		// the first currentCount of them.
		this.loginStarObjs = new GameObject[this.itemObjs.Length];
		for (int i = 0; i < this.loginStarObjs.Length; ++i)
		{
			loginStarObjs[i] = MenuFactory.Instance.CreateLoginStar();
			loginStarObjs[i].transform.parent = itemObjs[i].transform.parent;
			loginStarObjs[i].transform.localPosition = new Vector3(0.0f,0.0f,-0.3f);
			loginStarObjs[i].transform.localScale = Vector3.one;
			loginStarObjs[i].AddComponent<AnimationEventHandler>();
			loginStarObjs[i].SetActive(false);

			var item = itemObjs[i].GetComponent<AlphaAnimationController>();
			item.SetAlpha(0.0f);
			UnityUtility.Deactive(itemObjs[i]);
		}

		foreach (var button in buttons)
		{
			button.Disable = true;
		}
		this.expLabelObj.SetActive(false);

		// Runs when the dialog reports it is shown, using currentCount as Setup left it; the sound
		// plays at once rather than after the timers.
		this.ShowedEvent += (UIDialogViewController dialog) =>
		{
			// 演出開始
			System.Action finishAnimation = () =>
			{
				foreach (var button in buttons)
				{
					button.Disable = false;
				}
			};

			for (int i = 0; i < currentCount; ++i)
			{
				// A per-iteration copy, so each timer and scale callback uses its own item index
				// instead of the shared loop variable.
				var index = i;

				this.loginStarObjs[i].SetActive(true);
				this.itemObjs[i].SetActive(true);
				AnimationController anim = loginStarObjs[i].GetComponent<AnimationController>();
				anim.AttachReceiver(this);
				AnimationEventHandler hnd = loginStarObjs[i].GetComponent<AnimationEventHandler>();
				// Item n starts 0.15 × n seconds after the dialog is shown, so the item at index 3
				// starts at 0.45 s.
				hnd.EventTimer(ItemAppearInterval * index, () =>
				{
					ScaleController sc = itemObjs[index].GetComponent<ScaleController>();
					// Pop-in: scale 0.5 to 1.1 in 0.25 s, back to 0.95 in 0.1 s, then 1.0 in 0.02
					// s. The last item's final step starts the label fade and cut-in whose
					// callback enables the buttons, so they are enabled only when at least one
					// item is shown.
					sc.StartScaling(new Vector3(0.5f, 0.5f, 1.0f), new Vector3(1.1f, 1.1f, 1.0f), 0.25f, () =>
					{
						sc.StartScaling(new Vector3(1.1f, 1.1f, 1.0f), new Vector3(0.95f, 0.95f, 1.0f), 0.1f, () =>
						{
							sc.StartScaling(new Vector3(0.95f, 0.95f, 1.0f), new Vector3(1.0f, 1.0f, 1.0f), 0.02f, () =>
							{
								if (index == currentCount - 1)
								{
									this.expLabelObj.SetActive(true);
									AlphaAnimationController alpha = expLabelObj.GetComponent<AlphaAnimationController>();
									alpha.StartAppear(0.2f, null);
									CutinController cutin = this.expLabelObj.GetComponent<CutinController>();
									cutin.StartCutin(new Vector3(200.0f,0.0f,0.0f), 0.2f, finishAnimation);
								}
							});
						});
					});
					anim.Play("loginstar");
                    AlphaAnimationController itemAlpha = this.itemObjs[index].GetComponent<AlphaAnimationController>();
					itemAlpha.StartAppear(0.25f, null);
					// The star is destroyed when its animation sends clearlight_in through
					// ReceiveMessage.
					hnd.AddHandle("clearlight_in", () =>
					{
						MenuFactory.Instance.DestroyLoginStar(anim.gameObject);
					});
				});
			}

			SoundManager.Instance.PlayOneShot(seBonusLogin);
		};
	}

	private ExploreAcquireResultModel model;
	private int currentCount = 0;
	public void Setup(ExploreAcquireResultModel _model, int expDiff, int levelDiff)
	{
		this.model = _model;

		this.currentCount = this.model.explore.Length;

		for (int i = 0; i < itemObjs.Length; ++i)
		{
			if (i < this.currentCount)
			{
				this.itemObjs[i].SetActive(true);
				LoginBonusItemController itemCtrl = itemObjs[i].GetComponent<LoginBonusItemController>();
				ExploreRewardModel item = this.model.explore[i];
				itemCtrl.Setup(item.Type, item.Count);
			}
			else
			{
				this.itemObjs[i].SetActive(false);
			}
		}

		if (0 < levelDiff)
		{
			this.expLabel.Text = string.Format(StringUtility.EXPLORE_EXP_GET_LEVEL_UP, UnityUtility.NumString(expDiff), UnityUtility.NumString(levelDiff));
		}
		else if (0 < expDiff)
		{
			this.expLabel.Text = string.Format(StringUtility.EXPLORE_EXP_GET, UnityUtility.NumString(expDiff));
		}
		else
		{
			// キャラメット獲得用
			this.expLabel.Text = string.Empty;
		}

		// Items sit three to a row in a frame sized for five rows; each unused row removes 138 of
		// height, with upper objects moving down and lower ones up by 69 each. For 7 items: 3
		// rows, 2 unused, the frame shrinks by 276 and each side moves 138.
		int lineCount = (this.currentCount + 2) / 3;

		this.baseSprite.dimensions = this.baseSprite.dimensions - new Vector2(0,EXTEND_HEIGHT * (5 - lineCount));
		this.base2Sprite.dimensions = this.base2Sprite.dimensions - new Vector2(0,EXTEND_HEIGHT * (5 - lineCount));

		foreach (var obj in this.upperObjs)
		{
			obj.transform.localPosition -= new Vector3(0,EXTEND_HEIGHT * (5 - lineCount) / 2.0f,0);
		}
		foreach (var obj in this.lowerObjs)
		{
			obj.transform.localPosition += new Vector3(0,EXTEND_HEIGHT * (5 - lineCount) / 2.0f,0);
		}

		this.textLabel.Setup();
	}

	/// <summary>
	/// Forwards each animation tag to the AnimationEventHandler on the sending object, if it has
	/// one; Start adds that handler to every star.
	/// </summary>
	public void ReceiveMessage(AnimationController ctrl, string tag)
	{
		var handler = ctrl.gameObject.GetComponent<AnimationEventHandler>();
		if (handler != null)
		{
			handler.Dispatch(tag);
		}
	}
	
	/** ジュエル長押し */
	private void RecievedCellLongMessage(GameObject obj)
	{
	}
}
