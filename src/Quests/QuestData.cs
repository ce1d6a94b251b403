/*
 * Quest data: a system name, which the save records on completion, and a block count.
 */
using System;

namespace Quests
{
    [Serializable]
    public class QuestData
    {
        public string SystemName;
        [UnityEngine.Tooltip("Высота башни")]
        public int Blocks;
    }
}
