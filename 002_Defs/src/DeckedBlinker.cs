/*
 * Keeps every instance pulsing in step: one static counter drives them all, advanced once per
 * frame by whichever instance's Update runs first, while each instance's LateUpdate applies
 * cos(counter) to its own sprite alpha and scale.
 */
using UnityEngine;

public class DeckedBlinker : MonoBehaviour
{
	private static float minSize = 0.05f;
	private static float minAlpha = 0.3f;
	private static float speed = Mathf.PI;

	private static float counter = 0.0f;
	private static bool updated = false;
	private static bool disabled = false;

	private tk2dSprite sprite;
	private float val = 1.0f;

	public static bool Disabled { 

		get { 

			return disabled;
		}
		set {

			disabled = value;

			if (value) {
				counter = 0.0f;
			}
		}
	}

	public static void ResetCounter()
	{
		counter = 0.0f;
	}

	public void Reset()
	{
		SetBlink(1.0f);
	}

	void Awake()
	{
		this.sprite = this.gameObject.GetComponentInChildren<tk2dSprite>();
	}

	// 1. count up
	void Update()
	{
		if (Disabled) {

			return;
		}
		
		if (updated == false)
		{
			updated = true;
			counter += Time.deltaTime * speed;

			if (2 * Mathf.PI <= counter)
			{
				counter -= 2 * Mathf.PI;
			}
		}
	}

	// 3. adjust position
	void SetBlink(float _val)
	{
		if (this.val == _val) {
			return;
		}

		this.val = _val;

		Color color = this.sprite.color;
		// With val in [-1, 1], alpha runs from 0.4 to 1.0 and the scale below from 0.9 to 1.0; at
		// speed π a full cycle takes two seconds.
		color.a = 1.0f - minAlpha + this.val * minAlpha;
		this.sprite.color = color;

		float l = 1.0f - minSize + this.val * minSize;
		this.gameObject.transform.localScale = new Vector3(l, l, l);
	}

	// 2. calc cos
	void LateUpdate()
	{
		// Clearing the flag here lets the next frame's first Update advance the counter again.
		updated = false;

		if (Disabled) {

			Reset();

			return;
		}

		if (this.gameObject.activeInHierarchy)
		{
			float _val = Mathf.Cos(counter);
			SetBlink(_val);
		}
	}


}
