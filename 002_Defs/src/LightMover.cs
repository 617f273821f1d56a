/*
 * Moves an object in to a target point: Setup places it at a random point on a circle of the given
 * radius around the target in the XY plane, and the coroutine waits, fires whenWaitEnd, eases it
 * in, snaps it to the target and fires whenMoveEnd.
 */
using UnityEngine;
using System.Collections;

public class LightMover : MonoBehaviour
{
	private float waitTime;
	private float moveTime;
	private Vector3 startPos = Vector3.zero;
	private Vector3 targetPos = Vector3.zero;

	public void Setup(Vector3 _targetPos, float distance, float _waitTime, float _moveTime)
	{
		float rad = Random.Range(0.0f, Mathf.PI * 2);
		targetPos = _targetPos;
		startPos.x = targetPos.x + Mathf.Cos(rad) * distance;
		startPos.y = targetPos.y + Mathf.Sin(rad) * distance;
		startPos.z = targetPos.z;

		transform.position = startPos;
		waitTime = _waitTime;
		moveTime = _moveTime;
	}

	public void StartProduction(System.Action whenWaitEnd, System.Action whenMoveEnd)
	{
		// Unity cannot start a coroutine on an inactive object, so when inactive nothing moves and
		// neither callback fires.
		if (gameObject.activeInHierarchy)
		{
			StartCoroutine(Production(whenWaitEnd, whenMoveEnd));
		}
	}

	IEnumerator Production(System.Action whenWaitEnd, System.Action whenMoveEnd)
	{
		float time = 0;
		while (time < waitTime)
		{
			yield return null;
			time += Time.deltaTime;
		}

		if(whenWaitEnd != null)
		{
			whenWaitEnd();
		}

		// time carries the wait loop's overshoot into the move; a moveTime of 0 skips this loop,
		// so the division never runs.
		while (time < waitTime + moveTime)
		{
			Vector3 pos = transform.position;
			float v = (time - waitTime) / moveTime;
			// Squared 1 - cos(v·π/2) starts slowly and speeds up: v 0.5 gives about 0.09 of the
			// way, v 1 the whole way.
			float val = 1.0f - Mathf.Cos(v * Mathf.PI / 2.0f);
			val = val * val;
			pos.x = Mathf.Lerp(startPos.x, targetPos.x, val);
			pos.y = Mathf.Lerp(startPos.y, targetPos.y, val);
			pos.z = Mathf.Lerp(startPos.z, targetPos.z, val);
			transform.position = pos;
			yield return null;
			time += Time.deltaTime;
		}

		transform.position = targetPos;

		if (whenMoveEnd != null)
		{
			whenMoveEnd();
		}
	}
}
