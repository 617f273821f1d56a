/*
 * Runs the confirmation dialog shown before a ranking battle against another user. It shows the
 * opponent's info panel, the BP and GP the player would gain at the current ticket bet, a BP fever
 * countdown and an optional auto toggle button. Setup stores the yes and ticket-select callbacks,
 * fills the texts and corrects the bet shared through MenuManager against the player's tickets and
 * the fever state. Update then recalculates the explanation and animates the stone-bet icon every
 * frame. ReceivedMessage attaches the stored callbacks to HidEvent, so they run when that event
 * fires rather than at once.
 */
using System;
using UnityEngine;

public class BattleUserDialogController : UIDialogViewController
{
	/// <summary>
	/// The stone icon pulses between scales 0.9 and 1.2 once every 1.0 seconds.
	/// </summary>
	readonly static float useStoneIconAnimationInterval = 1.0f;
	readonly static float useStoneIconSmallScale = 0.9f;
	readonly static float useStoneIconLargeScale = 1.2f;

	private const string TAG = "BattleUserDialogController";

	[SerializeField]
	GameObject battleMatchingItemAnchor;
	UserInfoPanelController battleMatchingItem;

	[SerializeField]
	GameObject titleTextObj;
	UIShadowTextController titleText;
	[SerializeField]
	GameObject explainTextObj;
	tk2dTextMesh explainText;
	[SerializeField]
	GameObject bpTextObj;
	tk2dTextMesh bpText;
	[SerializeField]
	GameObject autoAnchor;
	[SerializeField]
	GameObject autoToggleButtonPrefab;
	AutoToggleButtonController autoToggleButton;
	[SerializeField]
	GameObject yesLabelObj;
	tk2dTextMesh yesLabel;
	[SerializeField]
	GameObject noLabelObj;
	tk2dTextMesh noLabel;
	[SerializeField]
	GameObject betLabelObj;
	[SerializeField]
	GameObject betCountLabelObj;
	tk2dTextMesh betCountLabel;
	//　BP獲得フィーバーのテロップ
	[SerializeField]
	GameObject bpFevetTitleObj;
	[SerializeField]
	GameObject yesButtonObj;
	tk2dUIButton yesButton;

	[SerializeField]
	GameObject useStoneIconObj;
	float useStoneIconAnimationTime;

	[SerializeField]
	TextLabel textLabel;

	[System.Serializable]
	private class TextLabel
	{
		[SerializeField]
		public tk2dTextMesh betLabel;

		public void Setup()
		{
			UnityUtility.SetText(this.betLabel, StringUtility.Dialogs.BattleUserDialog.BET_LABEL);
		}
	}

	/// <summary>
	/// Creates the user info panel on first access, under its anchor and on this dialog's layer so
	/// it renders with the dialog. Setup and SetExplain both go through this property, so whichever
	/// runs first builds the panel.
	/// </summary>
	private UserInfoPanelController BattleMatchingItem
	{
		get
		{
			if (battleMatchingItem == null)
			{
				GameObject battleMatchingItemPrefab = MenuFactory.Instance.CreateUserInfoPanel(false);
				battleMatchingItemPrefab.transform.parent = this.battleMatchingItemAnchor.transform.transform;
				battleMatchingItemPrefab.transform.localPosition = Vector3.zero;
				GameUtility.ChangeLayersRecursively(battleMatchingItemPrefab, gameObject.layer);
				battleMatchingItem = battleMatchingItemPrefab.GetComponent<UserInfoPanelController>();
			}
			return battleMatchingItem;
		}
	}

	private Action whenYes;
	private Action whenTicketSelect;

	public void Setup(
		BattleUserModel model,
		string title,
		string yesLabel,
		string noLabel,
		Action _whenYes,
		Action _whenTicketSelect,
		bool needResetBetStone)
	{
		this.whenYes = _whenYes;
		this.whenTicketSelect = _whenTicketSelect;

		this.BattleMatchingItem.Setup(model);
		this.SetTitle(title);
		this.SetExplain();
		this.SetYesLabel(yesLabel);
		this.SetNoLabel(noLabel);

		// BP獲得量チェックのためにいま有効なベット枚数テーブルを取得しておく.
		int[] betCountTable = GameManager.Instance.IsBpFever ? GameUtility.BpFeverBetCounts : GameUtility.BetCounts;

		// 獲得BP○倍ベット選択状態から、通常BP獲得ベット選択状態に遷移したときのみ補正する.
		// 獲得BP1倍の状態のまま、獲得BP○倍に遷移したときやその逆は補正する必要がない（・獲得BP1倍からは通常BPなので獲得BP4倍は上がってはいけない
		//                                                                            ・獲得BP4倍からは獲得BP1倍しかないので通常BPは下がってはいけない　ので）.
		int correctBet = MenuManager.Instance.IsBpFeverLast == GameManager.Instance.IsBpFever ?
			MenuManager.Instance.VsTicketBet : betCountTable[betCountTable.Length - 1];

		// ClampBetCount limits the bet using the player's ticket count, the fever state and
		// needResetBetStone. The result is stored back in MenuManager, so SetExplain and later
		// dialogs read the same value.
		MenuManager.Instance.VsTicketBet =
			GameUtility.ClampBetCount(
				correctBet,
				UserManager.Instance.User.VsTicket,
				GameManager.Instance.IsBpFever,
				needResetBetStone
			);

		// Recording the fever state here is what lets the next Setup detect a change.
		MenuManager.Instance.IsBpFeverLast = GameManager.Instance.IsBpFever;

		// The label shows POW followed by the bet.
		betCountLabel.text = StringUtility.POW + MenuManager.Instance.VsTicketBet;
		betCountLabel.Commit();

		// もしストーンベットを使うならストーンベット選択アイコンのフラグON.
		useStoneIconObj.SetActive(MenuManager.Instance.VsTicketBet == GameUtility.BetStoneTicketNum);
	}

	// UIフレームワークからUI処理 "絶対呼ばれるメソッド" 受信側 [可変引数じゃない]
	public override void ReceivedMessage(int index)
	{
		// Index 1 runs whenYes and index 2 runs whenTicketSelect, each from HidEvent. Every index,
		// including any other, is still passed on to the base class.
		if (index == 1)
		{
			this.HidEvent += (dialog) =>
			{
				this.whenYes();
			};
			base.ReceivedMessage(index);
		}
		else if (index == 2)
		{
			this.HidEvent += (dialog) =>
			{
				this.whenTicketSelect();
			};
			base.ReceivedMessage(index);
		}
		else
		{
			base.ReceivedMessage(index);
		}
	}

	protected override void Start()
	{
		base.Start();
		this.textLabel.Setup();

		this.InitAutoButton();
	}

	protected override void Update()
	{
		base.Update();
		this.SetExplain();
		this.UpdateUseStoneIconAnimation();
	}

	/// <summary>
	/// Caches the components behind the serialized objects. Setup writes to several of them, so it
	/// relies on Awake having run first.
	/// </summary>
	private void Awake()
	{
		titleText = titleTextObj.GetComponent<UIShadowTextController>();
		explainText = explainTextObj.GetComponent<tk2dTextMesh>();
		bpText = bpTextObj.GetComponent<tk2dTextMesh>();
		betCountLabel = betCountLabelObj.GetComponent<tk2dTextMesh>();
		yesLabel = yesLabelObj.GetComponent<tk2dTextMesh>();
		noLabel = noLabelObj.GetComponent<tk2dTextMesh>();
		yesButton = yesButtonObj.GetComponent<tk2dUIButton>();
	}

	private void SetTitle(string title)
	{
		this.titleText.Text = title;
	}

	/// <summary>
	/// Called from Setup and from every Update, so the gain figures, fever countdown and yes button
	/// state follow changes to the shared bet and the fever timer while the dialog is open.
	/// </summary>
	private void SetExplain()
	{
		var isUseStone = MenuManager.Instance.VsTicketBet == GameUtility.BetStoneTicketNum;

		var bet = MenuManager.Instance.VsTicketBet;
		// Gains are the opponent panel's Bp and Gp times the bet; e.g. Bp 100 at bet 3 shows 300.
		var resultBp = BattleMatchingItem.Bp * bet;
		var resultGp = BattleMatchingItem.Gp * bet;
		explainText.text = string.Format(StringUtility.RANKING_BATTLE_START_EXPLAIN,
										 UnityUtility.NumString(resultBp),
										 UnityUtility.NumString(resultGp),
										 isUseStone ? StringUtility.RANKING_BATTLE_STONE_BET_RULES : string.Empty
		);
		explainText.Commit();

		// BP獲得フィーバー時のテロップ
		if (GameManager.Instance.IsBpFever == true)
		{
			var timeSpan = GameManager.Instance.GetBpFeverTimeLeft();
			var sb = new System.Text.StringBuilder();
			sb.Append(StringUtility.RANKING_BATTLE_START_EXPLAIN_FEVER_TMPL);
			// Minutes are shown only when at least one is left, so 45 seconds reads as seconds
			// alone. TimeSpan.Minutes is only the minutes component, so hours are not shown.
			if (0 < timeSpan.Minutes)
			{
				sb.Append(timeSpan.Minutes);
				sb.Append(StringUtility.TIME_MINUTE);
			}
			sb.Append(timeSpan.Seconds);
			sb.Append(StringUtility.TIME_SEC);

			bpText.text = sb.ToString();

			bpFevetTitleObj.SetActive(true);
		}
		else
		{
			bpText.text = string.Empty;
			bpFevetTitleObj.SetActive(false);
		}

		bpText.Commit();

		// A bet of zero disables the yes button.
		yesButton.Disable = bet == 0;
	}

	private void SetYesLabel(string label)
	{
		this.yesLabel.text = label;
		this.yesLabel.Commit();
	}

	private void SetNoLabel(string label)
	{
		this.noLabel.text = label;
		this.noLabel.Commit();
	}

	private void UpdateUseStoneIconAnimation()
	{
		if (useStoneIconObj.activeSelf)
		{
			// ストーンを使用するベット時のアニメーション.
			useStoneIconAnimationTime = (useStoneIconAnimationTime + Time.deltaTime) % useStoneIconAnimationInterval;
			var lerp = Mathf.Lerp(useStoneIconSmallScale,
								  useStoneIconLargeScale,
								  Mathf.Abs(Mathf.Sin(useStoneIconAnimationTime / useStoneIconAnimationInterval * Mathf.PI))
		);
			var newScale = new Vector3(lerp, lerp, 1);
			useStoneIconObj.transform.localScale = newScale;
		}
	}

	/// <summary>
	/// The auto button is created and set up only when a prefab is assigned; otherwise
	/// autoToggleButton stays null and setup is skipped.
	/// </summary>
	private void InitAutoButton()
	{
		this.CreateAutoButton();
		if (autoToggleButton != null)
		{
			autoToggleButton.Setup();
		}
	}

	private void CreateAutoButton()
	{
		if (autoToggleButtonPrefab != null)
		{
			// The copy is placed under autoAnchor with zero position and unit scale, then moved to
			// this dialog's layer.
			var buttonObject = Instantiate(autoToggleButtonPrefab);
			buttonObject.transform.parent = this.autoAnchor.transform;
			buttonObject.transform.localPosition = Vector3.zero;
			buttonObject.transform.localScale = Vector3.one;
			GameUtility.ChangeLayersRecursively(buttonObject, gameObject.layer);
			this.autoToggleButton = buttonObject.GetComponent<AutoToggleButtonController>();
		}
	}
}
