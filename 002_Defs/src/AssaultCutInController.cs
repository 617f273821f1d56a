/*
 * Plays a side-dependent cut-in in which a label slides from off screen to the centre, pauses,
 * then slides out the far side, while a copy of it grows and fades over a background bar that
 * opens vertically. Show resets all three animations and stores a callback. Update then advances
 * the background, label and scale animations each frame, each on its own timer. The label sequence
 * ends the effect: when its Hide stage finishes, it deactivates the whole object and runs the
 * callback. Awake deactivates the object, so nothing shows until Show is called.
 */
using UnityEngine;
using System;

/// <summary>
/// アサルト演出を生成・管理
/// </summary>
public class AssaultCutInController : MonoBehaviour
{
	public GameObject LabelObj01; // 中央に移動してくるラベル（ACTION!）
	public GameObject LabelObj02; // 拡大してフェードアウトするラベル
	private tk2dSprite label01;
	private tk2dSprite label02;
	public GameObject bgObj; // 背景
	private tk2dSlicedSprite bg;

	/// <summary>
	/// Stage durations in seconds, indexed by the LABEL_STATE value cast to int: None 0, Show 0.2,
	/// Stay 0.5, Hide 0.2. The enum member order must match this array.
	/// </summary>
	static private readonly float[] LABEL_TIME = {		0f,	0.2f,	0.5f,	0.2f	};

	// labelアニメーションの種類
	enum LABEL_STATE
	{
		None,
		Show, // 外から中央に移動する
		Stay, // 中央で止まっている
		Hide, // 中央から外に移動する、エフェクトを拡大してフェードアウトする
	}
	private LABEL_STATE labelState; // ラベルアニメーションの種類
	private float labelAnimationTimer; // ラベルアニメーションの進行時間

	// アニメーション用
	private bool onScaleAniamtion;
	private float scaleAnimationTimer;
	private static readonly float scaleAnimationTime = 0.3f;
	private static readonly float scaleSize = 5f;

	// 背景のアニメーション
	enum BG_STATE
	{
		None,
		Show,
		Hide,
	}
	private BG_STATE bgState;
	private float bgAnimationTimer;
	private static readonly float bgAnimationTime = 0.2f;

	private float offset;

	private Vector2 startPos = Vector2.zero;
	private Vector2 endPos = Vector2.zero;

	private Action whenEnd;

	void Awake()
	{
		label01 = LabelObj01.GetComponent<tk2dSprite>();
		label02 = LabelObj02.GetComponent<tk2dSprite>();
		bg = bgObj.GetComponent<tk2dSlicedSprite>();
		// Start distance from centre is half the screen width plus 180, so a 1000-wide screen
		// gives 680 and the label begins fully off screen.
		offset = GameManager.Instance.GetScreen().x / 2f + 180f;

		UnityUtility.Deactive(this.gameObject);
	}


	// Use this for initialization
	void Start()
	{
	}
	
	// Update is called once per frame
	void Update()
	{
		float dt = Time.deltaTime;
		BgAnimation(dt);
		LabelAniamtion(dt);
		ScaleAnimation(dt);
	}


	private void LabelAniamtion(float deltaTime)
	{
		if (labelState == LABEL_STATE.None) return;

		labelAnimationTimer += deltaTime;

		float state_time = LABEL_TIME[(int)labelState];

		// 移動はイージングかける
		if (labelState == LABEL_STATE.Show)
		{
			if (labelAnimationTimer < state_time )
			{
				// Sine easing moves fast, then slows. Halfway through the 0.2 s stage, sin(45°) ≈
				// 0.71, so the labels are already 71% of the way to centre.
				float t = (Mathf.Sin((90.0f * labelAnimationTimer) / state_time * Mathf.Deg2Rad));
				Vector2 p = Vector2.Lerp(startPos, endPos, t);
				LabelObj01.transform.localPosition = new Vector3(p.x, p.y, -1f);
				LabelObj02.transform.localPosition = new Vector3(p.x, p.y, -2f);
			}
			else
			{
				LabelObj01.transform.localPosition = new Vector3(endPos.x, endPos.y, -1f);
				LabelObj02.transform.localPosition = new Vector3(endPos.x, endPos.y, -2f);

				// Reuses the two points for the Hide leg, with the exit target mirrored across
				// centre, so a label that entered from the right leaves to the left.
				endPos = new Vector2(-startPos.x, startPos.y);
				startPos = Vector2.zero;
				
				labelAnimationTimer = 0f;
				labelState = LABEL_STATE.Stay;

				// The grow-and-fade starts 0.1 s into the 0.5 s pause and lasts 0.3 s, so it is
				// over before Hide begins.
				Invoke("OnScaleAnim", 0.1f);
			}
		}
		else if (labelState == LABEL_STATE.Stay)
		{
			if (labelAnimationTimer < state_time)
			{
				
			}
			else
			{
				labelAnimationTimer = 0f;
				labelState = LABEL_STATE.Hide;
			}
		}
		else
		{
			if (labelAnimationTimer < state_time)
			{
				// 1 - cos easing starts slow and speeds up. Only the first label moves, because
				// the second is already transparent after the scale animation.
				float t = (1f - Mathf.Cos((90.0f * labelAnimationTimer) / state_time * Mathf.Deg2Rad));
				Vector2 p = Vector2.Lerp(startPos, endPos, t);
				LabelObj01.transform.localPosition = new Vector3(p.x, p.y, -1f);
			}
			else
			{
				LabelObj01.transform.localPosition = new Vector3(endPos.x, endPos.y, -1f);

				labelAnimationTimer = 0f;
				labelState = LABEL_STATE.None;

				// Deactivation stops Update, so nothing advances again until the next Show.
				UnityUtility.Deactive(this.gameObject);

				if (whenEnd != null)
				{
					Action callback = whenEnd;
					// Cleared before the call, so each Show fires its callback at most once.
					whenEnd = null;
					callback();
				}

			}
		}

	}

	private void OnScaleAnim()
	{
		// A second trigger while the animation runs is ignored, so the timer is not restarted
		// mid-animation.
		if (onScaleAniamtion) return;

		onScaleAniamtion = true;
		scaleAnimationTimer = 0f;
	}

	private void ScaleAnimation(float deltaTime)
	{
		if (!onScaleAniamtion) return;

		scaleAnimationTimer += deltaTime;

		if (scaleAnimationTimer < scaleAnimationTime)
		{
			// Over 0.3 s the second label scales from 1 to 5 while alpha falls from 1 to 0. At
			// 0.15 s it is at scale 3, alpha 0.5.
			float ratio = (scaleAnimationTimer / scaleAnimationTime);
			float scale = Mathf.Lerp(1f, scaleSize, ratio);

			float a = Mathf.Lerp(1f, 0f, ratio);

			label02.scale = Vector3.one * scale;
			label02.color = new Color(1f, 1f, 1f, a);
		}
		else
		{
			// The animation ends fully transparent rather than at the last lerped alpha. The
			// enlarged scale remains until Show resets it.
			label02.color = Color.clear;

			onScaleAniamtion = false;
			scaleAnimationTimer = 0f;
		}
	}

	private void BgAnimation(float deltaTime)
	{
		if (bgState == BG_STATE.None) return;

		bgAnimationTimer += deltaTime;

		if (bgAnimationTimer < bgAnimationTime)
		{
			float ratio = (bgAnimationTimer / bgAnimationTime);

			if (bgState == BG_STATE.Hide)
			{
				ratio = 1f - ratio;
			}

			// Height grows from 0 to 16 for Show, or shrinks from 16 for Hide through the inverted
			// ratio. Width follows the screen.
			bg.dimensions = new Vector2(GameManager.Instance.GetScreen().x, ratio * 16f);
		}
		else
		{
			if (bgState == BG_STATE.Show)
			{
				bg.dimensions = new Vector2(GameManager.Instance.GetScreen().x, 16f);
			}
			else
			{
				UnityUtility.Deactive(bgObj);
			}

			bgState = BG_STATE.None;
			bgAnimationTimer = 0f;
		}
	}

	/// <summary>
    /// アサルト演出を表示する
    /// </summary>
	public void Show(GameUtility.UnitStand stand, Action _whenEnd)
	{
		UnityUtility.Active(this.gameObject);

		// Player units get one sprite name and every other stand gets the second. Both labels use
		// the same frame.
		int tex_id = label01.GetSpriteIdByName(UnityUtility.isPlayer(stand) ? "f_action01" : "f_action02");

		label01.SetSprite(tex_id);
		label02.SetSprite(tex_id);

		// Needed because a previous scale animation leaves this label clear and five times its
		// size.
		label02.color = Color.white;
		label02.scale = Vector3.one;

		// Player cut-ins enter from the right (positive x), all others from the left.
		startPos = new Vector2((UnityUtility.isPlayer(stand) ? offset : -offset), 0);
		endPos = Vector2.zero;

		LabelObj01.transform.localPosition = new Vector3(startPos.x, startPos.y, -1f);
		LabelObj02.transform.localPosition = new Vector3(startPos.x, startPos.y, -2f);
		
		bg.dimensions = new Vector2(GameManager.Instance.GetScreen().x, 0f);
		bg.color = (UnityUtility.isPlayer(stand) ? new Color32(14, 0, 87, 255) : new Color32(103, 15, 1, 255));

		whenEnd = _whenEnd;

		labelState = LABEL_STATE.Show;
		labelAnimationTimer = 0f;

		// Cancels any scale animation left over from an earlier run.
		onScaleAniamtion = false;
		scaleAnimationTimer = 0f;

		bgState = BG_STATE.Show;
		bgAnimationTimer = 0f;
	}
}
