/*
 * Loops a connection indicator on one of three sprite sets (High, Low, Sleep). Each 1.5-second
 * cycle fades three sprites in one after another and then fades them all out. At the end of each
 * cycle, AfterAnimation picks the next mode from the sleep flag and connection rate that are set
 * from outside, or restarts the counter to repeat the same mode. The loop starts from the first
 * SetConnectionRate call made while no mode is active. Awake caches the renderers and hides them,
 * and SetMode hides the old set and shows the new one.
 */
using UnityEngine;

public class FieldMapAvatarCommController : MonoBehaviour
{
	#region SAMLL DATA

	/// <summary>
	/// Length of one cycle in seconds. The phase limits below are fractions of it, not seconds:
	/// HighShowTime 0.1 is 0.15 s.
	/// </summary>
	private const float AnimationTime = 1.5f;

	// HIGH
	private const float HighShowTime = 0.1f;
	/// <summary>
	/// High fades in over 0.0–0.1, 0.1–0.2 and 0.2–0.3, fades out over 0.3–0.6, and stays hidden
	/// for the rest of the cycle.
	/// </summary>
	private const float HighHideTime = 0.3f;

	// LOW
	private const float LowShowTime = 0.25f;

	// SLEEP
	private const float SleepShowTime = 0.25f;

	#endregion

	public enum CommMode
	{
		/// <summary>
		/// Only the state before any mode is chosen. AfterAnimation's default branch picks the
		/// first real mode.
		/// </summary>
		None = -1,
		High,
		Low,
		Sleep,
	}

	/// <summary>
	/// Each renderer array is filled in Awake, and index i belongs to sprite i. The Update methods
	/// read indices 0–2 directly, so each sprite array needs at least three entries.
	/// </summary>
	[SerializeField] tk2dSprite[] highSprites; Renderer[] highSpriteRenderers;
	[SerializeField] tk2dSprite lowBaseSprite; Renderer lowBaseSpriteRenderer;
	[SerializeField] tk2dSprite[] lowSprites; Renderer[] lowSpriteRenderers;
	[SerializeField] tk2dSprite[] sleepSprites; Renderer[] sleepSpriteRenderers;

	bool isSleep;
	MpConnectionRate connectionRate;

	CommMode mode = CommMode.None;
	/// <summary>
	/// counter holds the seconds elapsed in the current cycle. duration stays 0 until the first
	/// SetMode, which keeps Update idle.
	/// </summary>
	float counter;
	float duration;

	public void SetSleep(bool isSleep_)
	{
		this.isSleep = isSleep_;
	}

	public void SetConnectionRate(MpConnectionRate connectionRate_)
	{
		this.connectionRate = connectionRate_;
		// Starts the loop only when idle. While a cycle runs, the new rate is read when that cycle
		// ends.
		if (this.mode == CommMode.None) this.AfterAnimation();
	}

	void Awake()
	{
		// High
		highSpriteRenderers = new Renderer[highSprites.Length];
		for (var i = 0; i < highSpriteRenderers.Length; ++i)
		{
			this.highSpriteRenderers[i] = this.highSprites[i].GetComponent<Renderer>();
			this.highSpriteRenderers[i].enabled = false;
		}

		// Low
		lowBaseSpriteRenderer = this.lowBaseSprite.GetComponent<Renderer>();
		lowBaseSpriteRenderer.enabled = false;
		lowSpriteRenderers = new Renderer[lowSprites.Length];
		for (var i = 0; i < lowSpriteRenderers.Length; ++i)
		{
			this.lowSpriteRenderers[i] = this.lowSprites[i].GetComponent<Renderer>();
			this.lowSpriteRenderers[i].enabled = false;
		}

		// Sleep
		sleepSpriteRenderers = new Renderer[sleepSprites.Length];
		for (var i = 0; i < sleepSpriteRenderers.Length; ++i)
		{
			this.sleepSpriteRenderers[i] = this.sleepSprites[i].GetComponent<Renderer>();
			this.sleepSpriteRenderers[i].enabled = false;
		}
	}

	void Update()
	{
		if (this.duration <= 0f) return;

		counter += Time.deltaTime;

		// Clamped so the last frame of a cycle lands exactly on 1. For example, counter 1.52 / 1.5
		// becomes 1, which triggers AfterAnimation.
		var normalizedTime = Mathf.Min(counter / duration, 1f);
		UpdateInternal(normalizedTime);
		// 終了
		if (Mathf.Approximately(normalizedTime, 1f)) AfterAnimation();
	}

	/// <summary>
	/// 表示物とその表示開始.
	/// </summary>
	private void SetMode(CommMode mode_)
	{
		// Requesting the current mode does nothing. Repeating a mode is done by resetting the
		// counter in AfterAnimation instead.
		if (this.mode == mode_) return;

		// hack: とりあえず全部消す
		Renderer[] renderers = null;
		switch (this.mode)
		{
		case CommMode.High: renderers = highSpriteRenderers; break;
		// Low also owns a base sprite, which is switched off and on together with its set.
		case CommMode.Low: lowBaseSpriteRenderer.enabled = false; renderers = lowSpriteRenderers; break;
		case CommMode.Sleep: renderers = sleepSpriteRenderers; break;
		}
		if (renderers != null)
		{
			for (var i = 0; i < renderers.Length; ++i) renderers[i].enabled = false;
		}

		this.mode = mode_;
		this.counter = 0f;
		this.duration = AnimationTime;

		switch (this.mode)
		{
		case CommMode.High: renderers = highSpriteRenderers; break;
		case CommMode.Low: lowBaseSpriteRenderer.enabled = true; renderers = lowSpriteRenderers; break;
		case CommMode.Sleep: renderers = sleepSpriteRenderers; break;
		}
		if (renderers != null)
		{
			for (var i = 0; i < renderers.Length; ++i) renderers[i].enabled = true;
		}
		// Applies frame 0 at once, so newly enabled sprites do not show their old alpha for a
		// frame.
		UpdateInternal(0f);
	}

	private void UpdateInternal(float normalizedTime)
	{
		switch (this.mode)
		{
		case CommMode.High: this.UpdateHigh(normalizedTime); break;
		case CommMode.Low: this.UpdateLow(normalizedTime); break;
		case CommMode.Sleep: this.UpdateSleep(normalizedTime); break;
		}
	}

	private void UpdateHigh(float normalizedTime)
	{
		// 最初のフリップ
		if (normalizedTime < HighShowTime)
		{
			var alpha = normalizedTime / HighShowTime;
			highSprites[0].color = highSprites[0].color.SetA(alpha);
			highSprites[1].color = highSprites[1].color.SetA(0f);
			highSprites[2].color = highSprites[2].color.SetA(0f);
		}

		// 2回目のフリップ
		else if (normalizedTime < HighShowTime * 2f)
		{
			// For example, at 0.15 the second sprite has alpha (0.15 - 0.1) / 0.1 = 0.5.
			var alpha = (normalizedTime - HighShowTime) / HighShowTime;
			highSprites[0].color = highSprites[0].color.SetA(1f);
			highSprites[1].color = highSprites[1].color.SetA(alpha);
			highSprites[2].color = highSprites[2].color.SetA(0f);
		}

		// 3回目のフリップ
		else if (normalizedTime < HighHideTime)
		{
			var alpha = (normalizedTime - HighShowTime * 2f) / HighShowTime;
			highSprites[0].color = highSprites[0].color.SetA(1f);
			highSprites[1].color = highSprites[1].color.SetA(1f);
			highSprites[2].color = highSprites[2].color.SetA(alpha);
		}

		// 消え方
		else if (normalizedTime < 0.6f)
		{
			// For example, at 0.45 alpha is 1 - (0.45 - 0.3) / 0.3 = 0.5, and it reaches 0 at 0.6.
			var alpha = (normalizedTime - HighHideTime) / HighHideTime;
			alpha = 1f - alpha;
			for (var i = 0; i < highSprites.Length; ++i)
			{
				highSprites[i].color = highSprites[i].color.SetA(alpha);
			}
		}

		else
		{
			// From 0.6 to 1.0 (0.6 s) the High sprites stay transparent before the next cycle.
			for (var i = 0; i < highSprites.Length; ++i) highSprites[i].color = highSprites[i].color.SetA(0f);
		}
	}

	private void UpdateLow(float normalizedTime)
	{
		// 最初のフリップ
		if (normalizedTime < LowShowTime)
		{
			var alpha = normalizedTime / LowShowTime;
			lowSprites[0].color = lowSprites[0].color.SetA(alpha);
			lowSprites[1].color = lowSprites[1].color.SetA(0f);
			lowSprites[2].color = lowSprites[2].color.SetA(0f);
		}

		// 2回目のフリップ
		else if (normalizedTime < LowShowTime * 2f)
		{
			var alpha = (normalizedTime - LowShowTime) / LowShowTime;
			lowSprites[0].color = lowSprites[0].color.SetA(1f);
			lowSprites[1].color = lowSprites[1].color.SetA(alpha);
			lowSprites[2].color = lowSprites[2].color.SetA(0f);
		}

		// 3回目のフリップ
		else if (normalizedTime < LowShowTime * 3f)
		{
			var alpha = (normalizedTime - LowShowTime * 2f) / LowShowTime;
			lowSprites[0].color = lowSprites[0].color.SetA(1f);
			lowSprites[1].color = lowSprites[1].color.SetA(1f);
			lowSprites[2].color = lowSprites[2].color.SetA(alpha);
		}

		// 消え方
		else
		{
			// Low has no hidden gap: the fade runs from 0.75 to 1.0. For example, at 0.875 alpha
			// is 0.5.
			var alpha = (normalizedTime - (LowShowTime * 3f)) / LowShowTime;
			alpha = 1f - alpha;
			for (var i = 0; i < lowSprites.Length; ++i)
			{
				lowSprites[i].color = lowSprites[i].color.SetA(alpha);
			}
		}
	}

	private void UpdateSleep(float normalizedTime)
	{
		// 最初のフリップ
		if (normalizedTime < SleepShowTime)
		{
			var alpha = normalizedTime / SleepShowTime;
			sleepSprites[0].color = sleepSprites[0].color.SetA(alpha);
			sleepSprites[1].color = sleepSprites[1].color.SetA(0f);
			sleepSprites[2].color = sleepSprites[2].color.SetA(0f);
		}

		// 2回目のフリップ
		else if (normalizedTime < SleepShowTime * 2f)
		{
			var alpha = (normalizedTime - SleepShowTime) / SleepShowTime;
			sleepSprites[0].color = sleepSprites[0].color.SetA(1f);
			sleepSprites[1].color = sleepSprites[1].color.SetA(alpha);
			sleepSprites[2].color = sleepSprites[2].color.SetA(0f);
		}

		// 3回目のフリップ
		else if (normalizedTime < SleepShowTime * 3f)
		{
			var alpha = (normalizedTime - SleepShowTime * 2f) / SleepShowTime;
			sleepSprites[0].color = sleepSprites[0].color.SetA(1f);
			sleepSprites[1].color = sleepSprites[1].color.SetA(1f);
			sleepSprites[2].color = sleepSprites[2].color.SetA(alpha);
		}

		// 消え方
		else
		{
			// Same timing as Low: the fade-out ends exactly at the end of the cycle.
			var alpha = (normalizedTime - (SleepShowTime * 3f)) / SleepShowTime;
			alpha = 1f - alpha;
			for (var i = 0; i < sleepSprites.Length; ++i)
			{
				sleepSprites[i].color = sleepSprites[i].color.SetA(alpha);
			}
		}
	}

	/// <summary>
	/// Chooses the mode for the next cycle. Sleep takes priority over connection rate for High, Low
	/// and None.
	/// </summary>
	private void AfterAnimation()
	{
		switch (this.mode)
		{
		case CommMode.High:
			if (this.isSleep)
			{
				SetMode(CommMode.Sleep);
				break;
			}
			if (this.connectionRate == MpConnectionRate.Low)
			{
				SetMode(CommMode.Low);
				break;
			}
			// Keeps the same mode. Only the counter is reset, since SetMode would return early for
			// an unchanged mode.
			counter = 0f;
			break;

		case CommMode.Low:
			if (this.isSleep)
			{
				SetMode(CommMode.Sleep);
				break;
			}
			if (this.connectionRate == MpConnectionRate.High)
			{
				SetMode(CommMode.High);
				break;
			}
			counter = 0f;
			break;

		// Sleep never repeats directly. It passes to High or Low, which go back to Sleep at their
		// next cycle end if the flag is still set, so a sleeping avatar alternates between Sleep
		// and a rate mode.
		case CommMode.Sleep:
			if (this.connectionRate == MpConnectionRate.High)
			{
				SetMode(CommMode.High);
				break;
			}
			SetMode(CommMode.Low);
			break;

		default:
			if (this.isSleep)
			{
				SetMode(CommMode.Sleep);
				break;
			}
			if (this.connectionRate == MpConnectionRate.High)
			{
				SetMode(CommMode.High);
				break;
			}
			if (this.connectionRate == MpConnectionRate.Low)
			{
				SetMode(CommMode.Low);
				break;
			}
			// Any rate other than High or Low starts with High.
			SetMode(CommMode.High);
			break;
		}
	}
}
