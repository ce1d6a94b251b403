// Stand-in for the Unity engine (UnityEngine.PlayerPrefs): the values are kept in a JSON file in
// persistentDataPath.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> _values;

        private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        private static Dictionary<string, string> Values
        {
            get
            {
                if (_values == null)
                {
                    _values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, string>();
                }
                return _values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Get(key, "i:", out var value) ? int.Parse(value, CultureInfo.InvariantCulture) : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Set(key, "i:" + value.ToString(CultureInfo.InvariantCulture));
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Get(key, "s:", out var value) ? value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Set(key, "s:" + value);
        }

        public static void DeleteKey(string key)
        {
            if (Values.Remove(key))
            {
                Save();
            }
        }

        public static void DeleteAll()
        {
            _values = new Dictionary<string, string>();
            File.Delete(FilePath);
        }

        public static void Save()
        {
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }

        /// <summary>
        /// Forgets the loaded values, so the next read loads them from the current data folder.
        /// </summary>
        internal static void Unload()
        {
            _values = null;
        }

        private static bool Get(string key, string typePrefix, out string value)
        {
            value = null;
            if (!Values.TryGetValue(key, out var stored) || !stored.StartsWith(typePrefix))
            {
                return false;
            }
            value = stored.Substring(typePrefix.Length);
            return true;
        }

        /// <summary>
        /// Each set, and each DeleteKey that removes a key, is written to the file at once, where
        /// Unity holds changes in memory until Save or quitting.
        /// </summary>
        private static void Set(string key, string stored)
        {
            Values[key] = stored;
            Save();
        }
    }
}
