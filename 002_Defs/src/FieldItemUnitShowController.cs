/*
 * Cycles through registered field item units, showing one at a time with a flip-in followed by a
 * hold. The list keeps an empty slot at index 0, created on the first registration, and each unit
 * registered after that becomes the shown one at once. Update plays phase 0 (a 0.2 s flip from 90°
 * to 0° on X, ending by starting the arrow pulse) and phase 1 (a 1.2 s hold), then stops.
 * SwitchFieldItemUnit only advances once both phases are done, and Pause freezes this controller
 * and every registered unit.
 */
using UnityEngine;
using System.Collections.Generic;

public class FieldItemUnitShowController : MonoBehaviour
{
	// fadeinアニメーションのフェーズ[sec]
	private static readonly float[] PHASE_TIME = { 0.2f, 1.2f };

	// 遷移アニメーションの回転量
	public static readonly float FADE_IN_START_DEGREE_X = 90f;
	public static readonly float FADE_IN_END_DEGREE_X = 0f;

	private List<FieldItemUnitController> items;
	private int showIndex;

	// アニメーションのフェーズ
	private int phase;
	// フェーズ進行時間[sec]
	private float animeTime;

	/// <summary>
	/// 表示フラグ
	/// </summary>
	private bool show;

	void Update()
	{
		// After the last phase the shown unit stays visible until a switch or a registration
		// restarts phase 0.
		if (!show || items == null || items.Count == 0 || phase >= PHASE_TIME.Length || isPause) return;

		//表示
		var item = items[showIndex];
		if (item != null) item.Show();

		animeTime += Time.deltaTime;

		// Scaled by timeScale so that, with the already scaled deltaTime, each phase lasts the
		// same real time.
		float animationTime = PHASE_TIME[phase] * Time.timeScale;

		if (animeTime < animationTime)
		{
			if (phase == 0 && item != null)
			{
				//開始回転
				float rotX = FADE_IN_END_DEGREE_X;

				// With a single list entry the unit is set upright instead of flipping.
				if (items.Count > 1)
				{
					float rate = animeTime / animationTime;
					rotX = Mathf.Lerp(FADE_IN_START_DEGREE_X, FADE_IN_END_DEGREE_X, rate);
				}

				item.gameObject.transform.localRotation = Quaternion.Euler(rotX, 0f, 0);
			}
		}
		else
		{
			if (phase == 0 && item != null)
			{
				//終了回転
				item.gameObject.transform.localRotation = Quaternion.Euler(FADE_IN_END_DEGREE_X, 0f, 0);
				item.StartArrowAnimation();
			}

			animeTime = 0f;
			phase++;
		}
	}

	/// <summary>
	/// 項目の条件を登録する
	/// </summary>
	/// <param name="item"></param>
	public void RegisterFieldItemUnit(FieldItemUnitController item)
	{
		if (items == null)
		{
			items = new List<FieldItemUnitController>();
			items.Add(null); // プレイヤー
			showIndex = 0;
			phase = 0;
			animeTime = 0f;
		}

		if (!items.Contains(item))
		{
			items.Add(item);
		}

		int i = items.IndexOf(item);
		// 敵なら
		if (i > 0)
		{
			if (showIndex < items.Count)
			{
				var s = items[showIndex];
				if (s != null)
				{
					s.gameObject.transform.localRotation = Quaternion.identity;
					s.Hide();
				}
			}

			// いきなり表示
			showIndex = i;
			phase = 0;
			animeTime = 0f;
			item.gameObject.transform.localRotation = Quaternion.Euler(FADE_IN_START_DEGREE_X, 0f, 0);
		}
	}

	/// <summary>
	/// 項目の条件を削除する
	/// </summary>
	/// <param name="item"></param>
	public void UnregisterFieldItemUnit(FieldItemUnitController item)
	{
		if (items == null || item == null) return;

		int index = items.IndexOf(item);
		if (index >= 0)
		{
			item.gameObject.transform.localRotation = Quaternion.identity;
			item.Hide();
			items.Remove(item);

			int count = items.Count;
			if (count == 0)
			{
				showIndex = 0;
				phase = 0;
				animeTime = 0f;
			}
			else if (index == showIndex)
			{
				// Keeps showIndex on the same unit. With [slot, a, b, c] showing c at 3, removing
				// a moves showIndex to 2. Removing c itself leaves 3 ≥ count 3, so display wraps
				// to index 0 and replays.
				if (showIndex >= items.Count)
				{
					//先頭へ
					showIndex = 0;
				}

				phase = 0;
				animeTime = 0f;
			}
			else if (index < showIndex)
			{
				--showIndex;
			}
		}
	}

	/// <summary>
	/// 表示を切り替える
	/// </summary>
	public void Show(bool flag)
	{
		if (show != flag)
		{
			if (show && items != null && showIndex < items.Count)
			{
				var item = items[showIndex];
				if (item != null)
				{
					item.gameObject.transform.localRotation = Quaternion.identity;
					item.Hide();
				}
			}

			show = flag;

			// Any change of flag restarts from index 0 and phase 0.
			showIndex = 0;
			phase = 0;
			animeTime = 0f;

			if (show && items != null && showIndex < items.Count)
			{
				var item = items[showIndex];
				if (item != null)
				{
					item.gameObject.transform.localRotation = Quaternion.Euler(FADE_IN_START_DEGREE_X, 0f, 0f);
					item.Show();
				}
			}
		}
	}

	/// <summary>
	/// 項目の切り替え試行
	/// 休止タイミングによる制向強制切替時、切替中の値での選択リトライ時が考えられる
	/// </summary>
	public void SwitchFieldItemUnit()
	{
		// Ignored while a phase is still running or while paused.
		if (items == null || phase < PHASE_TIME.Length || isPause) return;

		int count = items.Count;
		if (count == 0) return; //0では切替なし
		if (count == 1)
		{ //1ならアニメーションのみ再生
			animeTime = 0f;
			phase = 0;
			return;
		}

		//index切替とアニメーション
		var item = items[showIndex];
		if (item != null)
		{
			item.gameObject.transform.localRotation = Quaternion.identity;
			item.Hide();
		}

		// Wraps past the end: with 3 entries, index 2 goes to 0.
		showIndex = (showIndex + 1) % items.Count;
		animeTime = 0f;
		phase = 0;

		item = items[showIndex];
		if (item != null)
		{
			item.gameObject.transform.localRotation = Quaternion.Euler(FADE_IN_START_DEGREE_X, 0f, 0f);
			item.Show();
		}
	}

	private bool isPause = false;
	public void Pause(bool flag)
	{
		isPause = flag;

		if (items != null)
		{
			for (int i = 0; i < items.Count; ++i)
			{
				FieldItemUnitController item = items[i];
				if (item != null)
				{
					item.IsPause = flag;
				}
			}
		}
	}
}
