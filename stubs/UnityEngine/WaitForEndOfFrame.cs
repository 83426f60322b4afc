// Stand-in for the engine's WaitForEndOfFrame: resumes after the frame's updates.
namespace UnityEngine
{
    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }
}
