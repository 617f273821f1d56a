/*
 * Drives a result-screen pawn sprite through frame-timed sequences: a drop-in (In), a drop-out
 * that ends by deactivating the object (Out), a hop that switches it to the Gold sprite (Jump),
 * and a looping light sweep after a Gold drop-in. The public calls only arm a sequence by
 * resetting animState and animationTimer and setting its flag. Update then advances every armed
 * sequence each frame, and each step method eases the pose along a sine or cosine curve until its
 * time runs out, then moves to the next step. The sequences share animState, animationTimer and
 * animationTime, so arming one restarts the step count of any other that is running. Build sets
 * the rank and soul visuals and leaves the object inactive until In.
 */
using System;
using static GameUtility;
using UnityEngine;

/// <summary>
/// Result„Éù„Éº„É≥„Ç≥„É≥„Éà„É≠„Éº„É©„Éº
/// </summary>
public class ResultPawnController : MonoBehaviour
{
	/// <summary>
	/// ÂàùÊúüÁä∂ÊÖã„Åß„ÅÆÂ§ßÂ∞è
	/// </summary>
	private Vector3 pawnDefPos = new Vector3(0, 0f, -0.2f);

	/// <summary>
	/// „Éù„Éº„É≥Êú¨‰Ωì„Ç™„Éñ„Ç∏„Çß„ÇØ„Éà
	/// </summary>
	public GameObject pawnObj;

	/// <summary>
	/// „Éù„Éº„É≥Êú¨‰Ωì„Çπ„Éó„É©„Ç§„Éà
	/// </summary>
	public tk2dSprite pawnSprite;

	/// <summary>
	/// „Åù„ÅÆ‰ªñ„ÅÆ„Ç™„Éñ„Ç∏„Çß„ÇØ„Éà
	/// </summary>
	public GameObject soulAuraObj;

	/// <summary>
	/// „Ç™„Éº„É©„Çπ„Éó„É©„Ç§„Éà
	/// </summary>
	private tk2dSprite soulAuraSprite;

	/// <summary>
	/// „Ç™„Éº„É©„Ç≥„É≥„Éà„É≠„Éº„É©„Éº
	/// </summary>
	private PawnAuraController soulAuraController;

	/// <summary>
	/// Soul„Ç™„Éñ„Ç∏„Çß„ÇØ„Éà
	/// </summary>
	public GameObject soulObj;

	/// <summary>
	/// soul„Çπ„Éó„É©„Ç§„Éà
	/// </summary>
	private tk2dSprite soulSprite;

	/// <summary>
	/// ÂΩ±„Ç™„Éñ„Ç∏„Çß„ÇØ„Éà
	/// </summary>
	public GameObject shadowObj;

	/// <summary>
	/// ÂΩ±„Çπ„Éó„É©„Ç§„Éà
	/// </summary>
	private tk2dSprite shadowSprite;

	/// <summary>
	/// „É©„Ç§„Éà„Ç™„Éñ„Ç∏„Çß„ÇØ„Éà
	/// </summary>
	public GameObject[] lightObjs;

	/// <summary>
	/// „É©„Ç§„Éà„Ç≥„É≥„Éà„É≠„Éº„É©„Éº
	/// </summary>
	private ParticleLightController[] lights;

	/// <summary>
	/// SE
	/// </summary>
	public AudioClip dropSE;

	/// <summary>
	/// IN‰∏≠„Ç¢„Éã„É°„Éº„Ç∑„Éß„É≥„ÅÆÂêÑ„Çπ„ÉÜ„Éº„Éà„Åî„Å®„ÅÆË°åÁ®ãÊôÇÈñì
	/// </summary>
	readonly private float[] inAnimTime = {
		0.16f,
		0.08f,
		0.08f
	};

	/// <summary>
	/// OUT‰∏≠„Ç¢„Éã„É°„Éº„Ç∑„Éß„É≥„ÅÆÂêÑ„Çπ„ÉÜ„Éº„Éà„Åî„Å®„ÅÆË°åÁ®ãÊôÇÈñì
	/// </summary>
	readonly private float[] outAnimTime = {
		0.08f,
		0.08f
	};

	/// <summary>
	/// JUMP‰∏≠„Ç¢„Éã„É°„Éº„Ç∑„Éß„É≥„ÅÆÂêÑ„Çπ„ÉÜ„Éº„Éà„Åî„Å®„ÅÆË°åÁ®ãÊôÇÈñì
	/// </summary>
	readonly private float[] jumpAnimTime = {
		0.02f,
		0.08f,
		0.08f
	};

	/// <summary>
	/// IdleÊôÇ„Ç¢„Éã„É°„Éº„Ç∑„Éß„É≥„ÅÆÂêÑ„Çπ„ÉÜ„Éº„Éà„Åî„Å®„ÅÆË°åÁ®ãÊôÇÈñì
	/// </summary>
	readonly private float intervalTime = 0.8f;

	/// <summary>
	/// IdleÊôÇ„Ç¢„Éã„É°„Éº„Ç∑„Éß„É≥ÈñãÂßã„Å´„Åã„Åã„ÇãÊôÇÈñì
	/// </summary>
	readonly private float[] startLightTime = {
		0f,
		0.16666667f,
		0.36666667f,
		0.16666667f,
		0.43333334f,
	};

	/// <summary>
	/// IdleÊôÇ„ÄÅÂÖâ„Çã„Çπ„Éó„É©„Ç§„Éà„ÅÆ„Éï„É©„Ç∞
	/// </summary>
	private bool[] lightFlgs = new bool[5];

	/// <summary>
	/// IN‰∏≠„Ç¢„Éã„É°„Éº„Ç∑„Éß„É≥ÁµÇ‰∫ÜÊôÇ„ÅÆ„Éá„É™„Ç≤„Éº„Éà
	/// </summary>
	private Action inEnd;

	/// <summary>
	/// OUT‰∏≠„Ç¢„Éã„É°„Éº„Ç∑„Éß„É≥ÁµÇ‰∫ÜÊôÇ„ÅÆ„Éá„É™„Ç≤„Éº„Éà
	/// </summary>
	private Action outEnd;

	/// <summary>
	/// JUMP‰∏≠„Ç¢„Éã„É°„Éº„Ç∑„Éß„É≥ÁµÇ‰∫ÜÊôÇ„ÅÆ„Éá„É™„Ç≤„Éº„Éà
	/// </summary>
	private Action jumpEnd;

	/// <summary>
	/// IN„Ç¢„Éã„É°„Éº„Ç∑„Éß„É≥‰∏≠„Éï„É©„Ç∞
	/// </summary>
	bool isInAnimation;

	/// <summary>
	/// OUT„Ç¢„Éã„É°„Éº„Ç∑„Éß„É≥‰∏≠„Éï„É©„Ç∞
	/// </summary>
	bool isOutAnimation;

	/// <summary>
	/// Set when an In sequence finishes at Gold rank; In, Out and OnDisable clear it.
	/// </summary>
	bool isIdleAnimation;

	/// <summary>
	/// JUMP„Ç¢„Éã„É°„Éº„Ç∑„Éß„É≥‰∏≠„Éï„É©„Ç∞
	/// </summary>
	bool isJumpAnimation;

	/// <summary>
	/// „Ç®„Éï„Çß„ÇØ„Éà„Çø„Ç§„Éû„Éº
	/// </summary>
	private float animationTimer;

	/// <summary>
	/// IN -OUT„Ç¢„Éã„É°„Éº„Ç∑„Éß„É≥‰∏≠„ÅÆÁèæÂú®Ë°åÁ®ãÊôÇÈñì
	/// </summary>
	private float animationTime;

	/// <summary>
	/// IN -OUT„Ç¢„Éã„É°„Éº„Ç∑„Éß„É≥‰∏≠„ÅÆÁèæÂú®Ë°åÁ®ã
	/// </summary>
	private int animState;

	/// <summary>
	/// IDle„Ç¢„Éã„É°„Éº„Ç∑„Éß„É≥‰∏≠„ÅÆ„Ç§„É≥„Çø„Éº„ÉêÁî®„Çø„Ç§„Éû„Éº
	/// </summary>
	private float intervalTimer;

	/// <summary>
	/// Holds the rank whose sprite In shows and which decides whether the idle sweep starts;
	/// setRarityRank replaces it for the Silver override and for Jump.
	/// </summary>
	private RarityRank rarityRank;
	private RarityRank orgRarityRank;
	private BadgeModel badgeModel;
	private bool dummySilber;

	delegate void PawnAnimAction();

	/// <summary>
	/// Clearing the flags means a re-enabled pawn stays still until In, Out or Jump arms a sequence
	/// again; animState is left as is, and each of those calls resets it.
	/// </summary>
	void OnDisable()
	{
		isInAnimation = false;
		isOutAnimation = false;
		isIdleAnimation = false;
		isJumpAnimation = false;
	}

	// Use this for initialization
	void Awake()
	{
		// The aura lookups search children, so soulAuraController can be null, and ShowSoulParts
		// and HideSoulParts check it before use.
		shadowSprite = shadowObj.GetComponent<tk2dSprite>();
		soulAuraSprite = soulAuraObj.GetComponentInChildren<tk2dSprite>();
		soulSprite = soulObj.GetComponentInChildren<tk2dSprite>();
		soulAuraController = soulAuraObj.GetComponentInChildren<PawnAuraController>();

		// lights runs parallel to lightObjs and holds null where an object has no
		// ParticleLightController; IdleAnimation checks for null before calling On.
		lights = new ParticleLightController[lightObjs.Length];

		int i = 0;
		foreach (GameObject go in lightObjs)
		{
			lights[i] = go.GetComponent<ParticleLightController>();
			i++;
		}
	}

	void Start()
	{
	}

	void Update()
	{
		float deltaTime = Time.deltaTime;

		InAnimation(deltaTime);
		OutAnimation(deltaTime);
		IdleAnimation(deltaTime);
		JumpAnimation(deltaTime);
	}

	void InAnimation(float deltaTime)
	{
		if (!isInAnimation)
		{
			return;
		}

		// The current step's limit is read from the table each frame: 0.16 s for step 0 of In,
		// then 0.08 s for steps 1 and 2.
		animationTime = inAnimTime[animState];
		animationTimer += deltaTime;

		PawnAnimAction[] animAction = { InAnim00, InAnim01, InAnim02 };
		// The step method either poses the pawn for the elapsed time or zeroes the timer and
		// increments animState; the last step resets it to 0, which keeps the index inside the
		// array.
		animAction[animState]();
	}

	void InAnim00()
	{
		if (animationTimer < animationTime)
		{
			// per eases out along a quarter sine. At 0.08 s of 0.16 s it is sin 45° ≈ 0.707,
			// giving about 29.3 units of height, a Y scale of about 0.82, a shadow scale of about
			// 0.77 and 70.7% opacity.
			float per = Mathf.Sin(90F * animationTimer / animationTime * Mathf.Deg2Rad);

			float dirY = Mathf.Lerp(100f, 0f, per);
			float scaleY = Mathf.Lerp(1f, 0.75f, per);
			float shadowScale = Mathf.Lerp(0.2f, 1f, per);

			pawnSprite.color = new Color(1f, 1f, 1f, per);
			pawnObj.transform.localScale = new Vector3(1f, scaleY, 1f);
			pawnObj.transform.localPosition = new Vector3(pawnDefPos.x, pawnDefPos.y + dirY, pawnDefPos.z);
			shadowSprite.color = new Color(1f, 1f, 1f, per);
			shadowSprite.scale = Vector3.one * shadowScale;
		}
		else
		{
			// The frame that reaches the limit snaps to the exact landing pose, squashed to 0.75
			// in Y, and drops any overshoot by zeroing the timer.
			pawnSprite.color = Color.white;
			pawnObj.transform.localScale = new Vector3(1f, 0.75f, 1f);
			pawnObj.transform.localPosition = pawnDefPos;
			shadowSprite.color = Color.white;
			shadowSprite.scale = Vector3.one;
			animationTimer = 0;
			animState++;
		}
	}

	void InAnim01()
	{
		if (animationTimer < animationTime)
		{
			float per = Mathf.Sin(90F * animationTimer / animationTime * Mathf.Deg2Rad);

			float dirY = Mathf.Lerp(0f, 10f, per);
			float scaleY = Mathf.Lerp(0.75f, 1.2f, per);
			float shadowScale = Mathf.Lerp(1f, 0.8f, per);

			pawnObj.transform.localScale = new Vector3(1f, scaleY, 1f);
			pawnObj.transform.localPosition = new Vector3(pawnDefPos.x, pawnDefPos.y + dirY, pawnDefPos.z);
			shadowSprite.scale = Vector3.one * shadowScale;
		}
		else
		{
			// No end pose is set here; on the next frame step 2 draws from its own start values of
			// 10 units and 1.2 scale.
			animationTimer = 0f;
			animState++;
		}
	}

	void InAnim02()
	{
		if (animationTimer < animationTime)
		{
			// 1 - cos eases in instead: at 0.04 s of 0.08 s, per is 1 - cos 45° ≈ 0.293, so the
			// pawn is still about 7.1 units up.
			float per = 1F - Mathf.Cos(90F * animationTimer / animationTime * Mathf.Deg2Rad);

			float dirY = Mathf.Lerp(10f, 0f, per);
			float scaleY = Mathf.Lerp(1.2f, 1f, per);
			float shadowScale = Mathf.Lerp(0.8f, 1f, per);

			pawnObj.transform.localScale = new Vector3(1f, scaleY, 1f);
			pawnObj.transform.localPosition = new Vector3(pawnDefPos.x, pawnDefPos.y + dirY, pawnDefPos.z);
			shadowSprite.scale = Vector3.one * shadowScale;
		}
		else
		{
			pawnObj.transform.localScale = Vector3.one;
			pawnObj.transform.localPosition = pawnDefPos;
			shadowSprite.scale = Vector3.one;

			animationTimer = 0;
			animState = 0;
			isInAnimation = false;

			// The callback is cleared after it runs, so it fires once per In.
			if (inEnd != null)
			{
				inEnd();
				inEnd = null;
			}

			// A pawn whose rank is still Silver from the Build override does not start the idle
			// sweep.
			if (rarityRank == RarityRank.Gold)
			{
				isIdleAnimation = true;
			}
		}
	}

	void OutAnimation(float deltaTime)
	{
		if (!isOutAnimation)
		{
			return;
		}

		// Out has two 0.08 s steps: a 20-unit rise, then a squeeze to zero width while the pawn
		// and shadow fade out.
		animationTime = outAnimTime[animState];
		animationTimer += deltaTime;

		PawnAnimAction[] animAction = { OutAnim00, OutAnim01 };
		animAction[animState]();
	}

	void OutAnim00()
	{
		if (animationTimer < animationTime)
		{
			float per = Mathf.Sin(90F * animationTimer / animationTime * Mathf.Deg2Rad);

			float dirY = Mathf.Lerp(0f, 20f, per);
			float shadowScale = Mathf.Lerp(1f, 0.65f, per);

			pawnObj.transform.localPosition = new Vector3(pawnDefPos.x, pawnDefPos.y + dirY, pawnDefPos.z);
			shadowSprite.scale = Vector3.one * shadowScale;
		}
		else
		{
			animationTimer = 0;
			animState++;
		}
	}

	void OutAnim01()
	{
		if (animationTimer < animationTime)
		{
			float per = Mathf.Sin(90F * animationTimer / animationTime * Mathf.Deg2Rad);

			float scaleX = Mathf.Lerp(1f, 0, per);
			float shadowScale = Mathf.Lerp(0.65f, 0.2f, per);

			pawnObj.transform.localScale = new Vector3(scaleX, 1f, 1f);
			pawnSprite.color = new Color(1f, 1f, 1f, 1f - per);
			shadowSprite.color = new Color(1f, 1f, 1f, 1f - per);
			shadowSprite.scale = Vector3.one * shadowScale;
		}
		else
		{
			animationTimer = 0;
			animState = 0;
			isOutAnimation = false;

			// outEnd runs before the object is deactivated. SetActive(false) then triggers
			// OnDisable, which clears every flag, including a Jump still armed.
			if (outEnd != null)
			{
				outEnd();
				outEnd = null;
			}

			gameObject.SetActive(false);
		}
	}

	void IdleAnimation(float deltaTime)
	{
		if (!isIdleAnimation)
		{
			return;
		}
		// One idle cycle lasts intervalTime, 0.8 s. Within it, each light fires once, on the first
		// frame intervalTimer passes its entry in startLightTime.
		intervalTimer += deltaTime;

		if (intervalTimer < intervalTime)
		{
			for (int i = 0; i < startLightTime.Length; i++)
			{
				if (!lightFlgs[i])
				{
					// Because the comparison is strict, light 0 at 0 s fires on the first frame
					// with a positive deltaTime. Lights 1 and 3, both at about 0.167 s, fire on
					// the same frame.
					if (intervalTimer > startLightTime[i])
					{
						if (lights[i] != null)
						{
							lights[i].On();
						}
						lightFlgs[i] = true;
					}
				}
			}
		}
		else
		{
			// ÂàùÊúüÂ∑Æ„Åó
			lightFlgs = new bool[startLightTime.Length];
			// The frame that reaches 0.8 s only resets the flags and timer, so the next cycle
			// starts counting from the following frame.
			intervalTimer = 0;
		}
	}

	/// <summary>
	/// Build the specified rarityRank.
	/// </summary>
	/// <param name="_rarityRank">Rarity rank.</param>
	public void Build(RarityRank _rarityRank, BadgeModel _bmodel, bool dummy, bool _dummySilver, bool isExplosion)
	{
		rarityRank = _rarityRank;
		orgRarityRank = _rarityRank;
		badgeModel = _bmodel;
		dummySilber = _dummySilver;

		// In the else branch badgeModel is non-null, so ShowSoulParts can read its soul sprite
		// name.
		if ((badgeModel == null) || (dummy && isExplosion))
		{
			HideSoulParts();
		}
		else
		{
			ShowSoulParts();
		}

		if (_dummySilver)
		{
			// This also swaps the pawn sprite at once, and In sets the sprite again from the
			// Silver rank.
			setRarityRank(RarityRank.Silver);
		}

		// The object stays inactive, so nothing shows or updates until In activates it.
		gameObject.SetActive(false);
	}

	void setRarityRank(RarityRank _rarityRank)
	{
		// The sprite name is "pawn_l" followed by the rank's integer value in two digits; for
		// example, value 3 gives "pawn_l03".
		rarityRank = _rarityRank;

		// „Éù„Éº„É≥Áâ©‰ΩìÊõ∏„ÅçÊèõ„Åà
		pawnSprite.spriteId = pawnSprite.GetSpriteIdByName(string.Format("pawn_l{0:D2}", (int)rarityRank));
		UnityUtility.Active(pawnSprite.gameObject);
	}

	void ShowSoulParts()
	{
		// „Éê„ÉÉ„Ç∏Ê±∫ÂÆöÊôÇ
		// „Ç≥„Ç¢Êõ∏„ÅçÊèõ„Åà
		BadgeUtility.SetAssetBundleSprite(soulSprite, badgeModel.GetSoulSpriteName());
		// Both soulObj and the object holding the sprite are activated, because the sprite was
		// found with GetComponentInChildren and may sit below soulObj.
		UnityUtility.Active(soulObj);
		UnityUtility.Active(soulSprite.gameObject);

		// „Ç™„Éº„É©Ë®≠ÂÆö
		if (soulAuraController != null)
		{
			soulAuraController.Show(false);
		}
	}

	void HideSoulParts()
	{
		// „Éê„ÉÉ„Ç∏Ê±∫ÂÆöÊôÇ
		UnityUtility.Deactive(soulObj);

		// „Ç™„Éº„É©ÊöóËª¢
		if (soulAuraController != null)
		{
			soulAuraController.Hide();
		}
	}

	/// <summary>
	/// In the specified _inEnd.
	/// </summary>
	/// <param name="_inEnd">In end.</param>
	public void In(Action _inEnd)
	{
		// A repeat call during In is ignored and keeps the first callback.
		if (isInAnimation)
		{
			return;
		}

		if (!gameObject.activeSelf)
		{
			gameObject.SetActive(true);
		}

		isIdleAnimation = false;

		inEnd = _inEnd;
		// The pose is set to the start of step 0, invisible and 100 units up with a 0.2 shadow,
		// before Update first draws it.
		pawnSprite.spriteId = pawnSprite.GetSpriteIdByName(string.Format("pawn_l{0:D2}", (int)rarityRank));
		pawnSprite.color = new Color(1f, 1f, 1f, 0f);
		pawnObj.transform.localPosition = new Vector3(pawnDefPos.x, pawnDefPos.y + 100f, pawnDefPos.z);
		shadowSprite.color = new Color(1f, 1f, 1f, 0f);
		shadowSprite.scale = Vector3.one * 0.2f;

		// The light objects stay inactive through the drop; only the idle sweep afterwards calls
		// On on their controllers.
		foreach (GameObject go in lightObjs)
		{
			go.SetActive(false);
		}

		animState = 0;
		animationTimer = 0;

		isInAnimation = true;
	}

	/// <summary>
	/// Out the specified _outEnd.
	/// </summary>
	/// <param name="_outEnd">Out end.</param>
	public void Out(Action _outEnd, bool playSe = false)
	{
		// A repeat call is ignored. The object is not activated here, and Update does not run on
		// an inactive object, so Out only plays on a pawn that is already shown.
		if (isOutAnimation)
		{
			return;
		}

		isIdleAnimation = false;

		outEnd = _outEnd;

		foreach (GameObject go in lightObjs)
		{
			go.SetActive(false);
		}

		if (playSe)
		{
			SoundManager.Instance.PlayOneShot(dropSE);
		}

		animState = 0;
		animationTimer = 0;

		isOutAnimation = true;
	}

	/// <summary>
	/// Jump the specified _jumpEnd.
	/// </summary>
	/// <param name="_jumpEnd">Jump end.</param>
	public void Jump(Action _jumpEnd)
	{
		// There is no guard here. A second Jump restarts the hop and replaces the callback, and
		// the reset of animState and animationTimer also restarts any In or Out step in progress.
		animState = 0;
		animationTimer = 0;
		isJumpAnimation = true;
		jumpEnd = _jumpEnd;
	}

	void JumpAnimation(float deltaTime)
	{
		if (!isJumpAnimation)
		{
			return;
		}

		// Step 0 does not use its 0.02 s entry, because JumpAnim00 advances on its first frame
		// without checking the timer.
		animationTime = jumpAnimTime[animState];
		animationTimer += deltaTime;

		PawnAnimAction[] animAction = { JumpAnim00, JumpAnim01, JumpAnim02 };
		animAction[animState]();
	}

	void JumpAnim00()
	{
		// Ë™≤Èáë‰ºö
		if (badgeModel != null)
		{
			// With a badge model, the soul parts are shown even if Build hid them.
			ShowSoulParts();
		}

		// rarityRank becomes Gold before the 20-unit hop of steps 1 and 2, so a later In ends in
		// the idle sweep.
		setRarityRank(RarityRank.Gold);

		animationTimer = 0;
		animState++;
	}

	void JumpAnim01()
	{
		if (animationTimer < animationTime)
		{
			float per = Mathf.Sin(90F * animationTimer / animationTime * Mathf.Deg2Rad);

			float dirY = Mathf.Lerp(0f, 20f, per);

			pawnObj.transform.localPosition = new Vector3(pawnDefPos.x, pawnDefPos.y + dirY, pawnDefPos.z);
		}
		else
		{
			animationTimer = 0;
			animState++;
		}
	}

	void JumpAnim02()
	{
		if (animationTimer < animationTime)
		{
			float per = Mathf.Sin(90F * animationTimer / animationTime * Mathf.Deg2Rad);

			float dirY = Mathf.Lerp(20f, 0f, per);

			pawnObj.transform.localPosition = new Vector3(pawnDefPos.x, pawnDefPos.y + dirY, pawnDefPos.z);
		}
		else
		{
			isJumpAnimation = false;
			animationTimer = 0;
			animState = 0;

			// The callback is cleared after it runs, so each Jump callback fires once; the pawn is
			// left at rest height.
			if (jumpEnd != null)
			{
				jumpEnd();
				jumpEnd = null;
			}
		}
	}
} // end of class: ResultPawnController
