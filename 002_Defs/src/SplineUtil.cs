/*
 * Evaluates a uniform Catmull-Rom spline through points[1] to points[Length - 2] at rate 0–1; the
 * first and last points only shape the ends. Fewer than four points return points[0].
 */
using UnityEngine;

public static class SplineUtil
{
    public static Vector2 CatmullRomSplinesGetVec2(Vector2[] points, float rate)
    {
        int length = points.Length;

        if (length < 4)
        {
            return points[0];
        }

        int numSections = length - 3;
        float tInc = 1f / numSections;
        // Picks the section and the weight within it. With 6 points there are 3 sections. Rate 0.5
        // gives section 1 with weight 0.5, which after the +1 shift uses points 1–4. Rate 1 clamps
        // to weight 1 and returns points[4].
        int currPt = UnityEngine.Mathf.FloorToInt(rate / tInc);
        float weight = rate % tInc / tInc;

        if (currPt >= numSections)
        {
            currPt = numSections;
            weight = 1;
        }
        else
        {
            currPt += 1;
        }

        float w1 = weight;
        float w2 = w1 * w1;
        float w3 = w2 * w1;

        Vector2 P0 = points[currPt - 1];
        Vector2 P1 = points[currPt];
        Vector2 P2 = points[currPt + 1];
        Vector2 P3 = points[currPt + 2];

        Vector2 position = 0.5f * (
            2.0f * P1
            + (P2 - P0) * w1
            + (2.0f * P0 - 5.0f * P1 + 4 * P2 - P3) * w2
            + (P3 - P0 + 3.0f * P1 - 3.0f * P2) * w3
            );

        return position;
    }
}
