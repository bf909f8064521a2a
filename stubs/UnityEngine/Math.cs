// Stand-in for UnityEngine.Vector2, Vector3, Quaternion, Color, Color32, Rect and Mathf (Unity 5
// engine): plain value types and the float helpers the game and the stand-in's core call.
using System;

namespace UnityEngine
{
    /// <summary>A 2D vector or point.</summary>
    public struct Vector2
    {
        /// <summary>X component.</summary>
        public float x;

        /// <summary>Y component.</summary>
        public float y;

        /// <summary>Makes a vector of the given components.</summary>
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    /// <summary>A 3D vector or point.</summary>
    public struct Vector3
    {
        /// <summary>X component.</summary>
        public float x;

        /// <summary>Y component.</summary>
        public float y;

        /// <summary>Z component.</summary>
        public float z;

        /// <summary>Makes a vector of the given components.</summary>
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        /// <summary>(0, 0, 0).</summary>
        public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }

        /// <summary>(1, 1, 1).</summary>
        public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }

        /// <summary>(0, 1, 0).</summary>
        public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }

        /// <summary>(0, -1, 0).</summary>
        public static Vector3 down { get { return new Vector3(0f, -1f, 0f); } }

        /// <summary>Component-wise product.</summary>
        public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }

        /// <summary>
        /// Moves toward the target as a critically damped spring that arrives in about smoothTime
        /// seconds; velocity carries the speed from call to call.
        /// </summary>
        public static Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 currentVelocity, float smoothTime)
        {
            return SmoothDamp(current, target, ref currentVelocity, smoothTime, Mathf.Infinity, Time.deltaTime);
        }

        static Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 currentVelocity, float smoothTime, float maxSpeed, float deltaTime)
        {
            smoothTime = Math.Max(0.0001f, smoothTime);
            var omega = 2f / smoothTime;
            var k = omega * deltaTime;
            var decay = 1f / (1f + k + 0.48f * k * k + 0.235f * k * k * k);
            var change = current - target;
            var limit = maxSpeed * smoothTime;
            var length = change.Length();
            if (length > limit) change = change * (limit / length);
            var goal = current - change;
            var temp = (currentVelocity + change * omega) * deltaTime;
            currentVelocity = (currentVelocity - temp * omega) * decay;
            var result = goal + (change + temp) * decay;
            // No overshoot past the goal.
            var toGoal = target - current;
            var past = result - target;
            if (toGoal.x * past.x + toGoal.y * past.y + toGoal.z * past.z > 0f)
            {
                result = target;
                currentVelocity = zero;
            }
            return result;
        }

        internal float Length() { return (float)Math.Sqrt(x * x + y * y + z * z); }

        /// <summary>Sum.</summary>
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }

        /// <summary>Difference.</summary>
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }

        /// <summary>Scaled by a number.</summary>
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }

        /// <summary>Whether the vectors are equal within a tiny distance.</summary>
        public static bool operator ==(Vector3 a, Vector3 b) { var d = a - b; return d.x * d.x + d.y * d.y + d.z * d.z < 1e-10f; }

        /// <summary>Whether the vectors differ by more than a tiny distance.</summary>
        public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }

        /// <summary>Exact equality of the components.</summary>
        public override bool Equals(object other) { return other is Vector3 v && x.Equals(v.x) && y.Equals(v.y) && z.Equals(v.z); }

        /// <summary>Hash of the components.</summary>
        public override int GetHashCode() { return HashCode.Combine(x, y, z); }
    }

    /// <summary>A rotation.</summary>
    public struct Quaternion
    {
        /// <summary>X component.</summary>
        public float x;

        /// <summary>Y component.</summary>
        public float y;

        /// <summary>Z component.</summary>
        public float z;

        /// <summary>W component.</summary>
        public float w;

        /// <summary>Makes a quaternion of the given components.</summary>
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        /// <summary>No rotation.</summary>
        public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

        /// <summary>Rotation of z degrees about z, then x about x, then y about y.</summary>
        public static Quaternion Euler(Vector3 euler) { return Euler(euler.x, euler.y, euler.z); }

        static Quaternion Euler(float x, float y, float z)
        {
            return Axis(0f, 1f, 0f, y) * Axis(1f, 0f, 0f, x) * Axis(0f, 0f, 1f, z);
        }

        static Quaternion Axis(float ax, float ay, float az, float degrees)
        {
            var half = degrees * Mathf.Deg2Rad * 0.5f;
            var s = (float)Math.Sin(half);
            return new Quaternion(ax * s, ay * s, az * s, (float)Math.Cos(half));
        }

        /// <summary>The rotation as Euler angles in degrees, each in [0, 360).</summary>
        public Vector3 eulerAngles
        {
            get
            {
                var sinX = 2f * (w * x - y * z);
                float ex, ey, ez;
                if (Math.Abs(sinX) > 0.999999f)
                {
                    ex = (float)Math.Asin(Math.Sign(sinX));
                    ey = (float)Math.Atan2(-2f * (x * z - w * y), 1f - 2f * (y * y + z * z));
                    ez = 0f;
                }
                else
                {
                    ex = (float)Math.Asin(sinX);
                    ey = (float)Math.Atan2(2f * (x * z + w * y), 1f - 2f * (x * x + y * y));
                    ez = (float)Math.Atan2(2f * (x * y + w * z), 1f - 2f * (x * x + z * z));
                }
                return new Vector3(Degrees(ex), Degrees(ey), Degrees(ez));
            }
        }

        static float Degrees(float radians)
        {
            var d = radians * Mathf.Rad2Deg % 360f;
            if (d < 0f) d += 360f;
            return d >= 360f ? 0f : d + 0f;
        }

        /// <summary>The opposite rotation.</summary>
        public static Quaternion Inverse(Quaternion q)
        {
            var n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
            if (n == 0f) return identity;
            return new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
        }

        /// <summary>Rotation b followed by rotation a.</summary>
        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
                a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        /// <summary>The point rotated.</summary>
        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            // v + 2w (u x v) + 2 u x (u x v), u the vector part.
            var tx = 2f * (q.y * v.z - q.z * v.y);
            var ty = 2f * (q.z * v.x - q.x * v.z);
            var tz = 2f * (q.x * v.y - q.y * v.x);
            return new Vector3(
                v.x + q.w * tx + (q.y * tz - q.z * ty),
                v.y + q.w * ty + (q.z * tx - q.x * tz),
                v.z + q.w * tz + (q.x * ty - q.y * tx));
        }
    }

    /// <summary>A colour of float channels in [0, 1].</summary>
    public struct Color
    {
        /// <summary>Red.</summary>
        public float r;

        /// <summary>Green.</summary>
        public float g;

        /// <summary>Blue.</summary>
        public float b;

        /// <summary>Alpha (1 opaque).</summary>
        public float a;

        /// <summary>Makes a colour of the given channels.</summary>
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }

        /// <summary>Opaque white.</summary>
        public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }

        /// <summary>Opaque black.</summary>
        public static Color black { get { return new Color(0f, 0f, 0f, 1f); } }
    }

    /// <summary>A colour of byte channels.</summary>
    public struct Color32
    {
        /// <summary>Red.</summary>
        public byte r;

        /// <summary>Green.</summary>
        public byte g;

        /// <summary>Blue.</summary>
        public byte b;

        /// <summary>Alpha (255 opaque).</summary>
        public byte a;

        /// <summary>Makes a colour of the given channels.</summary>
        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }

        /// <summary>The float colour of the channels.</summary>
        public static implicit operator Color(Color32 c) { return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f); }

        /// <summary>The byte colour of a float colour.</summary>
        public static implicit operator Color32(Color c) { return new Color32((byte)Mathf.RoundToInt(Mathf.Clamp(c.r, 0f, 1f) * 255f), (byte)Mathf.RoundToInt(Mathf.Clamp(c.g, 0f, 1f) * 255f), (byte)Mathf.RoundToInt(Mathf.Clamp(c.b, 0f, 1f) * 255f), (byte)Mathf.RoundToInt(Mathf.Clamp(c.a, 0f, 1f) * 255f)); }
    }

    /// <summary>A rectangle by its corner and size.</summary>
    public struct Rect
    {
        /// <summary>Left.</summary>
        public float x { get; set; }

        /// <summary>Bottom.</summary>
        public float y { get; set; }

        /// <summary>Width.</summary>
        public float width { get; set; }

        /// <summary>Height.</summary>
        public float height { get; set; }

        /// <summary>Makes a rectangle.</summary>
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    /// <summary>Float helpers.</summary>
    public static class Mathf
    {
        /// <summary>Positive infinity.</summary>
        public const float Infinity = float.PositiveInfinity;

        internal const float Deg2Rad = (float)(Math.PI / 180.0);

        internal const float Rad2Deg = (float)(180.0 / Math.PI);

        /// <summary>Absolute value.</summary>
        public static float Abs(float f) { return Math.Abs(f); }

        /// <summary>Whether two floats are equal but for rounding.</summary>
        public static bool Approximately(float a, float b)
        {
            var scale = Math.Max(Math.Abs(a), Math.Abs(b));
            return Math.Abs(a - b) <= Math.Max(scale * 1e-6f, 1e-37f);
        }

        /// <summary>Smallest whole number not below f.</summary>
        public static float Ceil(float f) { return (float)Math.Ceiling(f); }

        /// <summary>Largest integer not above f.</summary>
        public static int FloorToInt(float f) { return (int)Math.Floor(f); }

        /// <summary>Nearest integer (halves to even).</summary>
        public static int RoundToInt(float f) { return (int)Math.Round(f); }

        /// <summary>The larger.</summary>
        public static float Max(float a, float b) { return a > b ? a : b; }

        /// <summary>The smaller.</summary>
        public static float Min(float a, float b) { return a < b ? a : b; }

        /// <summary>The value kept within [min, max].</summary>
        public static float Clamp(float value, float min, float max) { return value < min ? min : value > max ? max : value; }

        /// <summary>The value kept within [min, max].</summary>
        public static int Clamp(int value, int min, int max) { return value < min ? min : value > max ? max : value; }

        /// <summary>
        /// Moves toward the target as a critically damped spring that arrives in about smoothTime
        /// seconds, no faster than maxSpeed, for a step of deltaTime seconds; velocity carries the
        /// speed from call to call. It does not overshoot the target.
        /// </summary>
        public static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime, float maxSpeed, float deltaTime)
        {
            smoothTime = Math.Max(0.0001f, smoothTime);
            var omega = 2f / smoothTime;
            var k = omega * deltaTime;
            var decay = 1f / (1f + k + 0.48f * k * k + 0.235f * k * k * k);
            var limit = maxSpeed * smoothTime;
            var change = Clamp(current - target, -limit, limit);
            var goal = current - change;
            var temp = (currentVelocity + omega * change) * deltaTime;
            currentVelocity = (currentVelocity - omega * temp) * decay;
            var result = goal + (change + temp) * decay;
            if (target - current > 0f == result > target)
            {
                result = target;
                currentVelocity = 0f;
            }
            return result;
        }
    }
}
