// Stand-in for the engine's Canvas: nothing is drawn, so there is nothing to bring up to date.
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public static void ForceUpdateCanvases ()
        {
        }
    }
}
