// Stand-in for the Nakama game server's 0.x client SDK: written from this game's callers; talks to the in-process NakamaServer.
namespace Nakama
{
    /// <summary>A storage value with its key and owner.</summary>
    public class NStorageData : INStorageData
    {
        internal NStorageData(string bucket, string collection, string record, string userId, string value)
        {
            Bucket = bucket;
            Collection = collection;
            Record = record;
            UserId = userId;
            Value = value;
        }

        public string Bucket { get; private set; }

        public string Collection { get; private set; }

        public string Record { get; private set; }

        public string UserId { get; private set; }

        public string Value { get; private set; }

        internal bool SameKey(NStorageData other)
        {
            return Bucket == other.Bucket && Collection == other.Collection && Record == other.Record && UserId == other.UserId;
        }
    }
}
