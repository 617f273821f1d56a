// Stand-in for the Unity engine (UnityEngine): Mathf and Random (seeded, so runs repeat).
using System;

namespace UnityEngine
{
    /// <summary>
    /// Float wrappers over System.Math, plus 2D Perlin noise from a 512-entry table that holds a
    /// shuffle of 0..255, seeded with 1, twice over, so index sums up to 511 need no wrap.
    /// </summary>
    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Deg2Rad = PI / 180f;
        public const float Rad2Deg = 180f / PI;

        public static float Sin(float f) { return (float)Math.Sin(f); }
        public static float Cos(float f) { return (float)Math.Cos(f); }
        public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
        public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
        public static float Abs(float f) { return Math.Abs(f); }
        public static int Abs(int value) { return Math.Abs(value); }
        public static float Min(float a, float b) { return a < b ? a : b; }
        public static int Min(int a, int b) { return a < b ? a : b; }
        public static float Max(float a, float b) { return a > b ? a : b; }
        public static int Max(int a, int b) { return a > b ? a : b; }
        public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
        public static float Ceil(float f) { return (float)Math.Ceiling(f); }
        public static float Floor(float f) { return (float)Math.Floor(f); }
        public static float Round(float f) { return (float)Math.Round(f); }
        public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
        public static int FloorToInt(float f) { return (int)Math.Floor(f); }
        public static int RoundToInt(float f) { return (int)Math.Round(f); }
        public static float Sign(float f) { return f >= 0f ? 1f : -1f; }

        public static float Clamp(float value, float min, float max) { return value < min ? min : value > max ? max : value; }
        public static int Clamp(int value, int min, int max) { return value < min ? min : value > max ? max : value; }
        public static float Clamp01(float value) { return value < 0f ? 0f : value > 1f ? 1f : value; }

        public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
        public static float LerpUnclamped(float a, float b, float t) { return a + (b - a) * t; }

        public static float LerpAngle(float a, float b, float t)
        {
            float delta = Repeat(b - a, 360f);
            if (delta > 180f) delta -= 360f;
            return a + delta * Clamp01(t);
        }

        public static float SmoothStep(float from, float to, float t)
        {
            t = Clamp01(t);
            t = -2f * t * t * t + 3f * t * t;
            return to * t + from * (1f - t);
        }

        public static bool Approximately(float a, float b)
        {
            return Math.Abs(b - a) < Math.Max(1E-06f * Math.Max(Math.Abs(a), Math.Abs(b)), float.Epsilon * 8f);
        }

        public static float Repeat(float t, float length) { return Clamp(t - Floor(t / length) * length, 0f, length); }

        public static int ClosestPowerOfTwo(int value)
        {
            if (value <= 1) return 1;
            int lower = 1;
            while (lower * 2 <= value) lower *= 2;
            int upper = lower * 2;
            return value - lower < upper - value ? lower : upper;
        }

        private static readonly int[] s_Perm = BuildPermutation();

        private static int[] BuildPermutation()
        {
            var p = new int[512];
            var rng = new System.Random(1);
            var basePerm = new int[256];
            for (int i = 0; i < 256; i++) basePerm[i] = i;
            for (int i = 255; i > 0; i--) { int j = rng.Next(i + 1); int tmp = basePerm[i]; basePerm[i] = basePerm[j]; basePerm[j] = tmp; }
            for (int i = 0; i < 512; i++) p[i] = basePerm[i & 255];
            return p;
        }

        private static float Fade(float t) { return t * t * t * (t * (t * 6f - 15f) + 10f); }
        private static float Grad(int hash, float x, float y)
        {
            switch (hash & 3)
            {
                case 0: return x + y;
                case 1: return -x + y;
                case 2: return x - y;
                default: return -x - y;
            }
        }

        /// <summary>2D Perlin noise in 0..1.</summary>
        public static float PerlinNoise(float x, float y)
        {
            int xi = (int)Math.Floor(x) & 255, yi = (int)Math.Floor(y) & 255;
            float xf = x - (float)Math.Floor(x), yf = y - (float)Math.Floor(y);
            float u = Fade(xf), v = Fade(yf);
            int aa = s_Perm[s_Perm[xi] + yi], ab = s_Perm[s_Perm[xi] + yi + 1], ba = s_Perm[s_Perm[xi + 1] + yi], bb = s_Perm[s_Perm[xi + 1] + yi + 1];
            float x1 = LerpUnclamped(Grad(aa, xf, yf), Grad(ba, xf - 1f, yf), u);
            float x2 = LerpUnclamped(Grad(ab, xf, yf - 1f), Grad(bb, xf - 1f, yf - 1f), u);
            // The result is clamped to 0..1, whereas Unity's PerlinNoise can return values
            // slightly outside that range.
            return Clamp01((LerpUnclamped(x1, x2, v) + 1f) * 0.5f);
        }
    }

    public static class Random
    {
        /// <summary>
        /// Starts at seed 0, unlike Unity, which seeds itself per launch. System.Random also gives
        /// other sequences than Unity's generator for the same seed.
        /// </summary>
        private static System.Random s_Rng = new System.Random(0);

        /// <summary>Seeds the generator (EngineLoop.Reset seeds it with 0).</summary>
        public static void InitState(int seed) { s_Rng = new System.Random(seed); }

        /// <summary>A float in [min, max].</summary>
        public static float Range(float min, float max) { return min + (max - min) * (float)s_Rng.NextDouble(); }

        /// <summary>An int in [min, max); min if they are equal.</summary>
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            return min < max ? s_Rng.Next(min, max) : max + 1 + s_Rng.Next(min - max);
        }
    }
}
