// Stand-in for the engine's UI ScrollRect: only the scroll position is kept.
namespace UnityEngine.UI
{
    public class ScrollRect : MonoBehaviour
    {
        public float verticalNormalizedPosition = 1;
    }
}
