using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Sends a stream of sprite effects from one point to another under a parent (a unit absorbing
/// power, a pillar feeding its unit). The particles leave one after another, fade from the start
/// colour to the end colour on the way, and whenEnd runs once the last one has arrived.
/// </summary>
public class AtkDrainEmitter
{
	/// <summary>
	/// Time one particle takes, and the gap between two particles leaving.
	/// </summary>
	private const float FLY_TIME = 0.4f;
	private const float INTERVAL = 0.03f;

	/// <summary>
	/// The particles run on the first MonoBehaviour of parent, so it must have one (the unit root
	/// has).
	/// </summary>
	public void Shoot(Transform parent, Vector3 from, Vector3 to, float z, Color startColor, Color endColor, int count, SpriteEffectType type, Action whenEnd)
	{
		MonoBehaviour runner = (parent != null) ? parent.GetComponent<MonoBehaviour>() : null;
		if (runner == null || count <= 0)
		{
			if (whenEnd != null)
			{
				whenEnd();
			}
			return;
		}
		runner.StartCoroutine(this.Fly(parent, new Vector3(from.x, from.y, z), new Vector3(to.x, to.y, z), startColor, endColor, count, type, whenEnd));
	}

	private IEnumerator Fly(Transform parent, Vector3 from, Vector3 to, Color startColor, Color endColor, int count, SpriteEffectType type, Action whenEnd)
	{
		GameObject[] objs = new GameObject[count];
		float timer = 0f;
		float totalTime = FLY_TIME + INTERVAL * (count - 1);
		while (timer < totalTime)
		{
			for (int i = 0; i < count; i++)
			{
				float t = Mathf.Clamp01((timer - INTERVAL * i) / FLY_TIME);
				if (t <= 0f)
				{
					continue;
				}
				if (objs[i] == null)
				{
					objs[i] = GameFactory.Instance.CreateSpriteEffect(type);
					objs[i].transform.parent = parent;
				}
				objs[i].transform.localPosition = Vector3.Lerp(from, to, t);
				tk2dBaseSprite sprite = objs[i].GetComponent<tk2dBaseSprite>();
				if (sprite != null)
				{
					sprite.color = Color.Lerp(startColor, endColor, t);
				}
			}
			yield return null;
			timer += Time.deltaTime;
		}
		for (int i = 0; i < count; i++)
		{
			if (objs[i] != null)
			{
				GameFactory.Instance.DestroySpriteEffect(objs[i], type);
			}
		}
		if (whenEnd != null)
		{
			whenEnd();
		}
	}
}
