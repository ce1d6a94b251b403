// Stand-in for the Nakama game server's 0.x client SDK: written from this game's callers; talks to the in-process NakamaServer.
using System.Collections.Generic;
using System.Linq;

namespace Nakama
{
    /// <summary>Reads values by bucket, collection, record and owner; missing ones are left out.</summary>
    public class NStorageFetchMessage : INCollatedMessage<INResultSet<INStorageData>>
    {
        private List<NStorageData> _keys = new List<NStorageData>();

        INResultSet<INStorageData> INCollatedMessage<INResultSet<INStorageData>>.Execute(NakamaUser user)
        {
            var found = _keys.Select(NakamaServer.Read).Where(data => data != null);
            return new NResultSet<INStorageData>(found.ToList<INStorageData>(), null);
        }

        public class Builder
        {
            private readonly NStorageFetchMessage _message = new NStorageFetchMessage();

            public Builder Fetch(string bucket, string collection, string record, string userId)
            {
                _message._keys.Add(new NStorageData(bucket, collection, record, userId, null));
                return this;
            }

            public NStorageFetchMessage Build()
            {
                return new NStorageFetchMessage { _keys = new List<NStorageData>(_message._keys) };
            }
        }
    }
}
