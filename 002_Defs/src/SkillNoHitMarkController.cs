/*
 * Plays a two-sprite circle mark whose per-frame behavior is a swappable delegate that takes the
 * frame delta. Show activates the object, clears scale, rotation and alpha through Reset, then
 * installs the grow phase; SetAction swaps the delegate and zeroes the shared timer. Phases run
 * grow, then hold until the pulse peaks, then an endless alpha pulse, while the two sprites
 * counter-rotate throughout. Hide installs an empty phase before deactivating.
 */
using System;
using UnityEngine;

public class SkillNoHitMarkController : MonoBehaviour
{
	[SerializeField]
	private GameObject objInCircle;

	[SerializeField]
	private GameObject objOutCircle;

	private tk2dCustomSprite spInCircle;

	private tk2dCustomSprite spOutCircle;

	/// <summary>
	/// Null until Show, which keeps Update idle before then.
	/// </summary>
	private Action<float> action;

	private float timer;

	private static readonly float AnimTime_InCircleScale = 0.35f;

	private void Reset()
	{
		this.spInCircle.color = new Color32(1, 1, 1, 0);
		this.spOutCircle.color = new Color32(1, 1, 1, 0);
		this.spInCircle.gameObject.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));
		this.spOutCircle.gameObject.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));
		this.spInCircle.gameObject.transform.localScale = Vector3.zero;
		this.spOutCircle.gameObject.transform.localScale = Vector3.zero;
		this.timer = 0f;
	}

	private void Awake()
	{
		this.spInCircle = this.objInCircle.GetComponent<tk2dCustomSprite>();
		this.spOutCircle = this.objOutCircle.GetComponent<tk2dCustomSprite>();
	}

	private void Start()
	{
		this.Reset();
	}

	private void Update()
	{
		if (this.spInCircle != null && this.spOutCircle != null && this.action != null)
		{
			this.action(Time.deltaTime);
		}
	}

	public void Show()
	{
		UnityUtility.Active(base.gameObject);
		this.Reset();
		this.SetAction(new Action<float>(this.ACT_InCircleScale));
	}

	public void Hide()
	{
		this.SetAction(new Action<float>(this.ACT_None));
		UnityUtility.Deactive(base.gameObject);
	}

	private void ACT_None(float deltaTime)
	{
	}

	private void ACT_InCircleScale(float deltaTime)
	{
		this.timer += deltaTime;
		// Example: timer 0.175 gives rate 0.5, so alpha 0.275 and scale 0.5; at rate 1 the phase
		// switches, but this frame still draws the end values.
		float rate = this.timer / SkillNoHitMarkController.AnimTime_InCircleScale;
		if (rate >= 1f)
		{
			rate = 1f;
			this.SetAction(new Action<float>(this.ACT_ScaleFinished));
		}
		float alpha = Mathf.Lerp(0f, 0.55f, rate);
		float scale = Mathf.Lerp(0f, 1f, rate);
		this.spInCircle.color = new Color(1f, 1f, 1f, alpha);
		// Angles come from Time.time, not the phase timer, so the spin carries across phase
		// changes at 32 degrees per second, inner and outer in opposite directions.
		this.spInCircle.gameObject.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, -Time.time * 32f));
		this.spInCircle.gameObject.transform.localScale = new Vector3(scale, scale, scale);
		this.spOutCircle.color = new Color(1f, 1f, 1f, alpha);
		this.spOutCircle.gameObject.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, Time.time * 32f));
		this.spOutCircle.gameObject.transform.localScale = new Vector3(scale, scale, scale);
	}

	private void ACT_ScaleFinished(float deltaTime)
	{
		this.timer += deltaTime;
		this.spInCircle.color = new Color(1f, 1f, 1f, 0.55f);
		this.spInCircle.gameObject.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, -Time.time * 32f));
		this.spInCircle.gameObject.transform.localScale = Vector3.one;
		this.spOutCircle.color = new Color(1f, 1f, 1f, 0.55f);
		this.spOutCircle.gameObject.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, Time.time * 32f));
		this.spOutCircle.gameObject.transform.localScale = Vector3.one;
		// Waiting for the peak makes ACT_Stay start near 0.2 + 0.35 = 0.55, the alpha held here,
		// so the handover shows no jump.
		if (this.AlphaRate > 0.995f)
		{
			this.SetAction(new Action<float>(this.ACT_Stay));
		}
	}

	private void ACT_Stay(float deltaTime)
	{
		this.timer += deltaTime;
		float alphaRate = this.AlphaRate;
		this.spInCircle.color = new Color(1f, 1f, 1f, 0.2f + 0.35f * alphaRate);
		this.spInCircle.gameObject.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, -Time.time * 32f));
		this.spInCircle.gameObject.transform.localScale = Vector3.one;
		this.spOutCircle.color = new Color(1f, 1f, 1f, 0.2f + 0.35f * alphaRate);
		this.spOutCircle.gameObject.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, Time.time * 32f));
		this.spOutCircle.gameObject.transform.localScale = Vector3.one;
	}

	private void SetAction(Action<float> nextAction)
	{
		this.action = nextAction;
		this.timer = 0f;
	}

	private float AlphaRate
	{
		get
		{
			// 1.65 half-turns per second gives a cycle of about 1.21 s; clamping negatives to 0
			// makes the Stay alpha rest at 0.2 for half of each cycle.
			float cos = Mathf.Cos(Time.time * 3.14159274f * 1.65f);
			return (cos >= 0f) ? cos : 0f;
		}
	}
}
