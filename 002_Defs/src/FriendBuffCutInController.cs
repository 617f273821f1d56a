/*
 * Runs the friend-buff cut-in. A mask opens, the friend's name slides in on two text objects, then
 * a single buff text object shows each of the friend's buffs in turn, and finally the mask closes
 * and a finish callback runs. Play reads the name and buff list from game and master data and
 * schedules every step up front, using Invoke and one coroutine per buff. The first buff shown
 * also fires the event callback, and each buff plays the sound. Update drives the mask opening and
 * closing from one shared timer.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// フレンドバフカットインを生成・管理
/// </summary>
public class FriendBuffCutInController : MonoBehaviour
{
	public GameObject maskObj;		// マスク
	public GameObject userText01Obj;	// ユーザー名
	public GameObject userText02Obj;	// ユーザー名(影)
	public GameObject buffTextObj;	// バフ名

	public AudioClip eventSe;		// エフェクトと同時に鳴らす場合はここ

	private tk2dSlicedSprite mask;
	private FriendBuffCutInTextController userText01;
	private FriendBuffCutInTextController userText02;
	private FriendBuffCutInTextController buffText;
	
	private float animationTimer;		// mask用

	private bool isShowMaskAnimation;		// mask用
	private bool isHideMaskAnimation;		// mask用
	private Action finish;
	private Action onEvent;

	private Vector2 sMaskDim		= Vector2.zero;
	private Vector2 maskDim			= Vector2.zero;
	private readonly float maskAnimTime		= 0.2f;


	void Awake() {
		mask		= maskObj.GetComponent<tk2dSlicedSprite>();
		userText01	= userText01Obj.GetComponent<FriendBuffCutInTextController>();
		userText02	= userText02Obj.GetComponent<FriendBuffCutInTextController>();
		buffText	= buffTextObj.GetComponent<FriendBuffCutInTextController>();
	}
	

	// Use this for initialization
	void Start ()
	{
		// The authored mask size becomes the open size. The closed size has zero height.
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
				finish();
				finish = null;
			}
		}
	}

	public void Play(Action _onEvent, Action finishCallback) {
		finish		= finishCallback;
		onEvent		= _onEvent;

		BattleGvmModel bgm = GamePlayManager.Instance.GvmModel;

		// Both name objects get the same string as their main and shadow text.
		userText01.Setup(bgm.bChgeName, bgm.bChgeName);
		userText02.Setup(bgm.bChgeName, bgm.bChgeName);
		UnitMasterModel um = MasterManager.Instance.GetUnit(bgm.bChgeMid);
		// The buff list is chosen by the friend unit's mtype.
		List<FriendBuffModel> buffs = MasterManager.Instance.GetFriendBuff(um.mtype);

		animationTimer	= 0f;

		// マスクのアニメーションを入れる
		isShowMaskAnimation = true;

		// Each text run is 1.2 s, so each buff slot is 1.4 s long.
		float animTime = FriendBuffCutInTextController.animTime + maskAnimTime;

		// 1つ目の文字列アニメーション
		Invoke("StartUserText01Anim", maskAnimTime);

		// 2つ目の文字列アニメーション
		Invoke("StartUserText02Anim", maskAnimTime + 0.05f);

		// イベント（ブレイクスキルの場合は攻撃）

		// バフの数に合わせて調整する

		int slot = 1;

		// With a null or empty list, slot stays 1 and the mask starts closing at 1.65 s, just
		// after the name run ends at 1.45 s.
		if (buffs != null)
		{
			for (int i = 0; i < buffs.Count; i++)
			{
				// Buff i starts at 1.4 × (i + 1) + 0.25 s, giving 1.65 s, 3.05 s and so on. That
				// is 0.2 s after the previous run ends, so buffText is free to be reused.
				StartCoroutine(StartBuffTextAnim(buffs[i], animTime * slot + (maskAnimTime + 0.05f)));
				slot++;
			}
		}

		// マスクのアニメーションを開始する
		Invoke("HideMaskAnim", animTime * slot + (maskAnimTime + 0.05f));
	}


	private void StartUserText01Anim()
	{
		userText01.Show();
	}

	private void StartUserText02Anim()
	{
		userText02.Show();
	}

	private System.Collections.IEnumerator StartBuffTextAnim(FriendBuffModel buff, float delayTime)
	{
		yield return new WaitForSeconds(delayTime);

		buffText.Setup(buff.ToMainString(), buff.ToShadowString());
		buffText.Show();

		// Cleared after the first buff, so the event runs once per Play even when there are
		// several buffs.
		if (onEvent != null)
		{
			onEvent();
			onEvent = null;
		}

		// The sound plays for every buff, not only the first.
		SoundManager.Instance.PlayOneShot(eventSe);
	}
	

	private void HideMaskAnim()
	{
		animationTimer = 0f;
		isHideMaskAnimation = true;
	}

}
