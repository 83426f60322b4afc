// Stand-in for the engine's Vector3.
namespace UnityEngine
{
    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3 (float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public Vector3 (float x, float y) : this (x, y, 0)
        {
        }

        public static Vector3 zero { get { return new Vector3 (0, 0, 0); } }

        public static Vector3 one { get { return new Vector3 (1, 1, 1); } }

        public float magnitude { get { return Mathf.Sqrt (x * x + y * y + z * z); } }

        public static float Distance (Vector3 a, Vector3 b)
        {
            return (a - b).magnitude;
        }

        public static Vector3 Lerp (Vector3 a, Vector3 b, float t)
        {
            t = Mathf.Clamp01 (t);
            return a + (b - a) * t;
        }

        public static Vector3 MoveTowards (Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            Vector3 d = target - current;
            float m = d.magnitude;
            return m <= maxDistanceDelta || m == 0 ? target : current + d / m * maxDistanceDelta;
        }

        public static float Dot (Vector3 a, Vector3 b)
        {
            return a.x * b.x + a.y * b.y + a.z * b.z;
        }

        public static Vector3 Cross (Vector3 a, Vector3 b)
        {
            return new Vector3 (a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        }

        /// <summary>The unsigned angle in degrees between two vectors.</summary>
        public static float Angle (Vector3 from, Vector3 to)
        {
            float d = from.magnitude * to.magnitude;
            return d < 1e-15f ? 0 : Mathf.Acos (Mathf.Clamp (Dot (from, to) / d, -1, 1)) * Mathf.Rad2Deg;
        }

        public static Vector3 operator + (Vector3 a, Vector3 b) { return new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z); }

        public static Vector3 operator - (Vector3 a, Vector3 b) { return new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z); }

        public static Vector3 operator - (Vector3 a) { return new Vector3 (-a.x, -a.y, -a.z); }

        public static Vector3 operator * (Vector3 a, float d) { return new Vector3 (a.x * d, a.y * d, a.z * d); }

        public static Vector3 operator * (float d, Vector3 a) { return new Vector3 (a.x * d, a.y * d, a.z * d); }

        public static Vector3 operator / (Vector3 a, float d) { return new Vector3 (a.x / d, a.y / d, a.z / d); }

        public static bool operator == (Vector3 a, Vector3 b) { return (a - b).magnitude < 1e-5f; }

        public static bool operator != (Vector3 a, Vector3 b) { return !(a == b); }

        public override bool Equals (object o) { return o is Vector3 && this == (Vector3)o; }

        public override int GetHashCode () { return x.GetHashCode () ^ y.GetHashCode () << 2 ^ z.GetHashCode () >> 2; }

        /// <summary>
        /// Prints at most two decimals and drops trailing zeros, so (1, 0.5, 2); Unity prints a
        /// fixed number of decimals.
        /// </summary>
        public override string ToString () { return "(" + x.ToString ("0.##") + ", " + y.ToString ("0.##") + ", " + z.ToString ("0.##") + ")"; }
    }
}
