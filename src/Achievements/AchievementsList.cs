/*
 * Asset listing the achievement entries the achievement system builds achievements from.
 */
using System;
using UnityEngine;

namespace Achievements
{
    [Serializable]
    [CreateAssetMenu(fileName = "AchievementsList", menuName = "Scriptable Objects/Achievements List")]
    public class AchievementsList : ScriptableObject
    {
        public AchievementData[] Achievements;
    }
}
