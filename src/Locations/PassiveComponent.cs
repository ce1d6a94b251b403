using System;
using Enums;
using Utils;

namespace Locations
{
    public class PassiveComponent
    {
        private readonly UserBuilding _building;

        public PassiveComponent(UserBuilding building)
        {
            _building = building;
        }

        /// <summary>
        /// Collected by itself, or by an IncomeTime building of its location at level 1 or more that
        /// targets it (or all buildings), as the simulator applies the same data.
        /// </summary>
        public bool AutoCollectWithMods
        {
            get
            {
                if (_building.Parameters.AutoCollect)
                {
                    return true;
                }
                foreach (var other in PersistentSingleton<BuildingsPool>.Instance.GetUserBuildingsByLocation(_building.Location.Name))
                {
                    var parameters = other.Parameters;
                    if (parameters.BonusType == BonusType.Modifier && parameters.ModificatorType == ModificatorTypes.IncomeTime && other.Level > 0 &&
                        (parameters.TargetBuilding == null || string.IsNullOrEmpty(parameters.TargetBuilding.Name) || parameters.TargetBuilding.Name == _building.Name))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Coins per second at the current level; the income time is at least one second.
        /// </summary>
        public double Cps
        {
            get
            {
                var level = _building.Level;
                if (level == 0)
                {
                    return 0;
                }
                var parameters = _building.Parameters;
                return NumberFormat.ClampToMax(parameters.PassiveCoins.GetDoubleValue(level) / Math.Max(1, parameters.PassiveTime.GetDoubleValue(level)));
            }
        }
    }
}
