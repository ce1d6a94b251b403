// Stand-in for the Unity engine (UnityEngine.TooltipAttribute): an inspector mark only.
namespace UnityEngine
{
    public sealed class TooltipAttribute : PropertyAttribute
    {
        public TooltipAttribute(string tooltip)
        {
        }
    }
}
