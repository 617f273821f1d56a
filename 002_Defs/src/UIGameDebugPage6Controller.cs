using UnityEngine;

/// <summary>
/// デバッグ画面Ver6のコントローラクラス
/// </summary>
public class UIGameDebugPage6Controller : UIGameDebugPageController
{
	// 読み込み中フラグ
	bool isLoading;

	/// <summary>
	/// This toggle is not read or written by Load.
	/// </summary>
	[SerializeField] UnityEngine.UI.Toggle debWinEveryTimeToggle;

	/// <summary>
	/// 有効化アニメオンイベント
	/// </summary>
	void OnEnable()
	{
		// Load runs on every enable but restores no control values.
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
	/// 読み込み
	/// </summary>
	private void Load()
	{
		// The flag is set and cleared right away, with nothing loaded in between.
		this.isLoading = true;

		this.isLoading = false;
	}

	/// <summary>
	/// イリスWIN回数
	/// </summary>
	public void OnDebWinEveryTime(UISliderController slider)
	{
		// 読み込み中は操作しない
		if(this.isLoading) return;
	}
}
