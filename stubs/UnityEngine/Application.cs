// Stand-in for the Unity engine (UnityEngine.Application): written from this game's callers. The
// data folder comes from GAME_DATA_DIR, else a folder under the system temp folder.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        private static string _persistentDataPath;

        public static bool isEditor => false;

        public static bool isPlaying => true;

        public static string persistentDataPath
        {
            get
            {
                if (_persistentDataPath == null)
                {
                    var fromEnvironment = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                    _persistentDataPath = string.IsNullOrEmpty(fromEnvironment)
                        ? Path.Combine(Path.GetTempPath(), "game-data")
                        : fromEnvironment;
                }
                Directory.CreateDirectory(_persistentDataPath);
                return _persistentDataPath;
            }
            set
            {
                _persistentDataPath = value;
                PlayerPrefs.Unload();
            }
        }

        public static void OpenURL(string url)
        {
            Debug.LogFormat("[Engine stand-in] OpenURL: {0}", url);
        }

        public static void Quit()
        {
            Engine.Quit();
        }
    }
}
