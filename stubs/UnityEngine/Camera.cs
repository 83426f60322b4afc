// Stand-in for the engine's Camera: the UI is drawn without one, so there is no main camera.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public static Camera main
        {
            get { return null; }
        }
    }
}
