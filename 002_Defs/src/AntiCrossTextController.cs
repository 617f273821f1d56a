/*
 * Fades a group of child sprites in, holds them fully visible, then fades them out and hands the
 * object to GameFactory to destroy. Show() arms the fade-in. Each Update passes Time.deltaTime to
 * ShowAnimation and then to HideAnimation, and both advance one shared timer. The end of the hold
 * calls Hide() itself, so a single Show() runs the whole sequence.
 */
using UnityEngine;

public class AntiCrossTextController : GameTextController {

    public GameObject Anchor;
    public GameObject CircleObj;

    //アニメーションを絶対に遅くしないので、Updateで使います
    private tk2dCustomSprite[] sprites;

    //表示中フェード(スケールあり)
    bool isShowAnimation = false;
    //非表示中(スケールあり)
    bool isHideAnimation = false;

    /// <summary>
    /// Shared by the show and hide phases. Show() and Hide() each reset it to zero, so starting
    /// either phase restarts the clock for both.
    /// </summary>
    float animationTimer = 0.0f;
    //各アニメ持続時間（秒）
    readonly float animationTime = 0.1f;

    float moveLength = 50.0f;

    /// <summary>
    /// Seconds the text stays fully opaque after the 0.1 s fade-in before the fade-out begins, so
    /// the whole sequence lasts about 0.9 s.
    /// </summary>
    float waitTime = 0.70f;

    public float AnimationTime
    {
        get
        {
            return animationTime;
        }
    }

    // Use this for initialization
    void Awake () {
        sprites = base.gameObject.GetComponentsInChildren<tk2dCustomSprite>();
    }

    // Use this for initialization
    void Start () {

    }

    // Update is called once per frame
    void Update () {

        float deltaTime = Time.deltaTime;

        ShowAnimation(deltaTime);
        HideAnimation(deltaTime);

    }

    public void ShowAnimation(float deltaTime)
    {
        if(!isShowAnimation)
        {
            return;
        }

        animationTimer += deltaTime;

        if (animationTimer < animationTime)
        {
            // Cos→Sinの変更
            // イージングの設定
            
            float sinValue = Mathf.Sin((90 * animationTimer / animationTime) * Mathf.Deg2Rad);
            // Alpha follows sin(90° × t / 0.1 s), so it rises quickly and then eases into 1. At t
            // = 0.05 s it is sin 45° ≈ 0.707.
            SetColor(new Color(1.0f, 1.0f, 1.0f, sinValue));
        }
        else
        {
            SetColor(new Color(1.0f, 1.0f, 1.0f, 1.0f));

            // Hide() zeroes the timer, and Update calls HideAnimation right after this method, so
            // the fade-out takes its first step in the same frame.
            if(animationTimer > animationTime + waitTime)
            {
                isShowAnimation = false;
                Hide();
            }
        }
    }

    public void HideAnimation(float deltaTime)
    {
        if(!isHideAnimation)
        {
            return;
        }

        animationTimer += deltaTime;

        if (animationTimer < animationTime)
        {
            // Cos→Sinの変更
            // イージングの設定

            float sinValue = Mathf.Sin((90 * animationTimer / animationTime) * Mathf.Deg2Rad);
            // Alpha is one minus the eased value. At 0.05 s that is 1 − 0.707 = 0.293.
            SetColor(new Color(1.0f, 1.0f, 1.0f, Mathf.Lerp(1.0f, 0.0f, sinValue)));
        }
        else
        {
            SetColor(new Color(1.0f, 1.0f, 1.0f, 0.0f));

            // 演出終了処理
            isHideAnimation = false;

            GameFactory.Instance.DestroyGameText(this.gameObject);
        }
    }

    private void SetColor(Color color)
    {
        foreach (var sprite in sprites)
        {
            sprite.color = color;
        }
    }

    public void Show()
    {
        animationTimer = 0.0f;
        isShowAnimation = true;
    }

    public void Hide()
    {
        animationTimer = 0.0f;
        isHideAnimation = true;
    }
}
