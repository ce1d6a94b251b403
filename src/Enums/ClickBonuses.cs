/*
 * Kinds of click bonus reward; ClickBonusCoins reports Coins.
 */
namespace Enums
{
    public enum ClickBonuses
    {
        Coins,
        Gems,
        TowerX2,
        FastUpgrade,
    }
}
