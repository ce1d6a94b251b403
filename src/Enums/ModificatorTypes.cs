/*
 * Kinds of modifier, each a named value matched by name.
 */
namespace Enums
{
    public enum ModificatorTypes
    {
        AllCoins,
        TowerCoins,
        IncomeTime,
        AutoCollect,
        UpgradeTime,
        BuildingCost,
        PassiveCoins,
    }
}
