// Stand-in for the Nakama game server's 0.x client SDK: written from this game's callers; talks to the in-process NakamaServer.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Nakama
{
    /// <summary>A page of a leaderboard, best first, optionally only some owners (ranks stay those of the whole board).</summary>
    public class NLeaderboardRecordsListMessage : INCollatedMessage<INResultSet<INLeaderboardRecord>>
    {
        private string _leaderboardId;
        private long _limit = 10;
        private List<string> _ownerIds;
        private INCursor _cursor;

        INResultSet<INLeaderboardRecord> INCollatedMessage<INResultSet<INLeaderboardRecord>>.Execute(NakamaUser user)
        {
            var records = NakamaServer.Records(_leaderboardId).Where(r => _ownerIds == null || _ownerIds.Contains(r.OwnerId)).ToList();
            var start = 0;
            if (_cursor != null && (!int.TryParse(_cursor.Value, out start) || start < 0))
            {
                throw new NError(ErrorCode.BadInput, "Invalid cursor");
            }
            var page = records.Skip(start).Take((int)Math.Clamp(_limit, 1, 100)).ToList();
            var end = start + page.Count;
            return new NResultSet<INLeaderboardRecord>(page, end < records.Count ? new NCursor(end.ToString()) : null);
        }

        public class Builder
        {
            private readonly NLeaderboardRecordsListMessage _message = new NLeaderboardRecordsListMessage();

            public Builder(string leaderboardId)
            {
                _message._leaderboardId = leaderboardId;
            }

            /// <summary>Page size: 10 unless set, at most 100.</summary>
            public Builder Limit(long limit)
            {
                _message._limit = limit;
                return this;
            }

            public Builder FilterByOwnerIds(IList<string> ownerIds)
            {
                _message._ownerIds = new List<string>(ownerIds);
                return this;
            }

            public Builder Cursor(INCursor cursor)
            {
                _message._cursor = cursor;
                return this;
            }

            public NLeaderboardRecordsListMessage Build()
            {
                return (NLeaderboardRecordsListMessage)_message.MemberwiseClone();
            }
        }
    }
}
