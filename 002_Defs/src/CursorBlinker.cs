/*
 * Pulses a sprite's alpha between minAlpha and 1 on a cosine, one cycle every interval seconds,
 * starting opaque each time it is enabled.
 */
using UnityEngine;

[RequireComponent(typeof(tk2dBaseSprite))]
public class CursorBlinker : MonoBehaviour
{
	private tk2dBaseSprite sprite;
	private float counter = 0.0f;

	private float interval = 2.0f;
	private float minAlpha = 0.5f;

	void Awake()
	{
		this.sprite = GetComponent<tk2dBaseSprite>();
	}

	void OnEnable()
	{
		this.counter = 0.0f;
	}

	void Update()
	{
		// The 0.1 floor keeps the division below bounded when interval is zero or negative.
		this.interval = Mathf.Max(this.interval, 0.1f);

		this.counter += Time.deltaTime / this.interval;

		while (1.0f <= this.counter) {
			this.counter -= 1.0f;
		}

		float a = (1.0f + Mathf.Cos(this.counter * Mathf.PI * 2.0f)) / 2.0f;
		SetAlpha(this.minAlpha + (1.0f - this.minAlpha) * a);
	}

	private void SetAlpha(float val)
	{
		Color color = this.sprite.color;
		color.a = val;
		this.sprite.color = color;
	}
}
