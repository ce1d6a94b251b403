/*
 * Asset describing one location: its name, the prestige needed to unlock it, whether it is hidden,
 * its improvements and the buildings it offers. Unlocked is not stored. Each read sums crowns from
 * the saved capital through ScoreSystem, so it follows the capital as it grows.
 */
using System;
using Malee;
using UnityEngine;
using Utils;

namespace Locations
{
    [Serializable]
    [CreateAssetMenu(fileName = "Location", menuName = "Scriptable Objects/Location")]
    public class LocationInfo : ScriptableObject
    {
        public string Name;
        [Tooltip("Престиж для открытия локации")]
        public int PrestigeToUnlock;
        public bool Hidden;
        public LocationImprovements Improvements;
        public LocationBuildings AvailableBuildings;

        /// <summary>
        /// Open once the crowns of all locations reach the prestige to unlock.
        /// </summary>
        public bool Unlocked => PersistentSingleton<ScoreSystem>.Instance.AllCrowns >= PrestigeToUnlock;

        [Serializable]
        public class LocationImprovements
        {
            /// <summary>
            /// Starts as an empty array rather than null, so loops over a fresh asset's
            /// improvements run zero times.
            /// </summary>
            public ImprovementData[] Improvements = new ImprovementData[0];
        }

        [Serializable]
        public class LocationBuildings
        {
            [Reorderable]
            public BuildingsChild Buildings;
        }

        [Serializable]
        public class BuildingsChild : ReorderableArray<BuildingData>
        {
        }
    }
}
