/*
 * Animates pooled soul-fire sprites with a trail along Catmull-Rom paths. A soul either rises and
 * zigzags up from a point ("soul out") or arcs down into a point ("soul in"). The static Start
 * methods expand a per-attribute count array into at most 25 sprites. The Create methods build
 * each path, configure the TrailRenderer and call StartEffect, which arms the instance after a
 * coroutine delay. Update then moves the sprite along the spline, holds it at the path end while
 * the trail fades, and Dispose resets state and returns the object to the pool chosen by
 * HadesSoulFire plus the attribute index.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HadesSoulEffectController : MonoBehaviour
{
    private static readonly float st_hadesSoulOutHeight = 1280f;
    private static readonly float st_hadesSoulOutCurveHeightMin = 150f;
    private static readonly float st_hadesSoulOutCurveHeightMax = 300f;
    private static readonly float st_hadesSoulOutCurveWidthMin = 30f;
    private static readonly float st_hadesSoulOutCurveWidthMax = 60f;
    private static readonly float st_hadesSoulOutTotalAnimationTime = 1.5f;
    private static readonly float st_hadesSoulOutTrailTime = 1f;
    private static readonly float st_hadesSoulOutDelayTimeMin = 0f;
    private static readonly float st_hadesSoulOutDelayTimeMax = 0.5f;

    private static readonly float st_hadesSoulInDegreeRange = 60f;
    private static readonly float st_hadesSoulInDistance = 1280f;
    private static readonly float st_hadesSoulInCurveHeightMin = 200f;
    private static readonly float st_hadesSoulInCurveHeightMax = 400f;
    private static readonly float st_hadesSoulInCurveWidthRatioMin = 0.3f;
    private static readonly float st_hadesSoulInCurveWidthRatioMax = 0.7f;
    private static readonly float st_hadesSoulInEndPosOffset = 80f;
    private static readonly float st_hadesSoulInTotalAnimationTimeMin = 1f;
    private static readonly float st_hadesSoulInTotalAnimationTimeMax = 1.5f;
    private static readonly float st_hadesSoulInDelayTimeMin = 0f;
    private static readonly float st_hadesSoulInDelayTimeMax = 1.5f;
    private static readonly float st_hadesSoulInTrailTime = 0.3f;

    /// <summary>
    /// Longest time a soul-in can take from the call: maximum delay plus maximum animation plus
    /// trail, 1.5 + 1.5 + 0.3 = 3.3 seconds.
    /// </summary>
    public static readonly float hadesSoulInEffectTime =
        st_hadesSoulInTotalAnimationTimeMax + st_hadesSoulInDelayTimeMax + st_hadesSoulInTrailTime;

    private static readonly float st_hadesSoulBaseZ = -60f;
    private static readonly float st_hadesSoulStartWidth = 50f;
    private static readonly float st_hadesSoulEndWidth = 1f;
    private static readonly int st_hadesSoulInCountMax = 25;

    /// <summary>
    /// Starts true so Update does nothing until StartEffectDelay has assigned a path; Dispose sets
    /// it back.
    /// </summary>
    private bool isEnd = true;
    float totalAnimationTime;
    float currentAnimationTime;

    /// <summary>
    /// Spline control points. The sprite travels from points[1] to points[Length - 2]; the first
    /// and last entries only shape the curve ends.
    /// </summary>
    public Vector2[] points;

    float posZ;
    int attr;
    bool isSoulIn;
    public TrailRenderer tr;

    void Awake()
    {
        tr = this.gameObject.GetComponent<TrailRenderer>();
    }

    void Update()
    {
        if (isEnd)
        {
            return;
        }

        currentAnimationTime += Time.deltaTime;

        // After the path completes, the sprite is held in place until the trail has faded. For a
        // soul out (1.5 s path, 1 s trail), Dispose runs about 2.5 s after the effect starts.
        if (currentAnimationTime > totalAnimationTime)
        {
            if (currentAnimationTime - totalAnimationTime < tr.time)
            {
                // points[Length - 2] is exactly where SplineUtil lands at rate 1, so holding here
                // avoids a jump at the end of the path.
                Vector2 v = points[points.Length - 2];
                Vector3 local = new Vector3(v.x, v.y, posZ);
                this.gameObject.transform.localPosition = local;

                // 消滅エフェクト表示
                if (isSoulIn)
                {
                    // Cleared before spawning because this branch runs every frame while the trail
                    // fades, so the hit effect appears only once.
                    isSoulIn = false;
                    GameObject effectObj = GameFactory.Instance.CreateEffect(GameEffect.HadesSoulIn);
                    effectObj.transform.parent = gameObject.transform.parent;
                    effectObj.transform.localPosition = new Vector3(v.x, v.y, posZ - 1f);
                    EffectController ec = effectObj.GetComponent<EffectController>();
                    ec.Play();
                }
            }
            else
            {
                Dispose();
            }
        }
        else
        {
            // Progress through the path from 0 to 1. For example, 0.75 s into a 1.5 s path gives
            // rate 0.5.
            float rate = currentAnimationTime / totalAnimationTime;
            Vector2 v = SplineUtil.CatmullRomSplinesGetVec2(points, rate);
            Vector3 local = new Vector3(v.x, v.y, posZ);
            this.gameObject.transform.localPosition = local;
        }
    }

    public void StartEffect(Vector2[] _points, float _posZ, float _totalAnimationTime, int _attr, float delayTime = 0f, bool _hasHitEffect = false)
    {
        // Set immediately, not only after the delay, so a StopEffect during the delay still
        // returns the object to the matching pool.
        attr = _attr;
        StartCoroutine(StartEffectDelay(_points, _posZ, _totalAnimationTime, _attr, delayTime, _hasHitEffect));
    }

    IEnumerator StartEffectDelay(Vector2[] _points, float _posZ, float _totalAnimationTime, int _attr, float delayTime, bool _hasHitEffect)
    {
        // Nothing below runs until the delay ends, so the object stays idle (isEnd) meanwhile.
        yield return new WaitForSeconds(delayTime);

        points = _points;
        posZ = _posZ;
        totalAnimationTime = _totalAnimationTime;
        attr = _attr;
        currentAnimationTime = 0f;
        isSoulIn = _hasHitEffect;
        isEnd = false;

        // Moves to the path start before clearing the trail, so no streak is drawn from wherever
        // the pooled object was before.
        Vector3 pos3 = new Vector3(points[1].x, points[1].y, posZ);
        gameObject.transform.localPosition = pos3;
        if (tr != null)
        {
            tr.Clear();
            tr.enabled = true;
        }

        SoundManager.Instance.PlayOneShot(GameFactory.Instance.GetStaticSe(isSoulIn ? StaticSE.HadesSoulIn : StaticSE.HadesSoulOut));
    }

    public void StopEffect()
    {
        // Cancels a pending delayed start so it cannot re-arm the object after it has gone back to
        // the pool.
        StopAllCoroutines();
        Dispose();
    }

    void Dispose()
    {
        isEnd = true;
        isSoulIn = false;
        points = null;
        posZ = 0f;
        totalAnimationTime = 0f;
        currentAnimationTime = 0f;

        if (tr != null)
        {
            tr.enabled = false;
        }

        // The pool type is found by offsetting from HadesSoulFire by attr, so the attribute order
        // must match the SpriteEffectType order and must be the same value used at creation.
        GameFactory.Instance.DestroySpriteEffect(this.gameObject, (SpriteEffectType)((int)SpriteEffectType.HadesSoulFire + attr));
    }

    public static void StartHadesSoulOutEffect(int[] hadesCounts, FieldRootController fieldRoot, Vector2 startPos, bool isLargeUnit)
    {
        // count becomes the largest per-attribute count.
        int count = hadesCounts[0];

        for (int i = 1; i < hadesCounts.Length; ++i)
        {
            if (count < hadesCounts[i])
            {
                count = hadesCounts[i];
            }
        }

        int attrCount = hadesCounts.Length;
        int totalCount = 0;

        // Spawns in rounds: round i adds one soul for each attribute with more than i souls, so
        // the cap of 25 trims all attributes evenly. For example, {3, 1} spawns attr 0, attr 1,
        // attr 0, attr 0.
        for (int i = 0; i < count; ++i)
        {
            for (int j = 0; j < attrCount; ++j)
            {
                if (hadesCounts[j] > i && totalCount < st_hadesSoulInCountMax)
                {
                    // Start points are jittered within ±80 for large units and ±40 otherwise; each
                    // soul also gets its own 0–0.5 s delay.
                    float endPosOffset = isLargeUnit ? st_hadesSoulInEndPosOffset : st_hadesSoulInEndPosOffset * 0.5f;
                    Vector2 pos = new Vector2(startPos.x + UnityEngine.Random.Range(-endPosOffset, endPosOffset), startPos.y + UnityEngine.Random.Range(-endPosOffset, endPosOffset));
                    float delayTime = Random.Range(st_hadesSoulOutDelayTimeMin, st_hadesSoulOutDelayTimeMax);
                    CreateHadesSoulOutEffect(fieldRoot, pos, j, delayTime);
                    ++totalCount;
                }
            }
        }
    }

    public static void CreateHadesSoulOutEffect(FieldRootController fieldRoot, Vector2 startPos, int attr, float delayTime = 0f)
    {
        SpriteEffectType spriteEffectType = (SpriteEffectType)((int)SpriteEffectType.HadesSoulFire + attr);
        GameObject go = GameFactory.Instance.CreateSpriteEffect(spriteEffectType);
        if (go == null)
        {
            return;
        }

        HadesSoulEffectController effect = go.GetComponent<HadesSoulEffectController>();
        if (effect == null || effect.tr == null)
        {
            return;
        }

        List<Vector2> points = new List<Vector2>();
        float currentX = startPos.x;
        float currentY = startPos.y;
        // Random side (left or right) for the first sway; later points alternate from it.
        int rotationDirection = (UnityEngine.Random.Range(0f, 1f) > 0.5f) ? -1 : 1;
        float offsetX = rotationDirection * UnityEngine.Random.Range(st_hadesSoulOutCurveWidthMin, st_hadesSoulOutCurveWidthMax);
        float offsetY = UnityEngine.Random.Range(st_hadesSoulOutCurveHeightMin, st_hadesSoulOutCurveHeightMax);
        // Guide point 150–300 below and to one side of the start; startPos itself is points[1],
        // where motion begins.
        points.Add(new Vector2(currentX + offsetX, currentY - offsetY));
        points.Add(startPos);

        float targetY = currentY + st_hadesSoulOutHeight;
        // Adds points that alternate left and right, each 150–300 higher than the last, until
        // passing 1280 above the start. This needs 5 to 9 steps, so every path has at least 7
        // points. The sprite stops at the second-to-last point, and the last point only guides the
        // curve.
        while (currentY < targetY)
        {
            rotationDirection *= -1;
            offsetX = rotationDirection * UnityEngine.Random.Range(st_hadesSoulOutCurveWidthMin, st_hadesSoulOutCurveWidthMax);
            offsetY = UnityEngine.Random.Range(st_hadesSoulOutCurveHeightMin, st_hadesSoulOutCurveHeightMax);
            currentY += offsetY;
            points.Add(new Vector2(currentX + offsetX, currentY));
        }

        // Trail lasts 1 s and tapers from width 50 to 1. Update uses tr.time to decide how long to
        // hold before Dispose.
        effect.tr.time = st_hadesSoulOutTrailTime;
        effect.tr.startWidth = st_hadesSoulStartWidth;
        effect.tr.endWidth = st_hadesSoulEndWidth;
        go.transform.SetParent(fieldRoot.gameObject.transform);
        effect.StartEffect(points.ToArray(), st_hadesSoulBaseZ, st_hadesSoulOutTotalAnimationTime, attr, delayTime);
    }

    public static void StartHadesSoulInEffect(int[] hadesCounts, FieldRootController fieldRoot, Vector2 endPos, bool isLargeUnit)
    {
        int count = hadesCounts[0];

        for (int i = 1; i < hadesCounts.Length; ++i)
        {
            if (count < hadesCounts[i])
            {
                count = hadesCounts[i];
            }
        }

        int attrCount = hadesCounts.Length;
        int totalCount = 0;

        for (int i = 0; i < count; ++i)
        {
            for (int j = 0; j < attrCount; ++j)
            {
                if (hadesCounts[j] > i && totalCount < st_hadesSoulInCountMax)
                {
                    CreateHadesSoulInEffect(fieldRoot, endPos, j, isLargeUnit);
                    ++totalCount;
                }
            }
        }
    }

    static void CreateHadesSoulInEffect(FieldRootController fieldRoot, Vector2 endPos, int attr, bool isLargeUnit)
    {
        SpriteEffectType spriteEffectType = (SpriteEffectType)((int)SpriteEffectType.HadesSoulFire + attr);
        GameObject go = GameFactory.Instance.CreateSpriteEffect(spriteEffectType);
        if (go == null)
        {
            return;
        }

        HadesSoulEffectController effect = go.GetComponent<HadesSoulEffectController>();
        if (effect == null || effect.tr == null)
        {
            return;
        }

        // The landing point is jittered within ±80 for large units and ±40 otherwise, so souls do
        // not all converge on one pixel.
        float endPosOffset = isLargeUnit ? st_hadesSoulInEndPosOffset : st_hadesSoulInEndPosOffset * 0.5f;
        Vector2 endOffset = new Vector2(endPos.x + UnityEngine.Random.Range(-endPosOffset, endPosOffset), endPos.y + UnityEngine.Random.Range(-endPosOffset, endPosOffset)); // エンド地点をずらす
        // Offset used to place the two guide points 100 units below the start and end points.
        Vector2 center = new Vector2(0f, -100f); // 仮想上の中心点は真ん中の下

        // The start lies 1280 units away at up to ±60° from straight down. At 0° it is directly
        // below; at 60° the offset is about (1108, -640).
        float degree = UnityEngine.Random.Range(-st_hadesSoulInDegreeRange, st_hadesSoulInDegreeRange) * Mathf.Deg2Rad; // 出発点の角度は、中央から左右に-60度～60度ぐらいずらす
        float offsetX = st_hadesSoulInDistance * Mathf.Sin(degree);
        float offsetY = -st_hadesSoulInDistance * Mathf.Cos(degree);
        Vector2 offsetVector = new Vector2(offsetX, offsetY); // ずらす値は距離分
        Vector2 startPos = offsetVector + endOffset;

        List<Vector2> points = new List<Vector2>();
        points.Add(startPos + center);
        points.Add(startPos);
        // The middle point sits 30–70% of the way across in x and 200–400 above the landing point,
        // so the path bulges above the target and drops into it.
        float midPosX = Mathf.Lerp(startPos.x, endOffset.x, UnityEngine.Random.Range(st_hadesSoulInCurveWidthRatioMin, st_hadesSoulInCurveWidthRatioMax));
        float midPosY = endOffset.y + UnityEngine.Random.Range(st_hadesSoulInCurveHeightMin, st_hadesSoulInCurveHeightMax);
        points.Add(new Vector2(midPosX, midPosY));
        points.Add(endOffset);
        // Five points give the spline two sections: start to middle, then middle to landing point.
        points.Add(endOffset + center);

        // Each soul gets its own 1–1.5 s duration and 0–1.5 s delay, so arrivals are staggered.
        float animationTotalTime = UnityEngine.Random.Range(st_hadesSoulInTotalAnimationTimeMin, st_hadesSoulInTotalAnimationTimeMax);
        float delayTime = UnityEngine.Random.Range(st_hadesSoulInDelayTimeMin, st_hadesSoulInDelayTimeMax);

        effect.tr.time = st_hadesSoulInTrailTime;
        effect.tr.startWidth = st_hadesSoulStartWidth;
        effect.tr.endWidth = st_hadesSoulEndWidth;
        go.transform.SetParent(fieldRoot.gameObject.transform);
        // true makes Update spawn the HadesSoulIn effect on arrival and selects the soul-in sound.
        effect.StartEffect(points.ToArray(), st_hadesSoulBaseZ, animationTotalTime, attr, delayTime, true);
    }
}
