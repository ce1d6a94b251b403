using Events;

namespace Quests
{
    /// <summary>
    /// Finish a tower of at least Blocks blocks (the first one is not counted, as in the score).
    /// </summary>
    public class TowerHeightQuest : AbstractQuest
    {
        public TowerHeightQuest(QuestData data) : base(data)
        {
        }

        public override bool IsDoneBy(GameOverEvent e)
        {
            return e.Tower.Count - 1 >= Data.Blocks;
        }
    }
}
