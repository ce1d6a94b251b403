/*
 * Loads assets by path from Unity's Resources folders; the locked look of an avatar icon is the
 * same name with "_locked" appended.
 */
using UnityEngine;

namespace Utils
{
    public static class ResourceLoader
    {
        public static T GetData<T>(string path) where T : ScriptableObject
        {
            return Resources.Load<T>(path);
        }

        public static Sprite GetAvatar(string systemName, bool locked)
        {
            return Resources.Load<Sprite>(locked ? $"Avatars/Icons/{systemName}_locked" : $"Avatars/Icons/{systemName}");
        }
    }
}
