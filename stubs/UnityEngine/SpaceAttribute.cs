// Stand-in for the Unity engine (UnityEngine.SpaceAttribute): an inspector mark only.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class SpaceAttribute : PropertyAttribute
    {
    }
}
