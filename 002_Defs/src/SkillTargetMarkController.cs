/*
 * Plays a target-lock mark: after Show, an outer circle shrinks onto the target, then an inner
 * circle grows and turns into place, and both hold. Show tints both sprites from a per-kind color
 * table; Reset keeps those RGB values but zeroes alpha, scale and rotation; SetAction then starts
 * the first phase. The phase is an int in action_state, and Update dispatches on it each frame.
 * Every phase advance goes through SetAction, which zeroes the shared timer so the next phase
 * measures from 0.
 */
using UnityEngine;

public class SkillTargetMarkController : MonoBehaviour
{
	public struct Config
	{
		public struct Time
		{
			/// <summary>
			/// Seconds per phase; the outer phase runs first, then the inner.
			/// </summary>
			public static readonly float OutCircleScale = 0.25f;

			public static readonly float InCircleScale = 0.15f;
		}

		public struct VertexColor
		{
			/// <summary>
			/// Indexed by (int)SkillKind in Show, so a kind must map inside these 19 entries.
			/// </summary>
			public static readonly Color[] FromSkind = new Color[]
			{
				new Color(1f, 0.14117648f, 0f, 1f),
				new Color(0f, 1f, 0.7058824f, 1f),
				new Color(1f, 0.32941177f, 0f, 1f),
				new Color(0.32941177f, 0f, 0.60784316f, 1f),
				new Color(1f, 0.9411765f, 0f, 1f),
				new Color(1f, 0.32941177f, 0f, 1f),
				new Color(0f, 1f, 0.7058824f, 1f),
				new Color(1f, 0.32941177f, 0f, 1f),
				new Color(1f, 0f, 0.65882355f, 1f),
				new Color(1f, 0.14117648f, 0f, 1f),
				new Color(0.6313726f, 0f, 0.35686275f, 1f),
				new Color(0.32941177f, 0f, 0.60784316f, 1f),
				new Color(1f, 0.32941177f, 0f, 1f),
				new Color(0.32941177f, 0f, 0.60784316f, 1f),
				new Color(1f, 1f, 1f, 1f),
				new Color(0.32941177f, 0f, 0.60784316f, 1f),
				new Color(1f, 0.32941177f, 0f, 1f),
				new Color(1f, 1f, 1f, 1f),
				new Color(0.7764706f, 0f, 1f, 1f)
			};
		}
	}

	[SerializeField]
	private GameObject objInCircle;

	[SerializeField]
	private GameObject objOutCircle;

	private tk2dCustomSprite spInCircle;

	private tk2dCustomSprite spOutCircle;

	private float timer;

	/// <summary>
	/// Phase codes for action_state; with None, Update does nothing.
	/// </summary>
	private const int None = 0;

	private const int OutCircleScale = 1;

	private const int InCircleScale = 2;

	private const int StayFinished = 3;

	private int action_state;

	private void Reset()
	{
		// The RGB read here was set by Show just before, so only alpha is cleared and the tint
		// survives the reset.
		this.spInCircle.color = this.GetColor32(this.spInCircle.color.r * 255f, this.spInCircle.color.g * 255f, this.spInCircle.color.b * 255f, 0f);
		this.spOutCircle.color = this.GetColor32(this.spOutCircle.color.r * 255f, this.spOutCircle.color.g * 255f, this.spOutCircle.color.b * 255f, 0f);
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
		// A state value outside the three phase codes falls through every branch and draws
		// nothing.
		if (this.spInCircle != null && this.spOutCircle != null && this.action_state != None)
		{
			int state = this.action_state;
			if (state != OutCircleScale)
			{
				if (state != InCircleScale)
				{
					if (state == StayFinished)
					{
						this.ACT_StayFinished(Time.deltaTime);
					}
				}
				else
				{
					this.ACT_InCircleScale(Time.deltaTime);
				}
			}
			else
			{
				this.ACT_OutCircleScale(Time.deltaTime);
			}
		}
	}

	public void Show(SkillKind sKind)
	{
		UnityUtility.Active(base.gameObject);
		if (this.spInCircle != null && this.spOutCircle != null)
		{
			this.spInCircle.color = SkillTargetMarkController.Config.VertexColor.FromSkind[(int)sKind];
			this.spOutCircle.color = SkillTargetMarkController.Config.VertexColor.FromSkind[(int)sKind];
		}
		this.Reset();
		this.SetAction(OutCircleScale);
	}

	public void Hide()
	{
		this.SetAction(None);
		UnityUtility.Deactive(base.gameObject);
	}

	private void ACT_None(float deltaTime)
	{
	}

	private void ACT_OutCircleScale(float deltaTime)
	{
		this.timer += deltaTime;
		// Example: timer 0.125 gives rate 0.5, so alpha 0.85 and scale 1.7375; at rate 1 the phase
		// advances, but this frame still draws alpha 0.95 and scale 0.975.
		float rate = this.timer / SkillTargetMarkController.Config.Time.OutCircleScale;
		if (rate >= 1f)
		{
			rate = 1f;
			this.SetAction(InCircleScale);
		}
		float alpha = Mathf.Lerp(0.75f, 0.95f, rate);
		float scale = Mathf.Lerp(2.5f, 0.975f, rate);
		// Only the outer sprite changes here; the inner stays at scale 0 and alpha 0 from Reset.
		this.spOutCircle.color = this.GetColor32(this.spOutCircle.color.r * 255f, this.spOutCircle.color.g * 255f, this.spOutCircle.color.b * 255f, alpha * 255f);
		this.spOutCircle.gameObject.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, -Time.time * 32f));
		this.spOutCircle.gameObject.transform.localScale = new Vector3(scale, scale, scale);
	}

	private void ACT_InCircleScale(float deltaTime)
	{
		this.timer += deltaTime;
		float rate = this.timer / SkillTargetMarkController.Config.Time.InCircleScale;
		if (rate >= 1f)
		{
			rate = 1f;
			this.SetAction(StayFinished);
		}
		float alpha = Mathf.Lerp(0.5f, 0.95f, rate);
		// LerpAngle takes the shorter way round, so the inner turns from 270 up through 360, a
		// 90-degree turn rather than 270; at rate 0.5, z is 315.
		float z = Mathf.LerpAngle(270f, 0f, rate);
		// Scale ends at 1.05, a small overshoot that ACT_StayFinished sets back to 1 on the next
		// frame.
		float scale = Mathf.Lerp(0f, 1.05f, rate);
		this.spInCircle.color = this.GetColor32(this.spInCircle.color.r * 255f, this.spInCircle.color.g * 255f, this.spInCircle.color.b * 255f, alpha * 255f);
		this.spInCircle.gameObject.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, z));
		this.spInCircle.gameObject.transform.localScale = new Vector3(scale, scale, scale);
		// The outer circle is pinned at full alpha and scale 1 while the inner one animates.
		this.spOutCircle.color = this.GetColor32(this.spOutCircle.color.r * 255f, this.spOutCircle.color.g * 255f, this.spOutCircle.color.b * 255f, 255f);
		this.spOutCircle.gameObject.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, -Time.time * 32f));
		this.spOutCircle.gameObject.transform.localScale = Vector3.one;
	}

	private void ACT_StayFinished(float deltaTime)
	{
		// Everything here is fixed except the outer spin, which keeps following Time.time; the
		// timer is no longer advanced.
		this.spInCircle.color = this.GetColor32(this.spInCircle.color.r * 255f, this.spInCircle.color.g * 255f, this.spInCircle.color.b * 255f, 255f);
		this.spInCircle.gameObject.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));
		this.spInCircle.gameObject.transform.localScale = Vector3.one;
		this.spOutCircle.color = this.GetColor32(this.spOutCircle.color.r * 255f, this.spOutCircle.color.g * 255f, this.spOutCircle.color.b * 255f, 255f);
		this.spOutCircle.gameObject.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, -Time.time * 32f));
		this.spOutCircle.gameObject.transform.localScale = Vector3.one;
	}

	private void SetAction(int state)
	{
		this.action_state = state;
		this.timer = 0f;
	}

	private Color32 GetColor32(float r255, float g255, float b255, float a255)
	{
		// Casting to byte drops the fraction; for example 0.95 * 255 = 242.25 becomes 242.
		return new Color32((byte)r255, (byte)g255, (byte)b255, (byte)a255);
	}
}
