/*
 * Carries the quest that was completed, as the quest object itself.
 */
using Quests;

namespace Events
{
    public class QuestCompleteEvent : GameEvent
    {
        public readonly AbstractQuest Quest;

        public QuestCompleteEvent(AbstractQuest quest)
        {
            Quest = quest;
        }
    }
}
