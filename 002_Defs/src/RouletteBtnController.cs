/*
 * Animates a button made of a background sprite and an optional text sprite through a per-frame
 * state delegate. Update calls whatever method `action` holds, and FadeIn, FadeOut, FadeOutText
 * and the internal state changes swap it. Setup resets scale and alpha, stores the press callback
 * and enters Waiting, where text and background pulses are driven by Time.time. Fades step
 * fadeTimer toward fadeTime and end in either Waiting or the empty Hiding state. Awake caches the
 * sprites, so it must run before Setup.
 */
using UnityEngine;
using System;

public class RouletteBtnController : MonoBehaviour
{
	float fadeTime = 0.25f;
	System.Action action;
	System.Action callbackPressed;
	public GameObject rouletteInnerObj;
	public GameObject bgspObj;
	public GameObject textspObj;
	tk2dCustomSprite bgsp;
	tk2dCustomSprite textsp;
	bool textEnable;
	bool isPumpBg;
	bool isPumpText;
	bool isOncePump;
	float fadeTimer;

	void Awake ()
	{
		bgsp = bgspObj.GetComponent<tk2dCustomSprite> ();
		textsp = textspObj.GetComponent<tk2dCustomSprite> ();
		textspObj.SetActive (false);
	}

	/// <summary>
	/// firstScaleAndAlpha sets both the root scale and the sprite alpha. With 0 the button is
	/// invisible and needs FadeIn, while with 1 it shows fully and the text pulse starts at once.
	/// </summary>
	public void Setup (System.Action callback, float firstScaleAndAlpha, bool _textEnable = true)
	{
		textEnable = _textEnable;
		callbackPressed = callback;
		transform.localScale = Vector3.one * firstScaleAndAlpha;
		bgsp.color = new Color (1, 1, 1, firstScaleAndAlpha);
		bgsp.gameObject.transform.localScale = Vector3.one;

		if (textEnable) {
			textsp.gameObject.SetActive (true);
			textsp.color = new Color (1, 1, 1, firstScaleAndAlpha);
			textsp.gameObject.transform.localScale = Vector3.one;
		} else {
			textsp.gameObject.SetActive (false);
		}

		isPumpBg = false;
		isPumpText = false;
		fadeTimer = 0;
		action = Waiting;

		if (firstScaleAndAlpha > 0) {
			TextPump ();
		}
	}

	void Start ()
	{
		TextPump ();
		action = Waiting;
	}

	void FadeInUpdate ()
	{
		float deltaTime = Time.deltaTime;
		fadeTimer += deltaTime;
		if (fadeTimer < fadeTime) {
			// t runs from 0 toward 1 across fadeTime; at 0.125 s of 0.25 s, t is 0.5, giving alpha
			// 0.5 and scale 0.75.
			float t = fadeTimer / fadeTime;
			float alpha = Mathf.Lerp (0, 1, t);
			float sc;

			sc = Mathf.Lerp (0.5f, 1.0f, t);
			transform.localScale = Vector3.one * sc;
			bgsp.color = new Color (1, 1, 1, alpha);
			if (textEnable) {
				textsp.color = new Color (1, 1, 1, alpha);
			}
		} else {
			TextPump ();
			action = Waiting;
		}
	}

	void FadeOutUpdate ()
	{
		float deltaTime = Time.deltaTime;
		fadeTimer += deltaTime;
		if (fadeTimer < fadeTime) {
			float t = fadeTimer / fadeTime;
			float alpha = Mathf.Lerp (1, 0, t);
			float sc;

			// Scale starts at 1.3, above the resting 1.0, so the button pops slightly larger as it
			// begins to shrink away.
			sc = Mathf.Lerp (1.3f, 0.5f, t);
			transform.localScale = Vector3.one * sc;
			bgsp.color = new Color (1, 1, 1, alpha);
			if (textEnable) {
				textsp.color = new Color (1, 1, 1, alpha);
			}
		} else {
			// Hiding does nothing, so the button keeps its last faded values until Setup or
			// another fade replaces the action.
			action = Hiding;
			if (textEnable) {
				UnityUtility.Deactive (textsp.gameObject);
			}
		}
	}

	void FadeOutTextUpdate ()
	{
		float deltaTime = Time.deltaTime;
		fadeTimer += deltaTime;
		if (fadeTimer < fadeTime) {
			float t = fadeTimer / fadeTime;
			float alpha = Mathf.Lerp (1, 0, t);
			float sc;

			// With isOncePump the background alone eases back from 1.3 to 1.0 while the text
			// shrinks and fades; root scale and background alpha stay as they are.
			if (isOncePump) {
				sc = Mathf.Lerp (1.3f, 1.0f, t);
				bgsp.gameObject.transform.localScale = Vector3.one * sc;
			}

			sc = Mathf.Lerp (1.3f, 0.5f, t);
			if (textEnable) {
				textsp.gameObject.transform.localScale = Vector3.one * sc;
				textsp.color = new Color (1, 1, 1, alpha);
			}
		} else {
			action = Hiding;
		}
	}

	void Hiding ()
	{
	}

	void Update ()
	{
		if (action != null) {
			action ();
		}
	}

	void Waiting ()
	{
		if (isPumpBg) {
			float speed = 0.5f;
			// A cosine at 0.5 Hz gives a two-second cycle. Mathf.Lerp clamps t to 0..1, so the
			// negative half of the cycle holds sc at exactly 1.0 and the positive half swells it
			// toward 1.1.
			float x = Mathf.Cos (Time.time * Mathf.PI * 2 * speed);
			float sc = Mathf.Lerp (1.0f, 1.1f, x);

			bgsp.transform.localScale = Vector3.one * sc;
			// The first frame that lands in the clamped half fires the callback once, clears the
			// pulse and restarts the fade timer for FadeOutUpdate.
			if (sc == 1) {
				if (callbackPressed != null) {
					callbackPressed ();
				}
				isPumpBg = false;
				action = FadeOutUpdate;	//非表示
				fadeTimer = 0;
			}
		}

		if (isPumpText) {
			float speed = 1;
			// The text pulses at 1 Hz between 1.0 and 1.3 with the same clamping, and it has no
			// end of its own; only Setup clears isPumpText.
			float x = Mathf.Cos (Time.time * Mathf.PI * 2 * speed);
			float sc = Mathf.Lerp (1.0f, 1.3f, x);

			if (textEnable) {
				textsp.transform.localScale = Vector3.one * sc;
			}
		}
	}

	void TextPump ()
	{
		isPumpText = true;
	}

	void BgPump ()
	{
		isPumpBg = true;
	}

	public void FadeIn ()
	{
		fadeTimer = 0;
		action = FadeInUpdate;
	}

	public void FadeOut ()
	{
		fadeTimer = 0;
		action = FadeOutUpdate;
	}

	public void FadeOutText (bool oncePumpBg = true)
	{
		fadeTimer = 0;
		isOncePump = oncePumpBg;
		action = FadeOutTextUpdate;
	}
}
