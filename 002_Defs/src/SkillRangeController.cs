using UnityEngine;

/// <summary>
/// Range ring for a skill. As a role marker it spins and pulses its alpha. As a target marker it
/// shrinks and rotates into place, then takes its colour from the skill kind.
/// </summary>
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
	/// Indexed by (int)SkillKind in SetAttrAlpha. The length must cover every kind that is passed
	/// in, or the lookup throws.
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

	private int state;

	private tk2dCustomSprite[] sprites;

	public float target_colorR = 0.65f;

	public float target_colorG;

	public float target_colorB;

	public float target_outcolorR = 0.54f;

	public float target_outcolorG;

	public float target_outcolorB;

	public bool isTargetObject;

	/// <summary>
	/// Num is used as an unset marker until InitTargetAnimation assigns a real value.
	/// </summary>
	private GameUtility.Attr attribute = GameUtility.Attr.Num;

	private SkillKind skillKind = SkillKind.Num;

	private void Awake()
	{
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
		float num = 20f;
		this.OutMarkObj.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, -time * num));
		this.InMarkObj.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, time * num));
		this.SetAlpha();
	}

	private void TargetAnimation()
	{
		float num = 0.3f;
		float time = Time.time;
		float num2 = 32f;
		float d = 0f;
		float z = 0f;
		float z2 = 0f;
		this.animTimer += Time.deltaTime;
		// State 0 is the intro, which lasts 0.3 s. Once state becomes 1 it stays there until
		// InitTargetAnimation runs again.
		if (this.state == 0 && this.animTimer < num)
		{
			d = this.animTimer / num;
			// Example: 0.15 s in, the scale is 1.625 and the rotation is 242.5 degrees.
			z = Mathf.Lerp(2.25f, 1f, d);
			z2 = Mathf.Lerp(125f, 360f, d);
		}
		else
		{
			this.state = 1;
			z = 1f;
			z2 = 360f;
		}
		this.InMarkObj.transform.localScale = new Vector3(z, z, z);
		this.InMarkObj.transform.localRotation = Quaternion.Euler(0f, 0f, z2);
		this.OutMarkObj.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, -time * num2));
		// Called every frame, so the kind colour keeps being reapplied to the mask sprites. This
		// overrides the faint 0.15 alpha set in InitTargetAnimation.
		this.SetAttrAlpha(1f, this.skillKind);
	}

	public void InitTargetAnimation(GameUtility.Attr attr, SkillKind sKind)
	{
		float num = 2.25f;
		this.animTimer = 0f;
		this.state = 0;
		this.attribute = attr;
		this.skillKind = sKind;
		this.SetAttrAlpha(0.15f, sKind);
		this.InMarkObj.transform.localScale = new Vector3(num, num, num);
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
		float num = 1f;
		// Alpha oscillates about once per second: from 0 to 0.4 for role markers, and from 0.3 to
		// 0.7 for target markers.
		float a = Mathf.Cos(time * 3.14159274f * 2f * num) * 0.2f + ((!this.isTargetObject) ? 0.2f : 0.5f);
		this.SetAlpha(a);
	}

	private void SetAlpha(float a)
	{
		tk2dCustomSprite[] array = this.sprites;
		for (int i = 0; i < array.Length; i++)
		{
			tk2dCustomSprite tk2dCustomSprite = array[i];
			// Mask sprites are matched by object name. Renaming "InMask" or "OutMask" in the
			// prefab would drop them into the plain white branch.
			if (this.isTargetObject && tk2dCustomSprite.name == "InMask")
			{
				tk2dCustomSprite.color = new Color(this.target_colorR, this.target_colorG, this.target_colorB, 1f);
			}
			else if (this.isTargetObject && tk2dCustomSprite.name == "OutMask")
			{
				tk2dCustomSprite.color = new Color(this.target_outcolorR, this.target_outcolorG, this.target_outcolorB, 1f);
			}
			else
			{
				tk2dCustomSprite.color = new Color(1f, 1f, 1f, a);
			}
		}
	}

	private void SetAttrAlpha(float a, SkillKind sKind)
	{
		tk2dCustomSprite[] array = this.sprites;
		for (int i = 0; i < array.Length; i++)
		{
			tk2dCustomSprite tk2dCustomSprite = array[i];
			if (this.isTargetObject && (tk2dCustomSprite.name == "InMask" || tk2dCustomSprite.name == "OutMask"))
			{
				tk2dCustomSprite.color = SkillRangeController.SkillTargetColorTableByCategory[(int)sKind];
			}
			else
			{
				tk2dCustomSprite.color = new Color(1f, 1f, 1f, a);
			}
		}
	}
}
