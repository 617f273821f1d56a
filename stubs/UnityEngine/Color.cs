// Stand-in for the Unity engine (UnityEngine): Color, Color32, ColorUtility, Gradient.
using System;
using System.Globalization;

namespace UnityEngine
{
    [Serializable]
    public struct Color : IEquatable<Color>
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public Color(float r, float g, float b) { this.r = r; this.g = g; this.b = b; a = 1f; }

        public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
        public static Color black { get { return new Color(0f, 0f, 0f, 1f); } }
        public static Color clear { get { return new Color(0f, 0f, 0f, 0f); } }
        public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f, 1f); } }
        public static Color red { get { return new Color(1f, 0f, 0f, 1f); } }
        public static Color green { get { return new Color(0f, 1f, 0f, 1f); } }
        public static Color blue { get { return new Color(0f, 0f, 1f, 1f); } }
        public static Color cyan { get { return new Color(0f, 1f, 1f, 1f); } }
        public static Color magenta { get { return new Color(1f, 0f, 1f, 1f); } }

        public static Color Lerp(Color a, Color b, float t)
        {
            t = Mathf.Clamp01(t);
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }

        public static Color operator *(Color a, Color b) { return new Color(a.r * b.r, a.g * b.g, a.b * b.b, a.a * b.a); }
        public static Color operator *(Color a, float f) { return new Color(a.r * f, a.g * f, a.b * f, a.a * f); }
        public static Color operator /(Color a, float f) { return new Color(a.r / f, a.g / f, a.b / f, a.a / f); }
        public static bool operator ==(Color x, Color y) { Color d = new Color(x.r - y.r, x.g - y.g, x.b - y.b, x.a - y.a); return d.r * d.r + d.g * d.g + d.b * d.b + d.a * d.a < 9.99999944E-11f; }
        public static bool operator !=(Color x, Color y) { return !(x == y); }

        public bool Equals(Color other) { return r.Equals(other.r) && g.Equals(other.g) && b.Equals(other.b) && a.Equals(other.a); }
        public override bool Equals(object other) { return other is Color c && Equals(c); }
        public override int GetHashCode() { return new Vector4(r, g, b, a).GetHashCode(); }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a); }
    }

    [Serializable]
    public struct Color32
    {
        public byte r;
        public byte g;
        public byte b;
        public byte a;

        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public static implicit operator Color(Color32 c) { return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f); }

        public override string ToString() { return string.Format("RGBA({0}, {1}, {2}, {3})", r, g, b, a); }
    }

    public static class ColorUtility
    {
        /// <summary>Reads "#RGB", "#RGBA", "#RRGGBB", "#RRGGBBAA" or a colour name.</summary>
        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = new Color(0f, 0f, 0f, 1f);
            if (string.IsNullOrEmpty(htmlString)) return false;
            string s = htmlString.Trim();
            if (s[0] != '#')
            {
                switch (s.ToLowerInvariant())
                {
                    case "red": color = Color.red; return true;
                    case "cyan": case "aqua": color = Color.cyan; return true;
                    case "blue": color = Color.blue; return true;
                    case "yellow": color = new Color(1f, 1f, 0f); return true;
                    case "lime": color = Color.green; return true;
                    case "white": color = Color.white; return true;
                    case "black": color = Color.black; return true;
                    case "magenta": case "fuchsia": color = Color.magenta; return true;
                    case "grey": case "gray": color = new Color32(128, 128, 128, 255); return true;
                    case "orange": color = new Color32(255, 165, 0, 255); return true;
                    case "green": color = new Color32(0, 128, 0, 255); return true;
                    default: return false;
                }
            }
            string hex = s.Substring(1);
            if (hex.Length == 3 || hex.Length == 4)
            {
                string wide = "";
                foreach (char ch in hex) wide += new string(ch, 2);
                hex = wide;
            }
            if (hex.Length != 6 && hex.Length != 8) return false;
            if (!uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint v)) return false;
            if (hex.Length == 6) v = (v << 8) | 0xFF;
            color = new Color32((byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v);
            return true;
        }
    }

    public enum GradientMode { Blend = 0 }

    [Serializable]
    public struct GradientColorKey
    {
        /// <summary>
        /// The colour and time are dropped, unlike Unity, where the key keeps them in its color and
        /// time fields.
        /// </summary>
        public GradientColorKey(Color col, float time) { }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        /// <summary>
        /// The alpha and time are dropped, unlike Unity, where the key keeps them in its alpha and
        /// time fields.
        /// </summary>
        public GradientAlphaKey(float alpha, float time) { }
    }

    [Serializable]
    public class Gradient
    {
        public GradientMode mode { get; set; }

        /// <summary>
        /// Both key arrays are ignored, unlike Unity, where SetKeys stores them and Evaluate blends
        /// between them. This stub has no Evaluate, so a gradient's keys never reach a colour.
        /// </summary>
        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys) { }
    }
}
