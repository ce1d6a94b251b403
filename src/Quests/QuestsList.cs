/*
 * Asset listing the quest data that QuestSystem loads from the Quests/QuestsList resource.
 */
using System;
using UnityEngine;

namespace Quests
{
    [Serializable]
    [CreateAssetMenu(fileName = "QuestsList", menuName = "Scriptable Objects/Quests List")]
    public class QuestsList : ScriptableObject
    {
        public QuestData[] Quests;
    }
}
