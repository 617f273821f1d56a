using UnityEngine;

/// <summary>
/// A button that swells and shrinks over and over to draw the eye.
/// </summary>
public class PumpButtonController : MonoBehaviour
{
	private readonly float PumpTime = 1.0f;
	private readonly float PumpScale = 0.05f;

	private float timer;

	void Update()
	{
		timer = (timer + Time.deltaTime) % PumpTime;
		transform.localScale = Vector3.one * (1.0f + PumpScale * Mathf.Sin(timer / PumpTime * Mathf.PI));
	}
}
