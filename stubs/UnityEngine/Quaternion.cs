// Stand-in for the engine's Quaternion: rotations built from Euler angles in degrees.
namespace UnityEngine
{
    public struct Quaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion (float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity { get { return new Quaternion (0, 0, 0, 1); } }

        /// <summary>Rotates z degrees around z, then x around x, then y around y, as the engine does.</summary>
        public static Quaternion Euler (float x, float y, float z)
        {
            return Axis (0, 1, 0, y) * Axis (1, 0, 0, x) * Axis (0, 0, 1, z);
        }

        static Quaternion Axis (float ax, float ay, float az, float degrees)
        {
            float half = degrees * Mathf.Deg2Rad / 2;
            float s = Mathf.Sin (half);
            return new Quaternion (ax * s, ay * s, az * s, Mathf.Cos (half));
        }

        public static Quaternion operator * (Quaternion a, Quaternion b)
        {
            return new Quaternion (
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
                a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        public override string ToString () { return "(" + x + ", " + y + ", " + z + ", " + w + ")"; }
    }
}
