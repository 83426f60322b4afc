// Stand-in for the engine's SceneManager: the scene is swapped at the end of the frame.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene (string sceneName)
        {
            Engine.RequestScene (sceneName);
        }
    }
}
