/*
 * The whole player state as one serializable object: currencies, profile, purchases, counters,
 * per-location saves, achievements and completed quests. GetLocation returns a location entry by
 * name and creates it on first use. Compress and Decompress turn the object into a string and back
 * by applying the same steps in opposite order, using JsonUtility for the JSON step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using UnityEngine;

namespace Saves
{
    /// <summary>
    /// The one save of the game, as it is written to disk and to the cloud.
    /// </summary>
    [Serializable]
    public class OnlineSaveData
    {
        /// <summary>
        /// SaveSystem.Save overwrites this on every write with the id stored in prefs.
        /// </summary>
        public string DeviceId = string.Empty;
        public double Gems;
        /// <summary>
        /// SaveSystem.Save overwrites this on every write with the current sum of crowns.
        /// </summary>
        public double Prestige;
        public string PlayerDisplayName = "Player";
        public string SelectedAvatar = string.Empty;
        public string[] Purchases = new string[0];
        public string[] TutorialScreens = new string[0];
        public int VideoAdCount;
        public int TowerGamesCount;
        public string CurrentLocation = string.Empty;
        public List<LocationSave> Locations = new List<LocationSave>();
        public List<AchievementSave> Achievements = new List<AchievementSave>();
        public string[] CompletedQuests = new string[0];

        /// <summary>
        /// The location's entry, made when it is not there yet.
        /// </summary>
        public LocationSave GetLocation(string name)
        {
            var location = Locations.Find(l => l.Name == name);
            if (location == null)
            {
                location = new LocationSave {Name = name};
                Locations.Add(location);
            }
            return location;
        }

        /// <summary>
        /// JSON, gzip, base64.
        /// </summary>
        public string Compress()
        {
            var bytes = Encoding.UTF8.GetBytes(JsonUtility.ToJson(this));
            using (var output = new MemoryStream())
            {
                // The gzip stream must be closed before output is read, so that its final block
                // reaches the buffer. ToArray still works after the MemoryStream is closed with
                // it.
                using (var gzip = new GZipStream(output, CompressionLevel.Optimal))
                {
                    gzip.Write(bytes, 0, bytes.Length);
                }
                return Convert.ToBase64String(output.ToArray());
            }
        }

        public static OnlineSaveData Decompress(string compressed)
        {
            // Undoes Compress step by step: decode the base64, gunzip, read the bytes as UTF-8
            // text and parse the JSON. Malformed base64 or gzip data throws instead of returning.
            using (var input = new GZipStream(new MemoryStream(Convert.FromBase64String(compressed)), CompressionMode.Decompress))
            using (var reader = new StreamReader(input, Encoding.UTF8))
            {
                return JsonUtility.FromJson<OnlineSaveData>(reader.ReadToEnd());
            }
        }
    }
}
