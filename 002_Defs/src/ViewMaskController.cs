/*
 * Animates a reverse sliced sprite mask by growing or shrinking its border. Show and Hide store a
 * duration, a per-frame update function and a completion callback, enable the renderer, and
 * restart the AnimationProcess coroutine. That coroutine feeds normalized time from 0 to 1 to the
 * update function and then calls the callback. Hide wraps the caller's callback so the renderer is
 * disabled first. Every start path stops the running coroutine by name first, so only one
 * animation runs at a time. The Immediately variants and Cancel stop it without invoking any
 * callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;
using Ext;

[RequireComponent(typeof(tk2dReverseSlicedSprite))]
public class ViewMaskController : MonoBehaviour, UIAnimation
{
	private static readonly float ShowDuration = 0.3f;
	private static readonly float HideDuration = 0.5f;

	private tk2dReverseSlicedSprite maskSprite;
	private Renderer maskSpriteRenderer;
	private Action onCompleted;
	private float duration;
	private Action<float> onUpdate;

	// 展開
	public void ShowAnimation(float normalizedTime)
	{
		// Normalized time 0 gives border 0, and 1 gives half the width. For a 400-wide sprite the
		// corners end at 200.
		float r = Mathf.Sin(normalizedTime * Mathf.PI / 2);

		int corner = (int)Mathf.Lerp(0, maskSprite.dimensions.x / 2, r);

		maskSprite.SetBorderSize(corner, corner, corner, corner);
	}

	// 縮小
	public void HideAnimation(float normalizedTime)
	{
		// The cosine runs the border from half the width down to 0.
		float r = Mathf.Cos(normalizedTime * Mathf.PI / 2);

		int corner = (int)Mathf.Lerp(0, maskSprite.dimensions.x / 2, r);

		maskSprite.SetBorderSize(corner, corner, corner, corner);
	}

	public void SetSize(Vector2 size)
	{
		// The mask becomes a square four times the larger side, so a 300×200 size becomes
		// 1200×1200.
		int maxSize = (int)(Mathf.Max(size.y, size.x) * 4);
		maskSprite.dimensions = new Vector2(maxSize, maxSize);
	}

	/// 展開
	public void Show(float duration_, Action onCompleted_)
	{
		// The string form is used on both stop and start, so the name must match the coroutine
		// method exactly.
		StopCoroutine("AnimationProcess");

		duration = duration_;
		onCompleted = onCompleted_;
		onUpdate = new Action<float>(ShowAnimation);

		// 表示
		maskSpriteRenderer.enabled = true;

		StartCoroutine("AnimationProcess");
	}

	public void Show(Vector2 size, float duration_, Action onCompleted_)
	{
		SetSize(size);
		Show(duration_, onCompleted_);
	}

	public void Show(Action onCompleted_)
	{
		Show(ShowDuration, onCompleted_);
	}

	public void ShowImmediately()
	{
		StopCoroutine("AnimationProcess");

		// 表示
		maskSpriteRenderer.enabled = true;

		ShowAnimation(1.0f);
	}

	/// 縮小
	public void Hide(float duration_, Action onCompleted_)
	{
		StopCoroutine("AnimationProcess");

		duration = duration_;
		onCompleted = () =>
		{
			// 非表示
			maskSpriteRenderer.enabled = false;

			ActionUtility.SafeInvoke(onCompleted_);
		};
		onUpdate = new Action<float>(HideAnimation);

		// 表示
		maskSpriteRenderer.enabled = true;

		StartCoroutine("AnimationProcess");
	}

	public void Hide(Vector2 size, float duration_, Action onCompleted_)
	{
		SetSize(size);
		Hide(duration_, onCompleted_);
	}

	public void Hide(Action onCompleted_)
	{
		Hide(HideDuration, onCompleted_);
	}

	public void HideImmediately()
	{
		StopCoroutine("AnimationProcess");

		// 非表示
		maskSpriteRenderer.enabled = false;
	}

	/// <summary>
	/// Hides the mask like HideImmediately. A pending completion callback is dropped.
	/// </summary>
	public void Cancel()
	{
		StopCoroutine("AnimationProcess");

		// 非表示
		maskSpriteRenderer.enabled = false;
	}

	void Awake()
	{
		maskSprite = GetComponent<tk2dReverseSlicedSprite>();
		maskSpriteRenderer = maskSprite.GetComponent<Renderer>();

		// 非表示
		maskSpriteRenderer.enabled = false;
	}

	private IEnumerator AnimationProcess()
	{
		float time = 0;

		// A duration of zero or less skips the loop, so the final frame and the callback run in
		// the same frame.
		while (time < duration)
		{
			// 展開
			onUpdate(time / duration);

			yield return null; // so now lets wait a frame

			time += Time.deltaTime;
		}

		// time/duration rarely lands on exactly 1, so the end state is applied explicitly.
		onUpdate(1.0f);

		ActionUtility.SafeInvoke(onCompleted);
	}
}
