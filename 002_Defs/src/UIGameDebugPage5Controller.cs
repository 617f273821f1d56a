using UnityEngine;

/// <summary>
/// ゲームデバッグ画面Ver2のコントローラクラス
/// </summary>
public class UIGameDebugPage5Controller : UIGameDebugPageController
{
	// 読み込み中フラグ
	bool isLoading;

	/// <summary>
	/// 有効化アニメオンイベント
	/// </summary>
	void OnEnable()
	{
		// Load only sets and clears the flag, so enabling this page restores no controls.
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
		// Touch is fully locked and the time scale set again every frame while this page is
		// active, so changes made elsewhere are overwritten each frame.
		UITouchController.FullLock = true;

		// ゲーム速度を反映
		UnityEngine.Time.timeScale = DebugManager.Instance.GameTimeScale;
	}

	/// <summary>
	/// 読み込み
	/// </summary>
	private void Load()
	{
		this.isLoading = true;

		this.isLoading = false;
	}
}
