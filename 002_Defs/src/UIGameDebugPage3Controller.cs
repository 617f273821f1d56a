/*
 * Debug page for the awakening settings of the player and enemy sides, each kept as a GamePart in
 * the shared DebugManager singleton. Every paired array uses index 0 for the player and 1 for the
 * enemy, as Load and the point buttons show. Slider handlers store a part's IsOn state and
 * truncated value for one side, and the step buttons move the awaken point sliders by 1 or 10. The
 * Do buttons copy the stored point value into GamePlayManager.AwkPoint and its counter display.
 * Each enable runs Load under isLoading, so events raised while the controls are filled are
 * ignored by the handlers.
 */
using UnityEngine;

/// <summary>
/// HADES覚醒デバッグ画面Ver2のコントローラクラス
/// </summary>
public class UIGameDebugPage3Controller : UIGameDebugPageController
{
	// 読み込み中フラグ
	bool isLoading;

	// 覚醒ポイント
	[SerializeField] UnityEngine.UI.Slider[] pointSlider = new UnityEngine.UI.Slider[2];

	// 覚醒弱点ターンスキップ確率
	[SerializeField] UnityEngine.UI.Toggle[] turnSkipToggle = new UnityEngine.UI.Toggle[2];
	/// <summary>
	/// Index 0 is the player's turn skip slider and 1 the enemy's; the toggle array above pairs
	/// with it by the same index.
	/// </summary>
	[SerializeField] UnityEngine.UI.Slider[] turnSkipSlider = new UnityEngine.UI.Slider[2];
	// 覚醒弱点ターン増効果確率
	[SerializeField] UnityEngine.UI.Toggle[] buffTurnUpToggle = new UnityEngine.UI.Toggle[2];
	/// <summary>
	/// Filled in Load from the stored AwkBuffTurnUp values, in the same player/enemy index order.
	/// </summary>
	[SerializeField] UnityEngine.UI.Slider[] buffTurnUpSlider = new UnityEngine.UI.Slider[2];

	// 覚醒ユニットのクロス無効
	[SerializeField] UnityEngine.UI.Toggle[] antiCrossToggle = new UnityEngine.UI.Toggle[2];

	// 覚醒弱点気絶確率
	[SerializeField] UnityEngine.UI.Toggle[] stunProbToggle = new UnityEngine.UI.Toggle[2];
	/// <summary>
	/// Stun probability slider for each side, loaded from AwkStunProb. The anti-cross part above
	/// has a toggle only, though its handlers still pass a slider value to SetGamePart.
	/// </summary>
	[SerializeField] UnityEngine.UI.Slider[] stunProbSlider = new UnityEngine.UI.Slider[2];

	/// <summary>
	/// 有効化アニメオンイベント
	/// </summary>
	void OnEnable()
	{
		// Load runs on each activation, so the page always reopens with the values held in
		// DebugManager.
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
	/// プレイヤー覚醒ポイント設定スライダーハンドラ
	/// </summary>
	public void OnPlayerSetAwakenPoint(UISliderController slider)
	{
		// 読み込み中は操作しない
		if(this.isLoading) return;

		// 設定変更
		DebugManager.Instance.SetGamePart(DebugManager.GamePart.AwkPoint, slider.IsOn, (int)slider.Value, GameUtility.UnitStand.Player);
	}

	/// <summary>
	/// 敵覚醒ポイント設定スライダーハンドラ
	/// </summary>
	public void OnEnemySetAwakenPoint(UISliderController slider)
	{
		// 読み込み中は操作しない
		if(this.isLoading) return;

		// 設定変更
		DebugManager.Instance.SetGamePart(DebugManager.GamePart.AwkPoint, slider.IsOn, (int)slider.Value, GameUtility.UnitStand.Enemy);
	}

	/// <summary>
	/// プレイヤー覚醒ポイント設定ボタンハンドラ
	/// </summary>
	public void DoPlayerSetAwakenPoint()
	{
		// 覚醒ポイント設定
		GamePlayManager.Instance.AwkPoint[0] = DebugManager.Instance.GetGamePlayerPartValue(DebugManager.GamePart.AwkPoint);

		// ここから表示用
		GamePlayManager.Instance.playerAwakenPt.SetCount(GamePlayManager.Instance.AwkPoint[0], false);
	}

	/// <summary>
	/// Step buttons change only the slider. Slider clamps the new value to its own range, so 95 +
	/// 10 on a slider with maximum 100 gives 100.
	/// </summary>
	public void AddPlayerAwakenPoint1()
    {
		// DoPlayerSetAwakenPoint later reads the stored DebugManager value rather than this
		// slider, so a step counts only once that value has been stored.
		this.pointSlider[0].value++;
    }

	public void AddPlayerAwakenPoint10()
    {
		this.pointSlider[0].value += 10;
    }

	/// <summary>
	/// Lowers the value by one, and the slider's minimum stops it: 0 - 1 stays 0 when the minimum
	/// is 0.
	/// </summary>
	public void DecPlayerAwakenPoint1()
	{
		this.pointSlider[0].value -= 1;
	}

	public void DecPlayerAwakenPoint10()
	{
		this.pointSlider[0].value -= 10;
	}



	/// <summary>
	/// Enemy step buttons act on pointSlider[1], with the same step sizes and clamping as the
	/// player buttons above.
	/// </summary>
	public void AddEnemyAwakenPoint1()
	{
		this.pointSlider[1].value++;
	}

	public void AddEnemyAwakenPoint10()
	{
		this.pointSlider[1].value += 10;
	}

	public void DecEnemyAwakenPoint1()
	{
		this.pointSlider[1].value -= 1;
	}

	public void DecEnemyAwakenPoint10()
	{
		this.pointSlider[1].value -= 10;
	}

	/// <summary>
	/// 敵覚醒ポイント設定ボタンハンドラ
	/// </summary>
	public void DoEnemySetAwakenPoint()
	{
		// 覚醒ポイント設定
		GamePlayManager.Instance.AwkPoint[1] = DebugManager.Instance.GetGameEnemyPartValue(DebugManager.GamePart.AwkPoint);

		// ここから表示用
		GamePlayManager.Instance.enemyAwakenPt.SetCount(GamePlayManager.Instance.AwkPoint[1], false);
	}

	/// <summary>
	/// プレイヤー覚醒弱点ターンスキップ率スライダーハンドラ
	/// </summary>
	public void OnPlayerSetTurnSkipRate(UISliderController slider)
	{
		// 読み込み中は操作しない
		if(this.isLoading) return;

		// 設定変更
		DebugManager.Instance.SetGamePart(DebugManager.GamePart.AwkTurnSkip, slider.IsOn, (int)slider.Value, GameUtility.UnitStand.Player);
	}
	/// <summary>
	/// 敵覚醒弱点ターンスキップ率スライダーハンドラ
	/// </summary>
	public void OnEnemySetTurnSkipRate(UISliderController slider)
	{
		// 読み込み中は操作しない
		if(this.isLoading) return;

		// 設定変更
		DebugManager.Instance.SetGamePart(DebugManager.GamePart.AwkTurnSkip, slider.IsOn, (int)slider.Value, GameUtility.UnitStand.Enemy);
	}

	/// <summary>
	/// プレイヤー覚醒弱点ターン増効果確率スライダーハンドラ
	/// </summary>
	public void OnPlayerSetBuffTurnUpRate(UISliderController slider)
	{
		// 読み込み中は操作しない
		if(this.isLoading) return;

		// 設定変更
		DebugManager.Instance.SetGamePart(DebugManager.GamePart.AwkBuffTurnUp, slider.IsOn, (int)slider.Value, GameUtility.UnitStand.Player);
	}
	/// <summary>
	/// 敵覚醒弱点ターン増効果確率スライダーハンドラ
	/// </summary>
	public void OnEnemySetBuffTurnUpRate(UISliderController slider)
	{
		// 読み込み中は操作しない
		if(this.isLoading) return;

		// 設定変更
		DebugManager.Instance.SetGamePart(DebugManager.GamePart.AwkBuffTurnUp, slider.IsOn, (int)slider.Value, GameUtility.UnitStand.Enemy);
	}

	/// <summary>
	/// プレイヤー覚醒ユニットのクロスキャンセルスライダーハンドラ
	/// </summary>
	public void OnPlayerSetAntiCross(UISliderController slider)
	{
		// 読み込み中は操作しない
		if(this.isLoading) return;

		// 設定変更
		DebugManager.Instance.SetGamePart(DebugManager.GamePart.AwkAntiCross, slider.IsOn, (int)slider.Value, GameUtility.UnitStand.Player);
	}
	/// <summary>
	/// 敵覚醒ユニットのクロスキャンセルスライダーハンドラ
	/// </summary>
	public void OnEnemySetAntiCross(UISliderController slider)
	{
		// 読み込み中は操作しない
		if(this.isLoading) return;

		// 設定変更
		DebugManager.Instance.SetGamePart(DebugManager.GamePart.AwkAntiCross, slider.IsOn, (int)slider.Value, GameUtility.UnitStand.Enemy);
	}

	/// <summary>
	/// プレイヤー覚醒弱点気絶発動確率スライダーハンドラ
	/// </summary>
	public void OnPlayerSetStunProb(UISliderController slider)
	{
		// 読み込み中は操作しない
		if(this.isLoading) return;

		// 設定変更
		DebugManager.Instance.SetGamePart(DebugManager.GamePart.AwkStunProb, slider.IsOn, (int)slider.Value, GameUtility.UnitStand.Player);
	}
	/// <summary>
	/// 敵覚醒弱点気絶発動確率スライダーハンドラ
	/// </summary>
	public void OnEnemySetStunProb(UISliderController slider)
	{
		// 読み込み中は操作しない
		if(this.isLoading) return;

		// 設定変更
		DebugManager.Instance.SetGamePart(DebugManager.GamePart.AwkStunProb, slider.IsOn, (int)slider.Value, GameUtility.UnitStand.Enemy);
	}

	/// <summary>
	/// 読み込み
	/// </summary>
	private void Load()
	{
		// 読み込み中フラグON
		this.isLoading = true;

		// 覚醒ポイント設定
		this.pointSlider[0].value = DebugManager.Instance.GetGamePlayerPartValue(DebugManager.GamePart.AwkPoint);
		// The enemy point goes to index 1, matching the enemy step buttons and the AwkPoint[1]
		// written by DoEnemySetAwakenPoint.
		this.pointSlider[1].value = DebugManager.Instance.GetGameEnemyPartValue(DebugManager.GamePart.AwkPoint);

		// 覚醒弱点ターンスキップ率
		this.turnSkipToggle[0].isOn = DebugManager.Instance.IsActive(DebugManager.GamePart.AwkTurnSkip, GameUtility.UnitStand.Player);
		// The toggles reflect IsActive for each side. Setting isOn raises change events when the
		// state differs, and the handlers return early while isLoading is set.
		this.turnSkipToggle[1].isOn = DebugManager.Instance.IsActive(DebugManager.GamePart.AwkTurnSkip, GameUtility.UnitStand.Enemy);
		// Sliders take the stored value whether or not the part is active.
		this.turnSkipSlider[0].value = DebugManager.Instance.GetGamePlayerPartValue(DebugManager.GamePart.AwkTurnSkip);
		this.turnSkipSlider[1].value = DebugManager.Instance.GetGameEnemyPartValue(DebugManager.GamePart.AwkTurnSkip);
		// 覚醒弱点ターン増効果確率
		this.buffTurnUpToggle[0].isOn = DebugManager.Instance.IsActive(DebugManager.GamePart.AwkBuffTurnUp, GameUtility.UnitStand.Player);
		this.buffTurnUpToggle[1].isOn = DebugManager.Instance.IsActive(DebugManager.GamePart.AwkBuffTurnUp, GameUtility.UnitStand.Enemy);
		this.buffTurnUpSlider[0].value = DebugManager.Instance.GetGamePlayerPartValue(DebugManager.GamePart.AwkBuffTurnUp);
		this.buffTurnUpSlider[1].value = DebugManager.Instance.GetGameEnemyPartValue(DebugManager.GamePart.AwkBuffTurnUp);

		// 覚醒ユニットのクロス無効
		this.antiCrossToggle[0].isOn = DebugManager.Instance.IsActive(DebugManager.GamePart.AwkAntiCross, GameUtility.UnitStand.Player);
		// Only the toggles are loaded for AwkAntiCross; no stored value for it is shown on this
		// page.
		this.antiCrossToggle[1].isOn = DebugManager.Instance.IsActive(DebugManager.GamePart.AwkAntiCross, GameUtility.UnitStand.Enemy);

		// 覚醒弱点気絶確率
		this.stunProbToggle[0].isOn = DebugManager.Instance.IsActive(DebugManager.GamePart.AwkStunProb, GameUtility.UnitStand.Player);
		this.stunProbToggle[1].isOn = DebugManager.Instance.IsActive(DebugManager.GamePart.AwkStunProb, GameUtility.UnitStand.Enemy);
		this.stunProbSlider[0].value = DebugManager.Instance.GetGamePlayerPartValue(DebugManager.GamePart.AwkStunProb);
		// Load reads every array slot without a null check, so both entries of each array must be
		// assigned.
		this.stunProbSlider[1].value = DebugManager.Instance.GetGameEnemyPartValue(DebugManager.GamePart.AwkStunProb);

		// 読み込み中フラグOFF
		this.isLoading = false;
	}
}
