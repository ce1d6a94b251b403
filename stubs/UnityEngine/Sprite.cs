// Stand-in for the Unity engine (UnityEngine.Sprite): written from this game's callers; art is a
// blank placeholder.
namespace UnityEngine
{
    public class Sprite : Object
    {
        public Rect rect { get; private set; }
        public float pixelsPerUnit { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite {rect = rect, pixelsPerUnit = 100, name = texture.name};
        }
    }
}
