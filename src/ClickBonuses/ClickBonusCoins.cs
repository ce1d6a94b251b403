using Enums;

namespace ClickBonuses
{
    /// <summary>
    /// Coin reward whose amount is fixed when the bonus is created.
    /// </summary>
    public class ClickBonusCoins : IClickBonus
    {
        public Enums.ClickBonuses BonusType => Enums.ClickBonuses.Coins;
        public readonly double Value;
        
        public ClickBonusCoins(double value)
        {
            Value = value;
        }
    }
}
