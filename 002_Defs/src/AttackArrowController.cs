/*
 * Drives one unit's attack arrow drawn with tk2d sprites. SetUp picks the arrow sprite from the
 * stand, arrow type and length and records a bind count; Show and Hide start a 0.2 s
 * slide-and-fade that Update plays; OnAnim and OnPump start a small hop or a scale pulse.
 * Init(Vector3) fixes a start, target and angle, which SetRatio then uses to move a sword sprite
 * along that path. Awake leaves the object inactive, so Show must run before anything is drawn.
 * Alpha is capped by a mode set through the static SetAlphaIndex, which every instance shares.
 */
using UnityEngine;

public class AttackArrowController : MonoBehaviour
{
	public GameObject arrowSpriteObject;
	public GameObject bindSpriteObject;

	private tk2dCustomSprite arrowSprite;
	private tk2dTextMesh bindCntText;

	private int[] swordIds;
	private int[] awkSwordIds;
	private int[,] arrowIds;

	

	private int arrowSpriteId;
	private int swordSpriteId;

	private bool isArrowAnimation;
	private float arrowAnimationTimer;

	private bool isPumpAnimation;
	private float pumpAnimationTimer;

	private bool isShowAnimation;
	private bool isHideAnimation;
	private float activeAnimationTimer;
	private const float activeAnimationTime = 0.2f;

	private bool isPause;

	private int bindCnt;
	private GameUtility.UnitStand stand;

	[SerializeField]
	private bool disableAlpha;
	private static int alphaIndex;

	/// <summary>
	/// Local z used while SetRatio carries the sword, in place of defaultz.
	/// </summary>
	private float swordPosZ = -10f;
	private Vector3 fromPos;
	private Vector3 toPos;
	private float angle;
	/// <summary>
	/// Marks that SetRatio ran this frame; Update then skips its own alpha write and clears the
	/// flag, so SetRatio must be called every frame to keep its alpha.
	/// </summary>
	private bool setRatio;

	private Vector3 defaultScale = Vector3.one;
	private Vector3 defaultPosision = Vector3.zero;
	private Vector3 arrowDefaultRotation  = Vector3.zero;

	private float defaultz   = -1.0f;

	private float arrowAnimationTime = 0.2f;
	private float pumpAnimationTime = 0.2f;
	public bool IsPause { set { isPause = value; } }

	private static float maxAlpha = 1.0f;

	/// <summary>
	/// In the Game scene, mode 2 applies its cap only while no unit is picked up and the skill
	/// phase is not Effect, and shows full alpha otherwise; other modes always apply their cap
	/// there. Outside the Game scene, with no SceneManager, or with disableAlpha set, the result is
	/// 1.
	/// </summary>
	private float MaxAlpha{
		get{
			if(SceneManager.isNullInstance || SceneManager.Instance == null || disableAlpha)	return 1.0f;
			if(SceneManager.Instance.Scene == SceneName.Game)
			{
				if(alphaIndex == 2){
					if(!GameMainController.IsPickupUnit && GamePlayManager.Instance.SkillMovingPhase != (int)FieldRootController.SkillMovePhase.Effect){
						return maxAlpha;
					}
				}
				else{
					return maxAlpha;
				}
			}
			return 1.0f;
		}
	}

	/// <summary>
	/// Static, so one call changes the cap for every arrow: mode 1 gives 0.6, modes 2 and 3 give 0,
	/// and any other value gives 1.
	/// </summary>
	public static void SetAlphaIndex(int _alphaIndex){
		alphaIndex = _alphaIndex;
		switch(alphaIndex){
			case 1: maxAlpha = 0.6f; break;
			case 2:
			case 3: maxAlpha = 0.0f; break;
			default:							maxAlpha = 1.0f; break;
		}


	}

	/// <summary>
	/// Skipped while inactive or when no sprite was found; color is written only when alpha
	/// changes, and the write resets RGB to white.
	/// </summary>
	private void SetAlpha(float alpha){
		if(!gameObject.activeSelf || arrowSprite==null)	return;
		if(!Mathf.Approximately(arrowSprite.color.a,alpha)){
			arrowSprite.color = new Color(1,1,1,alpha);			
		}
	}


	/// <summary>
	/// Any disable, including Hide(false) or a finished hide animation, runs Init, so the next
	/// activation starts from the default position, sprite and rotation.
	/// </summary>
	void OnDisable(){
		Init();
	}

	void Awake ()
	{
		arrowSprite = arrowSpriteObject.GetComponentInChildren<tk2dCustomSprite>();

		// Local z is forced to defaultz before defaultPosision is recorded, so later restores use
		// that z.
		gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x, gameObject.transform.localPosition.y, defaultz);
		defaultScale = arrowSprite.scale;
		defaultPosision = new Vector3(gameObject.transform.localPosition.x, gameObject.transform.localPosition.y, gameObject.transform.localPosition.z);
		arrowDefaultRotation = arrowSpriteObject.transform.localRotation.eulerAngles;
		if (bindSpriteObject != null)
		{
			bindCntText = bindSpriteObject.GetComponentInChildren<tk2dTextMesh>();
		}

		swordIds = new int[]
		{
			arrowSprite.GetSpriteIdByName("ico_sword_m01"),
			arrowSprite.GetSpriteIdByName("ico_sword_m02")
		};

		awkSwordIds = new int[]
		{
			arrowSprite.GetSpriteIdByName("ico_sword_m01_awk"),
			arrowSprite.GetSpriteIdByName("ico_sword_m02_awk")
		};


		// One row per stand, indexed by (int)stand. Column 0 holds 0, columns 1 and 2 are the
		// normal arrows for length 1 and longer, and columns 3 and 4 are their awakened forms,
		// matching the lengths SetUp produces.
		arrowIds = new int[,]
		{
			{0,
				arrowSprite.GetSpriteIdByName("ico_arrow01a"),
				arrowSprite.GetSpriteIdByName("ico_arrow01b"),
				arrowSprite.GetSpriteIdByName("ico_arrow01a_awk"),
				arrowSprite.GetSpriteIdByName("ico_arrow01b_awk"),
			},
			{0,	
				arrowSprite.GetSpriteIdByName("ico_arrow02a"),
				arrowSprite.GetSpriteIdByName("ico_arrow02b"),
				arrowSprite.GetSpriteIdByName("ico_arrow02a_awk"),
				arrowSprite.GetSpriteIdByName("ico_arrow02b_awk"),
			}
		};


		UnityUtility.Deactive (gameObject);
	}

	void Start ()
	{
	}

	void Update ()
	{
		// While paused, only alpha is kept current; no show, hide, hop or pulse advances.
		if (isPause) {
			if(!setRatio)SetAlpha(MaxAlpha);
			setRatio = false;
			return;
		}

		float deltaTime = Time.deltaTime;

		// A running show or hide takes the whole frame, so the hop and pulse wait until it ends.
		if (!ActiveAnimation (deltaTime)) {
			if(SceneManager.Instance.Scene == SceneName.Game)
			{
				// Hideが終わってなければ処理しない
				if (bindCnt == 0) { // bindがなければアニメ発動
					ArrowAnimation (deltaTime);
					PumpAnimation (deltaTime);
				}
				if(!setRatio)SetAlpha(MaxAlpha);
				setRatio = false;
			}
		}
	}

	// アローが出現・消失するアニメーション
	private bool ActiveAnimation (float deltaTime)
	{
		// Returns true while a show or hide runs, including its last frame. Over 0.2 s a show
		// slides from y 10 down to 0 while fading in, and a hide does the reverse; at 0.1 s the
		// fraction is 0.5, giving y 5 and half of MaxAlpha.
		if (!isShowAnimation && !isHideAnimation)
			return false;

		UnityUtility.Active (gameObject);

		activeAnimationTimer += deltaTime;
		if (activeAnimationTimer < activeAnimationTime) {
			float elapsedPercentage = activeAnimationTimer / activeAnimationTime;
			float yPos = isShowAnimation ? Mathf.Lerp(10f, 0f, elapsedPercentage) // アローが下からせり出る
				: Mathf.Lerp(0f, 10f, elapsedPercentage); // アローが上からせり出る
			float alpha = isShowAnimation ? elapsedPercentage : (1f - elapsedPercentage);
			arrowSpriteObject.transform.localPosition = new Vector3 (0f, yPos, defaultz);
			SetAlpha(alpha*MaxAlpha);
		}else{
			arrowSpriteObject.transform.localPosition = new Vector3(0f, 0f,defaultz);
			SetAlpha(MaxAlpha);
			// Only a finished hide deactivates the object, which runs Init through OnDisable.
			if (isHideAnimation) { 
				UnityUtility.Deactive(gameObject);
			}
			activeAnimationTimer = 0f;
			isShowAnimation = false;
			isHideAnimation = false;
		}
		return true;
	}

	/// <summary>アロー部分のアニメーション</summary>
	private void ArrowAnimation (float deltaTime)
	{
		if (!isArrowAnimation)
			return;

		arrowAnimationTimer += deltaTime;
		if (arrowAnimationTimer < arrowAnimationTime) {
			// The phase goes from 0 to 180 degrees, so the arrow rises and falls back once; at 0.1
			// s, sin 90° gives the peak height of 2.
			float elapsedPercentage = 180 * arrowAnimationTimer / arrowAnimationTime * Mathf.Deg2Rad;
			arrowSpriteObject.transform.localPosition = new Vector3(0f, Mathf.Sin(elapsedPercentage) * 2f, defaultz);
		}else{
			arrowSpriteObject.transform.localPosition = new Vector3 (0f, 0f, defaultz);
			arrowAnimationTimer = 0f;
			isArrowAnimation = false;
		}
	}

	/// <summary>注目アロー部分のアニメーション</summary>
	private void PumpAnimation (float deltaTime)
	{
		if (!isPumpAnimation)
			return;

		pumpAnimationTimer += deltaTime;
		
		if (pumpAnimationTimer < pumpAnimationTime) {
			// The same half-sine shape as the hop, so scale goes 1 → 2 → 1; at 0.05 s, sin 45° ≈
			// 0.71 gives about 1.71.
			float elapsedPercentage = Mathf.Sin(180 * pumpAnimationTimer / pumpAnimationTime * Mathf.Deg2Rad);
			float scale = Mathf.Lerp(1f, 2f, elapsedPercentage);
			arrowSprite.scale = Vector3.one * scale;
		} else {
			arrowSprite.scale = Vector3.one;
			pumpAnimationTimer = 0f;
			isPumpAnimation = false;
		}
	}

	/// <summary>arrowのセットアップを行う</summary>
	public void SetUp (GameUtility.UnitStand _stand, int length, int arrowType, int bind = 0)
	{
		stand = _stand;

		// Normal types clamp length to 0, 1 or 2; awakened types map 1 to 3 and anything longer to
		// 4, selecting the awakened columns. For example, OneAwaken with length 5 becomes 4. A
		// length of 0 is left as is and selects column 0.
		if (arrowType == ArrowType.None || arrowType == ArrowType.One || arrowType == ArrowType.Line) {
			if (length > 1) length = 2;
			swordSpriteId = swordIds [(int)stand];
		} else if (arrowType == ArrowType.OneAwaken || arrowType == ArrowType.LineAwaken) {
			if (length == 1){
				length = 3;
			}else if(length > 1){
				length = 4;
			}
			swordSpriteId = awkSwordIds [(int)stand];
		}

		arrowSpriteId = arrowIds [(int)stand, length];
		arrowSprite.spriteId = arrowSpriteId;
		SetAlpha(MaxAlpha);

		// Bind数表示
		if (bindSpriteObject != null) {
			// A positive bind shows its count, a negative one shows the badge with no number, and
			// 0 hides it; a nonzero bindCnt later stops the hop, the pulse and SetRatio's sword
			// movement.
			if (bind > 0) {
				if (!bindSpriteObject.activeSelf)
					bindSpriteObject.SetActive (true);
				// 表示
				bindCntText.text = UnityUtility.NumString (bind);
				bindCntText.Commit ();
			} else if (bind < 0) {
				if (!bindSpriteObject.activeSelf)
					bindSpriteObject.SetActive (true);
				
				bindCntText.text = string.Empty;
				bindCntText.Commit ();				
			} else {
				// 非表示
				if (bindSpriteObject.activeSelf)
					bindSpriteObject.SetActive (false);
			}
		}
		bindCnt = bind;

		isPause = false;
	}
	/// <summary>arrowのアニメーションを再生</summary>
	public void OnAnim ()
	{
		// A hop already running is not restarted.
		if (isArrowAnimation)
			return;
		isArrowAnimation = true;
		arrowAnimationTimer = 0f;
	}
	/// <summary>アニメーションを停止させる</summary>
	public void OffAnim ()
	{
		arrowSpriteObject.transform.localPosition = new Vector3 (0f, 0f, defaultz);
		isArrowAnimation = false;
		arrowAnimationTimer = 0f;
	}

	public void OffPump()
	{
		isPumpAnimation = false;
		arrowAnimationTimer = 0f;
	}

	/// <summary>ボタン（矢印）のアニメーションを再生</summary>
	public void OnPump ()
	{
		// Stops any hop first, so the pulse plays alone; a pulse already running is left
		// untouched.
		if (isPumpAnimation)
			return;

		if (isArrowAnimation)
			OffAnim ();
		
		pumpAnimationTimer = 0f;
		isPumpAnimation = true;
	}

	public void SetScale(float pow)
	{
		// Scales from the size captured in Awake, so repeated calls do not compound.
		arrowSprite.scale = defaultScale * pow;
	}

	public void Init(Vector3 toWPos)
	{
		// Must run before SetRatio: it records the current world position as the start and the
		// given point as the target, then turns the arrow toward the target.
		fromPos = gameObject.transform.position;
		toPos = toWPos;
		angle = GameUtility.GetAngle(toPos, fromPos);
		arrowSpriteObject.transform.localRotation = Quaternion.Euler(new Vector3(0f,0f,angle));
	}
	//初期化
	public void Init()
	{
		gameObject.transform.localPosition =defaultPosision;
		arrowSprite.spriteId = arrowSpriteId;
		SetAlpha(MaxAlpha);
		arrowSpriteObject.transform.localRotation = Quaternion.Euler(arrowDefaultRotation);
		OffAnim();
	}

	public void SetRatio(float t)
	{
		setRatio = true;
		// For 0 < t < 1 with no bind, the sword sprite is placed at the world point t of the way
		// from start to target. Alpha stays 1 up to t 0.5, then falls linearly: t 0.75 gives 1 -
		// 0.25/0.5 = 0.5. Any other t, or a bind, restores the arrow at its default position.
		if (bindCnt == 0 && t > 0f && t < 1f) //bindなくてかつ時間０でも１でもないとき以外はデフォルトの値に戻す
		{//t 0~1
			float decaRatio = 0.5f;
			if(t > decaRatio){
				float elapsedPercentage = 1f - decaRatio;
				SetAlpha(1f - (t - decaRatio) / elapsedPercentage);
			}else{
				SetAlpha(1f);
			}
			Vector3 wpos = Vector3.Lerp(fromPos, toPos, t);
			gameObject.transform.position = new Vector3(wpos.x, wpos.y, 0f);
			Vector3 localpos = gameObject.transform.localPosition;
			gameObject.transform.localPosition = new Vector3(localpos.x, localpos.y, swordPosZ);
			arrowSprite.spriteId = swordSpriteId;
			arrowSpriteObject.transform.localRotation = Quaternion.Euler(new Vector3(0f,0f,angle));
		}
		else
		{
			gameObject.transform.localPosition =defaultPosision;
			arrowSprite.spriteId = arrowSpriteId;
			SetAlpha(MaxAlpha);
			// An unbound arrow keeps pointing at the target; a bound one returns to its default
			// rotation.
			if(bindCnt == 0){
				arrowSpriteObject.transform.localRotation = Quaternion.Euler(new Vector3(0f,0f,angle));
			}else{
				arrowSpriteObject.transform.localRotation = Quaternion.Euler(arrowDefaultRotation);
			}
		}
	}
	/// <summary>
	/// Show, is show animation.
	/// </summary>
	/// <param name="animated">If set to <c>true</c> is show animation.</param>
	public void Show(bool animated)
	{
		isHideAnimation = false;
		// An arrow that is still active, such as one partway through a hide, only has the hide
		// cancelled and alpha restored; no show animation starts.
		if(gameObject.activeSelf){
			SetAlpha(MaxAlpha);
			return;
		}
		
		UnityUtility.Active (gameObject);
		
		if (animated)
		{
			SetAlpha(activeAnimationTimer / activeAnimationTime * MaxAlpha);
			isShowAnimation = true;
		}
		else
		{
			isShowAnimation = false;
			SetAlpha(MaxAlpha);
			activeAnimationTimer = 0f;
		}
	}
	/// <summary>
	/// Hide, is hide animation.
	/// </summary>
	/// <param name="animated">If set to <c>true</c> is hide animation.</param>
	public void Hide(bool animated)
	{
		isShowAnimation = false;
		// Does nothing on an inactive arrow. The animated path starts the fade from the current
		// timer, and the immediate path deactivates at once, which runs Init through OnDisable.
		if(!gameObject.activeSelf)	return;
		if (animated)
		{
			UnityUtility.Active (gameObject);
			SetAlpha((1-(activeAnimationTimer / activeAnimationTime))*MaxAlpha);
			isHideAnimation = true;
		}
		else
		{
			isHideAnimation = false;
			activeAnimationTimer = 0f;
			UnityUtility.Deactive (gameObject);
		}
		
	}
}
