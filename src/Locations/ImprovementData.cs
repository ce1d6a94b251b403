/*
 * One location improvement: the prestige it needs, a target building name that defaults to "None",
 * and a modifier type with its value.
 */
using System;
using Enums;

namespace Locations
{
    [Serializable]
    public class ImprovementData
    {
        public int Index;
        public float NeedPrestige;
        [LocationsDropdown]
        public string TargetBuildingName = "None";
        public ModificatorTypes ModType;
        public double Value;
    }
}
