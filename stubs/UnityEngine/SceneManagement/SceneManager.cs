// Stand-in for the Unity engine (UnityEngine.SceneManagement.SceneManager): it only names the active
// scene; the host builds the scene's objects.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        private static string _activeScene = string.Empty;

        public static Scene GetActiveScene()
        {
            return new Scene(_activeScene);
        }

        public static void LoadScene(string sceneName)
        {
            _activeScene = sceneName;
        }
    }
}
