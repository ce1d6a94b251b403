using Saves;

namespace Achievements
{
    /// <summary>
    /// One level for each goal of tower games played that has been reached.
    /// </summary>
    public class TowerGamesAchievement : AbstractAchievement
    {
        public TowerGamesAchievement(AchievementData data) : base(data)
        {
        }

        protected override int ReachedLevel(OnlineSaveData save)
        {
            var level = 0;
            foreach (var goal in Data.Goals)
            {
                if (save.TowerGamesCount >= goal)
                {
                    level++;
                }
            }
            return level;
        }
    }
}
