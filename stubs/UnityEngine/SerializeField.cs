// Stand-in for the Unity engine (UnityEngine.SerializeField): JsonUtility and Instantiate read it.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }
}
