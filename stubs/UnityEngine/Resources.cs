// Stand-in for the Unity engine (UnityEngine.Resources): a ScriptableObject is read with JsonUtility
// from Resources/<path>.json beside the program; a Sprite or an AudioClip is a blank placeholder (the
// art and the sounds are missing).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, Object> Loaded = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object
        {
            var key = typeof(T).FullName + ":" + path;
            if (Loaded.TryGetValue(key, out var cached))
            {
                return (T) cached;
            }
            Object asset = null;
            if (typeof(T) == typeof(Sprite))
            {
                var texture = new Texture2D(100, 100) {name = Path.GetFileName(path)};
                asset = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            }
            else if (typeof(T) == typeof(AudioClip))
            {
                asset = new AudioClip {name = Path.GetFileName(path)};
            }
            else
            {
                var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
                if (File.Exists(file))
                {
                    asset = (Object) JsonUtility.FromJson(File.ReadAllText(file), typeof(T));
                    asset.name = Path.GetFileName(path);
                }
            }
            Loaded[key] = asset;
            return (T) asset;
        }

        internal static void Clear()
        {
            Loaded.Clear();
        }
    }
}
