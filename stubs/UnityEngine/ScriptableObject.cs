// Stand-in for the Unity engine (UnityEngine.ScriptableObject): written from this game's callers.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T) Activator.CreateInstance(typeof(T), true);
        }
    }
}
