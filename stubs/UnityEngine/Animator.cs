// Stand-in for the engine's Animator: nothing moves; it records the last trigger.
namespace UnityEngine
{
    public class Animator : Behaviour
    {
        public string lastTrigger { get; private set; }

        public void SetTrigger (string name)
        {
            lastTrigger = name;
        }
    }
}
