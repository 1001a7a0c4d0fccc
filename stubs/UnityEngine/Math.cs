// Stand-in for the Unity engine, which these machines lack: its vector, rotation, colour and maths types.
using System;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 forward => new Vector3(0, 0, 1);

        public static Vector3 operator *(Vector3 v, float d) => new Vector3(v.x * d, v.y * d, v.z * d);

        public static Vector3 operator -(Vector3 v) => new Vector3(-v.x, -v.y, -v.z);
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity => new Quaternion(0, 0, 0, 1);

        /// <summary>
        /// Unity exposes these through the public * operator, Quaternion.Euler and
        /// Quaternion.Inverse; here they are internal, for the stub's own Transform.
        /// </summary>
        internal static Quaternion Multiply(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
            a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        internal static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

        // Unity's order: a turn about z, then about x, then about y (degrees).
        internal static Quaternion Euler(float x, float y, float z) =>
            Multiply(Axis(0, 1, 0, y), Multiply(Axis(1, 0, 0, x), Axis(0, 0, 1, z)));

        static Quaternion Axis(float ax, float ay, float az, float degrees)
        {
            double half = degrees * Math.PI / 360;
            float s = (float)Math.Sin(half);
            return new Quaternion(ax * s, ay * s, az * s, (float)Math.Cos(half));
        }

        internal static Vector3 Apply(Quaternion q, Vector3 v)
        {
            var r = Multiply(Multiply(q, new Quaternion(v.x, v.y, v.z, 0)), Inverse(q));
            return new Vector3(r.x, r.y, r.z);
        }
    }

    /// <summary>
    /// Only alpha exists here; Unity's Color also has r, g and b.
    /// </summary>
    public struct Color
    {
        public float a;
    }

    public static class Mathf
    {
        public static float Clamp01(float value) => Math.Clamp(value, 0f, 1f);

        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);

        public static float InverseLerp(float a, float b, float value) => a != b ? Clamp01((value - a) / (b - a)) : 0;

        public static int RoundToInt(float f) => (int)Math.Round(f);

        public static float Round(float f) => (float)Math.Round(f);
    }
}
