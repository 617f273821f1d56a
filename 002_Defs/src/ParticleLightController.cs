/*
 * Plays a one-shot light flash. On reactivates the object and restarts the timer. Each frame,
 * scale and alpha then follow a half sine that peaks at mid-time, and afterward the object
 * deactivates itself. Pausing feeds zero time so the flash freezes, and SetAlpha scales its peak
 * opacity.
 */
using UnityEngine;

public class ParticleLightController : MonoBehaviour
{

    private tk2dSprite sprite;
    public float onAnimaitonTime = 0.3f;
    private float animationTimer = 0;
    private bool isOnAnimation = false;
    private float alpha = 1f;
    private bool isPause = false;
    public bool IsPause
    {
        set { isPause = value; }
    }

    // Use this for initialization
    void Awake()
    {
        sprite = this.gameObject.GetComponent<tk2dSprite>();
    }

    // Update is called once per frame
    void Update()
    {
        var deltaTime = isPause ? 0f : Time.deltaTime;
        // アニメーション中なら
        OnAnimation(deltaTime);
    }

    void OnAnimation(float deltaTime)
    {
        if (!isOnAnimation)
        {
            return;
        }
        animationTimer += deltaTime;

        if (animationTimer < onAnimaitonTime)
        {
            // At mid-time, 0.15 of 0.3 seconds, val is 1, so scale is 1.2 and alpha equals the
            // stored alpha.
            float val = Mathf.Sin(180 * animationTimer / onAnimaitonTime * Mathf.Deg2Rad);
            float s = Mathf.Lerp(0, 1, val) + (float)0.2;         // scale
            sprite.scale = Vector3.one * s;
            sprite.color = new Color(1, 1, 1, val * this.alpha);
        }
        else
        {
            animationTimer = 0;
            // The flag stays set, but deactivation stops Update until On reactivates the object.
            this.gameObject.SetActive(false);
        }
    }

    public void On()
    {
        if (!gameObject.activeSelf) gameObject.SetActive(true);
        sprite.scale = Vector3.one * 0.2f;
        sprite.color = new Color(1, 1, 1, 0f);
        animationTimer = 0f;
        isOnAnimation = true;
        // On resets alpha to full, so SetAlpha must be called after On to take effect.
        alpha = 1f;
    }

    public void SetAlpha(float _alpha)
    {
        this.alpha = _alpha;
    }

}
