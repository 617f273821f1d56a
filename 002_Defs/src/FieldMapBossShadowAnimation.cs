/*
 * Pulses the local scale between 0.9 and 1.0 in a loop that starts when the object is enabled.
 */
using UnityEngine;

public class FieldMapBossShadowAnimation : UIAnimator, UIAnimation
{
	private const float MaxScale = 1f;
	private const float MinScale = 0.9f;
	private const float ScaleDiffHalf = 0.050000012f;

	public void ShowAnimation(float normalizedTime)
	{
		// The cosine spans ±1, so the scale is 0.95 ± 0.05: 1.0 at time 0, 0.9 at 0.5 and back to
		// 1.0 at 1.
		var scaleDiff = 0.95f + Mathf.Cos(normalizedTime * Mathf.PI * 2f) * ScaleDiffHalf;
		this.transform.localScale = new Vector3(scaleDiff, scaleDiff, 1f);
	}
	public void HideAnimation(float normalizedTime) {}

	private void OnEnable()
	{
		StartLoopAnimation(this, 2f, 0);
	}
}
