/*
 * Side-dependent cut-in with two label sprites and a background bar. Show picks sprites and
 * colours for the side, puts the labels off-screen and starts two state machines. The labels go
 * through Show (a 0.2 s ease-out slide in), Stay (a 0.5 s linear 100-unit drift) and Hide (a 0.2 s
 * ease-in slide out that also fades them). Entering Hide also starts the bar's collapse. The bar
 * spans the screen width and grows to a height of 36 over 0.2 s. When Hide ends, the object
 * deactivates and whenEnd fires once.
 */
using UnityEngine;

public class TurnSkipCutInController : MonoBehaviour
{
	private static int SPR_MAX = 2;

	/// <summary>
	/// The durations are indexed by the LABEL_STATE value: Show is 0.2 s, Stay 0.5 s and Hide 0.2
	/// s. The None entry is never read because None returns early.
	/// </summary>
	private static readonly float[] LABEL_TIME = new float[] { 0f, 0.2f, 0.5f, 0.2f };
	private static readonly float scaleAnimationTime = 0.3f;
	private static readonly float scaleSize = 5f;
	private static readonly float bgAnimationTime = 0.2f;

	private enum BG_STATE
	{
		None,
		Show,
		Hide,
	}

	private enum LABEL_STATE
	{
		None,
		Show,		// 表示
		Stay,		// 止め
		Hide,		// 隠す
	}

	public GameObject[] LabelObj = new GameObject[SPR_MAX];
	public GameObject bgObj;

	private tk2dSprite[] labelSpr = new tk2dSprite[SPR_MAX];
	private tk2dSlicedSprite bg;

	private Vector2[] startPos = new Vector2[SPR_MAX];
	private Vector2[] endPos = new Vector2[SPR_MAX];
	private Vector2[] slowStartPos = new Vector2[SPR_MAX];
	private Vector2[] slowEndPos = new Vector2[SPR_MAX];
	private LABEL_STATE labelState = LABEL_STATE.None;
	private float labelAnimationTimer = 0f;

	private bool onScaleAniamtion = false;
	private float scaleAnimationTimer = 0f;

	BG_STATE bgState = BG_STATE.None;
	float bgAnimationTimer = 0f;

	private float offset;

	System.Action whenEnd;

	void Awake()
	{
		// keep reference
		for (int i = 0; i < SPR_MAX; i++)
		{
			labelSpr[i] = LabelObj[i].GetComponent<tk2dSprite>();
		}
		bg = bgObj.GetComponent<tk2dSlicedSprite>();

		// Half the screen width plus 180 puts the labels past the screen edge; a screen 640 wide
		// gives 500.
		offset = GameManager.Instance.GetScreen().x / 2 + 180f;

		// The object hides itself after caching its references; Show activates it again.
		UnityUtility.Deactive(gameObject);
	}

	void Start()
	{
	}

	void Update()
	{
		float deltaTime = Time.deltaTime;

		BgAnimation(deltaTime);
		LabelAniamtion(deltaTime);
		ScaleAnimation(deltaTime);
	}

	void LabelAniamtion(float deltaTime)
	{
		if (labelState == LABEL_STATE.None)
		{
			return;
		}

		labelAnimationTimer += deltaTime;
		float time = LABEL_TIME[(int)labelState];

		if (labelState == LABEL_STATE.Show)
		{
			// 表示
			if (labelAnimationTimer < time)
			{
				float i = Mathf.Sin(90.0f * labelAnimationTimer / time * Mathf.Deg2Rad);
				for (int j = 0; j < SPR_MAX; j++)
				{
					Vector2 pos = Vector2.Lerp(startPos[j], endPos[j], i);
					LabelObj[j].transform.localPosition = new Vector3(pos.x, pos.y, -1f);
				}
			}
			else
			{
				for (int j = 0; j < SPR_MAX; j++)
				{
					LabelObj[j].transform.localPosition = new Vector3(endPos[j].x, endPos[j].y, -1f);
				}
				labelAnimationTimer = 0f;
				labelState = LABEL_STATE.Stay;
			}
		}
		// 止め
		else if (labelState == LABEL_STATE.Stay)
		{
			if (labelAnimationTimer < time)
			{
				float t = labelAnimationTimer / time;
				for (int i = 0; i < SPR_MAX; i++)
				{
					Vector2 pos = Vector2.Lerp(slowStartPos[i], slowEndPos[i], t);
					LabelObj[i].transform.localPosition = new Vector3(pos.x, pos.y, -1f);
				}
			}
			else
			{
				for (int i = 0; i < SPR_MAX; i++)
				{
					LabelObj[i].transform.localPosition = new Vector3(slowEndPos[i].x, slowEndPos[i].y, -1f);
					// Hide exits toward the x mirrored from where the label entered, starting from
					// the drift's end. For a player's top label the path runs +offset, 74, -26,
					// then -offset.
					endPos[i] = new Vector2(-startPos[i].x, startPos[i].y);
					startPos[i] = slowEndPos[i];
				}
				labelAnimationTimer = 0f;
				labelState = LABEL_STATE.Hide;
				bgState = BG_STATE.Hide;
			}
		}
		// 隠す
		else
		{
			if (labelAnimationTimer < time)
			{
				// One minus cosine eases in: the labels start slowly and speed up as they fade
				// from alpha 1 to 0.
				float x = 1.0f - Mathf.Cos(90.0f * labelAnimationTimer / time * Mathf.Deg2Rad);
				float a = Mathf.Lerp(1f, 0f, x);
				for (int i = 0; i < SPR_MAX; i++)
				{
					Vector2 pos = Vector2.Lerp(startPos[i], endPos[i], x);
					LabelObj[i].transform.localPosition = new Vector3(pos.x, pos.y, -1f);
					labelSpr[i].color = new Color(1f, 1f, 1f, a);
				}
			}
			else
			{
				for (int i = 0; i < SPR_MAX; i++)
				{
					LabelObj[i].transform.localPosition = new Vector3(endPos[i].x, endPos[i].y, -1f);
				}
				labelAnimationTimer = 0f;
				labelState = LABEL_STATE.None;
				UnityUtility.Deactive(gameObject);

                if (whenEnd != null)
                {
                    whenEnd();
                    whenEnd = null;
                }
			}
		}
	}

	void OnScaleAnim()
	{
		if (onScaleAniamtion)
		{
			return;
		}
		onScaleAniamtion = true;
		scaleAnimationTimer = 0f;
	}

	void ScaleAnimation(float deltaTime)
	{
	}

	void BgAnimation(float deltaTime)
	{
		if (bgState == BG_STATE.None)
		{
			return;
		}

		bgAnimationTimer += deltaTime;

		if (bgAnimationTimer < bgAnimationTime)
		{
			float t = bgAnimationTimer / bgAnimationTime;
			if (bgState == BG_STATE.Hide)
			{
				// When hiding, t is reversed so the height shrinks from 36 to 0 over the same
				// time.
				t = 1f - t;
			}
			// The width is read from the screen every frame so the bar always spans it.
			bg.dimensions = new Vector2(GameManager.Instance.GetScreen().x, t * 36f);
		}
		else
		{
			if (bgState == BG_STATE.Show)
			{
				bg.dimensions = new Vector2(GameManager.Instance.GetScreen().x, 36f);
			}
			else
			{
				bg.dimensions = new Vector2(GameManager.Instance.GetScreen().x, 0f);
			}

			bgState = BG_STATE.None;
			bgAnimationTimer = 0f;
		}
	}

	public void Show(GameUtility.UnitStand stand, System.Action _whenEnd)
	{
		UnityUtility.Active(gameObject);

		int skipPlID = labelSpr[0].GetSpriteIdByName((UnityUtility.isPlayer(stand)) ? "weakness_rogo03" : "weakness_rogo01");
		int skipEnID = labelSpr[1].GetSpriteIdByName((UnityUtility.isPlayer(stand)) ? "weakness_rogo04" : "weakness_rogo02");
		labelSpr[0].SetSprite(skipPlID);
		labelSpr[1].SetSprite(skipEnID);
		labelSpr[0].color = new Color(1f, 1f, 1f, 1f);
		labelSpr[1].color = new Color(1f, 1f, 1f, 1f);

		// For the player, the top label enters from the right and the bottom one from the left;
		// the enemy side mirrors this.
		startPos[0] = new Vector2((UnityUtility.isPlayer(stand)) ? offset : -offset, 38);
		startPos[1] = new Vector2((UnityUtility.isPlayer(stand)) ? -offset : offset, -38);
		endPos[0] = new Vector2((UnityUtility.isPlayer(stand)) ? 74 : -74, 38);
		endPos[1] = new Vector2((UnityUtility.isPlayer(stand)) ? -150 : 150, -38);

		slowStartPos[0] = endPos[0];
		// The top label drifts left for the player and right for the enemy. Resetting y keeps each
		// label at its own height, so the bottom label stays at -38 even though its constructor
		// passes 38.
		slowEndPos[0] = new Vector2((UnityUtility.isPlayer(stand)) ? slowStartPos[0].x - 100 : slowStartPos[0].x + 100f, 38);
		slowEndPos[0].y = slowStartPos[0].y;
		slowStartPos[1] = endPos[1];
		slowEndPos[1] = new Vector2((UnityUtility.isPlayer(stand)) ? slowStartPos[1].x + 100 : slowStartPos[1].x - 100f, 38);
		slowEndPos[1].y = slowStartPos[1].y;

		for (int i = 0; i < SPR_MAX; i++)
		{
			LabelObj[i].transform.localPosition = new Vector3(startPos[i].x, startPos[i].y, -1f);
		}

		bg.dimensions = new Vector2(GameManager.Instance.GetScreen().x, 0f);
		// The bar gets one fixed colour for the player side and another for the enemy side.
		bg.color = UnityUtility.isPlayer(stand) ? new Color(14f / 255f, 0, 87f / 255f) : new Color(103f / 255f, 15f / 255f, 1f / 255f);

		whenEnd = _whenEnd;

		labelState = LABEL_STATE.Show;
		labelAnimationTimer = 0;

		onScaleAniamtion = false;
		scaleAnimationTimer = 0f;

		bgState = BG_STATE.Show;
		bgAnimationTimer = 0f;
	}
}
