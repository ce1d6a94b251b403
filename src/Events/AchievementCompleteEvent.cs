/*
 * Raised once for each level gained; the achievement's CurrentLevel is then the level just
 * reached.
 */
using Achievements;

namespace Events
{
    public class AchievementCompleteEvent : GameEvent
    {
        public readonly AbstractAchievement Achievement;

        public AchievementCompleteEvent(AbstractAchievement achievement)
        {
            Achievement = achievement;
        }
    }
}
