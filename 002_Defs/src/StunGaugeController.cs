/*
 * Draws a two-layer stun gauge: an hp bar and an eff bar are sized as shares of the background
 * width, and on each change one bar jumps to the new value while the other catches up after a
 * short delay. Callers run Build, or SetMax before SetValue, so clamping uses the right maximum,
 * then report changes through OnStunDamage and OnStunRecover. Update pulses the blink overlay and
 * text while the hp bar is full, and steps the catch-up animation. SetAlpha fades every child
 * sliced sprite and also scales the blink alpha.
 */
#region using

using UnityEngine;

#endregion using

public class StunGaugeController : MonoBehaviour {
    /// <summary>
    /// 点滅部分
    /// </summary>
    public GameObject blinkObj;

    /// <summary>
    /// HPゲージ
    /// </summary>
    public GameObject hpObj;

    /// <summary>
    /// エフェクトゲージ
    /// </summary>
    public GameObject effObj;

    /// <summary>
    /// 背景
    /// </summary>
    public GameObject bgObj;

    public GameObject textObj;

    public GameObject frameObj;

    private tk2dSlicedSprite blinkSp;
    private tk2dSlicedSprite hpSp;
    private tk2dSlicedSprite effSp;
    private tk2dSlicedSprite bgSp;
    /// <summary>
    /// Every tk2dSlicedSprite on this object and its children, gathered in Awake; SetAlpha walks
    /// this array.
    /// </summary>
    private tk2dSlicedSprite[] sprites;

    private tk2dTextMesh text;

    /// <summary>
    /// Each Current/Target pair holds the value drawn now and the value being approached; the
    /// properties below clamp both to 0..maxhp.
    /// </summary>
    private int targethp;
    private int currenthp;
    private int maxhp;
    private int targeteff;
    private int currenteff;

    /// <summary>
    /// Pixel width of a full bar, copied from the background sprite in Awake.
    /// </summary>
    private float maxwidth;

    private int CurrentHp {
        get { return currenthp; }
        set {
            currenthp = value;
            if (currenthp > maxhp) {
                currenthp = maxhp;
            }
            if (currenthp < 0) {
                currenthp = 0;
            }
        }
    }

    private int TargetHp {
        get { return targethp; }
        set {
            targethp = value;
            if (targethp > maxhp) {
                targethp = maxhp;
            }
            if (targethp < 0) {
                targethp = 0;
            }
        }
    }

    /// <summary>
    /// The eff values are clamped to maxhp as well, so both bars share one range.
    /// </summary>
    private int CurrentEff {
        get { return currenteff; }
        set {
            currenteff = value;
            if (currenteff > maxhp) {
                currenteff = maxhp;
            }
            if (currenteff < 0) {
                currenteff = 0;
            }
        }
    }

    private int TargetEff {
        get { return targeteff; }
        set {
            targeteff = value;
            if (targeteff > maxhp) {
                targeteff = maxhp;
            }
            if (targeteff < 0) {
                targeteff = 0;
            }
        }
    }

    /// <summary>
    /// BlinkRate is 1.0, so this is true only while the hp bar spans the whole background; with
    /// maxwidth 200 it needs an hp width of at least 200.
    /// </summary>
    private bool IsBlink {
        get { return hpSp.dimensions.x / maxwidth >= BlinkRate; }
    }

    private bool isAnimation;
    private float animWaitTimer;
    private float animTimer;

    private float allAlphaRate = 1.0f;

    private readonly float AnimWaitTime = 0.3f;
    private readonly float AnimTime = 0.3f;
    private readonly float BlinkAnimationSpeed = 6.0f;
    private readonly float BlinkRate = 1.0f;

    /// <summary>
    /// SetMax must run first, because SetValue's clamping and UpdateGauge's division both read
    /// maxhp.
    /// </summary>
    public void Build(int firstValue, int maxValue) {
        SetMax(maxValue);
        SetValue(firstValue);
        UpdateGauge(CurrentHp, CurrentEff);
    }

    /// <summary>
    /// Snaps both bars to one value and cancels any pending catch-up animation.
    /// </summary>
    public void SetValue(int value) {
        CurrentHp = value;
        TargetHp = value;
        CurrentEff = value;
        TargetEff = value;
        isAnimation = false;
        UpdateGauge(CurrentHp, CurrentEff);
    }

    /// <summary>
    /// A negative maximum hides the whole gauge; zero or more shows it.
    /// </summary>
    public void SetMax(int maxvalue) {
        maxhp = maxvalue;
        gameObject.SetActive(maxhp >= 0);
    }

    /// <summary>
    /// The eff bar moves at once and the hp bar trails up to it after the wait, or jumps with it
    /// when withAnimation is false; at 20 of 100, dmg 30 sets eff to 50 and hp animates from 20 to
    /// 50.
    /// </summary>
    public void OnStunDamage(int dmg, bool withAnimation = true) {
        TargetEff += dmg;
        CurrentEff = TargetEff;
        TargetHp = CurrentEff;
        if (withAnimation == false) {
            CurrentHp = CurrentEff;
        } else {
            PrepareAnim();
        }
        UpdateGauge(CurrentHp, CurrentEff);
    }

    /// <summary>
    /// Mirror of OnStunDamage: hp drops by heal at once and eff trails down to it; hp 50 with heal
    /// 20 drops hp to 30 while eff animates from 50 to 30.
    /// </summary>
    public void OnStunRecover(int heal, bool withAnimation = true) {
        CurrentHp -= heal;
        TargetHp = CurrentHp;
        TargetEff = CurrentHp;
        if (withAnimation == false) {
            CurrentEff = CurrentHp;
        } else {
            PrepareAnim();
        }
        UpdateGauge(CurrentHp, CurrentEff);
    }

    /// <summary>
    /// Arms the 0.3 s delay before the lerp starts and refreshes the blink state right away.
    /// </summary>
    private void PrepareAnim() {
        animWaitTimer = AnimWaitTime;
        animTimer = 0;
        isAnimation = true;
        UpdateBlink();
    }

    /// <summary>
    /// While blinking, alpha pulses as |sin(time * 6)| up to the frame sprite's alpha; with a frame
    /// present allAlphaRate is multiplied in twice, so frame alpha 1 and rate 0.5 peak at 0.25.
    /// Otherwise the overlay collapses to zero width and the text turns transparent.
    /// </summary>
    public void UpdateBlink() {
        if (IsBlink) {
            float frame_a = 1f;
            blinkSp.dimensions = new Vector2(hpSp.dimensions.x, blinkSp.dimensions.y);
            if (frameObj != null) {
                var f = frameObj.GetComponent<tk2dSlicedSprite>();
                if (f != null) frame_a = f.color.a * allAlphaRate;
            }
            float a = frame_a * Mathf.Abs(Mathf.Sin(Time.time * BlinkAnimationSpeed));
            a *= allAlphaRate;
            blinkSp.color = new Color(1, 1, 1, a);
            text.color = new Color(text.color.r, text.color.g, text.color.b, a);
        } else {
            blinkSp.dimensions = new Vector2(0, blinkSp.dimensions.y);
            text.color = new Color(text.color.r, text.color.g, text.color.b, 0);
        }
        text.Commit();
    }

    void Update() {
        UpdateBlink();

        if (isAnimation == false) {
            return;
        }

        // Nothing moves during the wait; the frame whose timer crosses zero still returns, so the
        // lerp begins on the next frame.
        if (animWaitTimer > 0.0f) {
            animWaitTimer -= Time.deltaTime;
            if (animWaitTimer < 0.0f) {
                animWaitTimer = 0;
                animTimer = 0;
            }
            return;
        }

        float animRate = 1.0f;
        animTimer += Time.deltaTime;
        animRate = animTimer / AnimTime;
        if (animRate >= 1.0f) {
            animRate = 1.0f;
            isAnimation = false;
        }
        // Each frame lerps from the already-moved value, so the bar eases in rather than moving
        // linearly: from 0 toward 100, rate 0.1 gives 10, then rate 0.2 from 10 gives 28. At rate
        // 1 both bars land on their targets and the animation ends.
        float current = Mathf.Lerp(CurrentHp, TargetHp, animRate);
        float effcurrent = Mathf.Lerp(CurrentEff, TargetEff, animRate);

        // The stored values are truncated to int, while the gauge is drawn with the unrounded
        // floats.
        CurrentHp = (int)current;
        CurrentEff = (int)effcurrent;
        UpdateGauge(current, effcurrent);
    }

    /// <summary>
    /// Width is the value's share of maxwidth: maxwidth 200, maxhp 50 and value 25 give 100.
    /// Skipped until Awake has found the sprites.
    /// </summary>
    private void UpdateGauge(float cur, float eff) {
        if (hpSp == null || effSp == null) {
            return;
        }
        hpSp.dimensions = new Vector2(maxwidth * cur / maxhp, hpSp.dimensions.y);
        effSp.dimensions = new Vector2(maxwidth * eff / maxhp, effSp.dimensions.y);
    }

    /// <summary>
    /// allAlphaRate is kept for UpdateBlink, which overwrites the blink overlay's alpha on the next
    /// Update while blinking.
    /// </summary>
    public void SetAlpha(float alpha) {
        allAlphaRate = alpha;
        for (int i = 0; i < sprites.Length; i++) {
            tk2dSlicedSprite sp = sprites[i];
            Color c = sp.color;
            sp.color = new Color(c.r, c.g, c.b, alpha);
        }
    }

    /// <summary>
    /// Each assigned object must be set, and maxwidth comes from the background's width at this
    /// moment.
    /// </summary>
    void Awake() {
        blinkSp = blinkObj.GetComponent<tk2dSlicedSprite>();
        hpSp = hpObj.GetComponent<tk2dSlicedSprite>();
        effSp = effObj.GetComponent<tk2dSlicedSprite>();
        bgSp = bgObj.GetComponent<tk2dSlicedSprite>();
        text = textObj.GetComponent<tk2dTextMesh>();
        sprites = gameObject.GetComponentsInChildren<tk2dSlicedSprite>();

        maxwidth = bgSp.dimensions.x;
    }
}
