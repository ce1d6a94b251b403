// Stand-in for the Nakama game server's 0.x client SDK: written from this game's callers; talks to the in-process NakamaServer.
using System.Collections.Generic;

namespace Nakama
{
    /// <summary>Keeps the higher of the owner's score and Best; Location, Metadata and Handle (the Fullname) are always renewed.</summary>
    public class NLeaderboardRecordWriteMessage : INCollatedMessage<INResultSet<INLeaderboardRecord>>
    {
        private string _leaderboardId;
        private long _best;
        private string _location;
        private string _metadata;

        INResultSet<INLeaderboardRecord> INCollatedMessage<INResultSet<INLeaderboardRecord>>.Execute(NakamaUser user)
        {
            // A leaderboard id seen for the first time gets a new empty board here, unlike Nakama,
            // where a leaderboard must be created on the server before records can be written to
            // it.
            var board = NakamaServer.Board(_leaderboardId);
            var record = board.Find(r => r.OwnerId == user.Id);
            if (record == null || _best > record.Score)
            {
                record = record ?? new NLeaderboardRecord(_leaderboardId, user.Id);
                record.Score = _best;
                board.Remove(record);
                var index = board.FindIndex(r => r.Score < record.Score);
                board.Insert(index < 0 ? board.Count : index, record);
            }
            record.Handle = user.Fullname;
            record.Location = _location;
            record.Metadata = _metadata;
            var ranked = record.Ranked(board.IndexOf(record) + 1);
            return new NResultSet<INLeaderboardRecord>(new List<INLeaderboardRecord> { ranked }, null);
        }

        public class Builder
        {
            private readonly NLeaderboardRecordWriteMessage _message = new NLeaderboardRecordWriteMessage();

            public Builder(string leaderboardId)
            {
                _message._leaderboardId = leaderboardId;
            }

            public Builder Best(long score)
            {
                _message._best = score;
                return this;
            }

            public Builder Location(string location)
            {
                _message._location = location;
                return this;
            }

            /// <summary>Record metadata as a JSON text.</summary>
            public Builder Metadata(string metadata)
            {
                _message._metadata = metadata;
                return this;
            }

            public NLeaderboardRecordWriteMessage Build()
            {
                return (NLeaderboardRecordWriteMessage)_message.MemberwiseClone();
            }
        }
    }
}
