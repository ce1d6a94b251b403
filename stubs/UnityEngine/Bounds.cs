// Stand-in for the Unity engine (UnityEngine.Bounds): written from this game's callers.
namespace UnityEngine
{
    public struct Bounds
    {
        public Vector3 size;

        public Bounds(Vector3 size)
        {
            this.size = size;
        }
    }
}
