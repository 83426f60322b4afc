// Stand-in for the engine's CustomYieldInstruction: a coroutine waits while keepWaiting is true.
namespace UnityEngine
{
    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }
}
