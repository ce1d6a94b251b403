// Stand-in for the Unity engine (UnityEngine.Quaternion): written from this game's callers.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Quaternion
    {
        public float w;

        public static Quaternion identity => new Quaternion { w = 1 };
    }
}
