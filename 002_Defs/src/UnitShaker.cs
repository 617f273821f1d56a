/*
 * Shake restarts a 0.3 s timer. Update sets the anchor's local x to a sine wave whose amplitude
 * shrinks with the time left, then returns x to 0 when the timer runs out.
 */
using UnityEngine;

public class UnitShaker : MonoBehaviour
{
	public GameObject anchor;

	private float shakeTimer;
	private static readonly float ShakeTime = 0.3f;

	public void Shake()
	{
		this.shakeTimer = ShakeTime;
	}

	public void Update()
	{
		if (0.0f < this.shakeTimer)
		{
			this.shakeTimer -= Time.deltaTime;
			Vector3 point = this.anchor.transform.localPosition;
            if (this.shakeTimer <= 0.0f)  
            {
                point.x = 0.0f;
            }
            else
            {
                // Amplitude is the time left times 20, so with 0.2 s left the swing is at most 4
                // units.
                float ext = this.shakeTimer * 20.0f;
                point.x = Mathf.Sin(this.shakeTimer * Mathf.PI * 20.0f) * ext;
            }
			this.anchor.transform.localPosition = point;
		}
	}
}
