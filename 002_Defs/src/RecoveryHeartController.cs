/*
 * Animates a heart sprite in one of two modes chosen by isBlinkLight. A plain heart pulses in
 * scale; a blink light stays hidden until OnBlink, then flashes larger, fades, and hides again.
 * The owner drives the blink and the two-part hide fade by calling UpdateUI with its own
 * deltaTime, so nothing animates without that call. SetAlpha stores an overall alpha that
 * multiplies every color the animations write.
 */
using System;
using UnityEngine;

public class RecoveryHeartController : MonoBehaviour
{
	public bool isBlinkLight;
	private tk2dCustomSprite sprite;

	private float setAlpha = 1f;
	private float animationAlpha = 1f;

	private bool isBlinkAnimation;
	private float blinkAnimationTimer;
	private float blinkAnimationTime;
	private readonly float blinkAlphaAnimationTime = 0.6f;
	private float blinkAlphaAnimationTimer;

	private bool isHideAnimation;
	private float hideAnimationTimer; // アニメーション時間管理
	private float hideTimer1; // リングに対しての管理
	private float hideTimer2; // ハートに対しての管理
	private readonly float hideTime = 0.4f;
	private readonly float hideDelayTime = 0.2f;
	private float hideAnimationTime;
	private Action whenEnd;

	void Awake()
	{
		sprite = this.gameObject.GetComponent<tk2dCustomSprite>();

		if (isBlinkLight)
		{

			this.gameObject.SetActive(false);
		}
	}

	public void UpdateUI(float deltaTime)
	{
		BlinkAnimation(deltaTime);
		HideAnimation(deltaTime);
	}

	private void BlinkAnimation(float deltaTime)
	{
		if (!isBlinkAnimation) return;

		// Plain heart: 0.6 s, scale 1 → 1.2 → 1 by a half sine. Blink light: 0.8 s, scale 1 → 1.6
		// by a quarter sine.
		blinkAnimationTime = isBlinkLight ? 0.8f : 0.6f;

		blinkAnimationTimer += deltaTime;

		if (blinkAnimationTimer < blinkAnimationTime)
		{
			float rate = isBlinkLight
				? Mathf.Sin(90 * blinkAnimationTimer / blinkAnimationTime * Mathf.Deg2Rad)
					: Mathf.Sin(180 * blinkAnimationTimer / blinkAnimationTime * Mathf.Deg2Rad);

			float scale = isBlinkLight
				? Mathf.Lerp(1.0f, 1.6f, rate)
					: Mathf.Lerp(1.0f, 1.2f, rate);

			animationAlpha = 1f;

			// After 0.2 s the blink light's brightness and alpha ease from 1 to 0.2 over the next
			// 0.6 s; the plain heart stays at 1.
			if (blinkAnimationTimer > 0.2f)
			{
				blinkAlphaAnimationTimer += deltaTime;
				float alphaRate = Mathf.Sin(90 * blinkAlphaAnimationTimer / blinkAlphaAnimationTime * Mathf.Deg2Rad);
				animationAlpha = isBlinkLight ? Mathf.Lerp(1.0f, 0.2f, alphaRate) : 1.0f;
			}

			sprite.scale = Vector3.one * scale;
			// RGB is scaled by animationAlpha too, so the light darkens as it fades.
			sprite.color = new Color(animationAlpha, animationAlpha, animationAlpha, animationAlpha * setAlpha);
		}
		else
		{
			if (isBlinkLight)
			{
				animationAlpha = 0.0f;
				sprite.color = new Color(0f, 0f, 0f, 0f);
				this.gameObject.SetActive(false);
			}

			blinkAlphaAnimationTimer = 0f;
			blinkAnimationTimer = 0f;
			isBlinkAnimation = false;
		}
	}

	private void HideAnimation(float deltaTime)
	{
		// Blink lights never run the hide fade.
		if (!isHideAnimation || isBlinkLight) return;

		// A 0.4 s fade plus a 0.2 s offset gives 0.6 s in total.
		hideAnimationTime = hideTime + hideDelayTime;
		hideAnimationTimer += deltaTime;
		hideTimer1 += deltaTime;
		hideTimer2 += deltaTime;

		float alpha1 = 0f;
		float alpha2 = 0f;
		bool end = false;
		if (hideAnimationTimer < hideAnimationTime)
		{

			if (hideTimer1 < 0f)
			{

				alpha1 = 1f;
			}
			else
			{

				alpha1 = hideTimer1 < hideTime ? 1f - Mathf.Sin(90 * hideTimer1 / hideTime * Mathf.Deg2Rad) : 0f;
			}

			if (hideTimer2 < 0f)
			{

				alpha2 = 1f;
			}
			else
			{

				alpha2 = hideTimer2 < hideTime ? 1f - Mathf.Sin(90 * hideTimer2 / hideTime * Mathf.Deg2Rad) : 0f;
			}
		}
		else
		{

			alpha1 = 0f;
			alpha2 = 0f;
			end = true;
			isHideAnimation = false;
		}

		// alpha2 goes to vertices 2 and 3 and alpha1 to vertices 0 and 1. Because hideTimer2
		// starts 0.2 ahead, vertices 2 and 3 reach 0 after 0.2 s and vertices 0 and 1 after 0.4 s.
		// At 0.1 s they sit at 1 − sin 67.5° ≈ 0.08 and 1 − sin 22.5° ≈ 0.62.
		SetVertexColorsAlpha(alpha2, alpha1);

		if (end && whenEnd != null)
		{

			// Called once, then cleared, so a later hide needs a new callback.
			whenEnd();
			whenEnd = null;
		}
	}

	private void SetVertexColorsAlpha(float alpha1, float alpha2)
	{

		if (sprite == null) return;

		// White scaled by alpha and setAlpha, so RGB falls along with alpha.
		var	vertexColors = new Color[] {
			Color.white * alpha2 * setAlpha,
			Color.white * alpha2 * setAlpha,
			Color.white * alpha1 * setAlpha,
			Color.white * alpha1 * setAlpha
		};

		sprite.quadVertexColors = vertexColors;
		sprite.Commit();
	}

	public void OnBlink()
	{

		if (!this.gameObject.activeSelf)
		{

			// Reactivates a blink light that hid itself at the end of its last blink or in Awake.
			this.gameObject.SetActive(true);
		}

		// Clears any vertex fade left from a hide back to full.
		SetVertexColorsAlpha(1f, 1f);

		blinkAnimationTimer = 0f;
		isBlinkAnimation = true;
	}

	public void Hide(Action _whenEnd)
	{

		whenEnd = _whenEnd;

		hideAnimationTimer = 0f;
		hideTimer1 = 0f;
		// Starting this timer at 0.2 instead of 0 puts its half of the sprite 0.2 s ahead in the
		// fade.
		hideTimer2 = hideDelayTime;

		isHideAnimation = true;
	}

	/// <summary>
	/// 通常のアルファ設定
	/// </summary>
	public void SetAlpha(float _alpha)
	{

		if (sprite == null) return;
		// An unchanged value skips the write; otherwise the alpha becomes the animation alpha
		// times the new overall alpha, with RGB kept.
		if (setAlpha == _alpha) return;

		setAlpha = _alpha;
		Color color = sprite.color;
		sprite.color = new Color(color.r, color.g, color.b, animationAlpha * setAlpha);
	}
}
