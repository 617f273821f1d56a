/*
 * Moves one of the three starter monsters between the left, centre and right slots. OnChange
 * records the current position, scale and target slot; Update interpolates both over moveTime and
 * calls whenEnd once on arrival.
 */
using System;
using UnityEngine;

/// <summary>
/// 最初のモンスター選びの一体（左、中央、右の三体が回って入れ替わる）。
/// OnChange で指定の位置まで動き、着いたら呼び出し側に知らせる。
/// </summary>
public class SelectFirstUnitController : MonoBehaviour
{
	public enum Dir
	{
		Left,
		Center,
		Right,
	}

	/// <summary>
	/// このモンスターの属性（SelectFirstUnitViewController の ids と models の番号）
	/// </summary>
	public GameUtility.Attr Attr;

	/// <summary>
	/// Dir ごとの位置と大きさ（中央が手前で大きい）
	/// </summary>
	[SerializeField]
	private Vector3[] positions = new Vector3[] { new Vector3(-200f, 0f, 0f), Vector3.zero, new Vector3(200f, 0f, 0f) };
	[SerializeField]
	private Vector3[] scales = new Vector3[] { new Vector3(0.8f, 0.8f, 1f), Vector3.one, new Vector3(0.8f, 0.8f, 1f) };
	[SerializeField]
	private float moveTime = 0.3f;

	private Vector3 fromPosition;
	private Vector3 fromScale;
	private Dir target;
	private float timer = 0f;
	private bool moving = false;
	private Action whenEnd = null;

	public void OnChange(Dir dir, Action whenEnd)
	{
		fromPosition = transform.localPosition;
		fromScale = transform.localScale;
		target = dir;
		timer = 0f;
		moving = true;
		this.whenEnd = whenEnd;
	}

	private void Update()
	{
		if (!moving)
		{
			return;
		}
		timer += Time.deltaTime;
		float t = Mathf.Clamp01(timer / moveTime);
		// positions and scales are indexed by Dir (Left 0, Center 1, Right 2), so both arrays need
		// three entries.
		transform.localPosition = Vector3.Lerp(fromPosition, positions[(int)target], t);
		transform.localScale = Vector3.Lerp(fromScale, scales[(int)target], t);
		if (t < 1f)
		{
			return;
		}
		moving = false;
		// The callback is cleared before it is called, so a callback that starts a new OnChange
		// keeps its own whenEnd.
		Action action = whenEnd;
		whenEnd = null;
		if (action != null)
		{
			action();
		}
	}
}
