/*
 * Animates a combo-counter label in and out. On entry the child sprites fade in while a ring
 * object turns from -180° to 0° and an anchor slides up 50 units into place. On exit the sprites
 * fade, the ring turns on toward 180° and the anchor rises another 50 units before GameFactory
 * destroys the object. Show() and Hide() only arm a phase, and Update advances it with
 * Time.deltaTime through one shared timer. The entry phase just stops when it is done, so the
 * caller has to call Hide() to remove the label.
 */
using UnityEngine;

public class ComboCounterTextController : GameTextController {

    public GameObject Anchor;
    public GameObject CircleObj;

    //アニメーションを絶対に遅くしないので、Updateで使います
    private tk2dCustomSprite[] sprites;

    //表示中フェード(スケールあり)
    bool isShowAnimation = false;
    //非表示中(スケールあり)
    bool isHideAnimation = false;

    float animationTimer = 0.0f;
    //各アニメ持続時間（秒）
    readonly float animationTime = 0.1f;

    /// <summary>
    /// Distance in local units the anchor travels: from -50 to 0 on entry and from 0 to 50 on exit.
    /// </summary>
    float moveLength = 50.0f;

    public float AnimationTime
    {
        get
        {
            return animationTime;
        }
    }

    // Use this for initialization
    void Awake () {
        // Collected once here, so SetColor tints only the sprites that are children when the
        // object wakes.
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

            SetColor(new Color(1.0f, 1.0f, 1.0f, sinValue));
            CircleObj.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, Mathf.Lerp(-180.0f, 0.0f, sinValue)));
            // At t = 0.05 s the eased value is 0.707. That puts the anchor at y = -50 + 35.4 ≈
            // -14.6 and the ring at about -52.7°.
            Anchor.transform.localPosition = new Vector3(0, -moveLength + moveLength * sinValue, 0);
        }
        else
        {
            SetColor(new Color(1.0f, 1.0f, 1.0f, 1.0f));
            // Snaps to the exact end pose, because the last eased frame stops short of the full
            // value.
            CircleObj.transform.localRotation = Quaternion.Euler(Vector3.zero);
            Anchor.transform.localPosition = Vector3.zero;

            // 演出終了処理
            isShowAnimation = false;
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
            SetColor(new Color(1.0f, 1.0f, 1.0f, Mathf.Lerp(1.0f, 0.0f, sinValue)));
            CircleObj.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, Mathf.Lerp(0.0f, 180.0f, sinValue)));
            Anchor.transform.localPosition = new Vector3(0, moveLength * sinValue, 0);
        }
        else
        {
            SetColor(new Color(1.0f, 1.0f, 1.0f, 0.0f));
            Anchor.transform.localPosition = new Vector3(0, moveLength, 0);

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
        // Puts the ring at -180° right away, the same angle that ShowAnimation eases from.
        CircleObj.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, -180.0f));

        animationTimer = 0.0f;
        isShowAnimation = true;
    }

    public void Hide()
    {
        animationTimer = 0.0f;
        isHideAnimation = true;
    }
}
