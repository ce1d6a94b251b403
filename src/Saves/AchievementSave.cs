/*
 * Saved progress of one achievement: its system name and its reached level.
 */
using System;

namespace Saves
{
    [Serializable]
    public class AchievementSave
    {
        public string SystemName;
        public int Level;
    }
}
