/*
 * Serializable settings for one achievement: its save name and per-level goals.
 */
using System;

namespace Achievements
{
    [Serializable]
    public class AchievementData
    {
        public string SystemName;
        [UnityEngine.Tooltip("Цели по уровням")]
        public int[] Goals = new int[0];
    }
}
