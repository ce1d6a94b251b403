// Stand-in for the Unity engine (UnityEngine.Mathf): written from this game's callers.
using System;

namespace UnityEngine
{
    public static class Mathf
    {
        public static float Clamp(float value, float min, float max)
        {
            return value < min ? min : value > max ? max : value;
        }

        public static int Clamp(int value, int min, int max)
        {
            return value < min ? min : value > max ? max : value;
        }

        public static int Min(int a, int b)
        {
            return a < b ? a : b;
        }

        public static int FloorToInt(float f)
        {
            return (int) Math.Floor(f);
        }
    }
}
