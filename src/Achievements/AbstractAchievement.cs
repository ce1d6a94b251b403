/*
 * Tracks one achievement's level against the save. The level lives in the save's entry for this
 * achievement's SystemName, which is created on first read. Refresh asks the subclass for the
 * level the save's state has reached and climbs one level at a time, saving and raising an event
 * for each.
 */
using Events;
using Saves;
using Utils;

namespace Achievements
{
    /// <summary>
    /// An achievement's level is kept in the save; each level gained raises AchievementCompleteEvent.
    /// </summary>
    public abstract class AbstractAchievement
    {
        public readonly AchievementData Data;

        protected AbstractAchievement(AchievementData data)
        {
            Data = data;
        }

        public int CurrentLevel => Saved.Level;

        private AchievementSave Saved
        {
            get
            {
                var save = PersistentSingleton<SaveSystem>.Instance.GetLastSave();
                // Matched by SystemName; a new entry is added but not saved until the next Save.
                var saved = save.Achievements.Find(a => a.SystemName == Data.SystemName);
                if (saved == null)
                {
                    saved = new AchievementSave {SystemName = Data.SystemName};
                    save.Achievements.Add(saved);
                }
                return saved;
            }
        }

        /// <summary>
        /// The level the save's state has reached.
        /// </summary>
        protected abstract int ReachedLevel(OnlineSaveData save);

        public void Refresh()
        {
            var saveSystem = PersistentSingleton<SaveSystem>.Instance;
            var reached = ReachedLevel(saveSystem.GetLastSave());
            // From level 1 with 3 reached, the loop runs twice: two saves and two events. A lower
            // reached level never lowers the stored one.
            while (CurrentLevel < reached)
            {
                Saved.Level++;
                saveSystem.Save();
                PersistentSingleton<EventManager>.Instance.TriggerEvent(new AchievementCompleteEvent(this));
            }
        }
    }
}
