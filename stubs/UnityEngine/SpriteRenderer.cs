// Stand-in for the Unity engine (UnityEngine.SpriteRenderer): written from this game's callers;
// nothing is drawn, the bounds follow the sprite's size and the transform.
namespace UnityEngine
{
    public class SpriteRenderer : Component
    {
        public Sprite sprite;

        public Bounds bounds
        {
            get
            {
                if (sprite == null)
                {
                    return new Bounds(Vector3.zero);
                }
                var size = new Vector3(sprite.rect.width / sprite.pixelsPerUnit, sprite.rect.height / sprite.pixelsPerUnit, 0);
                return new Bounds(Vector3.Scale(size, transform.lossyScale));
            }
        }
    }
}
