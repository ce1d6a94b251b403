// Stand-in for the Unity engine (UnityEngine.PropertyAttribute): the inspector is not there, the
// attributes only mark fields.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public abstract class PropertyAttribute : Attribute
    {
    }
}
