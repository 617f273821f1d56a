/*
 * Drives a dropped pawn's entrance and exit. Build stores the rarity and badge id, hides the
 * object and shows or hides the soul parts. In resets pawn and shadow and starts a three-stage
 * entrance: rise, settle back, then bounce. Out starts a two-stage squash and stretch exit. Update
 * advances both through the shared animState and animationTimer. Each stage resets the timer and
 * bumps the state when its time runs out, and the last stage clears its flag and invokes its
 * one-shot callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using static GameUtility;

public class DropPawnController : MonoBehaviour
{
    public GameObject pawnObj;
    public tk2dSprite pawnSprite;

    public GameObject soulAuraObj;
    private tk2dSprite soulAuraSprite;
    private PawnAuraController soulAuraController;

    public GameObject soulObj;
    private tk2dSprite soulSprite;

    public GameObject shadowObj;
    private tk2dSprite shadowSprite;

    /// <summary>
    /// Completion callbacks; each is invoked once when its animation finishes, then cleared.
    /// </summary>
    private Action inEnd;
    private Action outEnd;

    private bool isInAnimation;
    private bool isOutAnimation;
    private float animationTimer;
    private float animationTime;
    /// <summary>
    /// Indexes both the stage tables and the stage arrays: 0 to 2 while entering, 0 to 1 while
    /// leaving.
    /// </summary>
    private int animState;
    public EffectController effFlash;

    /// <summary>
    /// rarityRank selects the pawn sprite. A badgeId above 0 enables the soul parts and the flash,
    /// and lengthens the bounce.
    /// </summary>
    RarityRank rarityRank;
    int badgeId;

    void OnDisable()
    {
        // Stops any running stage without invoking its callback; a later In or Out overwrites the
        // stored callback.
        isInAnimation = false;
        isOutAnimation = false;
    }

    void Awake()
    {
        // shadow
        shadowSprite = shadowObj.GetComponent<tk2dSprite>();

        // aura
        soulAuraSprite = soulAuraObj.GetComponentInChildren<tk2dSprite>();

        // soul
        soulSprite = soulObj.GetComponentInChildren<tk2dSprite>();

        // soul aura
        soulAuraController = soulAuraObj.GetComponentInChildren<PawnAuraController>();
    }


    void Start()
    {
    }


    void Update()
    {
        float deltaTime = Time.deltaTime;
        // 入る時のアニメーション
        this.InAnimation(deltaTime);
        // 消える時のアニメーション
        this.OutAnimation(deltaTime);
    }

    //-----------------------------------
    // 入る時のアニメーション
    void InAnimation(float deltaTime)
    {
        if (!isInAnimation)
        {
            return;
        }

        // The stage duration is reread every frame from the table, giving 0.3, 0.18 and 0.2
        // seconds.
        animationTime = inAnimTime[this.animState];
        animationTimer += deltaTime;
        // With a badge, the bounce lasts 0.9 seconds instead of 0.2.
        if (this.animState == 2 && badgeId > 0)
            animationTime = 0.9f;

        PawnAnimAction[] actions =
        {
            InAnim00, InAnim01, InAnim02,
        };
        // Stage methods advance animState themselves, so this index moves to the next method on
        // the following frame.
        PawnAnimAction act = actions[this.animState];
        if (null != act)
        {
            act();
        }
    }

    // 0番目のアニメーション
    void InAnim00()
    {
        if (this.animationTimer < this.animationTime)
        {
            // 0 - 90
            float val = Mathf.Sin(90 * this.animationTimer / this.animationTime * Mathf.Deg2Rad);
            float y = Mathf.Lerp(0, 20, val);
            float x = Mathf.Lerp(0.2f, 0.6f, val);
            float yy = Mathf.Lerp(0.2f, 1.5f, val);
            float s = Mathf.Lerp(0, 0.5f, val);

            // pawn
            this.pawnSprite.color = new Color(1, 1, 1, val);
            this.pawnObj.transform.localScale = new Vector3(x, yy, 1);
            this.pawnObj.transform.localPosition = new Vector3(this.pawnDefPos.x, this.pawnDefPos.y + y, this.pawnDefPos.z);

            // shadow
            this.shadowSprite.color = new Color(1, 1, 1, val);
            this.shadowSprite.scale = Vector3.one * s;
        }
        else
        {
            // pawn
            this.pawnSprite.color = new Color(1, 1, 1, 1);

            // shadow
            this.shadowSprite.color = new Color(1, 1, 1, 1);

            // Only alpha is snapped here; scale (0.6, 1.5) and height 20 stay near their end
            // values, which is where InAnim01 starts.
            this.animationTimer = 0;
            this.animState++;
        }
    }

    // 1番目のアニメーション
    void InAnim01()
    {
        if (this.animationTimer < this.animationTime)
        {
            // -90 - 0
            float val = 1 - Mathf.Cos(90 * this.animationTimer / this.animationTime * Mathf.Deg2Rad);
            float y = Mathf.Lerp(20, 0, val);
            float x = Mathf.Lerp(0.6f, 1f, val);
            float yy = Mathf.Lerp(1.5f, 1f, val);
            float s = Mathf.Lerp(0.5f, 1f, val);

            // pawn
            this.pawnObj.transform.localScale = new Vector3(x, yy, 1);
            this.pawnObj.transform.localPosition = new Vector3(this.pawnDefPos.x, this.pawnDefPos.y + y, this.pawnDefPos.z);

            // shadow
            this.shadowSprite.scale = Vector3.one * s;
        }
        else
        {
            // pawn
            this.pawnObj.transform.localScale = Vector3.one;
            this.pawnObj.transform.localPosition = this.pawnDefPos;

            // shadow
            this.shadowSprite.scale = Vector3.one;

            this.animationTimer = 0;
            this.animState++;

            // The flash plays at the moment of landing, and only for badged pawns.
            if (badgeId > 0 && effFlash != null)
            {
                // エフェクトを再生する
                effFlash.Play();
            }
        }
    }

    // 2番目のアニメーション（跳ねる）
    void InAnim02()
    {
        if (this.animationTimer < this.animationTime)
        {
            // 0 - 180
            float val = Mathf.Sin(180 * this.animationTimer / this.animationTime * Mathf.Deg2Rad);
            float y = Mathf.Lerp(0, 20, val);
            float s = Mathf.Lerp(1, 0.5f, val);

            // pawn
            this.pawnObj.transform.localPosition = new Vector3(this.pawnDefPos.x, this.pawnDefPos.y + y, this.pawnDefPos.z);

            // shadow
            this.shadowSprite.scale = Vector3.one * s;
        }
        else
        {
            // pawn
            this.pawnObj.transform.localPosition = this.pawnDefPos;

            // shadow
            this.shadowSprite.scale = Vector3.one;

            this.animationTimer = 0;
            // State and flag are cleared before the callback runs, so the callback can start Out.
            this.animState = 0;

            this.isInAnimation = false;

            // 引数が存在するなら
            if (null != this.inEnd)
            {
                this.inEnd();
                this.inEnd = null;
            }
        }
    }


    //--------------------------------------
    // 消える時のアニメーション
    void OutAnimation(float deltaTime)
    {
        if (!isOutAnimation)
        {
            return;
        }

        // Each exit stage lasts 0.1 seconds.
        animationTime = this.outAnimTime[this.animState];
        animationTimer += deltaTime;

        PawnAnimAction[] actions =
        {
            OutAnim00, OutAnim01,
        };
        PawnAnimAction act = actions[this.animState];
        if (null != act)
        {
            act();
        }
    }

    // 0番目のアニメーション
    void OutAnim00()
    {
        if (this.animationTimer < this.animationTime)
        {
            // 0 - 90
            float val = Mathf.Sin(90 * this.animationTimer / this.animationTime * Mathf.Deg2Rad);
            // Squash stage: pawn height drops from 1 to 0.6 while the shadow widens to 1.2.
            float yy = Mathf.Lerp(1f, 0.6f, val);
            float s = Mathf.Lerp(1f, 1.2f, val);

            // pawn
            this.pawnObj.transform.localScale = new Vector3(1, yy, 1);

            // shadow
            this.shadowSprite.scale = new Vector3(s, 1, 1);
        }
        else
        {
            this.animationTimer = 0;
            this.animState++;
        }
    }

    // 1番目のアニメーション
    void OutAnim01()
    {
        if (this.animationTimer < this.animationTime)
        {
            // 0 - 90
            float val = Mathf.Sin(90 * this.animationTimer / this.animationTime * Mathf.Deg2Rad);
            // Stretch stage: the pawn narrows to 0.6 and grows to 1.1 tall while the shadow
            // narrows and fades out.
            float x = Mathf.Lerp(1f, 0.6f, val);
            float yy = Mathf.Lerp(0.6f, 1.1f, val);
            float s = Mathf.Lerp(1.2f, 0.8f, val);

            // pawn
            this.pawnObj.transform.localScale = new Vector3(x, yy, 1);

            // shadow
            this.shadowSprite.color = new Color(1, 1, 1, 1 - val);
            this.shadowSprite.scale = new Vector3(s, 1, 1);
        }
        else
        {
            // pawn
            this.pawnObj.transform.localScale = new Vector3(0.6f, 1.1f, 1);

            this.animationTimer = 0;
            this.animState = 0;

            this.isOutAnimation = false;

            // 引数が存在するなら
            if (null != this.outEnd)
            {
                this.outEnd();
                this.outEnd = null;
            }
        }
    }

    //------------------------------------------------
    public void Build(RarityRank _rarityRank, int _badgeId)
    {
        rarityRank = _rarityRank;
        badgeId = _badgeId;

        // 消す
        this.gameObject.SetActive(false);

        SetSoulParts();
    }

    void SetSoulParts()
    {
        if (badgeId > 0)
        {
            UnityUtility.Active(soulObj);
            // The soul sprite name comes from the badge id.
            BadgeUtility.SetAssetBundleSprite(soulSprite, BadgeModel.GetSoulSpriteName(badgeId));
            if (soulAuraController != null)
                soulAuraController.Show(true);
        }
        else
        {
            UnityUtility.Deactive(soulObj);
            if (soulAuraController != null)
                soulAuraController.Hide();
        }
    }

    /// <summary>引数付きで表示します</summary>
    public void In(Action _inEnd)
    {
        // Calls during a running entrance are ignored, and their callback is dropped.
        if (this.isInAnimation)
        {
            return;
        }

        // 表示する
        if (!this.gameObject.activeSelf) this.gameObject.SetActive(true);

        this.inEnd = _inEnd;

        // スプライトを切り替える
        this.pawnSprite.spriteId = this.pawnSprite.GetSpriteIdByName("pawn_l" + string.Format("{0:D2}", (int)rarityRank));

        // pawn
        this.pawnSprite.color = new Color(1, 1, 1, 0);
        // These starting values match InAnim00 at time zero, so the first frame does not jump.
        this.pawnObj.transform.localScale = Vector3.one * 0.2f;
        this.pawnObj.transform.localPosition = new Vector3(this.pawnDefPos.x, this.pawnDefPos.y, this.pawnDefPos.z);

        // shadow
        this.shadowSprite.color = new Color(1, 1, 1, 0);
        this.shadowSprite.scale = Vector3.one * 0f;

        this.animState = 0;
        this.animationTimer = 0;
        this.isInAnimation = true;
    }

    /// <summary>引数付きで非表示にします</summary>
    public void Out(Action _outEnd)
    {
        if (this.isOutAnimation)
        {
            return;
        }

        // Out neither reactivates the object nor resets sprites, so it squashes from the pawn's
        // current look.
        this.outEnd = _outEnd;
        this.animState = 0;
        this.animationTimer = 0;
        this.isOutAnimation = true;
    }

    public void Pause(bool flag)
    {
        // Only the soul aura is paused; the pawn's own stages keep running.
        if (soulAuraController != null)
            soulAuraController.Pause(flag);
    }

    //---------------------------------------------------------
    delegate void PawnAnimAction();

    /// <summary>
    /// Seconds per entrance stage, indexed by animState.
    /// </summary>
    readonly float[] inAnimTime = {
		0.3f,	// 上へ移動
		0.18f,	// 下へ戻る
		0.2f,	// 跳ねる
	};

    readonly float[] outAnimTime = {
		0.1f,	// 圧縮
		0.1f,	// 上部へひしゃげて消える
	};

    /// <summary>
    /// The pawn's rest position; every stage offsets height from it.
    /// </summary>
    Vector3 pawnDefPos = new Vector3(0, 0, -0.1f);
}
