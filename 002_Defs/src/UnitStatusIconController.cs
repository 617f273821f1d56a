using UnityEngine;

/// <summary>
/// One status icon under a unit: a buff or debuff (by BuffType), a seal (the seal slot's BuffType
/// with the seal mark on), or a state shown only as an icon (BuffTypeOnlyIcon: charging, an auto
/// skill). GameFactory.CreateUnitStatusIcon builds it and UnitController.RefreshBuffIcon lines the
/// icons up; all icons blink together on the shared timer that GameMainController advances.
/// </summary>
public class UnitStatusIconController : MonoBehaviour
{
	/// <summary>
	/// Sprite of each BuffType's icon, indexed by GameUtility.GetBuffTypeIndex (the BuffType
	/// number, 0 to End - 1): "ico_status" and the number in two digits, e.g. AtkUp (2) is
	/// "ico_status02". The menu's explanation list reads the same names.
	/// </summary>
	public static readonly string[] UnitStatusIconName = BuildStatusIconNames();

	/// <summary>
	/// Sprite of each BuffTypeOnlyIcon state, indexed by GameUtility.GetBuffTypeIndexOnlyIcon; None
	/// has no icon.
	/// </summary>
	public static readonly string[] UnitEtcIconName = new string[]
	{
		string.Empty,          // BuffTypeOnlyIcon.None
		"ico_status_charge",   // BuffTypeOnlyIcon.Charge
		"ico_status_autoskill" // BuffTypeOnlyIcon.AutoSkill
	};

	/// <summary>How long one pop (the icon swelling and settling) lasts, in seconds.</summary>
	public const float PopTime = 0.4f;

	/// <summary>How far a pop swells the icon at its peak (1.5 = half again its size).</summary>
	public const float PopScale = 1.5f;

	/// <summary>One blink period of the seal mark, in seconds.</summary>
	public const float BlinkTime = 1.0f;

	private static float sharedTimer;

	[SerializeField] private tk2dSprite iconSprite;
	[SerializeField] private tk2dSprite sealSprite;
	[SerializeField] private tk2dTextMesh turnText;

	private BuffType type = BuffType.None;
	private BuffTypeOnlyIcon onlyIconType = BuffTypeOnlyIcon.None;
	private bool isSeal;
	private float popTimer = -1f;
	private Vector3 baseScale = Vector3.one;

	private static string[] BuildStatusIconNames()
	{
		string[] names = new string[(int)BuffType.End];
		for (int i = 0; i < names.Length; i++)
		{
			names[i] = string.Format("ico_status{0:D2}", i);
		}
		return names;
	}

	/// <summary>
	/// Advances the blink shared by every status icon; the game main calls it once a frame.
	/// </summary>
	public static void UpdateTimer(float deltaTime)
	{
		sharedTimer += deltaTime;
		if (sharedTimer >= BlinkTime)
		{
			sharedTimer -= BlinkTime * Mathf.Floor(sharedTimer / BlinkTime);
		}
	}

	/// <summary>The buff this icon shows (None for a state shown only as an icon).</summary>
	public BuffType Type
	{
		get { return this.type; }
	}

	/// <summary>
	/// Sets what the icon shows. An icon-only state wins over the buff type when both are given.
	/// A pooled icon is built again for each use, so everything is reset here.
	/// </summary>
	public void Build(BuffType _type, BuffTypeOnlyIcon _onlyIconType, bool _isSeal)
	{
		this.type = _type;
		this.onlyIconType = _onlyIconType;
		this.isSeal = _isSeal;
		this.popTimer = -1f;
		this.baseScale = Vector3.one;
		this.transform.localScale = this.baseScale;

		string spriteName = this.SpriteName;
		if (this.iconSprite != null && !string.IsNullOrEmpty(spriteName))
		{
			this.iconSprite.SetSprite(spriteName);
		}
		if (this.sealSprite != null)
		{
			this.sealSprite.gameObject.SetActive(_isSeal);
		}
		this.SetTurn(0);
	}

	/// <summary>
	/// The sprite name for what the icon shows, empty when there is none.
	/// </summary>
	public string SpriteName
	{
		get
		{
			if (this.onlyIconType != BuffTypeOnlyIcon.None)
			{
				int etc = GameUtility.GetBuffTypeIndexOnlyIcon(this.onlyIconType);
				return (0 <= etc && etc < UnitEtcIconName.Length) ? UnitEtcIconName[etc] : string.Empty;
			}
			int index = GameUtility.GetBuffTypeIndex(this.type);
			return (index > 0) ? UnitStatusIconName[index] : string.Empty;
		}
	}

	/// <summary>
	/// Shows the turns left beside the icon; 0 or less hides the number.
	/// </summary>
	public void SetTurn(int turn)
	{
		if (this.turnText == null)
		{
			return;
		}
		this.turnText.gameObject.SetActive(turn > 0);
		this.turnText.text = turn > 0 ? turn.ToString() : string.Empty;
		this.turnText.Commit();
	}

	/// <summary>
	/// Pops the icon when it shows this buff (or its seal); other icons ignore the call, so a unit
	/// can offer it to all its icons.
	/// </summary>
	public void StartPop(BuffType _type)
	{
		if (this.onlyIconType == BuffTypeOnlyIcon.None && this.type == _type && _type != BuffType.None)
		{
			this.StartPop();
		}
	}

	/// <summary>
	/// Pops the icon when it shows this icon-only state.
	/// </summary>
	public void StartPop(BuffTypeOnlyIcon _type)
	{
		if (_type != BuffTypeOnlyIcon.None && this.onlyIconType == _type)
		{
			this.StartPop();
		}
	}

	private void StartPop()
	{
		if (this.popTimer < 0f)
		{
			this.baseScale = this.transform.localScale;
		}
		this.popTimer = 0f;
	}

	private void Update()
	{
		if (this.popTimer >= 0f)
		{
			this.popTimer += Time.deltaTime;
			if (this.popTimer < PopTime)
			{
				// Half a sine: up to PopScale at the middle of the pop and back.
				float s = 1f + (PopScale - 1f) * Mathf.Sin(Mathf.PI * this.popTimer / PopTime);
				this.transform.localScale = this.baseScale * s;
			}
			else
			{
				this.transform.localScale = this.baseScale;
				this.popTimer = -1f;
			}
		}

		if (this.isSeal && this.sealSprite != null)
		{
			// The seal mark fades in and out with the shared timer, so all seal marks blink
			// together.
			Color c = this.sealSprite.color;
			c.a = 0.5f + 0.5f * Mathf.Cos(2f * Mathf.PI * sharedTimer / BlinkTime);
			this.sealSprite.color = c;
		}
	}
}
