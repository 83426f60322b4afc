// Stand-in for the engine's EventSystem: all of this game is UI, so the pointer is always over an element.
namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; } = new EventSystem ();

        public bool IsPointerOverGameObject ()
        {
            return true;
        }
    }
}
