// Stand-in for the engine's AudioClip: a named sound.
namespace UnityEngine
{
    public class AudioClip : Object
    {
    }
}
