/*
 * Shows a login bonus dialog that reveals one reward with a star animation. Awake caches the
 * button, the message label and the reward item controllers, and Setup fills the first reward slot
 * and the message. Start creates one star per item slot, hides the items and disables the button.
 * When the dialog is shown, the stars play one after another, each item scales and fades in, a
 * sound and an optional effect play, and the button is enabled after one second. ReceiveMessage
 * passes animation tags to the star's event handler, which is how each star's destroy handle
 * fires.
 */
using System.Collections;
using UnityEngine;

public class LoginBonusDialogController : UIDialogViewController, IAnimationReceiver
{
	[SerializeField] private GameObject effRoot;

	[SerializeField] private GameObject buttonObj;
	private tk2dUIButton button;
	[SerializeField] private GameObject currentLabelObj;
	private tk2dTextMesh currentLabel;
	[SerializeField] private GameObject[] currentItemsObj;
	private RewardItemController[] currentItems;

	private GameObject[] loginStarObjs;

	[SerializeField] AudioClip seBonusLogin;

	private const string TAG = "LoginBonusDialogController";

	[SerializeField] private TextLabel textLabel;

	[SerializeField] private GameObject effLogin2Get01Prefab;

	[System.Serializable]
	private class TextLabel
	{
		[SerializeField]
		public tk2dTextMesh boxLabel;

		public void Setup()
		{
			UnityUtility.SetText(this.boxLabel, StringUtility.Dialogs.RouletteResultDialog.BOX_LABEL);
		}
	}

	private bool effectOn;

	public void Setup(PurchaseBonusData bonusData,bool effectOn_)
	{
		// Stored so that the show handler registered in Start can decide later whether to create
		// the extra effect.
		effectOn = effectOn_;
		// only one
		UnityUtility.Active(this.currentItems[0].gameObject);
		this.currentItems[0].Setup(bonusData);
		this.currentLabel.text = StringUtility.GetRewardGetMessage(bonusData.RewardType, GameUtility.GetRewardCount(bonusData.type, bonusData.cnt));
		this.currentLabel.Commit();

		// The box label is set only for rewards that are not gacha rewards.
		if (bonusData.RewardType != GameUtility.RewardType.Gacha)
		{
			this.textLabel.Setup();
		}
	}

	public void ReceiveMessage(AnimationController ctrl, string tag)
	{
		AnimationEventHandler hnd = ctrl.gameObject.GetComponent<AnimationEventHandler>();

		if (hnd != null)
		{
			// Stars get an AnimationEventHandler in Start, so their tags such as clearlight_in
			// reach the handles added in the show handler.
			hnd.Dispatch(tag);
		}
	}

	protected override void Start()
	{
		base.Start();

		this.loginStarObjs = new GameObject[this.currentItemsObj.Length];
		for (int i = 0; i < this.loginStarObjs.Length; i++)
		{
			this.loginStarObjs[i] = MenuFactory.Instance.CreateLoginStar();
			this.loginStarObjs[i].transform.parent = this.currentItemsObj[i].transform.parent;
			this.loginStarObjs[i].transform.localPosition = this.currentItemsObj[i].transform.localPosition;
			this.loginStarObjs[i].transform.localScale = Vector3.one;
			this.loginStarObjs[i].AddComponent<AnimationEventHandler>();
			this.loginStarObjs[i].SetActive(false);

			AlphaAnimationController alpha = this.currentItems[i].GetComponent<AlphaAnimationController>();
			alpha.SetAlpha(0);
			this.currentItemsObj[i].SetActive(false);
		}
		// The button stays disabled until Timeline enables it, after the dialog has been shown.
		this.button.Disable = true;

		this.ShowedEvent += (UIDialogViewController dialog) =>
		{
			for (int i = 0; i < loginStarObjs.Length; i++)
			{
				// The index is copied so that each delayed closure keeps its own slot, not the
				// loop variable's final value.
				int index = i;
				this.loginStarObjs[i].SetActive(true);
				var anim = this.loginStarObjs[i].GetComponent<AnimationController>();
				anim.AttachReceiver(this);

				var hnd = this.loginStarObjs[i].GetComponent<AnimationEventHandler>();
				// Staggered starts: star 0 fires at once, star 1 after 0.2 s, star 2 after 0.4 s.
				hnd.EventTimer(0.2f * index, () =>
				{
					var sc = currentItems[index].GetComponent<ScaleController>();
					// Scales from 0.5 to 1.5 over 0.25 s, then settles to 1.25 over 0.1 s, and
					// ends at 1.4 over 0.02 s.
					sc.StartScaling(new Vector3(0.5f, 0.5f, 0.5f), new Vector3(1.5f, 1.5f, 1.5f), 0.25f, () =>
					{
						sc.StartScaling(new Vector3(1.5f, 1.5f, 1.5f), new Vector3(1.25f, 1.25f, 1.25f), 0.1f, () =>
						{
							sc.StartScaling(new Vector3(1.25f, 1.25f, 1.25f), new Vector3(1.4f, 1.4f, 1.4f), 0.02f, null);
						});
					});
					anim.Play("loginstar");

					var alpha = currentItems[index].GetComponent<AlphaAnimationController>();
					alpha.StartAppear(0.25f, null);

					// Each star removes itself when its animation reaches the clearlight_in tag.
					hnd.AddHandle("clearlight_in", () =>
					{
						MenuFactory.Instance.DestroyLoginStar(anim.gameObject);
					});
				});
				
			}
			SoundManager.Instance.PlayOneShot(seBonusLogin);
			if (effectOn)
			{
				GameObject effLogin2GetObj = Instantiate(effLogin2Get01Prefab);
				effLogin2GetObj.transform.SetParent(effRoot.transform);
				effLogin2GetObj.transform.localPosition = Vector3.zero;
			}
			// Runs after the stars have been scheduled, so the button unlocks one second after the
			// dialog is shown.
			StartCoroutine(Timeline());			
		};
	}

	void Awake()
	{
		this.button = this.buttonObj.GetComponent<tk2dUIButton>();
		this.currentLabel = this.currentLabelObj.GetComponent<tk2dTextMesh>();

		this.currentItems = new RewardItemController[this.currentItemsObj.Length];
		for (int i = 0; i < this.currentItemsObj.Length; i++)
		{
			this.currentItems[i] = this.currentItemsObj[i].GetComponent<RewardItemController>();
		}
	}

	private IEnumerator Timeline()
	{
		yield return new WaitForSeconds(1.0f);

		this.button.Disable = false;
	}
}
