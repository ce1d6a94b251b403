// Stand-in for the Unity engine (UnityEngine.RectTransform): written from this game's callers. The
// rect is centred on the pivot and sized by sizeDelta.
namespace UnityEngine
{
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;

        public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);
    }
}
