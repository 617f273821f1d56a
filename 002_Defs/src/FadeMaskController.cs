/*
 * Animates the colour of a full-screen tk2dSlicedSprite for three effects. A fade-out raises alpha
 * from zero to the fade colour's alpha and leaves the mask showing. A fade-in lowers alpha from
 * that value to zero and then deactivates the object. A flash rises quickly to 0.8 alpha and falls
 * back to zero. FadeOut, FadeIn and DoFlash only arm flags, timers and the colour; Update advances
 * each active animation by the frame time and calls the optional completion callback. All three
 * share fadeColor and the sprite, so they can overwrite each other's colour.
 */
using UnityEngine;



//############################################################################################
//
/// フェードマスクコントローラクラス
///
//
//############################################################################################

public class FadeMaskController : MonoBehaviour 
{
    /// <summary>
    /// Resolved in Awake and resized in Start; every animation writes its colour to this sprite.
    /// </summary>
    private tk2dSlicedSprite sprite;
    private System.Action fadeOutFinish = null;
    private System.Action fadeInFinish = null;

    private bool isFadeOut = false;
    private float fadeOutTimer = 0f;
    private Color fadeColor = Color.white;
    private float fadeOutTime = 1f;

    private bool isFadeIn = false;
    private float fadeInTimer = 0f;
    private float fadeInTime = 1f;// フェードインの時間

    private bool isFlash = false;
    private float flashTimer = 0f;

    private readonly float flashInTime = 0.1f;// フラッシュの時間
    private readonly float flashOutTime = 0.2f;// フラッシュの時間
    private readonly float flashMaxAlpha = 0.8f;// フラッシュの最大アルファ値

    /// <summary>
    /// False while the flash is rising and true while it is falling.
    /// </summary>
    private bool flashCounter = false;

    //######################################
    // MonoBehaviour参照の関数定義
    //######################################

    //------------------------------
    // Awake
    //------------------------------
    void Awake()
    {
        sprite = gameObject.GetComponent<tk2dSlicedSprite>();
    }

    //------------------------------
    // Use this for initialization
    //------------------------------
    void Start()
    {
        // Sized to the screen once at start; later changes to the screen size are not applied.
        sprite.dimensions = new Vector2(GameManager.Instance.GetScreen().x, GameManager.Instance.GetScreen().y);
    }

    //------------------------------
    // Update
    //------------------------------
    void Update()
    {
        float deltaTime = Time.deltaTime;

        // Fade-in and flash run after fade-out, so if several are active at once, the later one's
        // colour is what shows for that frame.
        FadeOutAnimation(deltaTime);
        FadeInAnimation(deltaTime);
        FlashAnimation(deltaTime);
    }

    //------------------------------
    // フェードアウトアニメーション
    // @param deltaTime: 前フレームとの差分時間
    //------------------------------
    void FadeOutAnimation(float deltaTime)
    {
        if (!isFadeOut)// フェードアウト信号がなければ戻る
            return ;

        this.fadeOutTimer += deltaTime;

        // フェードアウト
        if (this.fadeOutTimer < this.fadeOutTime)
        {
           // Eases out by taking the sine of an angle that goes from 0 to 90 degrees. For example,
           // with a 1 s fade at 0.5 s the angle is 45 degrees and sin ≈ 0.707, so alpha is about
           // 71% of the target.
           float sin = Mathf.Sin(90.0f * this.fadeOutTimer / this.fadeOutTime * Mathf.Deg2Rad);
           float a = Mathf.Lerp(0.0f, this.fadeColor.a, sin);
            sprite.color = new Color(this.fadeColor.r, this.fadeColor.g, this.fadeColor.b, a);
        }
        else
        {
            // The last frame snaps to the exact fade colour and the mask stays active over the
            // screen.
            sprite.color = this.fadeColor;
            this.fadeOutTimer = 0f;
            isFadeOut = false;
            if (fadeOutFinish != null)
            {
                fadeOutFinish();
                fadeOutFinish = null;
            }
        }
    }

    //------------------------------
    // フェードインアニメーション
    // @param deltaTime: 前フレームとの差分
    //------------------------------
    void FadeInAnimation(float deltaTime)
    {
        if (!isFadeIn)// フェードイン信号がなければ戻る
            return;

        this.fadeInTimer += deltaTime;

        // フェードイン
        if (this.fadeInTimer < this.fadeInTime)
        {
           float sin = Mathf.Sin(90.0f * this.fadeInTimer / this.fadeInTime * Mathf.Deg2Rad);
           // Mirrors the fade-out: at half time, sin ≈ 0.707, so alpha has dropped to about 29% of
           // the starting value.
           float a = Mathf.Lerp(this.fadeColor.a, 0.0f, sin);
            sprite.color = new Color(this.fadeColor.r, this.fadeColor.g, this.fadeColor.b, a);
        }
        else
        {
            sprite.color = new Color(this.fadeColor.r, this.fadeColor.g, this.fadeColor.b, 0.0f);
            this.fadeInTimer = 0f;
            isFadeIn = false;

            // Deactivated before the callback runs, so the mask is already hidden when the
            // callback executes.
            gameObject.SetActive(false);

            if (fadeInFinish != null)
            {
                // The callback is copied and cleared before it is called, so it can start a new
                // fade-in with a callback of its own without that callback being wiped.
                System.Action finish = fadeInFinish;
                fadeInFinish = null;
                finish();
            }
        }
    }

    //------------------------------
    // フラッシュアニメーション
    //------------------------------
    void FlashAnimation(float deltaTime)
    {
        if (!isFlash)
            return ;

        flashTimer += deltaTime;

        if (flashCounter)
        {
            if (flashTimer < flashOutTime)
            {
                // Cosine goes from 1 to 0 over 0.2 s, taking alpha from 0.8 down to zero.
                float v = Mathf.Cos(90.0f * flashTimer / flashOutTime * Mathf.Deg2Rad);
                float a = Mathf.Lerp(0.0f, flashMaxAlpha, v);
                sprite.color = new Color(fadeColor.r, fadeColor.g, fadeColor.b, a);
            }
            else
            {
                sprite.color = new Color(fadeColor.r, fadeColor.g, fadeColor.b, 0.0f);
                flashTimer = 0f;
                flashCounter = false;
                isFlash = false;

                gameObject.SetActive(false);
            }
        }
        else
        {
            if (flashTimer < flashInTime)
            {
                // Rises to 0.8 alpha over 0.1 s, so a whole flash lasts about 0.3 s plus any frame
                // overshoot.
                float v = Mathf.Sin(90.0f * flashTimer / flashInTime * Mathf.Deg2Rad);
                float a = Mathf.Lerp(0.0f, flashMaxAlpha, v);
                sprite.color = new Color(fadeColor.r, fadeColor.g, fadeColor.b, a);
            }
            else
            {
                // Switches to the falling phase with the timer reset.
                sprite.color = new Color(fadeColor.r, fadeColor.g, fadeColor.b, flashMaxAlpha);
                flashTimer = 0f;
                flashCounter = true;
            }
        }
    }

    //------------------------------
    // フェードアウトさせる
    // @param _fadeColor:フェードする色
    // @param _fadeOutTime:フェードアウトする時間（デフォルトは1.0f）
    //------------------------------
    public void FadeOut(System.Action m, Color _fadeColor, float _fadeOutTime = 1f, bool stopMusic = true)// フェードアウトさせる
    {
        // A second call during a fade-out is ignored, including its callback and colour.
        if (isFadeOut)// フェードアウト中なら何もしない
            return ;

        gameObject.SetActive(true);

        // 音楽停止
        if (stopMusic)
        {
            // Music stops 0.2 s sooner than the fade; with the default 1 s fade it stops over 0.8
            // s.
            SoundManager.Instance.StopMusic(_fadeOutTime - 0.2f);
        }

        // 値の初期化
        fadeOutFinish = m;
        fadeColor = _fadeColor;
        fadeOutTime = _fadeOutTime;
        fadeOutTimer = 0f;
        isFadeOut = true;
    }

    //------------------------------
    // フェードインさせる
    // @param _fadeColor:フェードする色
    // @param _fadeInTime:フェードする時間（デフォルトは1.0f）
    //------------------------------
    public void FadeIn(System.Action m, Color _fadeColor, float _fadeInTime = 1f)
    {
        if (isFadeIn)// フェードイン中なら何もしない
            return ;

        gameObject.SetActive(true);

        // 値の初期化
        fadeInFinish = m;
        fadeColor = _fadeColor;
        // The sprite is set to the full fade colour at once, so no frame shows the screen
        // uncovered before the fade-in begins.
        sprite.color = _fadeColor;
        fadeInTime = _fadeInTime;
        fadeInTimer = 0f;
        isFadeIn = true;
    }

    //------------------------------
    // フラッシュ
    //------------------------------
    public void DoFlash(Color color)
    {
        // フラッシュしない
        if (GamePlayManager.Instance.EnableFlashEffect == false) 
            return;

        if (isFlash == true)
            return;

        // フェードアウト中、またはフェードアウト済みならフラッシュしない
        if (isFadeOut || (gameObject.activeSelf && !isFadeIn && sprite.color.a > 0f))
            return;

        flashTimer = 0f;
        flashCounter = false;
        isFlash = true;

        if (gameObject.activeSelf == false)
        {
            gameObject.SetActive(true);
        }

        fadeColor = color;
    }
}
