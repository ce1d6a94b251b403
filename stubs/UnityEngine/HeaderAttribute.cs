// Stand-in for the Unity engine (UnityEngine.HeaderAttribute): an inspector mark only.
namespace UnityEngine
{
    public sealed class HeaderAttribute : PropertyAttribute
    {
        public HeaderAttribute(string header)
        {
        }
    }
}
