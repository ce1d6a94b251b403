// Stand-in for the Unity engine (UnityEngine.Random): written from this game's callers.
namespace UnityEngine
{
    public static class Random
    {
        private const int Steps = 1 << 24;
        private static readonly System.Random _random = new System.Random();

        /// <summary>
        /// The maximum is excluded; a range that is empty gives the minimum.
        /// </summary>
        public static int Range(int min, int max)
        {
            return max <= min ? min : _random.Next(min, max);
        }

        /// <summary>
        /// Both ends are included.
        /// </summary>
        public static float Range(float min, float max)
        {
            return min + (max - min) * (_random.Next(0, Steps + 1) / (float) Steps);
        }
    }
}
