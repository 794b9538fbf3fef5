// Stand-in for UnityEngine.Mathf, UnityEngine.Random and UnityEngine.LayerMask (Unity engine API, not available here).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Deg2Rad = PI / 180f;
        public const float Rad2Deg = 180f / PI;
        public const float Infinity = float.PositiveInfinity;
        public const float NegativeInfinity = float.NegativeInfinity;
        public static float Abs(float f) => Math.Abs(f);
        public static float Min(float a, float b) => a < b ? a : b;
        public static int Min(int a, int b) => a < b ? a : b;
        public static float Max(float a, float b) => a > b ? a : b;
        public static int Max(int a, int b) => a > b ? a : b;
        public static float Sign(float f) => f >= 0f ? 1f : -1f;
        public static float Clamp(float v, float min, float max) => v < min ? min : (v > max ? max : v);
        public static float Clamp01(float v) => Clamp(v, 0f, 1f);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
        public static int RoundToInt(float f) => (int)Math.Round(f, MidpointRounding.ToEven);
        public static float Sin(float f) => (float)Math.Sin(f);
        public static float Cos(float f) => (float)Math.Cos(f);
        public static float Tan(float f) => (float)Math.Tan(f);
        public static float Atan2(float y, float x) => (float)Math.Atan2(y, x);
        public static float Pow(float f, float p) => (float)Math.Pow(f, p);
        public static float Exp(float p) => (float)Math.Exp(p);
        public static float Log10(float f) => (float)Math.Log10(f);
        public static float Repeat(float t, float length) => Clamp(t - (float)Math.Floor(t / length) * length, 0f, length);
        public static float DeltaAngle(float current, float target)
        {
            float d = Repeat(target - current, 360f);
            return d > 180f ? d - 360f : d;
        }
        public static bool Approximately(float a, float b)
        {
            return Math.Abs(b - a) < Math.Max(1e-6f * Math.Max(Math.Abs(a), Math.Abs(b)), float.Epsilon * 8f);
        }
    }

    public static class Random
    {
        static System.Random Rng = new System.Random();
        /// <summary>
        /// A seed gives the sequence of System.Random, so the numbers that follow differ from those
        /// Unity's own generator gives for the same seed.
        /// </summary>
        public static void InitState(int seed) { Rng = new System.Random(seed); }
        // In [0, 1], both ends included.
        public static float value => Rng.Next(0, 16777217) / 16777216f;
        public static float Range(float min, float max) => min + (max - min) * value;
        public static int Range(int min, int max) => min < max ? Rng.Next(min, max) : min;
        public static Vector2 insideUnitCircle
        {
            get
            {
                double r = Math.Sqrt(Rng.NextDouble()), a = Rng.NextDouble() * 2.0 * Math.PI;
                return new Vector2((float)(r * Math.Cos(a)), (float)(r * Math.Sin(a)));
            }
        }
    }

    public struct LayerMask
    {
        // The built-in layers and the ones that src/ names.
        static readonly Dictionary<string, int> Layers = new Dictionary<string, int>
        {
            { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 },
            { "Collision", 8 }, { "Player", 9 }, { "Enemy", 10 }, { "Item", 11 }, { "Smashable", 12 },
        };
        public static int NameToLayer(string layerName) => Layers.TryGetValue(layerName, out int l) ? l : -1;
    }
}
