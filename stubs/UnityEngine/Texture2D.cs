// Stand-in for the Unity engine (UnityEngine.Texture2D): a blank texture of a size; no pixels.
namespace UnityEngine
{
    public class Texture2D : Object
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public int width { get; }

        public int height { get; }
    }
}
