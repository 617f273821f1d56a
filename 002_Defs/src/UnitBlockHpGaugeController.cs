/*
 * Drives an HP bar drawn with three sliced sprites: the hp bar, an eff bar that shows the change,
 * and a blink overlay. The value properties clamp to the range 0 to maxhp. Each bar's width is
 * maxwidth times its value divided by maxhp, where maxwidth is the hp sprite's width captured in
 * Awake. OnDamage drops the hp bar at once, and the eff bar follows after a 0.3 s wait and a 0.3 s
 * slide. OnRecover jumps the eff bar at once, and the hp bar follows the same way. When the eff
 * value reaches 0 during that slide, Hide deactivates the gauge and fires the whenHide callback
 * once.
 */
using UnityEngine;
using System;

public class UnitBlockHpGaugeController : MonoBehaviour
{
    // 点滅中のアニメーションスピード
    private readonly float BlinkAnimationSpeed = 6.0f;

    // 点滅する為の基準値
    private readonly float BlinkRate = 0.3f;

    // 点滅オブジェクト
    [SerializeField]
    public GameObject blinkObj = null;

    // HPオブジェクト
    [SerializeField]
    public GameObject hpObj = null;

    // 飛び散りオブジェクト
    [SerializeField]
    public GameObject effObj = null;

    // フレームオブジェクト
    [SerializeField]
    public GameObject frameObj = null;

    // 使用SPRITE
    private tk2dSlicedSprite blinkSp;
    /// <summary>
    /// Width shows CurrentHp; IsBlink also measures this sprite.
    /// </summary>
    private tk2dSlicedSprite hpSp;
    /// <summary>
    /// Width shows CurrentEff, the value that lags behind or runs ahead of hp.
    /// </summary>
    private tk2dSlicedSprite effSp;

    // 使用SPRITE(全部)
    tk2dSlicedSprite[] sprites;

    // ターゲット値
    private long targethp;

    // 現在値
    private long currenthp;

    // 最大値
    private long maxhp;

    // ターゲット効果値
    private long targeteff;

    // 現在効果値
    private long currenteff;

    // 最大幅
    private float maxwidth;

    // アニメーション状態Flag
    private bool isAnimation = false;

    // アニメーション始まる待つTimer
    private float animWaitTimer = 0;

    // アニメーションTimer
    private float animTimer = 0;

    // アニメーションの待ち時間間隔
    private readonly float AnimWaitTime = 0.3f;

    // アニメーション時間
    private readonly float AnimTime = 0.3f;


    // 透明度基準値
    private float allAlphaRate = 1.0f;
    // HPを現在値として設定する。
    private long CurrentHp
    {
        get { return currenthp; }
        set
        {
            // Clamped against maxhp, so SetMax must run before any value is set; with maxhp 100,
            // 130 becomes 100 and -5 becomes 0.
            currenthp = value;

            if (currenthp > maxhp) currenthp = maxhp;
            if (currenthp < 0L) currenthp = 0L;
        }
    }

    // HPをターゲット値として設定する。
    private long TargetHp
    {
        get { return targethp; }

        set
        {
            targethp = value;

            if (targethp > maxhp) targethp = maxhp;
            if (targethp < 0L) targethp = 0L;
        }
    }

    // 効果を現在値として設定する。
        private long CurrentEff
        {
            get { return currenteff; }
            set
            {
                currenteff = value;

            
                if (currenteff > maxhp) currenteff = maxhp;    //1条件 効果の現在値が体力の最大値を超えていたら・・・
                if (currenteff < 0L) currenteff = 0L;          //2条件 効果の現在値が0未満となっていたら・・・
            }
        }

    //効果をターゲット値として設定する
    private long TargetEff
    {
        get { return targeteff; }
        set
        {
            targeteff = value;

            if (targeteff > maxhp) targeteff = maxhp;      //1条件 効果のターゲット値が体力の最大値を超えていたら・・・
            if (targeteff < 0L) targeteff = 0L;            //2条件 効果のターゲット値が0未満となっていたら・・・
        }
    }

    // 点滅中Flag
    private bool IsBlink
    {
        // Uses the drawn width, not the stored value. With maxwidth 200, a width of 50 gives a
        // ratio of 0.25, which is at or below 0.3, so the bar blinks.
        get { return (hpSp.dimensions.x / maxwidth <= BlinkRate); }
    }

    // アニメーション中Flag
    public bool IsDoing
    {
        get {
            // False whenever the gauge object is inactive, even if the animation flag is still
            // set.
            return gameObject.activeSelf == true && isAnimation;
        }
    }

    // ゲージを構築する
    public void Build(long firstValue, long maxValue)
    {
        // The maximum is set before the value so that clamping uses the new maximum.
        SetMax(maxValue);
        SetValue(firstValue);

        UpdateGauge(CurrentHp, CurrentEff);
    }

    // 即座に値を設定する
    public void SetValue(long value)
    {
        CurrentHp = value;
        TargetHp = value;
        CurrentEff = value;
        TargetEff = value;
        isAnimation = false;

        UpdateGauge(CurrentHp, CurrentEff);
    }


    // 体力最大値を設定する
    public void SetMax(long maxvalue)
    {
        maxhp = maxvalue;
        // The gauge is shown only for a maximum of zero or more.
        gameObject.SetActive(maxhp >= 0);
    }


    // 回復（増加）
    public void OnRecover(long heal, bool withAnimation = true)
    {
        // Example with max 100 and hp 40, healing 30: TargetEff, CurrentEff and TargetHp all
        // become 70. With animation, CurrentHp stays at 40 and slides to 70; without it, CurrentHp
        // jumps to 70.
        TargetEff += heal;
        CurrentEff = TargetEff;
        TargetHp = CurrentEff;

        if (withAnimation) // アニメーションつきの場合
        {
            PrepareAnim();
        }
        else
        {
            CurrentHp = CurrentEff;
        }

        UpdateGauge(CurrentHp, CurrentEff);
    }

    // ダメージ（減少）
    public void OnDamage(long dmg, bool withAnimation = true )
    {
        // Example with hp 70 and damage 30: CurrentHp and both targets become 40. With animation,
        // CurrentEff stays at 70 and slides down after the wait.
        CurrentHp -= dmg;
        TargetHp = CurrentHp;
        TargetEff = CurrentHp;

        if (withAnimation) // アニメーションつきの場合
        {
            PrepareAnim();
        }
        else
        {
            CurrentEff = CurrentHp;
        }

        UpdateGauge(CurrentHp, CurrentEff);
    }

    // アニメーション準備
    private void PrepareAnim()
    {
        // Each call restarts the wait, so rapid hits keep postponing the slide.
        animWaitTimer = AnimWaitTime;
        animTimer = 0.0f;
        isAnimation = true;

        UpdateBlink();
    }

    // 点滅を更新
 private void UpdateBlink()
    {
        // Called every frame and at each animation start, so the overlay width follows the hp bar
        // while it is low.
        if (IsBlink)
        {
            float colorAlpha = 1.0f;
            //　点滅Image幅を体力幅に合わせる
             blinkSp.dimensions = new Vector2(hpSp.dimensions.x, blinkSp.dimensions.y);     
            // フレームの透明度を取得
            if (frameObj != null)
            {
                // The frame's alpha sets the peak brightness of the blink.
                tk2dSlicedSprite frameSp = frameObj.GetComponent<tk2dSlicedSprite>();
                if (frameSp != null)
                    colorAlpha = frameSp.color.a * allAlphaRate;

            }

            // 点滅の透明度
            float alpha = colorAlpha * Mathf.Abs(Mathf.Sin(Time.time * BlinkAnimationSpeed)) * allAlphaRate;
             
            // allAlphaRate enters twice when a frame sprite exists: with frame alpha 1 and rate
            // 0.5, the peak is 0.25. The pulse repeats about every 0.52 s, which is pi/6.
            blinkSp.color = new Color(1.0f, 1.0f, 1.0f, alpha);
        }
        else
        {
            // 点滅しない場合は点滅Image幅を0にする
            blinkSp.dimensions = new Vector2(0.0f, blinkSp.dimensions.y);
        }
    }

    // UPDATE時必ずCALLする
    private void Update()
    {
        // CALLING UpdateBlink 関数
        UpdateBlink();

        // Animation状態が false の為、ここで返す
        if (!isAnimation)
        {
            return;
        }

        // Animation始まるTIMER　設定
        if (animWaitTimer > 0.0f)
        {
            // Animation始まるTIMERを減らす
            animWaitTimer -= Time.deltaTime;

            // A wait that passes zero is clamped, and the slide starts on the next frame.
            if (animWaitTimer < 0.0f)
            {
                // Animation始まる前のTIMERは０さ
                animWaitTimer = 0;
                // AnimationのTIMERも０さ
                animTimer = 0;
            }
            // No values move while waiting.
            return;
        }

        //　LerpのT
        float t = 1.0f;

        // Animation_TIMER ＋
        animTimer += Time.deltaTime;

        //　Animation 比率
        t = animTimer / AnimTime;

        // Animation比率 1以上になったら
        if (t >= 1.0f)
        {
            // 比率1とする
            t = 1.0f;
            // The slide ends once 0.3 s have passed since it began.
            isAnimation = false;
        }

        // 体力値2つを Lerp で算出
        float hpValue = Mathf.Lerp((float)CurrentHp, (float)TargetHp, t);
        // Each frame lerps from the current value, not the start value, so the motion eases out.
        // For example, 70 toward 40 at t 0.5 gives 55, and the next frame starts from 55. Values
        // are truncated to long.
        float effValue = Mathf.Lerp((float)CurrentEff, (float)TargetEff, t);

        // Stored values are truncated, but the gauge is drawn with the untruncated floats.
        CurrentHp = (long)hpValue;
        CurrentEff = (long)effValue;


        // 体力Gauge更新
        UpdateGauge(hpValue, effValue);

        // 体力値がなくなったら
        if (CurrentEff <= 0L)
        {
            // Reached when a lethal hit's eff bar slides to 0; Hide receives true.
            Hide(true);
        } 
    }

     
    /// <summary>
    /// Returns without drawing if either bar sprite is missing.
    /// </summary>
    private void UpdateGauge( float cur, float eff)
    {
        // 体力Sprite無かったら
        if (hpSp == null || effSp == null)
        {
            return;
        }

        hpSp.dimensions = new Vector2(maxwidth * cur / maxhp, hpSp.dimensions.y);
        effSp.dimensions = new Vector2(maxwidth * eff / maxhp, effSp.dimensions.y);

    }

    // 透明Alpha設定
    public void SetAlpha(float alpha)
    {
        // Stores the rate for UpdateBlink and changes only the alpha of each cached sprite,
        // keeping its colour.
        allAlphaRate = alpha;

        // Image_透明設定
        if( sprites != null)
        {
            for (int k = 0; k < sprites.Length; k++)
            {
                tk2dSlicedSprite spr = sprites[k];

                Color col = spr.color;

                spr.color = new Color(col.r, col.g, col.b, alpha);

            }
        }
    }

    // 表示する
    public void Show( long hp, long maxHp , System.Action<bool> _whenHide = null)
    {
        // HideされているObjectの場合
        if (gameObject.activeSelf == false)
        {
            // Reactivates a hidden gauge before resetting it.
            UnityUtility.Active(gameObject);
        }

        SetAlpha(1);
        Build(hp, maxHp);
        // Stored after Build, so the new callback replaces any earlier one that has not fired.
        whenHide = _whenHide;
    }

    // 非表示にする
    public void Hide( bool withAnimation)
    {
        // Acts only while active, so the callback fires at most once for each Show.
        if (gameObject.activeSelf)
        {
            UnityUtility.Deactive(gameObject);
            // Resets every value to 0 with no animation after deactivating.
            SetValue(0);
        
        if( whenHide != null )
            {
                // The callback is cleared after its call so it cannot fire again.
                whenHide(withAnimation);
                whenHide = null;
            }
        }
    }

    // Hideした後何かをする
    private System.Action<bool> whenHide = null;


   /*
    *　componentを取得する
    *　体力ゲージの最大幅を記録する
    */
    void Awake()
    {
        // All three objects must be assigned with a tk2dSlicedSprite, since the results are used
        // without checks.
        blinkSp = blinkObj.GetComponent<tk2dSlicedSprite>();
        hpSp = hpObj.GetComponent<tk2dSlicedSprite>();
        effSp = effObj.GetComponent<tk2dSlicedSprite>();

        // Collects sliced sprites from this object and its children that are active at Awake;
        // SetAlpha works only on this set.
        sprites = gameObject.GetComponentsInChildren<tk2dSlicedSprite>();

        //  体力ゲージ最大幅
        maxwidth = hpSp.dimensions.x;

    }
}
