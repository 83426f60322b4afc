// Stand-in for the engine's Input: the pointer's screen position, which the host sets.
namespace UnityEngine
{
    public static class Input
    {
        public static Vector3 mousePosition { get; set; }
    }
}
