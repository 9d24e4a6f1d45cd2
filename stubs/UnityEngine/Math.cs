// Plain stand-in for the Unity engine: only the members that the project calls. Vector math,
// colours, random numbers and the log, computed for real.
using System;

namespace UnityEngine {
    public struct Vector2 {
        public float x;
        public float y;

        public Vector2(float x, float y) {
            this.x = x;
            this.y = y;
        }

        public static Vector2 operator -(Vector2 a, Vector2 b) {
            return new Vector2(a.x - b.x, a.y - b.y);
        }

        public static implicit operator Vector3(Vector2 v) {
            return new Vector3(v.x, v.y, 0);
        }

        public override string ToString() {
            return $"({x:F1}, {y:F1})";
        }
    }

    public struct Vector3 {
        public float x;
        public float y;
        public float z;

        public static Vector3 zero {
            get { return new Vector3(0, 0, 0); }
        }

        public Vector3(float x, float y, float z) {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public void Set(float newX, float newY, float newZ) {
            x = newX;
            y = newY;
            z = newZ;
        }

        /// <summary>
        /// Scales to length 1; a vector too short to scale becomes zero, as the engine does.
        /// </summary>
        public void Normalize() {
            float length = Length(this);
            this = length > 1e-5f ? this * (1f / length) : zero;
        }

        /// <summary>
        /// Unsigned angle in degrees; 0 when either vector has no length.
        /// </summary>
        public static float Angle(Vector3 from, Vector3 to) {
            float lengths = Length(from) * Length(to);
            if (lengths < 1e-15f) {
                return 0;
            }
            float cos = (from.x * to.x + from.y * to.y + from.z * to.z) / lengths;
            return (float)(Math.Acos(Math.Clamp(cos, -1f, 1f)) * 180 / Math.PI);
        }

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) {
            return a + (b - a) * Mathf.Clamp01(t);
        }

        private static float Length(Vector3 v) {
            return (float)Math.Sqrt(v.x * v.x + v.y * v.y + v.z * v.z);
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b) {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static Vector3 operator *(Vector3 a, float d) {
            return new Vector3(a.x * d, a.y * d, a.z * d);
        }

        public override string ToString() {
            return $"({x:F1}, {y:F1}, {z:F1})";
        }
    }

    /// <summary>
    /// Nothing here rotates, so a rotation holds nothing.
    /// </summary>
    public struct Quaternion {
        public static Quaternion Euler(Vector3 euler) {
            return new Quaternion();
        }
    }

    public struct Color {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a) {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public static class Mathf {
        public static float Clamp01(float value) {
            return Math.Clamp(value, 0f, 1f);
        }

        public static float Clamp(float value, float min, float max) {
            return value < min ? min : value > max ? max : value;
        }

        public static float Abs(float f) {
            return Math.Abs(f);
        }

        public static float Sqrt(float f) {
            return (float)Math.Sqrt(f);
        }

        public static float Log(float f, float p) {
            return (float)Math.Log(f, p);
        }

        public static float Pow(float f, float p) {
            return (float)Math.Pow(f, p);
        }
    }

    public static class Random {
        private static System.Random generator = new System.Random();

        public static void InitState(int seed) {
            // A seed gives a repeatable sequence here, as in Unity, but not the same numbers
            // Unity's own generator gives for that seed.
            generator = new System.Random(seed);
        }

        /// <summary>
        /// An int in [min, max): the max is left out.
        /// </summary>
        public static int Range(int min, int max) {
            return max > min ? generator.Next(min, max) : min;
        }

        /// <summary>
        /// A float in [min, max]: both ends can come out.
        /// </summary>
        public static float Range(float min, float max) {
            return min + (max - min) * value;
        }

        public static float value {
            get { return generator.Next(0, (1 << 24) + 1) / (float)(1 << 24); }
        }
    }

    public static class Debug {
        public static void Log(object message) {
            // The message goes to standard output here, while Unity writes it to its console and
            // log file.
            Console.WriteLine(message);
        }
    }
}
