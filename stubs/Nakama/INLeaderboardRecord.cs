// Stand-in for the Nakama game server's 0.x client SDK: written from this game's callers; talks to the in-process NakamaServer.
namespace Nakama
{
    /// <summary>One owner's record on a leaderboard; Rank is 1-based on the whole board.</summary>
    public interface INLeaderboardRecord
    {
        string LeaderboardId { get; }

        string OwnerId { get; }

        string Handle { get; }

        string Location { get; }

        long Rank { get; }

        long Score { get; }

        string Metadata { get; }
    }
}
