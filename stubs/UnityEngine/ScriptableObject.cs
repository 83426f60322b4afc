// Stand-in for the engine's ScriptableObject: a data asset.
namespace UnityEngine
{
    public class ScriptableObject : Object
    {
    }
}
