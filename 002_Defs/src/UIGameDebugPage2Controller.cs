/*
 * Debug page that switches display options and run modes in the shared DebugManager singleton and
 * adjusts skill turns for each side. OnDisp and OnMode map a button index through a fixed local
 * table to a GameDisp or GameMode and pass it to the matching Setup overload. There a positive
 * index enables that entry, while zero or a negative index disables the entry at its absolute
 * value. Skill sliders store a per-side GamePart.Skill value, and the Do buttons read that stored
 * value back and hand it to gameMain.DecSkillTurn. Every enable runs Load under isLoading, so
 * toggle and slider events raised while state is copied in are ignored.
 */
using System;
using UnityEngine;

/// <summary>
/// ゲームデバッグ画面のコントローラクラス
/// </summary>
public class UIGameDebugPage2Controller : UIGameDebugPageController
{
	// ゲームメイン
	GameMainController gameMain;

	// 表示
	[SerializeField] UnityEngine.UI.Toggle[] dispToggles = null;
	/// <summary>
	/// Toggle i shows GameMode (i + 1) by the enum's number, while OnMode picks modes by table
	/// position. The two orders line up only if the table follows the enum's numbering.
	/// </summary>
	[SerializeField] UnityEngine.UI.Toggle[] modeToggles = null;

	// スキル
	[SerializeField] UnityEngine.UI.Toggle playerSkillToggle = null;
	/// <summary>
	/// Load sets this from IsActive(Skill, Player); the enemy toggle below does the same for the
	/// enemy side.
	/// </summary>
	[SerializeField] UnityEngine.UI.Toggle enemySkillToggle = null;
	/// <summary>
	/// Shows the stored player Skill value. DoPlayerSkillDecTurn reads DebugManager rather than
	/// this slider, so a new value takes effect only after OnPlayerSkillDecTurn has stored it.
	/// </summary>
	[SerializeField] UnityEngine.UI.Slider playerSkillSlider = null;
	[SerializeField] UnityEngine.UI.Slider enemySkillSlider = null;

	// 読み込み中フラグ
	bool isLoading;

	/// <summary>
	/// 有効化アニメオンイベント
	/// </summary>
	void OnEnable()
	{
		// Refreshes the controls on every activation. Load uses only DebugManager, so it works
		// before Start has looked up gameMain.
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
	/// クラッシュボタンハンドラ
	/// </summary>
	public void CrashTest()
	{
    }

	/// <summary>
	/// 表示用ボタン
	/// </summary>
	public void OnDisp(int index)
	{
		// デバッグ表示
		DebugManager.GameDisp[] disps = {
			DebugManager.GameDisp.None,
			DebugManager.GameDisp.Atk, DebugManager.GameDisp.Stun, DebugManager.GameDisp.Critical, DebugManager.GameDisp.Dodge, DebugManager.GameDisp.Hp, DebugManager.GameDisp.DamagedHp, DebugManager.GameDisp.PlusAtk, DebugManager.GameDisp.Auto, DebugManager.GameDisp.Invisible, DebugManager.GameDisp.Log, DebugManager.GameDisp.NecroRebornTimes, DebugManager.GameDisp.NecroRebornTurn,
			DebugManager.GameDisp.DeadTurn, DebugManager.GameDisp.Def,
			DebugManager.GameDisp.AwkUpRate, DebugManager.GameDisp.AwkCcRate,
            DebugManager.GameDisp.HadesCount,
			DebugManager.GameDisp.Block, DebugManager.GameDisp.TP, DebugManager.GameDisp.Lava,DebugManager.GameDisp.Curse, DebugManager.GameDisp.Sleep, DebugManager.GameDisp.SkillPillarLv,DebugManager.GameDisp.None
		};

		// 対象ボタンの設定
		this.Setup(disps, index);
	}

	/// <summary>
	/// 動作モードボタン
	/// </summary>
	public void OnMode(int index)
	{
		// デバッグ表示
		DebugManager.GameMode[] modes = {
			DebugManager.GameMode.None,
			DebugManager.GameMode.PlayEnemy, DebugManager.GameMode.Replace, DebugManager.GameMode.StatusChange, DebugManager.GameMode.SetItem, DebugManager.GameMode.SetItemFromDB, DebugManager.GameMode.SetObj, DebugManager.GameMode.X2Speed,DebugManager.GameMode.Tap,DebugManager.GameMode.UnitAwaken
		};

		// 対象ボタンの設定
		this.Setup(modes, index);
	}

	/// <summary>
	/// ボタンの設定
	/// </summary>
	private void Setup(DebugManager.GameDisp[] disps, int index)
	{
		// 読み込み中は操作しない
		if(this.isLoading) return;

		// インデックスが負数は無効化
		if(index > 0)
        {
			// For example, index 3 enables GameDisp.Critical, the fourth table entry, and -3
			// disables it. Index 0 falls to the else branch and disables GameDisp.None.
			DebugManager.Instance.OnActive(disps[index]);
		}
		else DebugManager.Instance.OffActive(disps[index * -1]);
    }

	/// <summary>
	/// ボタンの設定
	/// </summary>
	private void Setup(DebugManager.GameMode[] modes, int index)
	{
		// 読み込み中は操作しない
		if(this.isLoading) return;

		// インデックスが負数は無効化
		if(index > 0) DebugManager.Instance.OnActive(modes[index]);
		else DebugManager.Instance.OffActive(modes[index * -1]);
	}

	/// <summary>
	/// プレイヤースキルターン減少スライダーハンドラ
	/// </summary>
	public void OnPlayerSkillDecTurn(UISliderController slider)
	{
		// 読み込み中は操作しない
		if(this.isLoading) return;

		// 設定変更
		DebugManager.Instance.SetGamePart(DebugManager.GamePart.Skill, slider.IsOn, (int)slider.Value, GameUtility.UnitStand.Player);
	}
	/// <summary>
	/// 敵スキルターン減少スライダーハンドラ
	/// </summary>
	public void OnEnemySkillDecTurn(UISliderController slider)
	{
		// 読み込み中は操作しない
		if(this.isLoading) return;

		// 設定変更
		DebugManager.Instance.SetGamePart(DebugManager.GamePart.Skill, slider.IsOn, (int)slider.Value, GameUtility.UnitStand.Enemy);
	}

	/// <summary>
	/// プレイヤースキル減少ボタンハンドラ
	/// </summary>
	public void DoPlayerSkillDecTurn()
	{
		// ゲームメインのスキルターン減少呼び出し
		this.gameMain.DecSkillTurn(DebugManager.Instance.GetGamePlayerPartValue(DebugManager.GamePart.Skill), GameUtility.UnitStand.Player);
	}
	/// <summary>
	/// 敵スキル減少ボタンハンドラ
	/// </summary>
	public void DoEnemySkillDecTurn()
	{
		// ゲームメインのスキルターン減少呼び出し
		this.gameMain.DecSkillTurn(DebugManager.Instance.GetGameEnemyPartValue(DebugManager.GamePart.Skill), GameUtility.UnitStand.Enemy);
	}

	/// <summary>
	/// 読み込み
	/// </summary>
	private void Load()
	{
		// 読み込み中フラグON
		this.isLoading = true;

		// プレイヤー
		this.playerSkillSlider.value = DebugManager.Instance.GetGamePlayerPartValue(DebugManager.GamePart.Skill);
		// The toggle and the slider for a side are both filled from the same GamePart.Skill entry,
		// so the stored value shows even when the part is off.
		this.playerSkillToggle.isOn = DebugManager.Instance.IsActive(DebugManager.GamePart.Skill, GameUtility.UnitStand.Player);
		// 敵
		this.enemySkillSlider.value = DebugManager.Instance.GetGameEnemyPartValue(DebugManager.GamePart.Skill);
		this.enemySkillToggle.isOn = DebugManager.Instance.IsActive(DebugManager.GamePart.Skill, GameUtility.UnitStand.Enemy);

		// 表示用トグルループ
		for(int i = 0; i < this.dispToggles.Length; i++)
		{
			// トグル
			UnityEngine.UI.Toggle toggle = this.dispToggles[i];

			// 機能が有効か
			bool state = DebugManager.Instance.IsActive((DebugManager.GameDisp)(i + 1));
			// Toggle i reflects GameDisp (i + 1) by enum number. Setting isOn raises the change
			// event when the state differs, and handlers that go through Setup return early while
			// isLoading is set.
			toggle.isOn = state;
		}
		// 動作モード用トグルループ
		for(int i = 0; i < this.modeToggles.Length; i++)
		{
			// トグル
			UnityEngine.UI.Toggle toggle = this.modeToggles[i];

			// 機能が有効か
			bool state = DebugManager.Instance.IsActive((DebugManager.GameMode)(i + 1));
			// These loops read toggle.isOn without a null check, so every slot in dispToggles and
			// modeToggles must be assigned.
			toggle.isOn = state;
		}

		// 読み込み中フラグOFF
		this.isLoading = false;
	}
}
