/*
 * Animates a flag sprite as it appears and disappears, with each Update call advancing whichever
 * animation is running. An animated Show drops the flag from posY to rest while fading it in and
 * stretching its height from 1.4 to 1.0. It then squashes the height to 0.8 and brings it back to
 * 1.0. An animated Hide reverses the drop, fade and stretch, then deactivates the object and runs
 * a one-shot callback. Show and Hide each cancel the other, and the two animations share
 * animationTimer and state.
 */
using UnityEngine;
using System;

public class FlagController : MonoBehaviour
{
	public GameObject flagObj;

	private tk2dSprite flag;

	private bool isShowAnimation;
	private bool isHideAnimation;
	private float animationTimer;
	/// <summary>
	/// Index of the current show phase in showAnimTime (0, 1 or 2); the hide animation has one
	/// phase and only resets it.
	/// </summary>
	private int state;

	private Action whenEnd;


	private readonly float posY = 40.0f;
	private readonly float maxHeight = 1.4f;
	private readonly float minHeight = 0.8f;

	/// <summary>
	/// Durations in seconds of the three show phases: drop and fade-in, squash, then recover.
	/// </summary>
	private float[] showAnimTime = {0.2f, 0.1f, 0.1f};
	private float hideAnimTime = 0.1f;



	private void Awake()
	{
		flag = flagObj.GetComponent<tk2dSprite>();
	}
	
	// Use this for initialization
	private void Start()
	{
	}
	
	// Update is called once per frame
	private void Update()
	{
		float deltaTime = Time.deltaTime;
		
		ShowAnimation(deltaTime);
		HideAnimation(deltaTime);
	}

	private void ShowAnimation(float deltaTime)
	{
		if (isShowAnimation == false) {
			return;
		}
		
		animationTimer += deltaTime;

		// Sine easing over the phase: halfway through the 0.2 s drop, f = sin(45°) ≈ 0.707, so the
		// flag is already about 71% of the way down.
		float max = showAnimTime[state];
		
		if (animationTimer < max) {
			float f = Mathf.Sin(90.0f * animationTimer / max * Mathf.Deg2Rad);
			
			if (state == 0) {
				float y = Mathf.Lerp(posY, 0.0f, f);
				float h = Mathf.Lerp(maxHeight, 1.0f, f);
				
				flag.color = new Color(f, f, f, f);
				flag.scale = new Vector3(1.0f, h, 1.0f);
				flagObj.transform.localPosition = new Vector3(0.0f, y, 0.0f);
			} else if (state == 1) {
				float h = Mathf.Lerp(1.0f, minHeight, f);
				
				flag.color = Color.white;
				flag.scale = new Vector3(1.0f, h, 1.0f);
			} else {
				float h = Mathf.Lerp(minHeight, 1.0f, f);
				
				flag.scale = new Vector3(1.0f, h, 1.0f);
			}
		} else {
			// The frame that reaches the phase length applies no new values; it only moves on to
			// the next phase with a fresh timer.
			state++;
			animationTimer = 0.0f;
			
			if (state == 3) {
				state = 0;
				isShowAnimation = false;
			}
		}
	}

	private void HideAnimation(float deltaTime)
	{
		if (isHideAnimation == false) {
			return;
		}
		
		animationTimer += deltaTime;
		
		float max = hideAnimTime;
		
		if (animationTimer < max) {
			float f = Mathf.Sin(90.0f * animationTimer / max * Mathf.Deg2Rad);
			float alpha = Mathf.Lerp(1.0f, 0.0f, f);
			float y = Mathf.Lerp(0.0f, posY, f);
			float h = Mathf.Lerp(1.0f, maxHeight, f);
			
			flag.scale = new Vector3(1.0f, h, 1.0f);
			flag.color = new Color(alpha, alpha, alpha, alpha);
			flagObj.transform.localPosition = new Vector3(0.0f, y, 0.0f);
		} else {
			animationTimer = 0.0f;
			isHideAnimation = false;
			
			// The object is deactivated before the callback runs, so the callback sees the flag
			// already hidden.
			gameObject.SetActive(false);

			if (whenEnd != null) {
				whenEnd();
				whenEnd = null;
			}
		}
	}

	public void Show(bool animated)
	{
		// Show is ignored while a show animation is running; otherwise it cancels any hide and
		// drops that hide's pending callback.
		if (isShowAnimation) {
			return;
		}

		isHideAnimation = false;
		whenEnd = null;

		if (gameObject.activeSelf == false) {
			gameObject.SetActive(true);
		}

		if (animated) {
			flagObj.transform.localPosition = new Vector3(0.0f, posY, 0.0f);
			flag.color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
			flag.scale = new Vector3(1.0f, maxHeight, 1.0f);

			state = 0;
			animationTimer = 0.0f;
			isShowAnimation = true;
		} else {
			flagObj.transform.localPosition = Vector3.zero;
			flag.color = Color.white;
			flag.scale = Vector3.one;
		}
	}

	public void Hide(Action _whenEnd, bool animated)
	{
		if (isHideAnimation) {
			return;
		}

		isShowAnimation = false;
		if (animated) {
			whenEnd = _whenEnd;
			state = 0;
			animationTimer = 0.0f;
			isHideAnimation = true;
		} else {
			// In this non-animated path _whenEnd is not stored or invoked.
			gameObject.SetActive(false);
		}
	}
}
