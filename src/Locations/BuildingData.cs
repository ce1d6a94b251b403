using System;

namespace Locations
{
    /// <summary>
    /// A reference to a building, by the name its parameters and its saved state use.
    /// </summary>
    [Serializable]
    public class BuildingData
    {
        public string Name;
        public bool IsMiracle;
    }
}
