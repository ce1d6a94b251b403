// Stand-in for the Nakama game server's 0.x client SDK: written from this game's callers; talks to the in-process NakamaServer.
using System.Collections.Generic;
using System.Linq;

namespace Nakama
{
    /// <summary>Writes values owned by the signed-in user.</summary>
    public class NStorageWriteMessage : INCollatedMessage<INResultSet<INStorageKey>>
    {
        private List<NStorageData> _writes = new List<NStorageData>();

        INResultSet<INStorageKey> INCollatedMessage<INResultSet<INStorageKey>>.Execute(NakamaUser user)
        {
            var keys = _writes.Select(w => (INStorageKey)NakamaServer.Write(new NStorageData(w.Bucket, w.Collection, w.Record, user.Id, w.Value)));
            return new NResultSet<INStorageKey>(keys.ToList(), null);
        }

        public class Builder
        {
            private readonly NStorageWriteMessage _message = new NStorageWriteMessage();

            public Builder Write(string bucket, string collection, string record, string value)
            {
                _message._writes.Add(new NStorageData(bucket, collection, record, null, value));
                return this;
            }

            public NStorageWriteMessage Build()
            {
                return new NStorageWriteMessage { _writes = new List<NStorageData>(_message._writes) };
            }
        }
    }
}
