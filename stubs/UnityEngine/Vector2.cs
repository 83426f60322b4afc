// Stand-in for the engine's Vector2.
namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2 (float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero { get { return new Vector2 (0, 0); } }

        public static Vector2 one { get { return new Vector2 (1, 1); } }

        public float magnitude { get { return Mathf.Sqrt (x * x + y * y); } }

        public static float Distance (Vector2 a, Vector2 b)
        {
            return (a - b).magnitude;
        }

        public static Vector2 Lerp (Vector2 a, Vector2 b, float t)
        {
            t = Mathf.Clamp01 (t);
            return a + (b - a) * t;
        }

        public static Vector2 MoveTowards (Vector2 current, Vector2 target, float maxDistanceDelta)
        {
            Vector2 d = target - current;
            float m = d.magnitude;
            return m <= maxDistanceDelta || m == 0 ? target : current + d / m * maxDistanceDelta;
        }

        public static Vector2 operator + (Vector2 a, Vector2 b) { return new Vector2 (a.x + b.x, a.y + b.y); }

        public static Vector2 operator - (Vector2 a, Vector2 b) { return new Vector2 (a.x - b.x, a.y - b.y); }

        public static Vector2 operator - (Vector2 a) { return new Vector2 (-a.x, -a.y); }

        public static Vector2 operator * (Vector2 a, float d) { return new Vector2 (a.x * d, a.y * d); }

        public static Vector2 operator * (float d, Vector2 a) { return new Vector2 (a.x * d, a.y * d); }

        public static Vector2 operator / (Vector2 a, float d) { return new Vector2 (a.x / d, a.y / d); }

        public static bool operator == (Vector2 a, Vector2 b) { return (a - b).magnitude < 1e-5f; }

        public static bool operator != (Vector2 a, Vector2 b) { return !(a == b); }

        public static implicit operator Vector3 (Vector2 v) { return new Vector3 (v.x, v.y, 0); }

        public static implicit operator Vector2 (Vector3 v) { return new Vector2 (v.x, v.y); }

        public override bool Equals (object o) { return o is Vector2 && this == (Vector2)o; }

        public override int GetHashCode () { return x.GetHashCode () ^ y.GetHashCode () << 2; }

        /// <summary>
        /// Prints at most two decimals and drops trailing zeros, so (1, 0.5); Unity prints a fixed
        /// number of decimals.
        /// </summary>
        public override string ToString () { return "(" + x.ToString ("0.##") + ", " + y.ToString ("0.##") + ")"; }
    }
}
