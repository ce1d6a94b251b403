/*
 * Wraps an OnlineSaveData as its compressed string so it can travel as JSON or UTF-8 bytes. The
 * constructor compresses the data.
 */
using System;
using System.Text;
using Saves;
using UnityEngine;

namespace Cloud
{
    [Serializable]
    public class CloudSaveRecord
    {
        public string Save;

        public CloudSaveRecord(OnlineSaveData saveData)
        {
            Save = saveData.Compress();
        }
        
        public byte[] ToBytes()
        {
            return Encoding.UTF8.GetBytes(ToJson());
        }

        public string ToJson()
        {
            return JsonUtility.ToJson(this);
        }

        /// <summary>
        /// Returns the decompressed save data, not the record; FromBytes repeats this after
        /// decoding UTF-8.
        /// </summary>
        public static OnlineSaveData FromJson(string json)
        {
            var compressed = JsonUtility.FromJson<CloudSaveRecord>(json).Save;
            return OnlineSaveData.Decompress(compressed);
        }

        public static OnlineSaveData FromBytes(byte[] value)
        {
            var json = Encoding.UTF8.GetString(value);
            var compressed = JsonUtility.FromJson<CloudSaveRecord>(json).Save;
            return OnlineSaveData.Decompress(compressed);
        }
    }
}
