/*
 * The game's two currencies, coins and gems, as named values.
 */
namespace Enums
{
    public enum Currency
    {
        Coins,
        Gems,
    }
}
