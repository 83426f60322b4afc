// Stand-in for the engine's Random.
namespace UnityEngine
{
    public static class Random
    {
        static System.Random random = new System.Random ();

        /// <summary>Makes the draws repeatable.</summary>
        public static void InitState (int seed)
        {
            random = new System.Random (seed);
        }

        /// <summary>A whole number from min (inclusive) to max (exclusive); min when the range is empty.</summary>
        public static int Range (int min, int max)
        {
            return max <= min ? min : random.Next (min, max);
        }

        /// <summary>A number from min to max, both inclusive.</summary>
        public static float Range (float min, float max)
        {
            return min + (float)random.NextDouble () * (max - min);
        }
    }
}
