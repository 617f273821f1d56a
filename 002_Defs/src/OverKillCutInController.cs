/*
 * Plays a cut-in behind a mask. Play opens the mask by growing its height from 0 to its authored
 * height over 0.2 s. Invoke timers then start both text animations as the mask finishes opening,
 * fire onEvent 0.2 s later and close the mask after the text animation time plus another 0.2 s.
 * The finish callback runs once the mask is closed. Both callbacks are cleared after they run, so
 * each fires at most once per Play.
 */
using UnityEngine;

public class OverKillCutInController : MonoBehaviour
{
	private static readonly float maskAnimTime = 0.2f;

	public GameObject maskObj;
	tk2dSlicedSprite mask;

	public GameObject text01Obj;
	ComboBonusCutInTextController text01;

	public GameObject text02Obj;
	ComboBonusCutInTextController text02;

	Vector2 sMaskDim = Vector2.zero;
	Vector2 maskDim = Vector2.zero;

	float animationTimer;
	bool isShowMaskAnimation;
	bool isHideMaskAnimation;
	System.Action finish;
	System.Action onEvent;


	void Awake()
	{
		mask = maskObj.GetComponent<tk2dSlicedSprite>();
		text01 = text01Obj.GetComponent<ComboBonusCutInTextController>();
		text02 = text02Obj.GetComponent<ComboBonusCutInTextController>();
	}

	void Start()
	{
		text01.Setup(StringUtility.OVER_KILL_BONUS_FORMAT, StringUtility.OVER_KILL_BONUS_SHADOW_FORMAT, true);
		// The buff value is formatted into both the text and its shadow so the two match.
		text02.Setup(string.Format(StringUtility.OVER_KILL_BONUS_BUFF_FORMAT, GameUtility.OVER_KILL_BUFF), string.Format(StringUtility.OVER_KILL_BONUS_BUFF_SHADOW_FORMAT, GameUtility.OVER_KILL_BUFF), false);

		// Setup Mask
		maskDim = mask.dimensions;
		// Start keeps the authored size as the open size and collapses the height to 0 as the
		// closed size.
		sMaskDim = new Vector2(maskDim.x, 0f);
		mask.dimensions = sMaskDim;
	}

	void Update()
	{
		float deltaTime = Time.deltaTime;
		ShowMaskAnimation(deltaTime);
		HideMaskAnimation(deltaTime);
	}

	void ShowMaskAnimation(float deltaTime)
	{
		if (!isShowMaskAnimation)
		{
			return;
		}

		animationTimer += deltaTime;
		if (animationTimer < maskAnimTime)
		{
			Vector2 dim = Vector2.Lerp(sMaskDim, maskDim, animationTimer / maskAnimTime);
			mask.dimensions = dim;
		}
		else
		{
			mask.dimensions = maskDim;
			// The timer is shared with the hide phase; HideMaskAnim also resets it before closing.
			animationTimer =  0f;
			isShowMaskAnimation =  false;
		}
	}

	void HideMaskAnimation(float deltaTime)
	{
		if (!isHideMaskAnimation)
		{
			return;
		}
		
		animationTimer += deltaTime;
		if (animationTimer < maskAnimTime)
		{
			Vector2 dim = Vector2.Lerp(maskDim, sMaskDim, animationTimer / maskAnimTime);
			mask.dimensions = dim;
		}
		else
		{
			mask.dimensions = sMaskDim;
			animationTimer =  0f;
			isHideMaskAnimation = false;

			if (finish != null)
			{
				finish();
				finish = null;
			}
		}
	}

	public void Play(System.Action _onEvent, System.Action finishCallback)
	{
		finish = finishCallback;
		onEvent = _onEvent;
		animationTimer = 0f;
		isShowMaskAnimation = true;

		// Closing starts at 0.2 + animTime + 0.2 s after Play; with an animTime of 1.0 that is 1.4
		// s.
		float time = ComboBonusCutInTextController.animTime + 0.2f;

		Invoke("StartText01Anim", maskAnimTime);
		Invoke("StartText02Anim", maskAnimTime);
		Invoke("OnEvent", maskAnimTime + 0.2f);
		Invoke("HideMaskAnim", maskAnimTime + time);
	}

	void StartText01Anim()
	{
		text01.Show();
	}

	void StartText02Anim()
	{
		text02.Show();
	}

	void OnEvent()
	{
		if (onEvent != null)
		{
			onEvent();
			onEvent = null;
		}
	}

	void HideMaskAnim()
	{
		animationTimer =  0f;
		isHideMaskAnimation =  true;
	}
}
