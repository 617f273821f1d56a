/*
 * Easing curves that map a progress value, normally 0 to 1, onto the range from start to end. Each
 * returns start at 0 and end at 1; the back curves overshoot, and EaseBounceDown ends with a small
 * rebound.
 */
using UnityEngine;


public static class EasingUtility
{
    public delegate float EasingFunc(float start, float end, float value);

    public static readonly EasingFunc Linear = delegate (float start, float end, float value) {
        return Mathf.Lerp(start, end, value);
    };

	public static readonly EasingFunc EaseInSine = delegate (float start, float end, float value) {
		end -= start;
		return -end * Mathf.Cos(value * (Mathf.PI / 2)) + end + start;
	};

	public static readonly EasingFunc EaseOutSine = delegate (float start, float end, float value) {
		end -= start;
		return end * Mathf.Sin(value * (Mathf.PI / 2)) + start;
	};

    /// <summary>
    /// With overshoot 2, value 0.5 gives start − 0.125 × (end − start), so the curve first moves
    /// away from end before heading toward it.
    /// </summary>
    public static readonly EasingFunc EaseInBack = delegate (float start, float end, float value) {
		const float overshoot = 2f;
		end -= start;
		return end * value * value * ((overshoot + 1) * value - overshoot) + start;
	};

	public static readonly EasingFunc EaseOutBack = delegate (float start, float end, float value) {
		const float overshoot = 2f;
		end -= start;
		value--;
		return end * (value * value * ((overshoot + 1) * value + overshoot) + 1) + start;
	};

	/// <summary>
	/// Falls quadratically from start to end over the first three quarters, reaching end at t 0.75.
	/// It then rises and falls back by 20% of the drop; for example, start 10 and end 0 peak at 2
	/// when t is 0.875.
	/// </summary>
	public static float EaseBounceDown(float start, float end, float t)
	{
		const float ratio = 3 / 4f;
		const float bounceValue = 0.2f;
		
		if (t < ratio)
		{
			t /= ratio;
			var ret = start - (start - end) * t * t;
			return ret;
		}

		var goalBounceValue = (start - end) * bounceValue;

		t = (t - ratio) / (1f - ratio);
		var centertValue = t * 2 - 1f;
		var goalValue = end - centertValue * centertValue * goalBounceValue + goalBounceValue;

		return goalValue;
	}
}
