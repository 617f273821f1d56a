/*
 * Shows a skill text sprite with an effect. Show plays the effect and starts a one-second
 * animation in which the text grows from 0.6 to 1.2 scale and fades out in the latter part. When
 * the animation ends, Update hides the text and, one second later, hands the object to GameFactory
 * for removal.
 */
using UnityEngine;

public class CollectSkillController : GameTextController
{
    public GameObject skillEffectObj;
    private EffectController skillEffect;

    public GameObject skillTextObj;
    private tk2dSprite skilltextSprite;

    private bool isAnimation = false;
    private float animationTimer = 0f;
    private float alphaAnimTimer = 0f;
    private float alpfaAnimTime = 0f;
    private const float popScaleMin = 0.6f;
    private const float popScaleMax = 1.2f;
    private const float popAlpha = 0.9f;
    private const float animationTime = 1.0f;

    private void Awake()
    {
        skillEffect = skillEffectObj.GetComponent<EffectController>();
        skilltextSprite = skillTextObj.GetComponent<tk2dSprite>();
    }

    void Start()
    {
    }

    private void Update()
    {
        if(!isAnimation)
        {
            return;
        }

        var dt = Time.deltaTime;
        animationTimer += dt;

        if(animationTimer < animationTime)
        {
            // Eases in with sin(90°·elapsed): at 0.5 s the sine is about 0.707, and SmoothStep
            // gives a scale near 1.08.
            var popTimer = Mathf.Sin(90f * animationTimer / animationTime * Mathf.Deg2Rad);
            var scale = Mathf.SmoothStep(popScaleMin, popScaleMax, popTimer);

            var alpha = 1f;

            // The fade starts once scale passes 0.9 and spans alpfaAnimTime, the time that was
            // left on the last frame below that scale.
            if(scale > popAlpha)
            {
                alphaAnimTimer += dt;
                var alphaPopTimer = Mathf.Sin(90f * alphaAnimTimer / alpfaAnimTime * Mathf.Deg2Rad);
                alpha = Mathf.SmoothStep(1f, 0f, alphaPopTimer);
            }
            else
            {
                alphaAnimTimer = 0f;
                alpfaAnimTime = animationTime - animationTimer;
            }

            skilltextSprite.color = new Color(1f, 1f, 1f, alpha);
            skilltextSprite.scale = Vector3.one * scale;
        }
        else
        {
            skilltextSprite.color = new Color(1f, 1f, 1f, 0f);
            animationTimer = 0f;
            isAnimation = false;
            // Invoke runs Remove after a one-second delay; isAnimation is already false, so Update
            // does nothing in the meantime.
            Invoke("Remove", 1f);
        }
    }

    private void Remove()
    {
        GameFactory.Instance.DestroyGameText(gameObject);
    }

    public void Show()
    {
        skilltextSprite.color = Color.white;
        skilltextSprite.scale = Vector3.one;
        skillEffect.Play();
        animationTimer = 0f;
        isAnimation = true;
    }
}
