// Stand-in for the engine's Color.
namespace UnityEngine
{
    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color (float r, float g, float b, float a = 1)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white { get { return new Color (1, 1, 1); } }

        public static Color black { get { return new Color (0, 0, 0); } }

        public static Color red { get { return new Color (1, 0, 0); } }

        public static Color yellow { get { return new Color (1, 0.92f, 0.016f); } }

        public static Color gray { get { return new Color (0.5f, 0.5f, 0.5f); } }

        public static Color Lerp (Color a, Color b, float t)
        {
            t = Mathf.Clamp01 (t);
            return new Color (a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }

        /// <summary>
        /// Each channel must match exactly here, while Unity compares colors as Vector4s with a
        /// small tolerance, so near-equal colors count as equal there.
        /// </summary>
        public static bool operator == (Color a, Color b) { return a.r == b.r && a.g == b.g && a.b == b.b && a.a == b.a; }

        public static bool operator != (Color a, Color b) { return !(a == b); }

        public override bool Equals (object o) { return o is Color && this == (Color)o; }

        public override int GetHashCode () { return r.GetHashCode () ^ g.GetHashCode () << 2 ^ b.GetHashCode () >> 2 ^ a.GetHashCode () >> 1; }

        public override string ToString () { return "RGBA(" + r.ToString ("0.###") + ", " + g.ToString ("0.###") + ", " + b.ToString ("0.###") + ", " + a.ToString ("0.###") + ")"; }
    }
}
