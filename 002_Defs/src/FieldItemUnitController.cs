/*
 * Shows one field item effect entry: a text sprite picked by the item's aim from master data, an
 * arrow sprite, and an optional count, along with a remaining-term counter that reports to a
 * registered receiver. Build needs the components that Awake fetches. It loads the model, colors
 * and places both sprites, and leaves the object inactive until Show. FieldItemUnitShowController
 * calls Show, Hide and StartArrowAnimation, while Update drives the arrow pulse unless IsPause is
 * set. DecTerm counts the term down and calls the handler given to AttachReceiver; Dispose drops
 * that handler and the arrow state.
 */
using UnityEngine;

/// <summary>
/// 1つの効果項目
/// </summary>
public class FieldItemUnitController : MonoBehaviour
{
	public delegate void FieldItemUnitHandler(FieldItemUnitController item);

	public GameObject textObj;
	private tk2dCustomSprite textSprite;

	public GameObject arrowObj;
	private tk2dCustomSprite arrowSprite;

	public GameObject textCrossObj;
	private tk2dTextMesh textCross;

	public GameObject textCountObj;
	private tk2dTextMesh textCount;

	public GameObject anchor;

	protected FieldItemMasterModel model;

	/// <summary>
	/// These properties read model, so they throw until Build has assigned it.
	/// </summary>
	public int Id { get { return model.id; } }
	public int Term { get { return model.term; } }
	public FieldItemType Type { get { return model.type; } }
	public int Val { get { return model.val; } }
	public FieldItemAim Aim { get { return model.aim; } }

	private int awakenVal;
	public int AwakenVal
	{
		get { return this.awakenVal; }

		set
		{
			// Setting the same value does nothing; a changed value refreshes the count display at
			// once.
			if (awakenVal != value)
			{
				awakenVal = value;
				UpdateAwakenUI();
			}
		}
	}

	public FieldItemPattern Pattern { get {
		// Maps the aim's integer value to a pattern. Only index 3 gives Count and every other
		// index gives Turn, so an aim whose value is outside this table's length throws.
		FieldItemPattern[] ptn = {
			FieldItemPattern.Turn,
			FieldItemPattern.Turn,
			FieldItemPattern.Turn,
			FieldItemPattern.Count,
			FieldItemPattern.Turn,
			FieldItemPattern.Turn,
			FieldItemPattern.Turn,
			FieldItemPattern.Turn,
			FieldItemPattern.Turn,
			FieldItemPattern.Turn,
			FieldItemPattern.Turn,
			FieldItemPattern.Turn,
			FieldItemPattern.Turn
		};
		return ptn[(int)model.aim];
	}
	}
	private int restTerm;
	public int RestTerm { get { return restTerm; } }

	private FieldItemUnitHandler finish = null;

	public void DecTerm()
	{
		// Decrements first, then tests. A restTerm of 1 becomes 0 and fires the handler, and once
		// below 1 each further call fires it again.
		if (--restTerm < 1)
		{
			// この項目が終了したので、コントローラに連絡する。
			if (finish != null) finish(this);
		}
	}

	private bool subTarget;
	public bool SubTarget { get { return subTarget; } set { subTarget = value; } }

	private bool isPause;
	public bool IsPause { set { isPause = value; } }

	// Use this for initialization
	void Awake()
	{
		textSprite = textObj.GetComponent<tk2dCustomSprite>();
		arrowSprite = arrowObj.GetComponent<tk2dCustomSprite>();
		textCross = textCrossObj.GetComponent<tk2dTextMesh>();
		textCount = textCountObj.GetComponent<tk2dTextMesh>();
	}

	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
		if (isPause) return;

		float deltaTime = Time.deltaTime;
		ArrowAnimation(deltaTime);
	}

	private bool isArrowAnimation;
	public bool IsArrowAnimation { get { return isArrowAnimation; } }

	private float arrowAnimationTimer;
	/// <summary>
	/// False during the grow step, true during the shrink step that follows it.
	/// </summary>
	private bool arrowAnimationCounter;
	private readonly float arrowAnimationUpTime = 0.3f;
	private readonly float arrowAnimationDownTime = 0.1f;
	private readonly float arrowMaxSize = 1.3f;

	/// <summary>
	/// Two-step pulse: the arrow grows from 0 to arrowMaxSize, then shrinks back to 1, each step
	/// eased by a quarter sine.
	/// </summary>
	private void ArrowAnimation(float deltaTime)
	{
		if (!isArrowAnimation) return;

		arrowAnimationTimer += deltaTime;

		if (arrowAnimationCounter)
		{
			// Time.deltaTime is already scaled by timeScale, so scaling the duration too keeps the
			// real-time length fixed; at timeScale 2 this 0.1 s step runs to 0.2 scaled seconds.
			var animationTime = arrowAnimationDownTime * Time.timeScale;

			if (arrowAnimationTimer < animationTime)
			{
				// rate = sin(90°·t/T). Halfway it is sin 45° ≈ 0.71, so the scale is 1.3 −
				// 0.3·0.71 ≈ 1.09.
				float rate = Mathf.Sin(90 * arrowAnimationTimer / animationTime * Mathf.Deg2Rad);
				float scale = Mathf.Lerp(arrowMaxSize, 1f, rate);
				arrowSprite.scale = Vector3.one * scale;
			}
			else
			{
				arrowSprite.scale = Vector3.one;
				isArrowAnimation = false;
			}
		}
		else
		{
			var animationTime = arrowAnimationUpTime * Time.timeScale;

			if (arrowAnimationTimer < animationTime)
			{
				float rate = Mathf.Sin(90 * arrowAnimationTimer / animationTime * Mathf.Deg2Rad);
				float scale = Mathf.Lerp(0f, arrowMaxSize, rate);
				arrowSprite.scale = Vector3.one * scale;
			}
			else
			{
				// The timer restarts so the shrink step measures from zero.
				arrowAnimationTimer = 0f;
				arrowAnimationCounter = true;
			}
		}
	}

	/// <summary>
	/// ターンを更新する
	/// </summary>
	/// <param name="_restTerm"></param>
	public void SetTurn(int _restTerm)
	{
		// Only overwrites the counter; it does not fire the handler even when the value is below
		// 1.
		this.restTerm = _restTerm;
	}

	/// <summary>
	/// オブジェクト生成時の構築処理
	/// </summary>
	/// <param name="id"></param>
	public void Build(int id, bool _subTarget, int _awakenVal)
	{
		var _model = MasterManager.Instance.GetFieldItem(id);
		this.model = _model;
		// The remaining term starts at the model's full term. awakenVal is written directly,
		// bypassing the setter, which is why UpdateAwakenUI is called explicitly further down.
		this.restTerm = Term;
		this.subTarget = _subTarget;
		this.awakenVal = _awakenVal;

		//文字の色と矢印の設定
		textSprite.color = Color.white;
		arrowSprite.color = Color.white;

		// Awakened entries get a gradient, with vertices 0 and 1 in one color and 2 and 3 in the
		// other. AwkStun gets a different gradient, and every other entry gets a flat color that
		// depends on subTarget.
		if (this.awakenVal > 0)
		{
			Color meshColor1 = new Color(0f, 252f / 255f, 1f, 1f);
			Color meshColor2 = new Color(242f / 255f, 1f, 4f / 255f, 1f);

			textSprite.quadVertexColors[0] = meshColor1;
			textSprite.quadVertexColors[1] = meshColor1;
			textSprite.quadVertexColors[2] = meshColor2;
			textSprite.quadVertexColors[3] = meshColor2;

			arrowSprite.quadVertexColors[0] = meshColor1;
			arrowSprite.quadVertexColors[1] = meshColor1;
			arrowSprite.quadVertexColors[2] = meshColor2;
			arrowSprite.quadVertexColors[3] = meshColor2;
		}
		else if (_model.aim == FieldItemAim.AwkStun)
		{
			Color meshColor1 = new Color(246f / 255f, 1f, 0f, 1f);
			Color meshColor2 = new Color(1f, 42f / 255f, 0f, 1f);

			textSprite.quadVertexColors[0] = meshColor1;
			textSprite.quadVertexColors[1] = meshColor1;
			textSprite.quadVertexColors[2] = meshColor2;
			textSprite.quadVertexColors[3] = meshColor2;

			arrowSprite.quadVertexColors[0] = meshColor1;
			arrowSprite.quadVertexColors[1] = meshColor1;
			arrowSprite.quadVertexColors[2] = meshColor2;
			arrowSprite.quadVertexColors[3] = meshColor2;
		}
		else
		{
			Color color1 = Color.white;
			if (_model.aim != FieldItemAim.AwkStun)
			{
				if (this.subTarget)
				{
					color1 = new Color(254 / 255f, 249 / 255f, 212 / 255f, 1f);
				}
				else
				{
					color1 = new Color(255 / 255f, 246 / 255f, 0 / 255f, 1f);
				}
			}

			textSprite.quadVertexColors[0] = color1;
			textSprite.quadVertexColors[1] = color1;
			textSprite.quadVertexColors[2] = color1;
			textSprite.quadVertexColors[3] = color1;

			arrowSprite.quadVertexColors[0] = color1;
			arrowSprite.quadVertexColors[1] = color1;
			arrowSprite.quadVertexColors[2] = color1;
			arrowSprite.quadVertexColors[3] = color1;
		}

		// Commit pushes the changed vertex colors into the sprite mesh.
		textSprite.Commit();
		arrowSprite.Commit();

		//文字の設定
		string textId;
		// AwkAtk reuses "itembuff_00"; other aims use their integer value as two digits, so aim 3
		// gives "itembuff_03".
		if (_model.aim == FieldItemAim.AwkAtk)
		{
			textId = "itembuff_00";
		}
		else
		{
			textId = string.Format("itembuff_{0:D2}", (int)_model.aim);
		}

		textSprite.spriteId = textSprite.GetSpriteIdByName(textId);

		//文字の移動
		Vector3[] textPos = {
			new Vector3(-2f,0,0),
			new Vector3(-2f,0,0),
			new Vector3(-2f,0,0),
			new Vector3(-8f,0,0),
			new Vector3(-2f,0,0),
			Vector3.one,
			Vector3.one,
			new Vector3(-2f,0,0),
			new Vector3(-2f,0,0),
			new Vector3(-2f,0,0),
			new Vector3(-2f,0,0),
			new Vector3(-2f,0,0),
			Vector3.one,
		};
		//矢印の移動
		Vector3[] arrowPos = {
			new Vector3(28f,-7f,-0.1f),
			new Vector3(28f,-7f,-0.1f),
			new Vector3(28f,-7f,-0.1f),
			new Vector3(32f,-7f,-0.1f),
			new Vector3(28f,-7f,-0.1f),
			Vector3.one,
			Vector3.one,
			new Vector3(28f,-7f,-0.1f),
			new Vector3(28f,-7f,-0.1f),
			new Vector3(28f,-7f,-0.1f),
			new Vector3(28f,-7f,-0.1f),
			new Vector3(28f,-7f,-0.1f),
			Vector3.one,
		};

		// Both offset tables are indexed by the aim's integer value, the same way as Pattern.
		textObj.transform.localPosition = textPos[(int)_model.aim];
		arrowObj.transform.localPosition = arrowPos[(int)_model.aim];

		UpdateAwakenUI();

		// AwkStun entries show no arrow.
		bool arrowActive = (_model.aim == FieldItemAim.AwkStun) ? false : true;
		arrowObj.SetActive(arrowActive);

		// A built entry starts hidden; Show makes it visible.
		this.gameObject.SetActive(false);
	}

	private void UpdateAwakenUI()
	{
		// The cross and count appear only from 2 upward, with the anchor shifted 23 left to make
		// room. At 0 or 1 they are hidden and the anchor returns to 0.
		bool showCount = (awakenVal > 1);
		textCrossObj.SetActive(showCount);
		textCountObj.SetActive(showCount);
		anchor.transform.localPosition = new Vector3((showCount ? -23f : 0f), 0f, 0f);
		UnityUtility.SetText(textCount, awakenVal);
	}

	/// <summary>
	/// 表示
	/// </summary>
	public void Show()
	{
		if (!this.gameObject.activeSelf) this.gameObject.SetActive(true);
	}

	/// <summary>
	/// 非表示
	/// </summary>
	public void Hide()
	{
		if (this.gameObject.activeSelf) this.gameObject.SetActive(false);
	}

	/// <summary>
	/// 矢印の点滅開始
	/// </summary>
	public void StartArrowAnimation()
	{
		// An inactive entry gets no pulse, since its Update would not run.
		if (!this.gameObject.activeSelf) return;

		arrowAnimationCounter = false;
		arrowAnimationTimer = 0f;
		isArrowAnimation = true;
	}

	/// <summary>
	/// 通知先を登録
	/// </summary>
	/// <param name="m"></param>
	public void AttachReceiver(FieldItemUnitHandler m)
	{
		finish = m;
	}

	/// <summary>
	/// Returns the arrow to full size and drops the receiver, so a later DecTerm notifies no one.
	/// </summary>
	public void Dispose()
	{
		arrowSprite.scale = Vector3.one;
		isArrowAnimation = false;
		finish = null;
	}
}
