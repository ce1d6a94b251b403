// Stand-in for the Unity engine (UnityEngine.CanvasGroup): written from this game's callers.
namespace UnityEngine
{
    public class CanvasGroup : Component
    {
        public float alpha = 1;
    }
}
