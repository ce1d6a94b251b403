/*
 * Holds a leaderboard entry's display name and avatar and converts it to and from JSON with
 * JsonUtility, or to UTF-8 bytes of that JSON. FromBytes reads back exactly what ToBytes writes.
 */
using System;
using System.Text;
using UnityEngine;

namespace Cloud
{
    [Serializable]
    public class CloudLeaderboardMetadata
    {
        public string DisplayName;
        public string Avatar;

        public CloudLeaderboardMetadata(string displayName, string avatar)
        {
            DisplayName = displayName;
            Avatar = avatar;
        }

        public static CloudLeaderboardMetadata FromBytes(byte[] bytes)
        {
            var json = Encoding.UTF8.GetString(bytes);
            var meta = JsonUtility.FromJson<CloudLeaderboardMetadata>(json);

            return meta;
        }

        public static CloudLeaderboardMetadata FromJson(string json)
        {
            return JsonUtility.FromJson<CloudLeaderboardMetadata>(json);
        }

        public string ToJson()
        {
            return JsonUtility.ToJson(this);
        }
        
        public override string ToString()
        {
            return ToJson();
        }

        /// <summary>
        /// The bytes come from ToString, so changing ToString would change the encoded data.
        /// </summary>
        public byte[] ToBytes()
        {
            return Encoding.UTF8.GetBytes(ToString());
        }
    }
}
