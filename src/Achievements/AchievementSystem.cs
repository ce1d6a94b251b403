using System.Collections.Generic;
using Events;
using Saves;
using Utils;

namespace Achievements
{
    /// <summary>
    /// Makes the achievements its data asset lists and checks them after each tower game.
    /// </summary>
    public class AchievementSystem : PersistentSingleton<AchievementSystem>
    {
        public readonly List<AbstractAchievement> ActiveAchievements = new List<AbstractAchievement>();

        private EventManager _eventManager;

        public override void Awake()
        {
            base.Awake();
            foreach (var data in ResourceLoader.GetData<AchievementsList>("Achievements/AchievementsList").Achievements)
            {
                ActiveAchievements.Add(new TowerGamesAchievement(data));
            }
        }

        private void OnEnable()
        {
            // The save counts the game first, so it listens before the achievements do.
            PersistentSingleton<SaveSystem>.Instance.GetLastSave();
            _eventManager = PersistentSingleton<EventManager>.Instance;
            _eventManager.AddListener<GameOverEvent>(OnGameOver);
        }

        private void OnDisable()
        {
            _eventManager.RemoveListener<GameOverEvent>(OnGameOver);
        }

        private void OnGameOver(GameOverEvent e)
        {
            foreach (var achievement in ActiveAchievements)
            {
                achievement.Refresh();
            }
        }
    }
}
