// Stand-in for Unity's UnityEngine math types (engine not available here): Vector2, Vector3, Color, Rect, Mathf, Random.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float pX, float pY)
        {
            x = pX;
            y = pY;
        }

        public static Vector2 zero { get { return new Vector2(0f, 0f); } }
        public static Vector2 up { get { return new Vector2(0f, 1f); } }

        public static Vector2 operator +(Vector2 pA, Vector2 pB) { return new Vector2(pA.x + pB.x, pA.y + pB.y); }
        public static Vector2 operator -(Vector2 pA, Vector2 pB) { return new Vector2(pA.x - pB.x, pA.y - pB.y); }
        public static Vector2 operator *(Vector2 pA, float pD) { return new Vector2(pA.x * pD, pA.y * pD); }
        /// <summary>
        /// Compares components exactly, unlike Unity's Vector2 ==, which counts two vectors as
        /// equal when their difference has a squared length below about 1e-10.
        /// </summary>
        public static bool operator ==(Vector2 pA, Vector2 pB) { return pA.x == pB.x && pA.y == pB.y; }
        public static bool operator !=(Vector2 pA, Vector2 pB) { return !(pA == pB); }
        public static implicit operator Vector3(Vector2 pV) { return new Vector3(pV.x, pV.y, 0f); }
        public static implicit operator Vector2(Vector3 pV) { return new Vector2(pV.x, pV.y); }

        public override bool Equals(object pOther) { return pOther is Vector2 && this == (Vector2)pOther; }
        public override int GetHashCode() { return HashCode.Combine(x, y); }
        public override string ToString() { return string.Format("({0:F1}, {1:F1})", x, y); }
    }

    [Serializable]
    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float pX, float pY, float pZ)
        {
            x = pX;
            y = pY;
            z = pZ;
        }

        public Vector3(float pX, float pY)
        {
            x = pX;
            y = pY;
            z = 0f;
        }

        public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
        public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
        public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }
        public static Vector3 left { get { return new Vector3(-1f, 0f, 0f); } }
        public static Vector3 forward { get { return new Vector3(0f, 0f, 1f); } }
        public static Vector3 right { get { return new Vector3(1f, 0f, 0f); } }

        public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }

        public static Vector3 Scale(Vector3 pA, Vector3 pB) { return new Vector3(pA.x * pB.x, pA.y * pB.y, pA.z * pB.z); }

        public static Vector3 operator +(Vector3 pA, Vector3 pB) { return new Vector3(pA.x + pB.x, pA.y + pB.y, pA.z + pB.z); }
        public static Vector3 operator -(Vector3 pA, Vector3 pB) { return new Vector3(pA.x - pB.x, pA.y - pB.y, pA.z - pB.z); }
        public static Vector3 operator *(Vector3 pA, float pD) { return new Vector3(pA.x * pD, pA.y * pD, pA.z * pD); }
        public static Vector3 operator *(float pD, Vector3 pA) { return new Vector3(pA.x * pD, pA.y * pD, pA.z * pD); }
        public static Vector3 operator /(Vector3 pA, float pD) { return new Vector3(pA.x / pD, pA.y / pD, pA.z / pD); }
        /// <summary>
        /// Exact component comparison, unlike Unity's Vector3 ==, which treats vectors whose
        /// difference has a squared length below about 1e-10 as equal.
        /// </summary>
        public static bool operator ==(Vector3 pA, Vector3 pB) { return pA.x == pB.x && pA.y == pB.y && pA.z == pB.z; }
        public static bool operator !=(Vector3 pA, Vector3 pB) { return !(pA == pB); }

        public override bool Equals(object pOther) { return pOther is Vector3 && this == (Vector3)pOther; }
        public override int GetHashCode() { return HashCode.Combine(x, y, z); }
        public override string ToString() { return string.Format("({0:F1}, {1:F1}, {2:F1})", x, y, z); }
    }

    [Serializable]
    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float pR, float pG, float pB, float pA)
        {
            r = pR;
            g = pG;
            b = pB;
            a = pA;
        }

        public Color(float pR, float pG, float pB) : this(pR, pG, pB, 1f)
        {
        }

        public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
        public static Color red { get { return new Color(1f, 0f, 0f, 1f); } }
        public static Color green { get { return new Color(0f, 1f, 0f, 1f); } }

        /// <summary>
        /// Compares each channel exactly, whereas Unity's Color == goes through Vector4 equality
        /// and tolerates tiny differences.
        /// </summary>
        public static bool operator ==(Color pA, Color pB) { return pA.r == pB.r && pA.g == pB.g && pA.b == pB.b && pA.a == pB.a; }
        public static bool operator !=(Color pA, Color pB) { return !(pA == pB); }

        public override bool Equals(object pOther) { return pOther is Color && this == (Color)pOther; }
        public override int GetHashCode() { return HashCode.Combine(r, g, b, a); }
        public override string ToString() { return string.Format("RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a); }
    }

    [Serializable]
    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float pX, float pY, float pWidth, float pHeight)
        {
            x = pX;
            y = pY;
            width = pWidth;
            height = pHeight;
        }

        public Vector2 min { get { return new Vector2(x, y); } }
        public Vector2 max { get { return new Vector2(x + width, y + height); } }

        public override string ToString() { return string.Format("(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height); }
    }

    public static class Mathf
    {
        public static int RoundToInt(float pF) { return (int)Math.Round(pF, MidpointRounding.ToEven); }
        public static int FloorToInt(float pF) { return (int)Math.Floor(pF); }
        public static int CeilToInt(float pF) { return (int)Math.Ceiling(pF); }
        public static float Min(float pA, float pB) { return pA < pB ? pA : pB; }
        public static int Min(int pA, int pB) { return pA < pB ? pA : pB; }
        public static float Min(params float[] pValues)
        {
            float lMin = pValues.Length > 0 ? pValues[0] : 0f;
            foreach (float lValue in pValues)
            {
                lMin = lValue < lMin ? lValue : lMin;
            }
            return lMin;
        }

        public static int Min(params int[] pValues)
        {
            int lMin = pValues.Length > 0 ? pValues[0] : 0;
            foreach (int lValue in pValues)
            {
                lMin = lValue < lMin ? lValue : lMin;
            }
            return lMin;
        }

        public static float Max(float pA, float pB) { return pA > pB ? pA : pB; }
        public static int Max(int pA, int pB) { return pA > pB ? pA : pB; }
        public static float Abs(float pF) { return Math.Abs(pF); }
        public static int Abs(int pI) { return Math.Abs(pI); }
        public static float Clamp(float pValue, float pMin, float pMax) { return pValue < pMin ? pMin : (pValue > pMax ? pMax : pValue); }
        public static int Clamp(int pValue, int pMin, int pMax) { return pValue < pMin ? pMin : (pValue > pMax ? pMax : pValue); }
        public static float Clamp01(float pValue) { return Clamp(pValue, 0f, 1f); }
        public static float Sin(float pF) { return (float)Math.Sin(pF); }
        public static float Cos(float pF) { return (float)Math.Cos(pF); }
        public static float Lerp(float pA, float pB, float pT) { return pA + (pB - pA) * Clamp01(pT); }

        public static bool Approximately(float pA, float pB)
        {
            return Math.Abs(pB - pA) < Math.Max(1e-6f * Math.Max(Math.Abs(pA), Math.Abs(pB)), float.Epsilon * 8f);
        }
    }

    public static class Random
    {
        /// <summary>
        /// With a fixed seed, every run draws the same sequence until InitState is called. Unity
        /// seeds its generator differently per run, and its InitState is public rather than
        /// internal.
        /// </summary>
        static System.Random sRandom = new System.Random(12345);

        internal static void InitState(int pSeed)
        {
            sRandom = new System.Random(pSeed);
        }

        public static int Range(int pMin, int pMax)
        {
            return pMax > pMin ? sRandom.Next(pMin, pMax) : pMin;
        }

        public static float Range(float pMin, float pMax)
        {
            return pMin + (pMax - pMin) * (float)(sRandom.Next(0, 1 << 24) / (double)((1 << 24) - 1));
        }
    }
}
