/*
 * Shows a pop-up text when a field item is picked up, then destroys itself through GameFactory.
 * Show reads the item's aim from master data, picks a label and start offset from aim-indexed
 * tables, and resets to state 0. Update then runs three states in order: rise and fade in, stay,
 * and grow while fading out. For SkillTurn and AwkSkillTurn a number is also shown, and the stay
 * state instead spins it from the first value to the second.
 */
using UnityEngine;

/// <summary>
/// アイテム取得テキスト
/// </summary>
public class GetFieldItemTextController : GameTextController
{
	public GameObject textObj;
	private tk2dTextMesh text;

	public GameObject textNumObj;
	private tk2dTextMesh textNum;

	private FieldItemAim aim;

	private Vector3 startPos;

	/// <summary>
	/// Durations in seconds for the show, stay and hide states, indexed by animationState.
	/// </summary>
	private readonly float[] animationTimes = new float[] { 0.2f, 0.5f, 0.3f };
	private readonly float moveY = 45f;
	private readonly float endScale = 2f;
	private readonly float textScale = 0.9f;

	private int val1;
	private int val2;

	private float animationTimer;
	/// <summary>
	/// 0 is show, 1 is stay and 2 is hide; it also indexes the action table in Update.
	/// </summary>
	private int animationState;

	private tk2dTextMesh[] texts;
	/// <summary>
	/// Sub-steps of the skill spin: 0 is a short wait, 1 is the spin, 2 is a short wait.
	/// </summary>
	private int skillStayState;
	private bool stayFlg;

	void Awake()
	{
		text = textObj.GetComponent<tk2dTextMesh>();
		textNum = textNumObj.GetComponent<tk2dTextMesh>();
	}

	// Use this for initialization
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
		System.Action<float>[] actions = {
			ShowAnimation,
			StayAnimation,
			HideAnimation,
		};

		actions[animationState](Time.deltaTime);
	}

	private void ShowAnimation(float deltaTime)
	{
		animationTimer += deltaTime;

		if (animationTimer < animationTimes[animationState])
		{
			// Quarter-sine ease. At 0.1 s of 0.2 the rate is sin 45° ≈ 0.71, so the text is about
			// 32 units up at alpha 0.71.
			float rate = Mathf.Sin(90 * animationTimer / animationTimes[animationState] * Mathf.Deg2Rad);

			this.gameObject.transform.localPosition = new Vector3(0, rate * moveY, 0);
			SetAlpha(rate);
		}
		else
		{
			this.gameObject.transform.localPosition = new Vector3(0, moveY, 0);
			SetAlpha(1f);
			animationTimer = 0f;
			animationState = 1;
		}
	}

	private void StayAnimation(float deltaTime)
	{
		if (aim == FieldItemAim.SkillTurn || aim == FieldItemAim.AwkSkillTurn)
		{
			SkillStayAnimation(deltaTime);
			return;
		}

		animationTimer += deltaTime;

		if (animationTimer < animationTimes[animationState])
		{
		}
		else
		{
			animationTimer = 0f;
			animationState = 2;
		}
	}

	private void SkillStayAnimation(float deltaTime)
	{
		animationTimer += deltaTime;
		switch (skillStayState)
		{
			case 0:
				{
					if (animationTimer > 0.1f)
					{
						animationTimer = 0f;
						skillStayState = 1;
						// The number is enlarged to 0.9 × 1.3 = 1.17 for the spin.
						textNum.scale = Vector3.one * textScale * 1.3f;
						stayFlg = false;
					}
					break;
				}

			case 1:
				{
					if (animationTimer < 0.3f)
					{
						float rate = animationTimer / 0.3f;
						textNumObj.transform.localRotation = Quaternion.Euler(new Vector3(360f * rate, 0f, 0f));
						// The value swaps from val1 to val2 once, past the halfway point of the
						// 360° spin; stayFlg keeps it from committing again every frame.
						if (!stayFlg && rate > 0.5f)
						{
							textNum.text = val2.ToString();
							textNum.Commit();
							stayFlg = true;
						}
					}
					else
					{
						textNumObj.transform.localRotation = Quaternion.identity;
						textNum.scale = Vector3.one * textScale;
						textNum.Commit();
						animationTimer = 0f;
						skillStayState = 2;
					}
					break;
				}

			case 2:
				{
					if (animationTimer > 0.1f)
					{
						skillStayState = 0;
						animationTimer = 0f;
						// Skips the normal stay timer and goes straight to the hide state.
						animationState = 2;
					}
					break;
				}

			default:
				break;
		}
	}

	private void HideAnimation(float deltaTime)
	{
		animationTimer += deltaTime;

		if (animationTimer < animationTimes[animationState])
		{
			float rate = Mathf.Sin(90 * animationTimer / animationTimes[animationState] * Mathf.Deg2Rad);

			// Over 0.3 s the object scales from 1 to 2 while the alpha falls to 0.
			SetScale(Mathf.Lerp(1f, endScale, rate));
			SetAlpha(1f - rate);
		}
		else
		{
			// アイテム取得テキスト削除
			GameFactory.Instance.DestroyGameText(this.gameObject);
		}
	}

	private void SetAlpha(float alpha)
	{
		// Does nothing until Show has collected the text meshes.
		if (texts == null) return;

		for (int i = 0; i < texts.Length; ++i)
		{
			tk2dTextMesh text = texts[i];

			Color colorBefore = text.color;
			text.color = new Color(colorBefore.r, colorBefore.g, colorBefore.b, alpha);
			text.Commit();
		}
	}

	private void SetScale(float scale)
	{
		this.gameObject.transform.localScale = Vector3.one * scale;
	}

	public void Show(int id, bool subTarget, int _val1, int _val2)
	{
		this.gameObject.SetActive(true);
		var _model = MasterManager.Instance.GetFieldItem(id);
		this.aim = _model.aim;
		val1 = _val1;
		val2 = _val2;

		string[] aims = {
			StringUtility.Game.FieldItem.ATKUP,
			StringUtility.Game.FieldItem.DEFUP,
			StringUtility.Game.FieldItem.MOVUP,
			StringUtility.Game.FieldItem.CRIUP,
			StringUtility.Game.FieldItem.DODUP,
			string.Empty,
			StringUtility.Game.FieldItem.SKILL,
			StringUtility.Game.FieldItem.AWK_ATKUP,
			StringUtility.Game.FieldItem.AWK_SHIELD,
			string.Empty,
			StringUtility.Game.FieldItem.SKILL,
			string.Empty,
			string.Empty
		};

		Vector3[] startPoses = {
			new Vector3(-62f, 0, 0),
			new Vector3(-62f, 0, 0),
			new Vector3(-62f, 0, 0),
			new Vector3(-72f, 0, 0),
			new Vector3(-62f, 0, 0),
			Vector3.zero,
			new Vector3(-61f, 0, 0),
			new Vector3(-62f, 0, 0),
			new Vector3(-76f, 0, 0),
			Vector3.zero,
			new Vector3(-61f, 0, 0),
			Vector3.zero,
			Vector3.zero,
		};

		// Both tables are indexed by the aim's integer value, so the aim must fall within their
		// length.
		text.text = aims[(int)aim];
		text.scale = Vector3.one * textScale;
		text.Commit();
		startPos = startPoses[(int)aim];
		textObj.transform.localPosition = startPos;

		if (aim == FieldItemAim.SkillTurn || aim == FieldItemAim.AwkSkillTurn)
		{
			textNumObj.SetActive(true);
			textNum.text = val1.ToString();
			textNum.scale = Vector3.one * textScale;
			textNum.Commit();
		}
		else
		{
			textNumObj.SetActive(false);
		}

		// Collected after textNumObj is switched on or off. GetComponentsInChildren without
		// includeInactive skips inactive objects, so a hidden number is left out of the fading.
		texts = this.gameObject.GetComponentsInChildren<tk2dTextMesh>();

		// Starts fully transparent at scale 1, so the show state fades in from nothing.
		SetAlpha(0f);
		SetScale(1f);
		animationTimer = 0f;
		animationState = 0;
	}
}
