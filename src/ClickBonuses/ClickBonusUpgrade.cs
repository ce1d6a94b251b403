/*
 * Bonus value naming the single user building it targets, reported as the FastUpgrade bonus type;
 * GetUpgradeBonus creates it.
 */
using Enums;
using Locations;

namespace ClickBonuses
{
    public class ClickBonusUpgrade : IClickBonus
    {
        public Enums.ClickBonuses BonusType => Enums.ClickBonuses.FastUpgrade;
        public readonly UserBuilding TargetBuilding;

        public ClickBonusUpgrade(UserBuilding targetBuilding)
        {
            TargetBuilding = targetBuilding;
        }
    }
}
