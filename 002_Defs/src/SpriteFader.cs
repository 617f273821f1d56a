/*
 * Fades a tk2d sprite's alpha over FadeTime seconds while keeping its RGB. OnShow or OnHide sets
 * start and target alpha, resets the timer and stores a callback. Each Update then lerps alpha by
 * elapsed time over FadeTime and, once progress reaches 1, clears isPlaying and invokes the
 * callback once. Requests made while a fade plays are dropped.
 */
using System;
using UnityEngine;

public class SpriteFader : MonoBehaviour
{
	public string NameId
	{
		get
		{
			return this.nameId;
		}
	}

	public bool IsPlaying
	{
		get
		{
			return this.isPlaying;
		}
	}

	private void Update()
	{
		if (this.sprite != null && this.isPlaying)
		{
			this.animTimer += Time.deltaTime;
			float progress = Mathf.Clamp01(this.animTimer / this.FadeTime);
			this.currentAlpha = Mathf.Lerp(this.startAlpha, this.targetAlpha, progress);
			this.sprite.color = new Color(this.sprite.color.r, this.sprite.color.g, this.sprite.color.b, this.currentAlpha);
			this.isPlaying = (progress < 1f);
			if (!this.isPlaying && this.playFinishCallback != null)
			{
				this.playFinishCallback();
			}
		}
	}

	public void OnShow(Action callback, bool animated)
	{
		if (this.sprite == null || this.isPlaying)
		{
			return;
		}
		UnityUtility.Active(this.sprite.gameObject);
		this.isPlaying = true;
		// A non-animated show starts and ends at 1, so it still waits a full FadeTime before the
		// callback fires.
		this.startAlpha = (float)((!animated) ? 1 : 0);
		this.targetAlpha = 1f;
		this.animTimer = 0f;
		if (this.sprite != null)
		{
			this.sprite.color = new Color(this.sprite.color.r, this.sprite.color.g, this.sprite.color.b, 0f);
		}
		this.playFinishCallback = callback;
	}

	public void OnHide(Action callback, bool animated)
	{
		if (this.sprite == null || this.isPlaying)
		{
			return;
		}
		this.isPlaying = true;
		// An animated hide starts from the alpha the last Update wrote, which is 0 if no fade has
		// run yet.
		this.startAlpha = ((!animated) ? 0f : this.currentAlpha);
		this.targetAlpha = 0f;
		this.animTimer = 0f;
		if (this.sprite != null && !animated)
		{
			this.sprite.color = new Color(this.sprite.color.r, this.sprite.color.g, this.sprite.color.b, 0f);
		}
		this.playFinishCallback = callback;
	}

	[SerializeField]
	private tk2dBaseSprite sprite;

	[SerializeField]
	private float FadeTime = 0.2f;

	[SerializeField]
	private string nameId = string.Empty;

	private float startAlpha;

	private float currentAlpha;

	private float targetAlpha;

	private float animTimer;

	private bool isPlaying;

	private Action playFinishCallback;
}
