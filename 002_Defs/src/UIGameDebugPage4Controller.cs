/*
 * Debug page whose working paths, in the code here, are the yell gauge slider and the Hades count
 * readout. On each enable, Load copies the yell gauge's animation end point from GamePlayManager
 * into yellPointSlider, or 0 when no gauge exists. isLoading is set during that copy so
 * OnYellPoint ignores the change. OnYellPoint writes the slider's truncated value back to the
 * gauge. ReceiveHadesCountSliderChangeMessage copies each Hades count slider's integer value into
 * the text at the same index.
 */
using UnityEngine;

/// <summary>
/// ゲームデバッグ画面Ver2のコントローラクラス
/// </summary>
public class UIGameDebugPage4Controller : UIGameDebugPageController
{
	// 読み込み中フラグ
	bool isLoading;

	// 睡眠状態解除確率
	[SerializeField] UnityEngine.UI.Toggle sleepRemoveProbToggles;
	[SerializeField] UnityEngine.UI.Slider sleepRemoveProbSlider;

	// TPアップ能動発動確率
	[SerializeField] UnityEngine.UI.Toggle tpUpSoulProbToggles;
	[SerializeField] UnityEngine.UI.Slider tpUpSoulProbSlider;

	// BattlerBonus
	[SerializeField] UnityEngine.UI.Toggle showMpInfoToggle;
	/// <summary>
	/// This is the only control in this group that Load sets; edits reach the gauge through
	/// OnYellPoint.
	/// </summary>
	[SerializeField] UnityEngine.UI.Slider yellPointSlider;
	[SerializeField] UnityEngine.UI.Toggle yellPointShowToggles;
	[SerializeField] tk2dTextMesh yellPointText = null;
	[SerializeField] UnityEngine.UI.Toggle battlerBonusBattlerCountToggles;
	[SerializeField] UnityEngine.UI.Slider battlerBonusBattlerCountSlider;
	[SerializeField] UnityEngine.UI.Toggle battlerBonusAtkUpToggles;
	[SerializeField] UnityEngine.UI.Slider battlerBonusAtkUpSlider;
	[SerializeField] UnityEngine.UI.Toggle battlerBonusRecvDmgToggles;
	[SerializeField] UnityEngine.UI.Slider battlerBonusRecvDmgSlider;
	[SerializeField] UnityEngine.UI.Toggle battlerBonusSkillBoostProbToggles;
	[SerializeField] UnityEngine.UI.Slider battlerBonusSkillBoostProbSlider;

	// モンスターバトル
	[SerializeField] UnityEngine.UI.Toggle stopMemberAttackUntilTapToggle;
	[SerializeField] UnityEngine.UI.Toggle startMemberAttackEveryTurnToggle;
	[SerializeField] UnityEngine.UI.Toggle changeMemberBeforeMemberAttackToggle;
	[SerializeField] UnityEngine.UI.Toggle memberAttackDamageToggle;
	[SerializeField] UnityEngine.UI.InputField memberAttackDamageInput;

	// ハーデス召喚数ビジュアライズ
	[SerializeField] UnityEngine.UI.Text[] hadesCountTexts = new UnityEngine.UI.Text[5];
	/// <summary>
	/// Paired with hadesCountTexts by index; both arrays are sized 5 by default.
	/// </summary>
	[SerializeField] UnityEngine.UI.Slider[] hadesCountSliders = new UnityEngine.UI.Slider[5];


	/// <summary>
	/// 有効化アニメオンイベント
	/// </summary>
	void OnEnable()
	{
		// Runs on every activation, so the yell slider matches the gauge as it stands when the
		// page opens.
		this.Load();
	}

	/// <summary>
	/// 開始時処理
	/// </summary>
	void Start()
	{
		// 基本処理
		base.Start();
	}

	/// <summary>
	/// 更新処理
	/// </summary>
	void Update()
	{
	}

	/// <summary>
	/// ハデス召喚数スライダー変更メッセージ受信
	/// </summary>
	public void ReceiveHadesCountSliderChangeMessage()
	{
		// 読み込み中は操作しない
		if(this.isLoading) return;

		// The loop runs by slider count, so hadesCountTexts needs at least as many entries as
		// hadesCountSliders.
		for (int i = 0; i < this.hadesCountSliders.Length; i++)
		{
			// The cast drops the fraction toward zero, so 3.8 shows as 3.
			int index = (int)this.hadesCountSliders[i].value;
			this.hadesCountTexts[i].text = index.ToString();
		}
	}

	/// <summary>
	/// 読み込み
	/// </summary>
	private void Load()
	{
		// Set first so that OnYellPoint ignores the slider change made below.
		this.isLoading = true;

		// [BATTLER BONUS]
		if (GamePlayManager.Instance.YellGauge != null)
		{
			// Reads GetGaugeAnimEndPoint from the gauge and puts that value on the slider.
			this.yellPointSlider.value = GamePlayManager.Instance.YellGauge.GetGaugeAnimEndPoint();
		}
		else
		{
			// With no gauge the slider is set to 0, which the slider then clamps to its range.
			this.yellPointSlider.value = 0;
		}

		this.isLoading = false;
	}

	/// <summary>
	/// 睡眠状態解除確率
	/// </summary>
	public void OnSleepRemoveProb(UISliderController slider)
	{
		// 読み込み中は操作しない
		if(this.isLoading) return;
	}

	/// <summary>
	/// TPアップ能動発動確率
	/// </summary>
	public void OnTPUpSoulProb(UISliderController slider)
	{
		// 読み込み中は操作しない
		if(this.isLoading) return;
	}

	/// <summary>
	/// 加算対象モンスター数
	/// </summary>
	public void OnBattlerBonusBattlerCount(UISliderController slider)
	{
		// 読み込み中は操作しない
		if(this.isLoading) return;
	}

	/// <summary>
	/// 攻撃力上昇量
	/// </summary>
	public void OnBattlerBonusAtkUp(UISliderController slider)
	{
		// 読み込み中は操作しない
		if(this.isLoading) return;
	}

	/// <summary>
	/// 被ダメージ量
	/// </summary>
	public void OnBattlerBonusRecvDmg(UISliderController slider)
	{
		// 読み込み中は操作しない
		if(this.isLoading) return;
	}

	/// <summary>
	/// SKDブースト発動確率
	/// </summary>
	public void OnBattlerBonusSkillBoostProb(UISliderController slider)
	{
		// 読み込み中は操作しない
		if(this.isLoading) return;
	}

	/// <summary>
	/// YELLゲージ値変更スライダーハンドラ
	/// </summary>
	public void OnYellPoint(UISliderController slider)
	{
		// 読み込み中は操作しない
		if(this.isLoading) return;

		// With no gauge, moving the slider has no effect.
		if (GamePlayManager.Instance.YellGauge != null)
		{
			// The slider value is truncated to int before SetPoint, so 12.6 becomes 12.
			GamePlayManager.Instance.YellGauge.SetPoint((int)slider.Value, false);
		}
	}
	/// <summary>
	/// YELLゲージ数値表示切り替えトグルハンドラ
	/// </summary>
	public void OnYellPointShowToggles()
	{
	}

	/// <summary>
	/// 戦闘開始時に「モンスター」の行動を停止するかどうか
	/// </summary>
	public void OnStopMemberAttackUntilTapToggle()
	{
	}

	/// <summary>
	/// 毎ターン「モンスター」の攻撃を開始するかどうか
	/// </summary>
	public void OnStartMemberAttackEveryTurnToggle()
	{
	}

	/// <summary>
	/// モンスターの攻撃にダメージを与えるかどうか
	/// </summary>
	public void OnMemberAttackDamageToggle()
	{
	}

	/// <summary>
	/// 「モンスター」の攻撃前にメンバーを切り替えるかどうか
	/// </summary>
	public void OnChangeMemberBeforeMemberAttackToggle()
	{
	}

	/// <summary>
	/// モンスターの攻撃ダメージ値を上書きします
	/// </summary>
	public void OnMemberAttackDamageChange()
	{
	}

	/// <summary>
	/// MP情報表示切り替えトグルハンドラ
	/// </summary>
	public void OnShowMpInfoToggle()
	{
	}
}
