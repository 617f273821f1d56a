/*
 * Shows a unit's charge level. SetLv stores the level and maximum, picks which of the zero,
 * in-progress and max indicators and the number are visible, then reapplies the stored alpha.
 * Update, unless paused, pulses the scale while charged and refreshes the display each frame.
 */
using UnityEngine;

public class UnitViewChargeController : MonoBehaviour
{
	public GameObject lv0chargeObj;
	public GameObject lvNoMaxObj;
	public GameObject lvMaxObj;
	public GameObject lvCountObj;
	public GameObject chargeTextObj;
	tk2dSprite lv0charge;
	tk2dTextMesh lvCount;
	tk2dBaseSprite[] sprites;
	private bool isPause = false;
	private float alpha;
	private int Lv { get; set; }
	private int MaxLv { get; set; }
	/// <summary>
	/// A maximum of zero or less means no charge, and UpdateText then hides every indicator.
	/// </summary>
	public bool HasCharge { get { return MaxLv > 0; } }


	public bool IsPause {
		set {
			isPause = value;
		}
	}

	void Awake() {
		lvCount = lvCountObj.GetComponent<tk2dTextMesh>();
		lv0charge = lv0chargeObj.GetComponent<tk2dSprite>();
		// Inactive children are included so sprites that UpdateText turns on later still receive
		// alpha.
		sprites = this.gameObject.GetComponentsInChildren<tk2dBaseSprite>(true);
	}

	void Update()
	{
		if(isPause) {
			return;
		}
		PumpAnimation();
		UpdateText();
	}

	void PumpAnimation() {
		// Pulses only for levels 1 to MaxLv while this object itself is active.
		if (this.Lv != 0 && this.Lv <= this.MaxLv && this.gameObject.activeSelf)
		{
			float cycle = 1.5f;
			// Runs at 1.5 cycles per second; only the positive half grows the scale, up to 1.2 at
			// x = 1, and the negative half holds it at 1.
			float x = Mathf.Cos(Time.time * Mathf.PI * 2 * cycle);
			if (x > 0)
			{
				this.transform.localScale = new Vector3(0.2f * x + 1f, 0.2f * x + 1f, 1f);
			}
			else {
				this.transform.localScale = Vector3.one;
			}
		}
	}
	public void SetLv(int lv, int max) {
		this.MaxLv = max;
		this.Lv = lv;
		UpdateText();
	}

	/// <summary>
	/// Only stores the value; sprites get it when UpdateAlpha runs, which UpdateText calls.
	/// </summary>
	public void SetAlpha(float _alpha) {
		alpha = _alpha;
	}

	public void UpdateAlpha()
	{
		if(lvCount != null && lvCount.gameObject.activeInHierarchy) {
			var color = lvCount.color;
			lvCount.color = new Color( color.r, color.g, color.b, alpha);
			lvCount.Commit();
		}

		if(lv0charge != null && lv0charge.gameObject.activeInHierarchy) {
			var color = lv0charge.color;
			lv0charge.color = new Color( color.r, color.g, color.b, alpha);
		}

		foreach( var sprite in sprites) {
			if(sprite == null || !sprite.gameObject.activeInHierarchy) {
				continue;
			}
			var color = sprite.color;
			sprite.color = new Color( color.r, color.g, color.b, alpha);
		}
	}

	void UpdateText()
	{
		if (HasCharge == false)
		{
			UnityUtility.Deactive(lv0chargeObj);
			UnityUtility.Deactive(chargeTextObj);
			UnityUtility.Deactive(lvNoMaxObj);
			UnityUtility.Deactive(lvMaxObj);
			UnityUtility.Deactive(lvCount.gameObject);
			return;
		}
		UnityUtility.Active(lvCount.gameObject);
		lvCount.text = this.Lv.ToString();
		lvCount.Commit();
		if (Lv == 0)
		{
			UnityUtility.Active(lv0chargeObj);
			UnityUtility.Deactive(chargeTextObj);
			UnityUtility.Deactive(lvNoMaxObj);
			UnityUtility.Deactive(lvMaxObj);
		}
		else {
			UnityUtility.Deactive(lv0chargeObj);
			UnityUtility.Active(chargeTextObj);
			// At the maximum, e.g. SetLv(3, 3), the max indicator replaces the not-yet-max one.
			if (Lv == MaxLv)
			{
				UnityUtility.Deactive(lvNoMaxObj);
				UnityUtility.Active(lvMaxObj);
			}
			else {
				UnityUtility.Active(lvNoMaxObj);
				UnityUtility.Deactive(lvMaxObj);
			}
		}
		UpdateAlpha();
	}
}
