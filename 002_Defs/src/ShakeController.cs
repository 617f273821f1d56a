/*
 * Shakes the anchor sideways for 0.3 seconds after each Shake call, then puts x back at zero. A
 * call during a shake restarts it.
 */
using UnityEngine;

public class ShakeController : MonoBehaviour {
	private static readonly float ShakeTime = 0.3f;

	[SerializeField]
	private GameObject anchor;
	private float shakeTimer;

	public void Shake() {
		shakeTimer = ShakeTime;
	}

	void Update() {
		if( 0.0f < shakeTimer ) {
			shakeTimer -= Time.deltaTime;
			Vector3 pos = anchor.transform.localPosition;
			if( shakeTimer <= 0.0f ) {
				pos.x = 0.0f;
			} else {
				// The swing peaks near 6 units and shrinks to zero as the timer runs out.
				float amplitude = shakeTimer * 20.0f;
				pos.x = Mathf.Sin(shakeTimer * Mathf.PI * 20.0f) * amplitude;
			}
			anchor.transform.localPosition = pos;
		}
	}
}
