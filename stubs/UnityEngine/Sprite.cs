// Stand-in for the Unity engine (UnityEngine.Sprite): written from this game's callers; art is a
// blank placeholder.
namespace UnityEngine
{
    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite {texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = 100, name = texture.name};
        }
    }
}
