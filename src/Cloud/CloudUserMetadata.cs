/*
 * Carries a user's Facebook id and serializes it to JSON or UTF-8 JSON bytes. Only a JSON reader
 * exists, so bytes must be decoded to a string before FromJson.
 */
using System;
using System.Text;
using UnityEngine;

namespace Cloud
{
    [Serializable]
    public class CloudUserMetadata
    {
        public string FacebookId;

        public CloudUserMetadata(string fbId)
        {
            FacebookId = fbId;
        }
        
        public byte[] ToBytes()
        {
            var json = JsonUtility.ToJson(this);
            var bytes = Encoding.UTF8.GetBytes(json);
            
            return bytes;
        }

        public string ToJson()
        {
            return JsonUtility.ToJson(this);
        }

        public static CloudUserMetadata FromJson(string json)
        {
            return JsonUtility.FromJson<CloudUserMetadata>(json);
        }
    }
}
