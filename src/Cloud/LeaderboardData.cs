using Nakama;

namespace Cloud
{
    /// <summary>
    /// One leaderboard row. The prestige board stores crowns x 100, so its score is divided back.
    /// </summary>
    public class LeaderboardData
    {
        public string UserId;
        public string DisplayName;
        public string Avatar;
        public double Score;
        public int Place;

        public LeaderboardData(INLeaderboardRecord record, bool isPrestige)
        {
            UserId = record.OwnerId;
            var metadata = CloudLeaderboardMetadata.FromJson(record.Metadata);
            if (metadata != null)
            {
                DisplayName = metadata.DisplayName;
                Avatar = metadata.Avatar;
            }
            Score = isPrestige ? record.Score / 100d : record.Score;
            Place = (int) record.Rank;
        }
    }
}
