/*
 * Pulses a full-screen mask once. Play resets the mask to transparent and starts an in phase that
 * raises every colour channel and alpha to 0.8 over 0.3 s. An out phase then lowers them to zero
 * over 0.1 s, after which the one-shot callback runs. All the animation happens in Update; Play
 * only arms the state.
 */
using UnityEngine;

public class GetNewUnitEffectMaskController : MonoBehaviour
{
    public GameObject maskObj;
    private tk2dSlicedSprite mask;

    private bool isAnimation = false;
    private float inAnimTime = 0.3f;
    private float outAnimTime = 0.1f;
    private float animationTimer = 0f;

    private bool isOut = false;// 戻るアニメーションか
    private System.Action whenEnd;

    void Awake()
    {
        mask = maskObj.GetComponent<tk2dSlicedSprite>();
        // The mask stays hidden until Play activates it.
        maskObj.SetActive(false);
    }

    void Start()
    {
    }

    void Update()
    {
        if (!isAnimation)
        {
            return ;
        }

        animationTimer += Time.deltaTime;

        if (isOut)
        {
            if (animationTimer < outAnimTime)
            {
                float sin = Mathf.Cos(90.0f * animationTimer / outAnimTime * Mathf.Deg2Rad) * 0.8f;
                // All four channels take the same value, so the mask darkens toward black as it
                // fades. Halfway through the out phase, cos 45° ≈ 0.707 × 0.8 ≈ 0.57.
                mask.color = new Color(sin, sin, sin, sin);
            }
            else
            {
                // Afterwards maskObj stays active but fully transparent.
                mask.color = new Color(0f, 0f, 0f, 0f);
                animationTimer = 0f;
                isOut = false;
                isAnimation = false;
                if (whenEnd != null)
                {
                    whenEnd();
                    whenEnd = null;
                }
            }
        }
        else
        {
            if (animationTimer < inAnimTime)
            {
                float sin = Mathf.Sin(90.0f * animationTimer / inAnimTime * Mathf.Deg2Rad) * 0.8f;
                mask.color = new Color(sin, sin, sin, sin);
            }
            else
            {
                mask.color = new Color(0.8f, 0.8f, 0.8f, 0.8f);
                animationTimer = 0f;
                isOut = true;
            }
        }
    }

    public void Play(System.Action _whenEnd)
    {
        // Calling Play during an animation restarts it and replaces the earlier callback, which
        // then never runs.
        whenEnd = _whenEnd;

        maskObj.SetActive(true);
        mask.color = new Color(0f, 0f, 0f, 0f);
        mask.dimensions = new Vector2(GameManager.Instance.GetScreen().x, GameManager.Instance.GetScreen().y);
        isOut = false;
        animationTimer = 0f;
        isAnimation = true;
    }
}
