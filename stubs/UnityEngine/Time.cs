// Stand-in for the Unity engine (UnityEngine.Time): the player loop sets the frame's time.
using System.Diagnostics;

namespace UnityEngine
{
    public static class Time
    {
        private static readonly Stopwatch Clock = Stopwatch.StartNew();

        public static float deltaTime { get; internal set; }

        public static float time { get; internal set; }

        public static float realtimeSinceStartup => (float) Clock.Elapsed.TotalSeconds;
    }
}
