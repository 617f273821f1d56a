/*
 * Offers one, two or all AP choices and previews the gun experience each would add. Setup needs
 * the components cached by Awake. It fills the count and bonus labels from apPur and the model,
 * draws the preview gauges and builds a hidden level-up animation. A button press reaches
 * ReceivedMessage, which asks GuildManager whether that AP is consumable and hooks the caller's
 * callback onto HidEvent. When the AP is consumable, it plays the gauge animation before the base
 * handling runs. SetupProduction plays that animation on its own once the dialog is shown.
 */
using System;
using UnityEngine;

public class ApConfirmDialogController : UIDialogViewController, IAnimationReceiver
{
	#region FIELD,PROPATY

	/// <summary>
	/// Setup writes fixed captions. ReSetupButtons then overwrites two of them with the computed AP
	/// counts.
	/// </summary>
	[Serializable]
	private class TextLabel
	{
		[Serializable]
		public class Arrow
		{
			public GameObject explain1;
			public GameObject explain2;
			public GameObject explain3;
			public GameObject explain4;
		}

		[SerializeField]
		public tk2dTextMesh title;
		[SerializeField]
		public tk2dTextMesh explain;
		[SerializeField]
		public tk2dTextMesh buttonReturn;
		[SerializeField]
		public tk2dTextMesh buttonNormal;
		[SerializeField]
		public tk2dTextMesh button2Ap;
		[SerializeField]
		public tk2dTextMesh buttonAll;

		[SerializeField]
		public Arrow arrow1;
		[SerializeField]
		public Arrow arrow2;
		[SerializeField]
		public Arrow arrow3;

		public void Setup()
		{
			UnityUtility.SetText(title, StringUtility.Dialogs.ApConfirmDialog.TITLE);
			UnityUtility.SetText(explain, StringUtility.Dialogs.ApConfirmDialog.EXPLAIN);
			UnityUtility.SetText(buttonReturn, StringUtility.BACK);
			UnityUtility.SetText(buttonNormal, StringUtility.Dialogs.ApConfirmDialog.BUTTON_NORMAL);
			UnityUtility.SetText(buttonAll, StringUtility.Dialogs.ApConfirmDialog.BUTTON_ALL);

			UnityUtility.SetText(arrow1.explain1.GetComponent<UIShadowTextController>(), StringUtility.Dialogs.ApConfirmDialog.Arrow1.EXPLAIN1);
			UnityUtility.SetText(arrow1.explain2.GetComponent<UIShadowTextController>(), StringUtility.Dialogs.ApConfirmDialog.Arrow1.EXPLAIN2);
			UnityUtility.SetText(arrow1.explain3.GetComponent<UIShadowTextController>(), StringUtility.Dialogs.ApConfirmDialog.Arrow1.EXPLAIN3);
			UnityUtility.SetText(arrow1.explain4.GetComponent<UIShadowTextController>(), StringUtility.Dialogs.ApConfirmDialog.Arrow1.EXPLAIN4);

			UnityUtility.SetText(arrow2.explain1.GetComponent<UIShadowTextController>(), StringUtility.Dialogs.ApConfirmDialog.Arrow2.EXPLAIN1);
			UnityUtility.SetText(arrow2.explain2.GetComponent<UIShadowTextController>(), StringUtility.Dialogs.ApConfirmDialog.Arrow2.EXPLAIN2);
			UnityUtility.SetText(arrow2.explain3.GetComponent<UIShadowTextController>(), StringUtility.Dialogs.ApConfirmDialog.Arrow2.EXPLAIN3);
			UnityUtility.SetText(arrow2.explain4.GetComponent<UIShadowTextController>(), StringUtility.Dialogs.ApConfirmDialog.Arrow2.EXPLAIN4);

			UnityUtility.SetText(arrow3.explain1.GetComponent<UIShadowTextController>(), StringUtility.Dialogs.ApConfirmDialog.Arrow3.EXPLAIN1);
			UnityUtility.SetText(arrow3.explain2.GetComponent<UIShadowTextController>(), StringUtility.Dialogs.ApConfirmDialog.Arrow3.EXPLAIN2);
			UnityUtility.SetText(arrow3.explain3.GetComponent<UIShadowTextController>(), StringUtility.Dialogs.ApConfirmDialog.Arrow3.EXPLAIN3);
			UnityUtility.SetText(arrow3.explain4.GetComponent<UIShadowTextController>(), StringUtility.Dialogs.ApConfirmDialog.Arrow3.EXPLAIN4);
		}

		/// <summary>
		/// Called after the count labels are written, so buttonNormal and button2Ap show the same
		/// text as oneApLabel and twoApLabel.
		/// </summary>
		public void ReSetupButtons(string ap1, string ap2)
		{
			UnityUtility.SetText(buttonNormal, ap1);
			UnityUtility.SetText(button2Ap, ap2);
			UnityUtility.SetText(buttonAll, StringUtility.Dialogs.ApConfirmDialog.BUTTON_ALL);
		}
	}

	/// <summary>
	/// Awake caches their tk2dUIButton components into buttons, which DisableButtons locks during
	/// the gauge animation.
	/// </summary>
	[SerializeField]
	private GameObject[] buttonObjs;
	private tk2dUIButton[] buttons;
	[SerializeField]
	private GameObject oneApLabelObj;
	private UIShadowTextController oneApLabel;
	[SerializeField]
	private GameObject twoApLabelObj;
	private UIShadowTextController twoApLabel;
	[SerializeField]
	private GameObject fullApLabelObj;
	private UIShadowTextController fullApLabel;
	[SerializeField]
	private GameObject oneApAttackLabelObj;
	private UIShadowTextController oneApAttackLabel;
	[SerializeField]
	private GameObject twoApAttackLabelObj;
	private UIShadowTextController twoApAttackLabel;
	[SerializeField]
	private GameObject fullApAttackLabelObj;
	private UIShadowTextController fullApAttackLabel;
	[SerializeField]
	private GameObject levelLabelObj;
	private tk2dTextMesh levelLabel;
	[SerializeField]
	private GameObject apRemainsObj;
	[SerializeField]
	private GameObject apUnitObj;
	[SerializeField]
	private GameObject apLabelObj;
	private tk2dTextMesh apLabel;
	[SerializeField]
	private GameObject gaugeObj;
	private MenuGaugeController gauge;
	[SerializeField]
	private GameObject gauge1ApObj;
	private MenuGaugeController gauge1Ap;
	[SerializeField]
	private GameObject gauge2ApObj;
	private MenuGaugeController gauge2Ap;
	[SerializeField]
	private GameObject gauge3ApObj;
	private MenuGaugeController gauge3Ap;
	[SerializeField]
	private GameObject levelupAnimPrefab;
	[SerializeField]
	private GameObject levelupAnimRoot;

    [SerializeField]    
    private GameObject autoAnchor;
    [SerializeField]
    private GameObject autoToggleButtonPrefab;
    private AutoToggleButtonController autoToggleButton;

	[SerializeField]
	private AudioClip seLevelup;

    [SerializeField]
    private TextLabel textLabel;

	private GameObject levelupAnimObj;
	/// <summary>
	/// Caller callbacks for the three choices. Each runs when the dialog hides and receives whether
	/// the AP was consumable.
	/// </summary>
	private Action<bool> whenNormal;
	private Action<bool> whenNormal2;
	private Action<bool> whenAll;
	private GvmGetBattleResultModel model;
	/// <summary>
	/// Experience each choice would add. Feeds both the preview gauges and the remaining count
	/// shown after the animation.
	/// </summary>
	private int incrementalAp1;
	private int incrementalAp2;
	private int incrementalAp3;

	#endregion

	#region FUNCTION

	public void Setup(
		int apPur,
		GvmGetBattleResultModel _model,
		Action<bool> _whenNormal,
		Action<bool> _whenNormal2,
		Action<bool> _whenAll)
	{
		model = _model;
		whenNormal = _whenNormal;
		whenNormal2 = _whenNormal2;
		whenAll = _whenAll;

		// setup text.
		textLabel.Setup();

		// oneAp.
		UnityUtility.SetText(oneApLabel, string.Format(StringUtility.AP_NUM_FORMAT, UnityUtility.NumString(0 < apPur ? 3 : 1)));
		// One-AP shows 3 when apPur is positive, else 1. Two-AP is 2*min(apPur,2)+2 and full is
		// 2*min(apPur,3)+3, so apPur 0 gives 1/2/3 and apPur 1 gives 3/4/5.
		int apValue = Math.Min(apPur,2);
		UnityUtility.SetText(twoApLabel, string.Format(StringUtility.AP_NUM_FORMAT, UnityUtility.NumString(apValue*3+2-apValue)));
		// ap2PurUp is indexed by the clamped value (0 to 2), so that array needs at least three
		// entries.
		UnityUtility.SetText(twoApAttackLabel, string.Format(StringUtility.GVM_AP_ATTACK, string.Format(StringUtility.BONUS_FORMAT_01,MenuUtility.PercentageToRatio( model.ap2PurUp[apValue]))));

		apValue = Math.Min(apPur,3);
		UnityUtility.SetText(fullApLabel, string.Format(StringUtility.AP_NUM_FORMAT, UnityUtility.NumString(apValue*3+3-apValue)));
		// One-AP bonus uses ap1PurUp[1] when apPur is positive and the normal label otherwise. The
		// full bonus indexes ap3PurUp by apPur itself.
		UnityUtility.SetText(oneApAttackLabel, 0 < apPur ? string.Format(StringUtility.GVM_AP_ATTACK, string.Format(StringUtility.BONUS_FORMAT_01, MenuUtility.PercentageToRatio(model.ap1PurUp[1]))) : string.Format(StringUtility.GVM_AP_ATTACK, StringUtility.NORMAL));
		UnityUtility.SetText(fullApAttackLabel, string.Format(StringUtility.GVM_AP_ATTACK, string.Format(StringUtility.BONUS_FORMAT_01, MenuUtility.PercentageToRatio(model.ap3PurUp[apPur]))));
		// Must follow the label writes above, because the button captions are copied from those
		// labels' current text.
		textLabel.ReSetupButtons( oneApLabel.Text , twoApLabel.Text );

		// value.
		this.incrementalAp1 = MenuUtility.CalcIncrementalAp(1, apPur);
		this.incrementalAp2 = MenuUtility.CalcIncrementalAp(2, apPur);
		this.incrementalAp3 = MenuUtility.CalcIncrementalAp(3, apPur);

		int level = model.GunLevel;
		int exp = model.GunExpOfLevel;
		int expMax = model.GunTotalExpOfLevel;
		// At max level the remaining readout is hidden and every gauge is set to 0.
		// StartGaugeProduction reads these gauge values, so it then starts from 0 and takes the
		// no-level-up branch.
		if (model.IsGunLevelMax)
		{
			levelLabel.text = StringUtility.NUMBER_MAX;
			levelLabel.Commit();

			apRemainsObj.SetActive(false);
			apUnitObj.SetActive(false);
			apLabelObj.SetActive(false);

			gauge.SetValue(0.0f);
			gauge1Ap.SetValue(0.0f);
			gauge2Ap.SetValue(0.0f);
			gauge3Ap.SetValue(0.0f);
		}
		else
		{
			levelLabel.text = UnityUtility.NumString(level);
			levelLabel.Commit();

			apLabel.text = model.GunExpRemains.ToString();
			apLabel.Commit();

			// Each preview is the fraction of the level reached after that choice, capped at 1.
			// For example, exp 40 and expMax 100 with a gain of 30 give 0.7, while a gain of 80
			// caps at 1.0.
			float gauge1Value = Mathf.Min((float)(exp + incrementalAp1) / (float)expMax, 1.0f);
			float gauge2Value = Mathf.Min((float)(exp + incrementalAp2) / (float)expMax, 1.0f);
			float gauge3Value = Mathf.Min((float)(exp + incrementalAp3) / (float)expMax, 1.0f);
			gauge.SetValue((float)exp / (float)expMax);
			gauge1Ap.SetValue(gauge1Value);
			gauge2Ap.SetValue(gauge2Value);
			gauge3Ap.SetValue(gauge3Value);
		}

		// Positioning depends on the apLabel text, so it runs after the label is written. The
		// level-up object is built here for PlayLevelup.
		SetApRemainsPos();
		CreateLevelUp();
	}

	/// <summary>
	/// Runs without callbacks. Once shown, it animates the gauge for ap and then passes ap to the
	/// base ReceivedMessage, with no consumability check.
	/// </summary>
	public void SetupProduction(
		int apPur,
		GvmGetBattleResultModel _model,
		int ap)
	{
		Setup(apPur, _model, null, null, null);

		ShowedEvent += (UIDialogViewController dialog) => {
			int index = ap;
			StartGaugeProduction(ap, () => base.ReceivedMessage(index));
		};
	}

	/// <summary>
	/// Indexes 1, 2 and 3 are the one, two and all choices. Any other index goes straight to the
	/// base handler.
	/// </summary>
	public override void ReceivedMessage(int index)
	{
		switch(index)
		{
			case 1:
			{
				// Consumability is read once and captured by the HidEvent handler, so the caller
				// learns it after the dialog hides. When the AP is not consumable, the animation
				// is skipped.
				bool is_consumable = GuildManager.Instance.IsApConsumable(1);

				HidEvent += (UIDialogViewController source) => {
					if (whenNormal != null) {
						whenNormal(is_consumable);
					}
				};

				if (is_consumable)
				{
					StartGaugeProduction(1, () => base.ReceivedMessage(index));
				}
				else
				{
					base.ReceivedMessage(index);
				}
			}
			break;
			case 2:
			{
				bool is_consumable = GuildManager.Instance.IsApConsumable(2);

				HidEvent += (UIDialogViewController source) => {
					if (whenNormal2 != null) {
						whenNormal2(is_consumable);
					}
				};

				if (is_consumable)
				{
					StartGaugeProduction(2, () => base.ReceivedMessage(index));
				}
				else
				{
					base.ReceivedMessage(index);
				}
			}
			break;
			case 3:
			{
				// The all choice asks about GameUtility.AP_NUM_MAX but animates preview gauge 3.
				bool is_consumable = GuildManager.Instance.IsApConsumable(GameUtility.AP_NUM_MAX);

				HidEvent += (UIDialogViewController source) => {
					if (whenAll != null) {
						whenAll(is_consumable);
					}
				};

				if (is_consumable)
				{
					StartGaugeProduction(3, () => base.ReceivedMessage(index));
				}
				else
				{
					base.ReceivedMessage(index);
				}
			}
			break;
			default:
				base.ReceivedMessage(index);
			break;
		}
	}

	/// <summary>
	/// Forwards animation event tags to the AnimationEventHandler on the animating object, which
	/// CreateLevelUp adds to the level-up instance. Objects without one are ignored.
	/// </summary>
	public void ReceiveMessage(AnimationController ctrl, string tag)
	{
		AnimationEventHandler handler = ctrl.gameObject.GetComponent<AnimationEventHandler>();
		if (handler != null)
		{
			handler.Dispatch(tag);
		}
	}

	/// <summary>
	/// Each *Obj field must hold the named component. Setup, StartGaugeProduction and
	/// DisableButtons use only these cached references.
	/// </summary>
	protected virtual void Awake()
	{
		buttons = new tk2dUIButton[buttonObjs.Length];
		for (int i = 0; i < buttons.Length; ++i)
		{
			buttons[i] = buttonObjs[i].GetComponent<tk2dUIButton>();
		}
		oneApLabel = oneApLabelObj.GetComponent<UIShadowTextController>();
		twoApLabel = twoApLabelObj.GetComponent<UIShadowTextController>();
		fullApLabel = fullApLabelObj.GetComponent<UIShadowTextController>();
		oneApAttackLabel = oneApAttackLabelObj.GetComponent<UIShadowTextController>();
		twoApAttackLabel = twoApAttackLabelObj.GetComponent<UIShadowTextController>();
		fullApAttackLabel = fullApAttackLabelObj.GetComponent<UIShadowTextController>();
		levelLabel = levelLabelObj.GetComponent<tk2dTextMesh>();
		apLabel = apLabelObj.GetComponent<tk2dTextMesh>();
		gauge = gaugeObj.GetComponent<MenuGaugeController>();
		gauge1Ap = gauge1ApObj.GetComponent<MenuGaugeController>();
		gauge2Ap = gauge2ApObj.GetComponent<MenuGaugeController>();
		gauge3Ap = gauge3ApObj.GetComponent<MenuGaugeController>();
	}

	protected override void Start()
	{
		base.Start();

		InitAutoButton();
	}

	/// <summary>
	/// Moves the remaining-AP group left as the number grows: x = 192 - 17 * length, so "125" gives
	/// 141 and "5" gives 175.
	/// </summary>
	private void SetApRemainsPos()
	{
		Vector3 apRemainsPos = apRemainsObj.transform.localPosition;
		apRemainsPos.x = 192.0f - 17.0f * apLabel.text.Length;
		apRemainsObj.transform.localPosition = apRemainsPos;
	}

	/// <summary>
	/// Animates the main gauge to the chosen preview value, using gauge 3 for any ap other than 1
	/// or 2. Buttons are disabled first so a second choice can't start meanwhile.
	/// </summary>
	private void StartGaugeProduction(int ap, Action whenEnd)
	{
		DisableButtons();

		float val = (ap == 1) ? gauge1Ap.Value : ((ap == 2) ? gauge2Ap.Value : gauge3Ap.Value);
		float total_exp_of_level = model.GunTotalExpOfLevel;

		gauge.StartProgress(
			val,
			0,
			1.0f,
			(float f) => {
				// Counts the remaining experience down as the gauge moves. With a total of 100 and
				// f at 0.45, it shows 100 - 45 = 55.
				apLabel.text = (total_exp_of_level - Mathf.FloorToInt(f * total_exp_of_level)).ToString();
				apLabel.Commit();
				SetApRemainsPos();
				SoundManager.Instance.PlayCountUp();
			},
			null,
			() => {
				int incremental = ((ap == 1) ? incrementalAp1 : ((ap == 2) ? incrementalAp2 : incrementalAp3));
				// Final value is the real remaining experience minus this choice's gain, clamped
				// at 0 when the gain passes the level.
				apLabel.text = Math.Max(model.GunExpRemains - incremental, 0).ToString();
				apLabel.Commit();
				SetApRemainsPos();
				// A preview of exactly 1.0 comes from the Min cap in Setup, meaning the gain
				// reaches the level's end. The next level is shown and whenEnd waits for the
				// level-up animation.
				if (val == 1.0f)
				{
					levelLabel.text = UnityUtility.NumString(model.GunLevel+1);
					levelLabel.Commit();
					PlayLevelup(whenEnd);
					SoundManager.Instance.PlayOneShot(seLevelup);
				}
				else
				{
					if (whenEnd != null)
					{
						whenEnd();
					}
				}
			}
		);
	}

	private void DisableButtons()
	{
		for (int i = 0; i < buttons.Length; ++i)
		{
			buttons[i].Disable = true;
		}
	}

	/// <summary>
	/// Built inactive under levelupAnimRoot on the dialog's layer. It carries an
	/// AnimationEventHandler so ReceiveMessage can dispatch its events.
	/// </summary>
	private void CreateLevelUp()
	{
		levelupAnimObj = Instantiate(levelupAnimPrefab) as GameObject;
		levelupAnimObj.transform.parent = levelupAnimRoot.transform;
		levelupAnimObj.transform.localPosition = Vector3.zero;
		levelupAnimObj.transform.localScale = Vector3.one;
		levelupAnimObj.layer = gameObject.layer;
		levelupAnimObj.AddComponent<AnimationEventHandler>();
		levelupAnimObj.SetActive(false);
	}

	private void PlayLevelup(Action whenEnd)
	{
		AnimationController levelupCtrl = levelupAnimObj.GetComponent<AnimationController>();
		// When the clip ends, the instance is deactivated again before whenEnd continues the flow.
		levelupCtrl.Play("levelup", () => {
			levelupAnimObj.SetActive(false);
			if (whenEnd != null)
			{
				whenEnd();
			}
		});
	}

    /// <summary>
    /// 自動ボタンの初期化.
    /// </summary>
    private void InitAutoButton()
    {
        // Runs from Start. The button is optional, and its Setup is skipped when no prefab is
        // assigned.
        CreateAutoButton();
        if (autoToggleButton != null)
        {
            autoToggleButton.Setup();
        }
    }

    /// <summary>
    /// 自動ボタンのインスタンスの生成.
    /// </summary>
    private void CreateAutoButton()
    {
        if (autoToggleButtonPrefab != null)
        {
            GameObject obj = Instantiate(autoToggleButtonPrefab);
            obj.transform.parent = autoAnchor.transform;
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localScale = Vector3.one;
            // The layer is applied to the whole instantiated hierarchy, so every child shares the
            // dialog's layer.
            GameUtility.ChangeLayersRecursively(obj, base.gameObject.layer);
            autoToggleButton = obj.GetComponent<AutoToggleButtonController>();
        }
    }

	#endregion
}
