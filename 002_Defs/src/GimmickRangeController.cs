/*
 * Displays a range marker made of a mark sprite and triangle sprites in a bright green. Show
 * either runs a grow-in step and then a pulsing alpha, or goes straight to the pulse. Hide
 * switches to a shrink step, and Update runs whichever step updateAction holds.
 */
using System;
using UnityEngine;

public class GimmickRangeController : MonoBehaviour
{
	private static readonly Color ZONE_COLOR = new Color(123f / 255f, 252f / 255f, 2f / 255f, 1f);

	public GameObject objMark;

	private tk2dSprite spMark;

	public GameObject objTriangles;

	public tk2dSprite[] spTri;

	private int flashCount;

	private float AnimationTime = 0.3f;

	private float AnimationTimer;

	private float AlphaLoopTime = 0.5f;

	private float AlphaLoopTimer;

	private float HideTime = 0.5f;

	private Action updateAction;

	private void Awake()
	{
		this.spMark = this.objMark.GetComponent<tk2dSprite>();
		UnityUtility.Deactive(this.spMark.gameObject);
	}

	private void Update()
	{
		if (this.updateAction != null)
		{
			this.updateAction();
		}
	}

	public void Show(bool withAnimation)
	{
		// Delegate equality compares target and method, so calling Show while already pulsing
		// leaves the running pulse untouched.
		if (this.updateAction == new Action(this.UpdateStay))
		{
			return;
		}
		this.objTriangles.transform.localScale = Vector3.one;
		UnityUtility.Active(base.gameObject);
		UnityUtility.Active(this.objMark);
		UnityUtility.Active(this.objTriangles);
		this.updateAction = new Action(this.UpdateShow);
		this.AnimationTimer = 0f;
		this.AlphaLoopTimer = 0f;
		this.flashCount = 0;
		UnityUtility.Active(this.spMark.gameObject);
		this.spMark.color = GimmickRangeController.ZONE_COLOR;
		if (this.spTri != null)
		{
			for (int i = 0; i < this.spTri.Length; i++)
			{
				this.spTri[i].color = GimmickRangeController.ZONE_COLOR;
			}
		}
		// Skips the grow-in and starts the pulse at once, with the triangles already at scale 1.
		if (!withAnimation)
		{
			this.AlphaLoopTimer = 0f;
			this.updateAction = new Action(this.UpdateStay);
		}
	}

	public void Hide()
	{
		UnityUtility.Deactive(base.gameObject);
		this.updateAction = new Action(this.UpdateHide);
		this.AnimationTimer = 0f;
		this.AlphaLoopTimer = 0f;
		this.flashCount = 0;
	}

	public void UpdateShow()
	{
		this.AnimationTimer += global::UnityEngine.Time.deltaTime;
		float rate = this.AnimationTimer / this.AnimationTime;
		if (rate >= 1f)
		{
			rate = 1f;
			// AnimationTimer is not reset, so the next frame clamps again, raises flashCount to 2
			// and moves to UpdateStay.
			this.flashCount++;
			if (this.flashCount < 2)
			{
				this.updateAction = new Action(this.UpdateShow);
			}
			else
			{
				this.updateAction = new Action(this.UpdateStay);
			}
		}
		this.objTriangles.transform.localScale = Vector3.one * Mathf.Lerp(0f, 1f, rate);
		// The mark shrinks from 2.25 to 1 while the triangles grow from 0 to 1; at 0.15 s the mark
		// is at 1.625 and the triangles at 0.5.
		this.spMark.transform.localScale = Vector3.one * Mathf.Lerp(2.25f, 1f, rate);
	}

	public void UpdateStay()
	{
		this.AlphaLoopTimer += global::UnityEngine.Time.deltaTime;
		// The angle in degrees is 360 times the elapsed time, so with AlphaLoopTime 0.5 alpha
		// peaks at 1 at 0.25 s and returns to 0 at 0.5 s.
		float alpha = Mathf.Sin(180f * this.AlphaLoopTimer / this.AlphaLoopTime * 0.0174532924f);
		this.spMark.color = new Color(GimmickRangeController.ZONE_COLOR.r, GimmickRangeController.ZONE_COLOR.g, GimmickRangeController.ZONE_COLOR.b, alpha);
		if (this.spTri != null)
		{
			for (int i = 0; i < this.spTri.Length; i++)
			{
				this.spTri[i].color = new Color(GimmickRangeController.ZONE_COLOR.r, GimmickRangeController.ZONE_COLOR.g, GimmickRangeController.ZONE_COLOR.b, alpha);
			}
		}
	}

	public void UpdateHide()
	{
		this.AnimationTimer += global::UnityEngine.Time.deltaTime;
		float rate = this.AnimationTimer / this.HideTime;
		if (rate >= 1f)
		{
			rate = 1f;
			// Clearing updateAction ends all per-frame work until Show is called again.
			this.updateAction = null;
		}
		this.spMark.transform.localScale = Vector3.one * Mathf.Lerp(1f, 0f, rate);
		this.objTriangles.transform.localScale = Vector3.one * Mathf.Lerp(1f, 0f, rate);
	}
}
