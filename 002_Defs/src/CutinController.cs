/*
 * Slides its object in or out along an ease-out sine curve run by a coroutine. originalPosition,
 * taken in Awake or again by ResetOriginalPosition, is the default anchor. StartCutin moves from
 * an offset onto a target, and StartCutout moves from a start point by an offset. Moving stays
 * true until the move ends.
 */
using System;
using System.Collections;
using UnityEngine;

public class CutinController : MonoBehaviour
{
	private bool moving;

	private Vector3 fromPos = Vector3.zero;

	private Vector3 targetPos = Vector3.zero;

	private Vector3 originalPosition;

	public bool Moving => moving;

	public Vector3 OriginalPosition => originalPosition;

	private void Awake()
	{
		originalPosition = base.gameObject.transform.localPosition;
	}

	public void ResetPosition()
	{
		base.gameObject.transform.localPosition = originalPosition;
	}

	public void ResetOriginalPosition()
	{
		originalPosition = base.gameObject.transform.localPosition;
	}

	public void Move(Vector3 pos)
	{
		base.gameObject.transform.localPosition = originalPosition + pos;
	}

	/// <summary>
	/// _fromPos is an offset from the target: with target (0,0,0) and _fromPos (-500,0,0), the
	/// object starts at x = -500 and ends at 0.
	/// </summary>
	public void StartCutin(Vector3 _fromPos, Vector3 _targetPos, float duration, Action whenEnd, float delay = 0f)
	{
		if (!base.gameObject.activeSelf)
		{
			base.gameObject.SetActive(true);
		}
		targetPos = _targetPos;
		fromPos = targetPos + _fromPos;
		moving = true;
		StartCoroutine(Process(duration, whenEnd, delay));
	}

	public void StartCutin(Vector3 _fromPos, float duration, Action whenEnd, float delay = 0f)
	{
		StartCutin(_fromPos, originalPosition, duration, whenEnd, delay);
	}

	private IEnumerator Process(float duration, Action whenEnd, float delay)
	{
		float time = 0f;
		// The start position is applied before the delay, so the object waits at its starting
		// point.
		base.gameObject.transform.localPosition = fromPos;
		if (0f < delay)
		{
			yield return new WaitForSeconds(delay);
		}
		while (true)
		{
			yield return null;
			// Time is clamped to duration; a duration of zero or less ends on the first frame and
			// snaps to the target.
			time = Mathf.Min(time + Time.deltaTime, duration);
			if (duration <= time)
			{
				break;
			}
			float val = time / duration;
			// sin(t·π/2) eases out: halfway through, t = 0.5 gives about 0.707, so the object has
			// already covered about 71% of the distance.
			float val2 = Mathf.Sin(val * (float)Math.PI / 2f);
			base.gameObject.transform.localPosition = fromPos * (1f - val2) + targetPos * val2;
		}
		base.gameObject.transform.localPosition = targetPos;
		if (whenEnd != null)
		{
			whenEnd();
		}
		// whenEnd runs before moving is cleared, so Moving still reads true inside the callback.
		moving = false;
	}

	public void StartCutout(Vector3 _toPos, Vector3 _fromPos, float duration, Action whenEnd, float delay = 0f)
	{
		if (!base.gameObject.activeSelf)
		{
			base.gameObject.SetActive(true);
		}
		// The end point is the start plus _toPos, so _toPos is an offset.
		targetPos = _fromPos + _toPos;
		fromPos = _fromPos;
		moving = true;
		StartCoroutine(Process(duration, whenEnd, delay));
	}

	public void StartCutout(Vector3 _toPos, float duration, Action whenEnd, float delay = 0f)
	{
		StartCutout(_toPos, originalPosition, duration, whenEnd, delay);
	}
}
