// Stand-in for the Unity engine (UnityEngine.TouchScreenKeyboardType): written from this game's
// callers.
namespace UnityEngine
{
    public enum TouchScreenKeyboardType
    {
        Default,
    }
}
