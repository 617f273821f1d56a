/*
 * Serializable font records: per-glyph positions, UVs, flip flag, gradient UVs, advance and
 * channel, plus kerning amounts for c0/c1 pairs.
 */
using System;
using UnityEngine;

[System.Serializable]
public class tk2dFontChar
{
    public Vector3 p0, p1;
    public Vector3 uv0, uv1;

    public bool flipped;

    public Vector2[] gradientUv;
    public float advance;
    public int channel;
}

[System.Serializable]
public class tk2dFontKerning
{
    public int c0;
    public int c1;
    public float amount;
}
