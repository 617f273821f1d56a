using UnityEngine;

/// <summary>
/// かいしんのカウンター
/// </summary>
public class CriticalTextController : GameTextController
{

    public GameObject spriteObjectA;
    public GameObject spriteObjectB;
    private tk2dCustomSprite spriteA;
    private tk2dCustomSprite spriteB;

    private float animationTimer = 0f;

    const float showTime = 0.2f * 2;
    const float stayTime = 0.2f;
    const float fadeoutTime = 0.2f;

    enum Phase
    {
        Enter,
        Stay,
        FadeOut,
    }

    /// <summary>
    /// Starts in Enter, so the sequence runs even if Show() is never called.
    /// </summary>
    Phase phase = Phase.Enter;

	public AudioClip se;

    // Use this for initialization
    void Awake()
    {
        spriteA = spriteObjectA.GetComponent<tk2dCustomSprite>();
        spriteB = spriteObjectB.GetComponent<tk2dCustomSprite>();
    }

    // Update is called once per frame
    void Update()
    {
        switch(phase)
        {
            // Update内で実行してくだされ。
            case Phase.Enter:
                animationTimer += Time.deltaTime;
                if (animationTimer < showTime)
                {
                    float t = Mathf.Sin(90f * animationTimer / showTime * Mathf.Deg2Rad);

                    float alpha = Mathf.Lerp(1f, 0f, t);
                    // At 0.2 s into Enter, t = sin 45° ≈ 0.707, which gives alpha 0.293 and scale
                    // about 1.42.
                    float scale = Mathf.Lerp(1f, 1.6f, t);

                    spriteB.color = new Color(1.0f, 1.0f, 1.0f, alpha);
                    spriteB.scale = new Vector3(scale, scale, 1f);
                }
                else
                {
                    spriteB.color = Color.clear;
                    spriteB.scale = Vector3.one;

                    // Any time past 0.4 s is dropped when the timer is zeroed, so Stay measures
                    // its full 0.2 s from this point.
                    animationTimer = 0f;
                    phase = Phase.Stay;
                }
                break;

            case Phase.Stay:
                animationTimer += Time.deltaTime;

                if(animationTimer >= stayTime)
                {
                    animationTimer = 0f;
                    phase = Phase.FadeOut;
                }
                break;

            case Phase.FadeOut:
                animationTimer += Time.deltaTime;
                if (animationTimer < fadeoutTime)
                {
                    float t = Mathf.Sin(90f * animationTimer / fadeoutTime * Mathf.Deg2Rad);

                    float alpha = Mathf.Lerp(1f, 0f, t);
                    float scale = Mathf.Lerp(1f, 1.6f, t);

                    spriteA.color = new Color(1.0f, 1.0f, 1.0f, alpha);
                    spriteA.scale = new Vector3(scale, scale, 1f);
                }
                else
                {
                    // Both sprites go back to opaque, and spriteA back to unit scale, before the
                    // object is handed to DestroyGameText.
                    spriteA.color = Color.white;
                    spriteA.scale = Vector3.one;
                    spriteB.color = Color.white;

                    animationTimer = 0;
                    GameFactory.Instance.DestroyGameText(this.gameObject);
                }
                break;
        }
    }

    public void Show()
    {
        phase = Phase.Enter;
        animationTimer = 0f;

        SoundManager.Instance.PlayOneShot(se);
    }

    /// <summary>
    /// Skips the remaining phases and destroys the object at once.
    /// </summary>
    public void Destroy()
    {
        GameFactory.Instance.DestroyGameText(this.gameObject);
    }
}
