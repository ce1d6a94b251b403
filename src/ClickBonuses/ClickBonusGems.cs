/*
 * Bonus value carrying a fixed gem amount, reported as the Gems bonus type.
 */
using Enums;

namespace ClickBonuses
{
    public class ClickBonusGems : IClickBonus
    {
        public Enums.ClickBonuses BonusType => Enums.ClickBonuses.Gems;
        public readonly int Gems;
        
        public ClickBonusGems(int gems)
        {
            Gems = gems;
        }
    }
}
