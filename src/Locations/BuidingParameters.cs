/*
 * Serializable settings for one building type: its building reference, bonus kind, level cap,
 * level-based formulas for build time, price and passive income, and a modifier with its target
 * building.
 */
using System;
using Enums;
using Utils;

namespace Locations
{
    [Serializable]
    public class BuidingParameters
    {
        public BuildingData Building;
        public BonusType BonusType;
        public int MaxLevel;
        public Formula BuildingTime;
        public Formula PriceCoins;

        [UnityEngine.Header("Passive income")]
        public Formula PassiveCoins;
        public Formula PassiveTime;
        public bool AutoCollect;

        [UnityEngine.Header("Modifier")]
        public ModificatorTypes ModificatorType;
        public Formula Modifier;
        public BuildingData TargetBuilding;
    }
}
