using System;

namespace Locations
{
    public class UpgradeComponent
    {
        private readonly UserBuilding _building;

        public int SecToFreeUpgrade = 60;

        public UpgradeComponent(UserBuilding building)
        {
            _building = building;
        }

        /// <summary>
        /// Seconds until the running upgrade ends; 0 when none runs.
        /// </summary>
        public double TimeLeft => Math.Max(0, (new DateTime(_building.SaveData.UpgradeEndTicks, DateTimeKind.Utc) - DateTime.UtcNow).TotalSeconds);

        public bool UpgradeInProgress => TimeLeft > 0;
    }
}
