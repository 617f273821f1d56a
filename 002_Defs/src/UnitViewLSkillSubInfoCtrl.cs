/*
 * Shows the HP percentage text above every living unit on both sides and fades it out over time.
 * SetUp supplies the game main object that every text call needs. Until SetUp runs, Show and the
 * hiding calls change only the flow state. Show switches the texts on at full alpha. Update then
 * advances a small state machine each frame: in SHOW_WAIT it counts _fCount down, and in FADE_OUT
 * it lowers one shared alpha until the texts are hidden.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnitViewLSkillSubInfoCtrl : MonoBehaviour
{
	/// <summary>
	/// Display states read by Update; HIDE and SHOW do no per-frame work.
	/// </summary>
	private enum eFLOW
	{
		HIDE,
		SHOW,
		SHOW_WAIT,
		FADE_OUT
	}

	/// <summary>
	/// SHOW_TIME is the seconds counted down in SHOW_WAIT, and FADE_OUT_TIME is the seconds a full
	/// fade from alpha 1 to 0 takes.
	/// </summary>
	static float SHOW_TIME		= 1.0f;
	static float FADE_OUT_TIME	= 0.5f;

	/// <summary>
	/// Alpha applied to every HP text during FADE_OUT; _fCount holds the remaining wait time while
	/// in SHOW_WAIT.
	/// </summary>
	private float _fAlpha		= 1.0f;
	private float _fCount		= 0.0f;

	private IGameMain _gameMain;

	private eFLOW			_eFlow;


	//=====================================================================================
	//									メソッド
	//=====================================================================================
	void Awake()
	{

	}

	void Start()
	{
		
	}
	
	public void Destroy()
	{

	}
	
	//=====================================================================================
	//									セットアップ処理
	//=====================================================================================
	public void SetUp( IGameMain iGameMain)
	{
		_gameMain = iGameMain;
	}
	
	//=====================================================================================
	//									処理
	//=====================================================================================
	public void Show()
	{
		_SetFlow(eFLOW.SHOW);

		// HPバー上のパーセンテージテキストを表示する
		_ShowUnitHpPercentText(true);

		// HPバー上のパーセンテージテキストのアルファ値を設定する
		_SetUnitHpPercentTextAlpha(1.0f);
	}
	
	/// <summary>
	/// Loads the wait counter with SHOW_TIME, then switches the texts off at once through _Hide,
	/// which leaves the flow in HIDE.
	/// </summary>
	public void StartHideWait()
	{
		_fCount = SHOW_TIME;
		_Hide();
	}
	
	//=====================================================================================
	//									非表示処理
	//=====================================================================================
	private void _Hide()
	{
		_SetFlow(eFLOW.HIDE);

		// HPバー上のパーセンテージテキストを非表示する
		_ShowUnitHpPercentText(false);
	}
	
	void Update()
	{
		float fFrameTime = Time.deltaTime;
		
		switch (_GetFlow())
		{
			case eFLOW.HIDE:
				break;
			case eFLOW.SHOW:
		
				break;
			case eFLOW.SHOW_WAIT:
			
				// Counts down by frame time; once the counter drops below zero, the fade starts
				// again from full alpha.
				_fCount-= fFrameTime;
				if (_fCount < 0.0f)
				{
					// フェードアウト処理
					_fAlpha = 1.0f;
					_SetFlow(eFLOW.FADE_OUT);
				}
		
				break;
			case eFLOW.FADE_OUT:

				// Equals frameTime / FADE_OUT_TIME, so alpha falls linearly from 1 to 0 in half a
				// second. At 60 fps each frame removes about 0.033, so the fade ends after roughly
				// 30 frames. A zero frame time makes the inner quotient infinite and the step
				// zero.
				float fMoveDelta = (1.0f / (FADE_OUT_TIME / fFrameTime));
				_fAlpha-= fMoveDelta;
				if (_fAlpha < 0.0f)
				{
					// Clamped before the final alpha write below, so the texts end fully
					// transparent as well as hidden.
					_fAlpha = 0.0f;
					_Hide();
				}

				// HPテキストのアルファ更新
				_SetUnitHpPercentTextAlpha(_fAlpha);
				
				break;
		}
	}

	/// <summary>
	/// HPバー上のパーセンテージテキスト表示
	/// </summary>
	private void _ShowUnitHpPercentText(bool show)
	{
		// Before SetUp, this call does nothing.
		if (_gameMain == null) {
			return;
		}

		// ユニットビューの取得
		List<UnitController> player_side_views = _gameMain.UnitRoot.GetPlayerUnits(withoutEmpty: false, withoutBad: false);
		List<UnitController> enemy_side_views = _gameMain.UnitRoot.GetEnemyUnits(withoutEmpty: false, withoutBad: false);

		foreach (var unit in player_side_views)
		{
			// 死んでいた場合は何もしない
			if(unit.Dead || unit.Grave){
				continue;
			}

			// ユニットビューの取得
			HpTextController text_controller = unit.GetHpTextController ();
			// 表示する
			text_controller.Show (show);
		}
		
		foreach (var unit in enemy_side_views)
		{
			// 死んでいた場合は何もしない
			if(unit.Dead || unit.Grave){
				continue;
			}

			// ユニットビューの取得
			HpTextController text_controller = unit.GetHpTextController ();
			// 表示する
			text_controller.Show (show);
		}
	}

	/// <summary>
	/// HPバー上のパーセンテージテキスト表示
	/// </summary>
	private void _SetUnitHpPercentTextAlpha(float alpha)
	{
		// Before SetUp, this call does nothing.
		if (_gameMain == null) {
			return;
		}
		
		// ユニットビューの取得
		List<UnitController> player_side_views = _gameMain.UnitRoot.GetPlayerUnits(withoutEmpty: false, withoutBad: false);
		List<UnitController> enemy_side_views = _gameMain.UnitRoot.GetEnemyUnits(withoutEmpty: false, withoutBad: false);
		
		foreach (var unit in player_side_views)
		{
			// 死んでいた場合は何もしない
			if(unit.Dead || unit.Grave){
				continue;
			}

			// ユニットビューの取得
			HpTextController text_controller = unit.GetHpTextController ();
			// アルファの設定する
			text_controller.SetAlpha (alpha);
		}
		
		foreach (var unit in enemy_side_views)
		{
			// 死んでいた場合は何もしない
			if(unit.Dead || unit.Grave){
				continue;
			}

			// ユニットビューの取得
			HpTextController text_controller = unit.GetHpTextController ();
			// アルファの設定する
			text_controller.SetAlpha (alpha);
		}
	}

	//=====================================================================================
	//									パラメータ
	//=====================================================================================
	private void _SetFlow(eFLOW flow)
	{
		_eFlow = flow;
	}
	
	//=====================================================================================
	//									ゲッター
	//=====================================================================================
	private eFLOW _GetFlow()
	{
		return _eFlow;
	}
}
