/*
 * Runs a combo-bonus cut-in on a fixed timeline. A mask bar opens, two text lines slide through it
 * from opposite sides, an event callback fires, then the mask closes and a finish callback runs.
 * Start fills both texts from the current combo count and buff and collapses the mask, remembering
 * its full size. Play schedules every step with Invoke, and Update drives whichever mask flag is
 * set. Both mask animations share one timer.
 */
using UnityEngine;
using System;

/// <summary>
/// コンボボーナスカットインを生成・管理
/// </summary>
public class ComboBonusCutInController : MonoBehaviour
{

	public GameObject maskObj;			// マスク

	public GameObject text01Obj;		// 左から来る文字。
	public GameObject text02Obj;		// 右から来る文字。

	private tk2dSlicedSprite mask;
	private ComboBonusCutInTextController text01;
	private ComboBonusCutInTextController text02;
	
	private float animationTimer;		// mask用

	private bool isShowMaskAnimation;	// mask用
	private bool isHideMaskAnimation;	// mask用
	private Action finish;
	private Action onEvent;

	private Vector2 sMaskDim		= Vector2.zero;
	private Vector2 maskDim			= Vector2.zero;
	private readonly float maskAnimTime		= 0.2f;
	

	void Awake() {
		mask		= maskObj.GetComponent<tk2dSlicedSprite>();
		text01		= text01Obj.GetComponent<ComboBonusCutInTextController>();
		text02		= text02Obj.GetComponent<ComboBonusCutInTextController>();
	}
	

	// Use this for initialization
	void Start ()
	{
		text01.Setup(
			string.Format(StringUtility.COMBO_BONUS_FORMAT, UnityUtility.NumString(GamePlayManager.Instance.ComboCount + 1)),
			string.Format(StringUtility.COMBO_BONUS_SHADOW_FORMAT, UnityUtility.NumString(GamePlayManager.Instance.ComboCount + 1)),
			true);
		text02.Setup(
			string.Format(StringUtility.COMBO_BONUS_BUFF_FORMAT, GamePlayManager.Instance.ComboBuff),
			string.Format(StringUtility.COMBO_BONUS_BUFF_SHADOW_FORMAT, GamePlayManager.Instance.ComboBuff),
			false);

		// The mask's authored size becomes the open size. The closed size keeps the width with
		// zero height.
		maskDim		= mask.dimensions;
		sMaskDim	= new Vector2(maskDim.x, 0f);
		mask.dimensions = sMaskDim;

	}
	
	// Update is called once per frame
	void Update ()
	{
		float dt = Time.deltaTime;
		ShowMaskAnimation(dt);
		HideMaskAnimation(dt);
	}




	private void ShowMaskAnimation(float deltaTime)
	{
		if (!isShowMaskAnimation) return;

		animationTimer += deltaTime;

		if (animationTimer < maskAnimTime)
		{
			Vector2 dim = Vector2.Lerp(sMaskDim, maskDim, animationTimer / maskAnimTime);
			mask.dimensions = dim;
		}
		else
		{
			mask.dimensions = maskDim;
			animationTimer = 0f;
			isShowMaskAnimation = false;
		}
	}


	private void HideMaskAnimation(float deltaTime)
	{
		if (!isHideMaskAnimation) return;

		animationTimer += deltaTime;

		if (animationTimer < maskAnimTime)
		{
			Vector2 dim = Vector2.Lerp(maskDim, sMaskDim, animationTimer / maskAnimTime);
			mask.dimensions = dim;
		}
		else
		{
			mask.dimensions = sMaskDim;
			animationTimer = 0f;
			isHideMaskAnimation = false;
			
			if (finish != null)
			{
				// Runs once the mask is fully closed, at the end of the cut-in.
				finish();
				finish = null;
			}
		}
	}

	public void Play(Action _onEvent, Action finishCallback) {
		finish		= finishCallback;
		onEvent		= _onEvent;

		// Reset because the open and close animations share this timer.
		animationTimer	= 0f;

		// マスクのアニメーションを入れる
		isShowMaskAnimation = true;

		// A text run is 1.2 s (0.2 + 0.2 + 0.8), so this is 1.4 s. The mask starts closing at 0.2
		// + 1.4 = 1.6 s, after both texts finish at 1.4 s, and finish runs about 1.8 s after Play.
		float animTime = ComboBonusCutInTextController.animTime + maskAnimTime;

		// 1つ目の文字列アニメーション
		Invoke("StartText01Anim", maskAnimTime);
		// 2つ目の文字列アニメーション
		Invoke("StartText02Anim", maskAnimTime);

		// イベント（ブレイクスキルの場合は攻撃）
		Invoke("OnEvent", maskAnimTime + 0.2f);

		// マスクのアニメーションを開始する
		Invoke("HideMaskAnim", maskAnimTime + animTime);
	}


	private void StartText01Anim()
	{
		text01.Show();
	}

	private void StartText02Anim()
	{
		text02.Show();
	}

	private void OnEvent()
	{
		if (onEvent != null)
		{
			onEvent();
			// Cleared after the call, so the event fires once per Play.
			onEvent = null;
		}
	}
	

	private void HideMaskAnim()
	{
		animationTimer = 0f;
		isHideMaskAnimation = true;
	}



}
