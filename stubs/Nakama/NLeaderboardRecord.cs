// Stand-in for the Nakama game server's 0.x client SDK: written from this game's callers; talks to the in-process NakamaServer.
namespace Nakama
{
    /// <summary>One owner's record on a leaderboard; Rank is 1-based on the whole board.</summary>
    public class NLeaderboardRecord : INLeaderboardRecord
    {
        internal NLeaderboardRecord(string leaderboardId, string ownerId)
        {
            LeaderboardId = leaderboardId;
            OwnerId = ownerId;
        }

        public string LeaderboardId { get; private set; }

        public string OwnerId { get; private set; }

        public string Handle { get; internal set; }

        public string Location { get; internal set; }

        public long Rank { get; private set; }

        public long Score { get; internal set; }

        public string Metadata { get; internal set; }

        internal NLeaderboardRecord Ranked(long rank)
        {
            var copy = (NLeaderboardRecord)MemberwiseClone();
            copy.Rank = rank;
            return copy;
        }
    }
}
