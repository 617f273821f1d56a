using UnityEngine;

/// <summary>
/// Blinks the title's start button. TitleController stops it while a dialog is shown and plays it
/// again when none is.
/// </summary>
public class TitleStartBtnController : MonoBehaviour
{
	private float interval = 1.6f;
	private float minAlpha = 0.2f;

	private tk2dBaseSprite sprite;
	private float counter = 0.0f;
	private bool isPlaying = true;

	void Awake()
	{
		this.sprite = GetComponentInChildren<tk2dBaseSprite>();
	}

	void Update()
	{
		if (!this.isPlaying)
		{
			return;
		}
		this.counter += Time.deltaTime / this.interval;
		while (1.0f <= this.counter)
		{
			this.counter -= 1.0f;
		}
		float a = (1.0f + Mathf.Cos(this.counter * Mathf.PI * 2.0f)) / 2.0f;
		SetAlpha(this.minAlpha + (1.0f - this.minAlpha) * a);
	}

	public void Play()
	{
		this.isPlaying = true;
	}

	/// <summary>
	/// Stops the blink with the button fully shown; Play starts it again from there.
	/// </summary>
	public void Stop()
	{
		if (!this.isPlaying)
		{
			return;
		}
		this.isPlaying = false;
		this.counter = 0.0f;
		SetAlpha(1.0f);
	}

	private void SetAlpha(float val)
	{
		if (this.sprite == null)
		{
			return;
		}
		Color color = this.sprite.color;
		color.a = val;
		this.sprite.color = color;
	}
}
