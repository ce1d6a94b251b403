/*
 * Base quest: holds its data and decides from a game-over event whether it is done.
 */
using Events;

namespace Quests
{
    public abstract class AbstractQuest
    {
        public readonly QuestData Data;

        protected AbstractQuest(QuestData data)
        {
            Data = data;
        }

        public abstract bool IsDoneBy(GameOverEvent e);
    }
}
