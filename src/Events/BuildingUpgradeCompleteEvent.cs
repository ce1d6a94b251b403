/*
 * Raised after a building upgrade. It carries the user building and its levels before and after,
 * which the host's event command takes as given.
 */
using Locations;

namespace Events
{
    public class BuildingUpgradeCompleteEvent : GameEvent
    {
        public readonly UserBuilding Building;
        public readonly int LevelOld;
        public readonly int LevelNew;

        public BuildingUpgradeCompleteEvent(UserBuilding building, int levelOld, int levelNew)
        {
            Building = building;
            LevelOld = levelOld;
            LevelNew = levelNew;
        }
    }
}
