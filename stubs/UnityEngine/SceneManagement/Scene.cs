// Stand-in for the Unity engine (UnityEngine.SceneManagement.Scene): written from this game's callers.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public Scene(string name)
        {
            this.name = name;
        }

        public string name { get; }
    }
}
