using UnityEngine;

/// <summary>
/// A button that, while it can be pressed, swells and shrinks over and over to draw the eye.
/// </summary>
public class PumpButtonController : tk2dUIButton
{
	private readonly float PumpTime = 1.0f;
	private readonly float PumpScale = 0.05f;

	private float timer;

	void LateUpdate()
	{
		if (Disable || isLocking)
		{
			timer = 0;
			return;
		}
		timer = (timer + Time.deltaTime) % PumpTime;
		transform.localScale = Vector3.one * (1.0f + PumpScale * Mathf.Sin(timer / PumpTime * Mathf.PI));
	}
}
