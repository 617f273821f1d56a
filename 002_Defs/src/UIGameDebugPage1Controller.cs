/*
 * Debug page that switches per-side game parts in the shared DebugManager singleton and can force
 * a game or area clear. Damage and stun handlers look up a GamePart in a fixed local table by
 * index and pass it to SetupPlayer or SetupEnemy: index 2 enables OneDmg, -2 disables it, and 0
 * disables the None entry. Slider handlers pass a part, the slider's IsOn state and its value
 * truncated to int to SetGamePart for one side. Every enable runs Load, which copies DebugManager
 * and GamePlayManager state into the sliders, toggles and texts while isLoading is set, so events
 * raised by that copying do not write back. gameMain is looked up in Start and used only by the
 * clear handlers.
 */
using UnityEngine;

/// <summary>
/// ゲームデバッグ画面のコントローラクラス
/// </summary>
public class UIGameDebugPage1Controller : UIGameDebugPageController
{
	// ゲームメイン
	GameMainController gameMain;

	// プレイヤーパーツ
	[SerializeField] UnityEngine.UI.Toggle[] playerPartToggles = null;
	/// <summary>
	/// The toggle at position i shows whether GamePart (i + 1) is active for the enemy side, so
	/// position 0 reads part 1. Load fills these in the same way as playerPartToggles and skips
	/// null entries.
	/// </summary>
	[SerializeField] UnityEngine.UI.Toggle[] enemyPartToggles = null;
	/// <summary>
	/// Load sets this from the stored player PlusAtk value. Edits reach DebugManager through
	/// OnPlayerPlusAtk, which receives the slider as a UISliderController and does not go through
	/// this field.
	/// </summary>
	[SerializeField] UnityEngine.UI.Slider playerPlusAtkSlider = null;
	[SerializeField] UnityEngine.UI.Slider playerCriticalSlider = null;
	[SerializeField] UnityEngine.UI.Slider playerDodgeSlider = null;
	[SerializeField] UnityEngine.UI.Slider playerHeartSlider = null;
	/// <summary>
	/// The enemy sliders mirror the player ones above, but they read through GetGameEnemyPartValue
	/// and their handlers write with UnitStand.Enemy.
	/// </summary>
	[SerializeField] UnityEngine.UI.Slider enemyPlusAtkSlider = null;
	[SerializeField] UnityEngine.UI.Slider enemyCriticalSlider = null;
	[SerializeField] UnityEngine.UI.Slider enemyDodgeSlider = null;
	[SerializeField] UnityEngine.UI.Slider enemyHeartSlider = null;

	// ターン数表示テキスト
	[SerializeField] UnityEngine.UI.Text txtClearTurn = null;

	// 残りターン数表示テキスト
	[SerializeField] UnityEngine.UI.Text txtZanTurn = null;

	// HADES覚醒弱点ターンスキップ確率表示テキスト
	[SerializeField] UnityEngine.UI.Text txtAwkWeakTurnSkipRate = null;

	// イリス戦ダメージ表示テキスト
	[SerializeField] UnityEngine.UI.Text txtGvmDamage = null;

	// 読み込み中フラグ
	bool isLoading;

	/// <summary>
	/// 有効化アニメオンイベント
	/// </summary>
	void OnEnable()
	{
		// Runs on every activation, not only the first, so reopening the page shows values changed
		// elsewhere in the meantime. Load never touches gameMain, which is still unset on the
		// first enable because Start runs after OnEnable.
		this.Load();
	}

	/// <summary>
	/// 開始時処理
	/// </summary>
	void Start()
	{
		// 基本処理
		base.Start();

		// ゲームメイン取得
		this.gameMain = FindObjectOfType<GameMainController>();
	}

	/// <summary>
	/// 更新処理
	/// </summary>
	void Update()
	{
	}

	/// <summary>
	/// プレイヤーダメージボタンハンドラ
	/// </summary>
	public void OnPlayerDmg(int index)
	{
		// デバッグ項目
		DebugManager.GamePart[] parts = {
			DebugManager.GamePart.None,
			DebugManager.GamePart.GuardDmg, DebugManager.GamePart.OneDmg, DebugManager.GamePart.FatalDmg,
		};

		// 対象ボタンの設定
		this.SetupPlayer(parts, index);
	}

	/// <summary>
	/// 敵ダメージボタンハンドラ
	/// </summary>
	public void OnEnemyDmg(int index)
	{
		// デバッグ項目
		DebugManager.GamePart[] parts = {
			DebugManager.GamePart.None,
			DebugManager.GamePart.GuardDmg, DebugManager.GamePart.OneDmg, DebugManager.GamePart.FatalDmg,
		};

		// 対象ボタンの設定
		this.SetupEnemy(parts, index);
	}

	/// <summary>
	/// プレイヤー気絶ボタンハンドラ
	/// </summary>
	public void OnPlayerStun(int index)
	{
		// デバッグ項目
		DebugManager.GamePart[] parts = {
			DebugManager.GamePart.None,
			DebugManager.GamePart.GuardStun, DebugManager.GamePart.OneStun, DebugManager.GamePart.FatalStun,
		};

		// 対象ボタンの設定
		this.SetupPlayer(parts, index);
	}

	/// <summary>
	/// 敵気絶ボタンハンドラ
	/// </summary>
	public void OnEnemyStun(int index)
	{
		// デバッグ項目
		DebugManager.GamePart[] parts = {
			DebugManager.GamePart.None,
			DebugManager.GamePart.GuardStun, DebugManager.GamePart.OneStun, DebugManager.GamePart.FatalStun,
		};

		// 対象ボタンの設定
		this.SetupEnemy(parts, index);
	}

	/// <summary>
	/// ゲームクリアボタンハンドラ
	/// </summary>
	public void OnGameClear()
	{
		// ゲームメインが存在
		if(this.gameMain != null)
		{
			// クリア処理
			this.gameMain.ForceClear();
            // Runs only when a GameMainController was found. Without one the page just closes,
            // with no forced clear and no assault reset.
            GamePlayManager.Instance.ResetAssault();
        }

		// 画面を閉じる
		this.Close();
	}

	/// <summary>
	/// エリアクリアボタンハンドラ
	/// </summary>
	public void OnAreaClear()
	{
		// ゲームメインが存在
		if(this.gameMain != null)
		{
			// クリア処理
			this.gameMain.ForceAreaClear();
		}

		// 画面を閉じる
		this.Close();
	}

	/// <summary>
	/// プレイヤー追撃スライダーハンドラ
	/// </summary>
	public void OnPlayerPlusAtk(UISliderController slider)
	{
		// 読み込み中は操作しない
		if(this.isLoading) return;

		// 設定変更
		DebugManager.Instance.SetGamePart(DebugManager.GamePart.PlusAtk, slider.IsOn, (int)slider.Value, GameUtility.UnitStand.Player);
	}
	/// <summary>
	/// 敵追撃スライダーハンドラ
	/// </summary>
	public void OnEnemyPlusAtk(UISliderController slider)
	{
		// 読み込み中は操作しない
		if(this.isLoading) return;

		// 設定変更
		DebugManager.Instance.SetGamePart(DebugManager.GamePart.PlusAtk, slider.IsOn, (int)slider.Value, GameUtility.UnitStand.Enemy);
	}

	/// <summary>
	/// プレイヤークリティカルスライダーハンドラ
	/// </summary>
	public void OnPlayerCritical(UISliderController slider)
	{
		// 読み込み中は操作しない
		if(this.isLoading) return;

		// 設定変更
		DebugManager.Instance.SetGamePart(DebugManager.GamePart.Critical, slider.IsOn, (int)slider.Value, GameUtility.UnitStand.Player);
	}
	/// <summary>
	/// 敵クリティカルスライダーハンドラ
	/// </summary>
	public void OnEnemyCritical(UISliderController slider)
	{
		// 読み込み中は操作しない
		if(this.isLoading) return;

		// 設定変更
		DebugManager.Instance.SetGamePart(DebugManager.GamePart.Critical, slider.IsOn, (int)slider.Value, GameUtility.UnitStand.Enemy);
	}

	/// <summary>
	/// プレイヤー回避スライダーハンドラ
	/// </summary>
	public void OnPlayerDodge(UISliderController slider)
	{
		// 読み込み中は操作しない
		if(this.isLoading) return;

		// 設定変更
		DebugManager.Instance.SetGamePart(DebugManager.GamePart.Dodge, slider.IsOn, (int)slider.Value, GameUtility.UnitStand.Player);
	}
	/// <summary>
	/// 敵回避スライダーハンドラ
	/// </summary>
	public void OnEnemyDodge(UISliderController slider)
	{
		// 読み込み中は操作しない
		if(this.isLoading) return;

		// 設定変更
		DebugManager.Instance.SetGamePart(DebugManager.GamePart.Dodge, slider.IsOn, (int)slider.Value, GameUtility.UnitStand.Enemy);
	}

	/// <summary>
	/// プレイヤー獲得ハートスライダーハンドラ
	/// </summary>
	public void OnPlayerHeart(UISliderController slider)
	{
		// 読み込み中は操作しない
		if(this.isLoading) return;

		// 設定変更
		DebugManager.Instance.SetGamePart(DebugManager.GamePart.HeartGet, slider.IsOn, (int)slider.Value, GameUtility.UnitStand.Player);
	}
	/// <summary>
	/// 敵獲得ハートスライダーハンドラ
	/// </summary>
	public void OnEnemyHeart(UISliderController slider)
	{
		// 読み込み中は操作しない
		if(this.isLoading) return;

		// 設定変更
		DebugManager.Instance.SetGamePart(DebugManager.GamePart.HeartGet, slider.IsOn, (int)slider.Value, GameUtility.UnitStand.Enemy);
	}

	/// <summary>
	/// プレイヤーボタンの設定
	/// </summary>
	private void SetupPlayer(DebugManager.GamePart[] parts, int index)
	{
		// 読み込み中は操作しない
		if(this.isLoading) return;

		// インデックスが負数は無効化
		if(index > 0) DebugManager.Instance.OnPlayerActive(parts[index]);
		else DebugManager.Instance.OffPlayerActive(parts[index * -1]);
	}

	/// <summary>
	/// 敵ボタンの設定
	/// </summary>
	private void SetupEnemy(DebugManager.GamePart[] parts, int index)
	{
		// 読み込み中は操作しない
		if(this.isLoading) return;

		// インデックスが負数は無効化
		if(index > 0) DebugManager.Instance.OnEnemyActive(parts[index]);
		else DebugManager.Instance.OffEnemyActive(parts[index * -1]);
	}

	/// <summary>
	/// 読み込み
	/// </summary>
	private void Load()
	{
		// 読み込み中フラグON
		this.isLoading = true;

		// プレイヤー
		this.playerPlusAtkSlider.value = DebugManager.Instance.GetGamePlayerPartValue(DebugManager.GamePart.PlusAtk);
		this.playerCriticalSlider.value = DebugManager.Instance.GetGamePlayerPartValue(DebugManager.GamePart.Critical);
		this.playerDodgeSlider.value = DebugManager.Instance.GetGamePlayerPartValue(DebugManager.GamePart.Dodge);

		this.playerHeartSlider.value = DebugManager.Instance.GetGamePlayerPartValue(DebugManager.GamePart.HeartGet);
		// 敵
		this.enemyPlusAtkSlider.value = DebugManager.Instance.GetGameEnemyPartValue(DebugManager.GamePart.PlusAtk);
		// Enemy values come from GetGameEnemyPartValue for the same four parts as the player block
		// above.
		this.enemyCriticalSlider.value = DebugManager.Instance.GetGameEnemyPartValue(DebugManager.GamePart.Critical);
		this.enemyDodgeSlider.value = DebugManager.Instance.GetGameEnemyPartValue(DebugManager.GamePart.Dodge);

		this.enemyHeartSlider.value = DebugManager.Instance.GetGameEnemyPartValue(DebugManager.GamePart.HeartGet);

		// プレイヤースキル用トグルループ
		for(int i = 0; i < this.playerPartToggles.Length; i++)
		{
			// トグル
			UnityEngine.UI.Toggle toggle = this.playerPartToggles[i];
			// Null slots are skipped, and later toggles keep their i + 1 mapping. For example,
			// with slot 1 empty, slot 2 still reads part 3.
			if(toggle != null)
			{
				// 機能が有効か
				bool state = DebugManager.Instance.IsActive((DebugManager.GamePart)(i + 1), GameUtility.UnitStand.Player);
				// Setting isOn raises the toggle's change event when the state differs. Any
				// handler on this page reached that way returns early because isLoading is set, so
				// loading cannot flip DebugManager state.
				toggle.isOn = state;
			}
		}
		// 敵スキル用トグルループ
		for(int i = 0; i < this.enemyPartToggles.Length; i++)
		{
			// トグル
			UnityEngine.UI.Toggle toggle = this.enemyPartToggles[i];
			if(toggle != null)
			{
				// 機能が有効か
				bool state = DebugManager.Instance.IsActive((DebugManager.GamePart)(i + 1), GameUtility.UnitStand.Enemy);
				// Same null-skip and i + 1 rule as the player loop, with the enemy side passed to
				// IsActive.
				toggle.isOn = state;
			}
		}

		// 現在ターン数
		if(this.txtClearTurn != null)
		{
			// MkString is given TurnCounts and a ", " separator, so the whole list appears on one
			// line after the label.
			this.txtClearTurn.text = "ClearTurn: " + UnityUtility.MkString(GamePlayManager.Instance.TurnCounts, ", ");
		}
		// 残りターン数
		if(this.txtZanTurn != null)
		{
			// TurnDisplayCounts is formatted the same way. Each text is written only when its
			// field is assigned.
			this.txtZanTurn.text = "最終ターン表示: " + UnityUtility.MkString(GamePlayManager.Instance.TurnDisplayCounts, ", ");
		}
		// HADES覚醒弱点ターンスキップ確率
		if(this.txtAwkWeakTurnSkipRate != null)
		{
			// Shows both sides on one line, with the player's rate after "P:" and the enemy's
			// after "E:", each turned into text by string concatenation.
			this.txtAwkWeakTurnSkipRate.text = "覚醒弱点ターンスキップ確率: P:" + AwakenWeakPoint.GetTurnSkipRate(GameUtility.UnitStand.Player) + " E:" + AwakenWeakPoint.GetTurnSkipRate(GameUtility.UnitStand.Enemy);
		}
		// イリス戦ダメージ
		if(this.txtGvmDamage != null)
		{
			// {0:n0} adds group separators and drops decimals. For example, 1234567 shows as
			// 1,234,567 under a culture that groups with commas.
			this.txtGvmDamage.text = string.Format("GvmDamage: {0:n0}", GamePlayManager.Instance.GvmDamage);
		}

		// 読み込み中フラグOFF
		this.isLoading = false;
	}
}
