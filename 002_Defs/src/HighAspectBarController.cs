/*
 * Handles screens taller than 2:1 in the camera's scaled resolution. The surplus height is split
 * into top and bottom margins, shifted by the top and bottom offsets GameManager reports, and
 * other code reads them through the static Instance. Past a second, slightly taller ratio it also
 * resizes the TopMask and BottomMask child sprites, and it hides a mask and its gradation when
 * that side is too thin. Instance is set in Awake but the margins only in Start, so earlier reads
 * see zero margins.
 */
using UnityEngine;

public class HighAspectBarController : MonoBehaviour
{
    /// <summary>
    /// Each gradation strip takes this much height. A mask must exceed it to stay visible and is
    /// sized to what is left over.
    /// </summary>
    private const float GradationHeight = 60f;

    // MyPage等で2:1を超える解像度でスクロールタブを基準にマスクを調整する 
    private const float AspectMax = 2f;

    // マスク外表示を最大60pxに抑えるスクロールバーとＵＩの位置。2.16f = 1280/592(スクロールタブはTop位置から24+Normal調整代8)
    private const float AspectMaxForGradation = 2.15625f;

    private Vector2 scaledResolution = Vector2.zero;

    private float marginTop;
    private float marginBottom;

    /// <summary>
    /// This divides by scaledResolution.y, which is zero until Start runs, so reading it earlier
    /// gives NaN.
    /// </summary>
    public float HeightRatio{ get { return (marginTop + marginBottom) / scaledResolution.y; } }
    public float MarginTop { get { return marginTop; } }
    public float MarginBottom { get { return marginBottom; } }
    public float Margin { get { return marginTop + marginBottom; } }
    /// <summary>
    /// This is true only when Start found the screen taller than 2:1 and at least one clamped
    /// margin stayed positive.
    /// </summary>
    public bool IsHighAspect { get { return 0f < (marginTop + marginBottom); } }

    private static HighAspectBarController instance;
    public static HighAspectBarController Instance { get { return instance; } }
    void Awake()
    {
        instance = this;
    }

    // Use this for initialization
    void Start()
    {

        tk2dCustomCamera cam = GetComponent<tk2dCustomCamera>();
        scaledResolution = cam.ScaledResolution;

        // Aspect is height over width. For example, a scaled 640x1386 gives 2.165625, which passes
        // both thresholds.
        float resolutionAspect = scaledResolution.y / scaledResolution.x;

        float barHeight = 0f;
        float maskTop = 0f;
        float maskBottom = 0f;
        if (AspectMax < resolutionAspect)
        {
            // This is the surplus height beyond a 2:1 frame. In the 640x1386 example it is 1386 -
            // 1280 = 106.
            barHeight = scaledResolution.y - scaledResolution.x * 2f;
            float topBarHeight = GameManager.Instance.GetScaledOffset();
            float bottomBarHeight = GameManager.Instance.GetScaledOffsetBottom();
            // Half the offset difference moves the split toward the larger offset. With offsets 40
            // and 20, yoffset is 10, so the margins become 63 and 43. The Max clamps keep each
            // side non-negative, so with a large yoffset the margins can sum to more than
            // barHeight.
            float yoffset = (topBarHeight - bottomBarHeight) * 0.5f;
            marginTop = Mathf.Max(barHeight * 0.5f + yoffset, 0f);
            marginBottom = Mathf.Max(barHeight * 0.5f - yoffset, 0f);

            if (AspectMaxForGradation < resolutionAspect)
            {
                // This is the height beyond the 2.15625 ratio, split the same way. In the example
                // it is 1386 - 1380 = 6, giving maskTop 13 and maskBottom 0, so both masks get
                // hidden.
                float maskHeight = scaledResolution.y - scaledResolution.x * AspectMaxForGradation;
                maskTop = Mathf.Max(maskHeight * 0.5f + yoffset, 0f);
                maskBottom = Mathf.Max(maskHeight * 0.5f - yoffset, 0f);
            }
        }

        var sprites = GetComponentsInChildren<tk2dCustomSprite>();
        for (int i = 0; i < sprites.Length; ++i)
        {
            sprites[i].Commit();
        }

        if (GradationHeight < maskTop)
        {
            // transform.Find returns null when the path is missing, which would make GetComponent
            // throw here.
            var mask = transform.Find("Center/TopMask").GetComponent<tk2dSlicedSprite>();
            Vector2 dimensions = mask.dimensions;
            // The mask covers what the gradation does not, with a floor of 1. For example, maskTop
            // 100 gives a mask 40 tall.
            dimensions.y = Mathf.Max(maskTop - GradationHeight, 1f);
            mask.dimensions = dimensions;
        }
        else
        {
            // 枠が十分小さい時は枠やグラデーションは非活性化する 
            transform.Find("Center/TopMask").gameObject.SetActive(false);
            transform.Find("Center/TopGradation").gameObject.SetActive(false);
        }

        // The bottom side follows the same rule as the top, using maskBottom.
        if (GradationHeight < maskBottom)
        {
            var mask = transform.Find("Center/BottomMask").GetComponent<tk2dSlicedSprite>();
            Vector2 dimensions = mask.dimensions;
            dimensions.y = Mathf.Max(maskBottom - GradationHeight, 1f);
            mask.dimensions = dimensions;
        }
        else
        {
            // 枠が十分小さい時は枠やグラデーションは非活性化する 
            transform.Find("Center/BottomMask").gameObject.SetActive(false);
            transform.Find("Center/BottomGradation").gameObject.SetActive(false);
        }

    }
}
