// Stand-in for the engine's Time, in game seconds advanced by the engine loop.
namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }

        public static float time { get; internal set; }

        public static float timeSinceLevelLoad { get; internal set; }

        public static int frameCount { get; internal set; }
    }
}
