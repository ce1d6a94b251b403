// Stand-in for the Unity engine (UnityEngine.Vector2): written from this game's callers.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero => new Vector2(0, 0);

        public override string ToString()
        {
            return $"({x:F2}, {y:F2})";
        }
    }
}
