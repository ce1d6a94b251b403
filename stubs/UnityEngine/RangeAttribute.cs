// Stand-in for the Unity engine (UnityEngine.RangeAttribute): an inspector mark only.
namespace UnityEngine
{
    public sealed class RangeAttribute : PropertyAttribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }
}
