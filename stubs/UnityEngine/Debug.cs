// Stand-in for the Unity engine (UnityEngine.Debug): the log goes to stdout and is kept in Lines.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>
        /// Every line logged since the last Engine.Reset, for the tests.
        /// </summary>
        public static readonly List<string> Lines = new List<string>();

        public static bool isDebugBuild => true;

        public static void Log(object message)
        {
            Write(string.Empty, message);
        }

        public static void LogFormat(string format, params object[] args)
        {
            Write(string.Empty, string.Format(format, args));
        }

        public static void LogWarning(object message)
        {
            Write("Warning: ", message);
        }

        public static void LogError(object message)
        {
            Write("Error: ", message);
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            Write("Error: ", string.Format(format, args));
        }

        public static void LogException(Exception exception)
        {
            Write("Exception: ", exception);
        }

        private static void Write(string level, object message)
        {
            var line = level + message;
            lock (Lines)
            {
                Lines.Add(line);
            }
            Console.WriteLine(line);
        }
    }
}
