/*
 * On Awake, turns each entry of the QuestsList resource into a TowerHeightQuest. While enabled, it
 * handles GameOverEvent. Each quest that is not yet in the save's CompletedQuests and is done by
 * that game is appended there, then the save is written and a QuestCompleteEvent is raised.
 */
using System;
using System.Collections.Generic;
using Events;
using Saves;
using Utils;

namespace Quests
{
    /// <summary>
    /// Makes the quests its data asset lists; each is completed once, kept in the save.
    /// </summary>
    public class QuestSystem : PersistentSingleton<QuestSystem>
    {
        public readonly List<AbstractQuest> Quests = new List<AbstractQuest>();

        private EventManager _eventManager;

        public override void Awake()
        {
            base.Awake();
            foreach (var data in ResourceLoader.GetData<QuestsList>("Quests/QuestsList").Quests)
            {
                // Every entry becomes a tower-height quest, whatever its system name.
                Quests.Add(new TowerHeightQuest(data));
            }
        }

        private void OnEnable()
        {
            _eventManager = PersistentSingleton<EventManager>.Instance;
            _eventManager.AddListener<GameOverEvent>(OnGameOver);
        }

        private void OnDisable()
        {
            _eventManager.RemoveListener<GameOverEvent>(OnGameOver);
        }

        private void OnGameOver(GameOverEvent e)
        {
            var saveSystem = PersistentSingleton<SaveSystem>.Instance;
            var save = saveSystem.GetLastSave();
            foreach (var quest in Quests)
            {
                // Completion is matched by SystemName, so two quests that share a name complete as
                // one: after the first is appended, the second is skipped.
                if (Array.IndexOf(save.CompletedQuests, quest.Data.SystemName) >= 0 || !quest.IsDoneBy(e))
                {
                    continue;
                }
                Array.Resize(ref save.CompletedQuests, save.CompletedQuests.Length + 1);
                save.CompletedQuests[save.CompletedQuests.Length - 1] = quest.Data.SystemName;
                // The save is written before the event is raised, so listeners see a save that
                // already lists the quest.
                saveSystem.Save();
                PersistentSingleton<EventManager>.Instance.TriggerEvent(new QuestCompleteEvent(quest));
            }
        }
    }
}
