using UnityEngine;

using System;
using System.Collections;

/// <summary>
/// Drives a horizontal gauge by scaling its x axis. The gauge fills by a whole number of laps and
/// then stops at a target value. StartProgress stores the end callback and runs the Progress
/// coroutine. Stop sets an abort flag, which the coroutine checks after each yielded frame, and
/// fires the end callback at once. The callback fires at most once, whether on abort or at normal
/// completion.
/// </summary>
public class MenuGaugeController : MonoBehaviour
{
	public GameObject gaugeObj;

	private tk2dSlicedSprite gauge;

	private Action whenEnd;

	private bool abort;

	private float val = 1f;

	public Color color
	{
		get
		{
			if (gauge == null)
			{
				return Color.white;
			}
			return gauge.color;
		}
		set
		{
			if (!(gauge == null))
			{
				gauge.color = value;
			}
		}
	}

	public float Value
	{
		get
		{
			return val;
		}
	}

	private void Awake()
	{
		gauge = gaugeObj.GetComponent<tk2dSlicedSprite>();
	}

	public void SetValue(float _val)
	{
		val = _val;
		// The value is used directly as the x scale: 0.5 draws the gauge at half width.
		gaugeObj.transform.localScale = new Vector3(val, 1f, 1f);
	}

	public void SetValue(int current, int max)
	{
		// Divides as floats: 3 of 4 gives 0.75.
		SetValue((float)current / (float)max);
	}

	public void StartProgress(float _val, int loop, float speed, Action<float> onUpdate, Action whenMax, Action _whenEnd)
	{
		whenEnd = _whenEnd;
		abort = false;
		// The fill continues from the current value; it is not reset to 0.
		StartCoroutine(Progress(_val, loop, speed, onUpdate, whenMax));
	}

	public void Stop()
	{
		abort = true;
		if (whenEnd != null)
		{
			whenEnd();
			whenEnd = null;
		}
	}

	private IEnumerator Progress(float _val, int loop, float speed, Action<float> onUpdate, Action whenMax)
	{
		// Each lap fills to 1 at speed units per second, shows full, calls whenMax, waits a frame
		// and restarts from 0. Example: val 0.5, speed 1, loop 1 fills in about 0.5 s, then starts
		// again from 0 toward _val.
		while (0 < loop)
		{
			if (onUpdate != null)
			{
				onUpdate(val);
			}
			yield return null;
			if (abort)
			{
				yield break;
			}
			val += Time.deltaTime * speed;
			if (1f <= val)
			{
				SetValue(1f);
				if (whenMax != null)
				{
					whenMax();
				}
				yield return null;
				if (abort)
				{
					yield break;
				}
				loop--;
				val = 0f;
			}
			SetValue(val);
		}
		// After the laps the gauge rises to _val and is clamped there. If val is already at or
		// above _val this loop is skipped.
		while (val < _val)
		{
			if (onUpdate != null)
			{
				onUpdate(val);
			}
			yield return null;
			if (abort)
			{
				yield break;
			}
			val += Time.deltaTime * speed;
			if (_val <= val)
			{
				val = _val;
			}
			SetValue(val);
		}
		if (whenEnd != null)
		{
			whenEnd();
			whenEnd = null;
		}
	}
}
