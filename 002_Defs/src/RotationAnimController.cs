/*
 * Spins the object once around its vertical axis each time an item's interval runs out, and moves
 * to the next item during the spin. Setup supplies the item count and callback, Update drives the
 * timing from Time.deltaTime, and Reset returns to item 0 facing forward.
 */
using System;
using UnityEngine;

/// <summary>
/// 表示を一定の間ごとに縦軸でくるりと回し、裏返った所で次の項目に切り替える（合成ボーナス、ショップのボーナス）。
/// 無効（enabled = false）の間は回らない。
/// </summary>
public class RotationAnimController : MonoBehaviour
{
	[SerializeField]
	private float interval = 3f;	// 一つの項目を見せておく秒数

	[SerializeField]
	private float turnTime = 0.4f;	// 一回転にかける秒数

	private int count = 0;
	private int index = 0;
	private float timer = 0f;
	private bool switched = false;
	private Action<int> onChanged = null;

	/// <summary>
	/// count 個の項目を順に回す。項目が変わると onChanged に新しい番号を渡す。
	/// </summary>
	public void Setup(int count, Action<int> onChanged)
	{
		this.count = count;
		this.onChanged = onChanged;
	}

	/// <summary>
	/// 最初の項目、回っていない向きに戻す
	/// </summary>
	public void Reset()
	{
		index = 0;
		timer = 0f;
		switched = false;
		transform.localRotation = Quaternion.identity;
	}

	private void Update()
	{
		// With zero or one item there is nothing to swap to, so the object never spins.
		if (count <= 1)
		{
			return;
		}
		timer += Time.deltaTime;
		if (timer < interval)
		{
			return;
		}
		// With the defaults, timer 3.2 s gives t = (3.2 - 3) / 0.4 = 0.5, a 180 degree turn.
		float t = Mathf.Clamp01((timer - interval) / turnTime);
		transform.localRotation = Quaternion.AngleAxis(360f * t, Vector3.up);
		// 真横を向いた所で中身を入れ替える
		if (!switched && 0.25f <= t)
		{
			switched = true;
			index = (index + 1) % count;
			if (onChanged != null)
			{
				onChanged(index);
			}
		}
		if (1f <= t)
		{
			// After a full turn the rotation snaps back to identity to drop any leftover angle,
			// and switched is cleared so the next turn can swap again.
			timer = 0f;
			switched = false;
			transform.localRotation = Quaternion.identity;
		}
	}
}
