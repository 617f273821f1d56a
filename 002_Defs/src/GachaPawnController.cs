/*
 * Drives one pawn in the gacha reveal: it rises from its start point, lands, plays show and idle
 * effects, and later leaves through a tremble or float-out animation. Awake creates each assigned
 * effect prefab under effectAnchor and the pawn prefab under this object, all inactive. SetUp
 * stores the destination, badge and dummy type, and Play finds the soul sprite and starts the
 * rise. Update then moves the pawn each frame, and on arrival ShowPawn, StayPawn and Showed run in
 * turn through timed Invoke calls before the end callback. Hide and Dispose end the sequence, and
 * the completion callback is cleared after use.
 */
using UnityEngine;

public class GachaPawnController : MonoBehaviour {

	/// <summary>
	/// 规格
	/// </summary>
	public GameUtility.RarityRank rank;
	public GameObject effectAnchor;
	
	/// <summary>
	/// 移动特效resource
	/// </summary>
	public GameObject moveEffectPfb;
	/// <summary>
	/// 移动特效instance
	/// </summary>
	private EffectController moveEffect;

	/// <summary>
	/// Show特效resource
	/// </summary>
	public GameObject ShowEffectPfb;
	private EffectController showEffect;

	public GameObject StayEffectPfb;
	private EffectController stayEffect;

	public GameObject EvoEffectPfb;
	private EffectController evoEffect;


	/// <summary>
	/// pawn resource
	/// </summary>
	public GameObject PawnPfb;
	private AnimationController pawnAnim;
	/// <summary>
	/// 灵魂
	/// </summary>
	private tk2dSprite soulSprite;

	public AudioClip seMonsterEvol;

	/// <summary>
	/// Play sets this flag and arrival clears it; while it is false Update does not move the pawn.
	/// The timer holds the seconds since Play and drives the quadratic rise.
	/// </summary>
	private bool isMoveAnimation = false;
	private float moveAnimationTimer = 0f;

	public AudioClip showSe;

	/// <summary>
	/// Destination in local space; only its y ends the rise, and the whole vector is applied on
	/// arrival.
	/// </summary>
	private Vector3 endPos;
	private int uid = -1;
	/// <summary>
	/// Chooses the soul sprite in Play and the swapped bone texture in ShowBadge.
	/// </summary>
	private int badgeId = -1;
	private DummyPawnType dummyPawnType = DummyPawnType.None;

	/// <summary>
	/// Acceleration factor of the rise: the distance is this value times the elapsed seconds
	/// squared.
	/// </summary>
	private readonly float speed = 2000.0f;
	/// <summary>
	/// Called when the pawn comes within 50 units of its destination; isStartThunder, reset in
	/// SetUp and Play-independent, stops repeat calls during one rise.
	/// </summary>
	private CallBackStartThunder cbStartThunder = null;
	private bool isStartThunder = false;

    public enum GachaPawnEffectState {
        Move,
        Show,
        Stay
    }

	/// <summary>
	/// Completion callback passed to Play; Showed runs it and clears it so it fires once, and
	/// Dispose also clears it.
	/// </summary>
	System.Action whenEnd = null;

	/// <summary>
	/// Pawn骨骼索引
	/// </summary>
	int pawnBoneIndex = -1;

	int pawnIndex = -1;

	public delegate void CallBackStartThunder(GachaPawnController pawn);


	/// <summary>
	/// Each effect is created only if its prefab is assigned, placed at zero offset under
	/// effectAnchor and left inactive, so later code checks each effect controller for null. The
	/// pawn is placed under this object at 85 percent scale.
	/// </summary>
	void Awake () {
		// 特效initialize
		// 移动特效 
		if (moveEffectPfb != null) {
			GameObject move = Instantiate(moveEffectPfb) as GameObject;
			move.transform.parent = effectAnchor.transform;
			move.transform.localPosition = Vector3.zero;
			move.transform.localScale = Vector3.one;
			moveEffect = move.GetComponent<EffectController>();
			move.SetActive(false);
		}

		//  Show 特效
		if (ShowEffectPfb != null) {
			GameObject s = Instantiate(ShowEffectPfb) as GameObject;
			s.transform.parent = effectAnchor.transform;
			s.transform.localPosition = Vector3.zero;
			s.transform.localScale = Vector3.one;
			showEffect = s.GetComponent<EffectController>();
			s.SetActive(false);
		}

		// 发呆特效
		if (StayEffectPfb != null) {
			GameObject s = Instantiate(StayEffectPfb) as GameObject;
			s.transform.parent = effectAnchor.transform;
			s.transform.localPosition = Vector3.zero;
			s.transform.localScale = Vector3.one;
			stayEffect = s.GetComponent<EffectController>();
			s.SetActive(false);
		}

		// 进化特效
		if (EvoEffectPfb != null) {
			GameObject s = Instantiate(EvoEffectPfb) as GameObject;
			s.transform.parent = effectAnchor.transform;
			s.transform.localPosition = Vector3.zero;
			s.transform.localScale = Vector3.one;
			evoEffect = s.GetComponent<EffectController>();
			s.SetActive(false);
		}

		// pawn initialize
		if (PawnPfb != null) {
			GameObject pawn = Instantiate(PawnPfb) as GameObject;
			pawn.transform.parent = this.gameObject.transform;
			pawn.transform.localPosition = Vector3.zero;
			pawn.transform.localScale = Vector3.one * 0.85f;
			pawnAnim = pawn.GetComponent<AnimationController>();
			pawn.SetActive(false);
		}
	}

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {

		// The rise runs first. The pawn bone's final alpha is then copied onto the soul sprite so
		// the soul fades with the pawn animation, and the color is rewritten only when the alpha
		// differs.
		float deltaTime = Time.deltaTime;

		MoveAnimation(deltaTime);

		// 灵魂颜色
		if (soulSprite != null && soulSprite.gameObject.activeSelf) {
			SmoothMoves.BoneAnimation bonAnim = this.pawnAnim.BoneAnim;
			if (null != bonAnim) {
				// pawnBoneIndex is valid here because Play keeps a soulSprite only when the "Pawn"
				// bone was found, and Hide clears both together.
				Color colorFinal = bonAnim.mLastFinalColor[pawnBoneIndex];
				float a = colorFinal.a;
				if (soulSprite.color.a != a)
				{
					soulSprite.color = new Color(1f, 1f, 1f, a);
				}
			}
		}


	}

	/// <summary>
	/// pawn move动画
	/// </summary>
	/// <param name="deltaTime"> update deltatime </param>
	void MoveAnimation(float deltaTime) {
		if (!isMoveAnimation) {
			return;
		}
		// Position comes from elapsed time rather than per-frame steps: after 0.1 s the pawn is 20
		// units up, and after 0.5 s it is 500 units up.
		moveAnimationTimer += deltaTime;
		// move distance

		float distance = speed * Mathf.Pow(moveAnimationTimer, 2f);

        // move
		Vector3 pos = new Vector3(0, distance, 0);
		// x and z stay at zero during the rise; the full endPos is applied only on arrival.
		this.gameObject.transform.localPosition = pos;

        // 判定animation终点
		if (distance > endPos.y) {
            // Any overshoot is removed by snapping to endPos; clearing the flag stops further
            // movement, and ShowPawn starts the reveal chain.
            this.gameObject.transform.localPosition = this.endPos;

			isMoveAnimation = false;

            // Stop移动特效
            if (moveEffect != null) {
                moveEffect.Stop();
            }

            // pawn出现
            ShowPawn();
		}

		// Fires just before arrival: with an endPos.y of 500 it fires once the distance passes
		// 450, about 0.47 s in. If arrival and this check pass in the same frame, the callback
		// runs after ShowPawn.
		if (distance > endPos.y - 50f && !isStartThunder) {
			cbStartThunder(this);
			isStartThunder = true;
		}
	}

	
	/// <summary>
	/// Show pawn
	/// </summary>
	void ShowPawn() {
		// 特效Show
		if (showEffect != null) {
			showEffect.Play();
		}

		SoundManager.Instance.PlayOneShot(showSe);

        // Invoke finds the method by its name string, so renaming StayPawn stops this delayed call
        // from running.
        Invoke("StayPawn", 0.05f);
	}

    /// <summary>
    /// pawn发呆
    /// </summary>
    void StayPawn() {

        // 特效发呆
        if (stayEffect != null) {
            stayEffect.Play();
        }

        // The clip name includes the rank as two digits, so a rank whose integer value is 3 plays
        // "gpawn_float_idle03".
        pawnAnim.Play(string.Format("gpawn_float_idle{0:D2}",(int)rank));

        // Idles for 0.3 s before reporting that the reveal is done.
        Invoke("Showed", 0.3f);
    }

    /// <summary>
    /// pawn出现完了
    /// </summary>
    void Showed() {
        // Clearing the callback means a second Showed does nothing.
        if (whenEnd != null) {
            whenEnd();
            whenEnd = null;
        }
    }

	public DummyPawnType DummyPawnType {
		get { return dummyPawnType; }
		set { dummyPawnType = value; }
	}

	/// <summary>
	/// Any type other than None counts as a dummy; the next two properties pick out specific types.
	/// </summary>
	public bool IsDummy {
		get { return dummyPawnType != DummyPawnType.None; }
	}
	public bool IsDummySilver {
		get { return dummyPawnType == DummyPawnType.SilverToGold; }
	}

	public bool IsSuperThunder {
		get { return dummyPawnType == DummyPawnType.SuperThunder; }
	}

	public int PawnIndex {
		get { return pawnIndex; }
	}

	public int Uid {
		get { return uid; }
	}

	/// <summary>
	/// SetUp
	/// </summary>
	/// <param name="_uid"></param>
	/// <param name="_endPos"></param>
	/// <param name="_badgeId"></param>
	/// <param name="dummyPawnType_"></param>
	/// <param name="_cbStartThunder"></param>
	/// <param name="_pawnIndex"></param>
	public void SetUp (int _uid, Vector3 _endPos, int _badgeId, DummyPawnType dummyPawnType_, CallBackStartThunder _cbStartThunder, int _pawnIndex) {
		// Stores the destination and callbacks for the next Play and re-arms the thunder callback;
		// a silver dummy is set to Silver rank, so its clip names use that rank.
		uid = _uid;
		endPos = _endPos;
		badgeId = _badgeId;
		dummyPawnType = dummyPawnType_;
		cbStartThunder = _cbStartThunder;
		isStartThunder = false;
		pawnIndex = _pawnIndex;

		if (IsDummySilver) {
			SetRank (GameUtility.RarityRank.Silver);
		}
	}

	public void Play(bool isNotice, System.Action _whenEnd) {
		whenEnd = _whenEnd;

        // Play移动特效
        if (moveEffect != null) {
            moveEffect.Play();
        }

		// 灵魂检索
		pawnBoneIndex = -1;
		// The soul lookup runs again on every Play: the bone source list is searched for "Pawn",
		// and if it is found, the first tk2dSprite under the pawn, including inactive ones,
		// becomes the soul.
		soulSprite = null;
		SmoothMoves.BoneAnimation bonAnim = this.pawnAnim.BoneAnim;
		if (null != bonAnim) {

			// 骨骼检索
			for (int n = 0; n < bonAnim.mBoneSource.Length; n++) {
				if (bonAnim.mBoneSource[n].boneName == "Pawn") {
					pawnBoneIndex = n;
					break;
				}
			}

			if (pawnBoneIndex != -1) {
				soulSprite = this.pawnAnim.gameObject.GetComponentInChildren<tk2dSprite> (true);
				if (soulSprite != null) {
					// The soul stays hidden unless a sprite name and a sprite collection are found
					// below.
					soulSprite.gameObject.SetActive(false);

					BadgeKind kind = BadgeKind.None;
					string spriteName = BadgeModel.GetSoulSpriteNameFromKind(kind);
					int badge = badgeId;
					// For a dummy pawn when isNotice is false, badge 0 is used for the name
					// lookup; otherwise the stored badge is used.
					if (IsDummy && !isNotice)
					{
						badge = 0;
					}
					string name = BadgeModel.GetSoulSpriteName(badge);
					if (!string.IsNullOrEmpty(name))
					{
						tk2dSpriteCollectionData spriteCollectionSoul = CommonFactory.Instance.GetSoul(1);
						if (spriteCollectionSoul != null)
						{
							soulSprite.gameObject.SetActive(true);

							soulSprite.SetSprite(spriteCollectionSoul, name);
							soulSprite.color = Color.white;
						}
					}
				}
			}
		}

		// Resetting the timer starts the rise from y = 0 on the next Update.
		moveAnimationTimer = 0;
		isMoveAnimation = true;
	}

	/// <summary>
	/// Stopping freezes the pawn animation; resuming plays the rank's idle clip again.
	/// </summary>
	public void Pause(bool on=true) {
		if (on)
		{
			pawnAnim.Stop();
		}
		else
		{
			pawnAnim.Play(string.Format("gpawn_float_idle{0:D2}", (int)rank));
		}
	}

	public void TremblePawn() {
        // Plays the "b" variant of the tremble clip; the single path in Hide uses the plain
        // variant.
        pawnAnim.Play(string.Format("gpawn_tremble{0:D2}b",(int)rank));
	}

	/// <summary>
	/// Replaces the texture on the "soul" bone with the sprite for the stored badge; nothing
	/// happens when that name is empty or when false is passed.
	/// </summary>
	public void ShowBadge(bool on=true) {
		if (on) {
			BadgeKind kind = BadgeKind.None;
			string spriteName = BadgeModel.GetSoulSpriteNameFromKind(kind);
			string name = BadgeModel.GetSoulSpriteName(badgeId);
			if (!string.IsNullOrEmpty(name))
			{
				SmoothMoves.BoneAnimation anim = this.pawnAnim.BoneAnim;
				if (null != anim)
				{
					anim.SwapBoneTexture("soul", "Menu01", spriteName, "Menu01", name);
				}
			}
		}

	}

	/// <summary>
	/// Hide
	/// </summary>
	/// <param name="isSingle"></param>
	/// <param name="_whenEnd"></param>
	public void Hide(bool isSingle, System.Action _whenEnd) {
        // The single path plays the evolve sound and effect with the tremble clip and also
        // deactivates the stay effect; the other path uses the float-out clip and only stops it.
        // When the clip finishes, both paths drop the soul sprite and bone index, so Update stops
        // syncing the alpha, and then call _whenEnd.
        if (isSingle) {
            SoundManager.Instance.PlayOneShot(seMonsterEvol);
            if (null != evoEffect) {
                evoEffect.Play();
            }
            pawnAnim.PlayToDisable(string.Format("gpawn_tremble{0:D2}",(int)rank), delegate() {
                if (null != stayEffect) {
                    stayEffect.Stop();
                    stayEffect.gameObject.SetActive(false);
                }


                // soul deactive
                pawnBoneIndex = -1;
                if (null != soulSprite) {
                    soulSprite.gameObject.SetActive(false);
                    soulSprite = null;
                }

                if (null != _whenEnd) {
                    _whenEnd();
                }
            });
        }
        else {
            pawnAnim.PlayToDisable(string.Format("gpawn_float_out{0:D2}",(int)rank), 
            
            delegate() {
                
                if (null != stayEffect) {
                    // Stop floating effect
                    stayEffect.Stop();
                }

                // soul deactive
                pawnBoneIndex = -1;
                if (null != soulSprite) {
                    soulSprite.gameObject.SetActive(false);
                    soulSprite = null;
                }

                if (null != _whenEnd) {
                    _whenEnd();
                }
            });
        }
	}

	/// <summary>
	/// Deactivates each effect and the pawn that is still active, and drops the completion callback
	/// so a later Showed does nothing.
	/// </summary>
	public void Dispose () {
		if (moveEffect != null && moveEffect.gameObject.activeSelf) {
			moveEffect.gameObject.SetActive(false);
		}
		if (showEffect != null && showEffect.gameObject.activeSelf) {
			showEffect.gameObject.SetActive(false);
		}
		if (stayEffect != null && stayEffect.gameObject.activeSelf) {
			stayEffect.gameObject.SetActive(false);
		}
		if (evoEffect != null && evoEffect.gameObject.activeSelf) {
			evoEffect.gameObject.SetActive(false);
		}
		if (pawnAnim != null && pawnAnim.gameObject.activeSelf) {
			pawnAnim.gameObject.SetActive(false);
		}

		whenEnd = null;
	}

	/// <summary>
	/// Changes only the stored rank; the next clip name built from the rank uses the new value.
	/// </summary>
	public void SetRank(GameUtility.RarityRank _rank) {
		this.rank = _rank;
	}
}
