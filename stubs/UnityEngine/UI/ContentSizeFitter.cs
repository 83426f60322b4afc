// Stand-in for the engine's UI ContentSizeFitter: while enabled, a layout group beside it sets the height to its rows.
namespace UnityEngine.UI
{
    public class ContentSizeFitter : MonoBehaviour
    {
    }
}
