/*
 * Animates a guild member sprite and an arrow sprite through two delegates that Update calls each
 * frame. StartAppear fades and grows both sprites in over 0.3 s, then hands over to StartLoop,
 * which pulses the member sprite without end and starts the arrow cycle. The arrow cycle has three
 * steps, chosen by arrowSequence modulo 3: steps 0 and 1 each play a half-second bounce, and step
 * 2 waits one second. It starts with the wait.
 */
using UnityEngine;

public class GuildMemberAnimationController : MonoBehaviour
{
    public GameObject memberSpriteObj;
    tk2dSprite memberSprite;

    public GameObject arrowSpriteObj;
    tk2dSprite arrowSprite;

    System.Action updater;
    System.Action arrowUpdater;

    float memberCounter;

    float arrowCounter;
    int arrowSequence;

    void Awake()
    {
        memberSprite = memberSpriteObj.GetComponent<tk2dSprite>();

        arrowSprite = arrowSpriteObj.GetComponent<tk2dSprite>();
    }

    void Start()
    {
    }

    void Update()
    {
        if (updater != null)
        {
            updater();
        }

        if (arrowUpdater != null)
        {
            arrowUpdater();
        }
    }

    public void StartAppear()
    {
        memberCounter = 0f;
        // Both sprites start at alpha 0, and clearing arrowUpdater stops any arrow cycle left from
        // an earlier loop.
        arrowSprite.color = new Color(1f, 1f, 1f, 0f);
        memberSprite.color = new Color(1f, 1f, 1f, 0f);
        updater = AppearProccess;
        arrowUpdater = null;
    }

    void AppearProccess()
    {
        const float APPEAR_TIME = 0.3f;

        memberCounter += Time.deltaTime;

        if (memberCounter < APPEAR_TIME)
        {
            float rate = memberCounter / APPEAR_TIME;
            // Ease-in curve: at rate 0.5, acc = 1 - cos(π/4) ≈ 0.29, which gives scale ≈ 0.65 and
            // alpha ≈ 0.29. Over the whole run the scale goes from 0.5 to 1, the member moves from
            // 20 to 0, and the arrow moves from -30 to 0.
            float acc = 1f - Mathf.Cos(rate * Mathf.PI / 2f);
            memberSpriteObj.transform.localScale = new Vector3(0.5f + acc / 2f, 0.5f + acc / 2f, 1f);
            memberSpriteObj.transform.localPosition = new Vector3(0f, (1f - rate) * 20f, 0f);
            memberSprite.color = new Color(1f, 1f, 1f, acc);

            arrowSpriteObj.transform.localScale = new Vector3(0.5f + acc / 2f, 0.5f + acc / 2f, 1f);
            arrowSpriteObj.transform.localPosition = new Vector3(0f, (1f - rate) * -30f, 0f);
            arrowSprite.color = new Color(1f, 1f, 1f, acc);
        }
        else
        {
            memberSpriteObj.transform.localScale = Vector3.one;
            memberSprite.color = new Color(1f, 1f, 1f, 1f);

            arrowSpriteObj.transform.localScale = Vector3.one;
            arrowSpriteObj.transform.localPosition = Vector3.zero;
            arrowSprite.color = new Color(1f, 1f, 1f, 1f);

            StartLoop();
        }
    }

    public void StartLoop()
    {
        memberCounter = 0f;
        updater = Loop;

        ArrowChangeSequence(2);
    }

    void Loop()
    {
        const float SIN_SPEED = 2f * Mathf.PI * 0.65f;

        memberCounter += Time.deltaTime * SIN_SPEED;

        // Wraps the phase by one period so it stays below 2π; one cycle takes about 1.54 s (1 /
        // 0.65).
        if (2f * Mathf.PI <= memberCounter)
        {
            memberCounter -= 2f * Mathf.PI;
        }

        float scale_sin = Mathf.Sin(memberCounter);
        float size_x = 1f + scale_sin * 0.075f;

        // Width swings 1 ± 0.075 but is floored at 0.935, so it flattens at the low end of the
        // swing; height swings 0.95 ± 0.03.
        memberSpriteObj.transform.localScale = new Vector3(Mathf.Max(size_x, 1f - 0.065f), 0.95f + scale_sin * 0.03f, 1f);
    }

    void StartArrowMove()
    {
        arrowCounter = 0f;
        arrowUpdater = ArrowMove;
    }

    void ArrowMove()
    {
        const float SIN_SPEED = 2f * Mathf.PI / 1f;

        arrowCounter += Time.deltaTime * SIN_SPEED;

        // Half a sine period, which is 0.5 s at 2π per second: the arrow lifts up to 8 units and
        // shrinks to 0.9 at the peak, then returns.
        if (arrowCounter < Mathf.PI)
        {
            float scale_sin = Mathf.Sin(arrowCounter);
            float size = 1f - scale_sin * 0.1f;

            arrowSpriteObj.transform.localScale = new Vector3(size, size, 1f);
            arrowSpriteObj.transform.localPosition = new Vector3(0f, scale_sin * 8f, 0f);
        }
        else
        {
            arrowSpriteObj.transform.localScale = Vector3.one;
            arrowSpriteObj.transform.localPosition = Vector3.zero;

            ArrowChangeSequence();
        }
    }

    void StartArrowWait()
    {
        arrowCounter = 0f;
        arrowUpdater = ArrowWait;
    }

    void ArrowWait()
    {
        arrowCounter += Time.deltaTime;

        if (1f < arrowCounter)
        {
            ArrowChangeSequence();
        }
    }

    /// <summary>
    /// Cases 0 and 1 both bounce, and any other value waits; the parameterless overload steps
    /// through 2 → 0 → 1 → 2.
    /// </summary>
    void ArrowChangeSequence(int seq)
    {
        arrowSequence = seq;

        switch (arrowSequence)
        {
            case 0:
            {
                StartArrowMove();
            }
                break;

            case 1:
            {
                StartArrowMove();
            }
                break;

            default :
            {
                StartArrowWait();
            }
                break;
        }
    }

    void ArrowChangeSequence()
    {
        ArrowChangeSequence((arrowSequence + 1) % 3);
    }
}
