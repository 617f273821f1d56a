/*
 * Animates a range ring in one of two modes chosen by isTargetObject. In the non-target mode the
 * inner and outer marks counter-rotate endlessly and every collected sprite pulses in alpha. In
 * target mode, Show restarts a 0.3 s intro in which the inner mark shrinks and turns into place,
 * after which only the outer mark keeps spinning. The mask sprites then take a color from the
 * per-kind table, indexed by the SkillKind passed to Show.
 */
using UnityEngine;

public class SkillRangeController : MonoBehaviour
{
	public GameObject OutMarkObj;

	public GameObject InMarkObj;

	public static readonly Color[] SkillTargetColorTable = new Color[]
	{
		new Color(0.65f, 0f, 0f, 1f),
		new Color(0f, 0.25f, 0.65f, 1f),
		new Color(0f, 0.65f, 0f, 1f),
		new Color(0.85f, 0.85f, 0f, 1f),
		new Color(0.55f, 0f, 0.55f, 1f),
		new Color(1f, 1f, 1f, 1f)
	};

	/// <summary>
	/// Indexed by (int)SkillKind in SetAttrAlpha, so every kind passed to Show must map inside
	/// these 18 entries.
	/// </summary>
	public static readonly Color[] SkillTargetColorTableByCategory = new Color[]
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
		new Color(1f, 1f, 1f, 1f)
	};

	private float animTimer;

	/// <summary>
	/// 0 while the target intro runs and 1 once it has finished; only InitTargetAnimation sets it
	/// back to 0.
	/// </summary>
	private int state;

	private tk2dCustomSprite[] sprites;

	public float target_colorR = 0.65f;

	public float target_colorG;

	public float target_colorB;

	public float target_outcolorR = 0.54f;

	public float target_outcolorG;

	public float target_outcolorB;

	public bool isTargetObject;

	private GameUtility.Attr attribute = GameUtility.Attr.Num;

	private SkillKind skillKind = SkillKind.Num;

	private void Awake()
	{
		// Collected once; GetComponentsInChildren without includeInactive skips children that are
		// inactive at this point, and SetAlpha and SetAttrAlpha never tint those.
		this.sprites = base.gameObject.GetComponentsInChildren<tk2dCustomSprite>();
	}

	private void Update()
	{
		if (this.isTargetObject)
		{
			this.TargetAnimation();
		}
		else
		{
			this.RoleAnimation();
		}
	}

	private void RoleAnimation()
	{
		float time = Time.time;
		// Degrees per second measured from Time.time, so the spin stays continuous across Show
		// calls; outer and inner turn in opposite directions.
		float rotSpeed = 20f;
		this.OutMarkObj.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, -time * rotSpeed));
		this.InMarkObj.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, time * rotSpeed));
		this.SetAlpha();
	}

	private void TargetAnimation()
	{
		float introTime = 0.3f;
		float time = Time.time;
		float rotSpeed = 32f;
		float rate = 0f;
		float scale = 0f;
		float angle = 0f;
		this.animTimer += Time.deltaTime;
		// Example: animTimer 0.15 gives rate 0.5, scale 1.625 and angle 242.5. Once state is 1 the
		// else branch is taken on every later frame.
		if (this.state == 0 && this.animTimer < introTime)
		{
			rate = this.animTimer / introTime;
			scale = Mathf.Lerp(2.25f, 1f, rate);
			angle = Mathf.Lerp(125f, 360f, rate);
		}
		else
		{
			this.state = 1;
			scale = 1f;
			angle = 360f;
		}
		this.InMarkObj.transform.localScale = new Vector3(scale, scale, scale);
		this.InMarkObj.transform.localRotation = Quaternion.Euler(0f, 0f, angle);
		this.OutMarkObj.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, -time * rotSpeed));
		// Uses the kind stored by InitTargetAnimation, so Show must have run with a valid kind
		// before the first target-mode Update.
		this.SetAttrAlpha(1f, this.skillKind);
	}

	public void InitTargetAnimation(GameUtility.Attr attr, SkillKind sKind)
	{
		float startScale = 2.25f;
		this.animTimer = 0f;
		this.state = 0;
		this.attribute = attr;
		this.skillKind = sKind;
		// Non-mask sprites start at alpha 0.15 and jump to 1 on the next TargetAnimation frame;
		// likewise the 45-degree start angle is replaced next frame by the lerp, which begins at
		// 125.
		this.SetAttrAlpha(0.15f, sKind);
		this.InMarkObj.transform.localScale = new Vector3(startScale, startScale, startScale);
		this.InMarkObj.transform.localRotation = Quaternion.Euler(0f, 0f, 45f);
	}

	public void Show(GameUtility.Attr attr, SkillKind sKind)
	{
		if (!base.gameObject.activeSelf)
		{
			base.gameObject.SetActive(true);
		}
		if (this.isTargetObject)
		{
			this.InitTargetAnimation(attr, sKind);
		}
		else
		{
			this.SetAlpha();
		}
	}

	public void Hide()
	{
		if (base.gameObject.activeSelf)
		{
			base.gameObject.SetActive(false);
		}
	}

	private void SetAlpha()
	{
		float time = Time.time;
		float frequency = 1f;
		// Example: the cosine swings between -1 and 1 once per second, so alpha ranges from 0 to
		// 0.4 for the non-target ring and from 0.3 to 0.7 for a target.
		float alpha = Mathf.Cos(time * 3.14159274f * 2f * frequency) * 0.2f + ((!this.isTargetObject) ? 0.2f : 0.5f);
		this.SetAlpha(alpha);
	}

	private void SetAlpha(float alpha)
	{
		tk2dCustomSprite[] spriteArray = this.sprites;
		for (int i = 0; i < spriteArray.Length; i++)
		{
			tk2dCustomSprite sprite = spriteArray[i];
			// Sprites are matched by object name: the two mask names take fixed opaque colors from
			// the public fields, and every other sprite takes white with the given alpha.
			if (this.isTargetObject && sprite.name == "InMask")
			{
				sprite.color = new Color(this.target_colorR, this.target_colorG, this.target_colorB, 1f);
			}
			else if (this.isTargetObject && sprite.name == "OutMask")
			{
				sprite.color = new Color(this.target_outcolorR, this.target_outcolorG, this.target_outcolorB, 1f);
			}
			else
			{
				sprite.color = new Color(1f, 1f, 1f, alpha);
			}
		}
	}

	private void SetAttrAlpha(float alpha, SkillKind sKind)
	{
		tk2dCustomSprite[] spriteArray = this.sprites;
		for (int i = 0; i < spriteArray.Length; i++)
		{
			tk2dCustomSprite sprite = spriteArray[i];
			if (this.isTargetObject && (sprite.name == "InMask" || sprite.name == "OutMask"))
			{
				// The alpha argument does not reach the masks; they take the table color, whose
				// alpha is 1.
				sprite.color = SkillRangeController.SkillTargetColorTableByCategory[(int)sKind];
			}
			else
			{
				sprite.color = new Color(1f, 1f, 1f, alpha);
			}
		}
	}
}
