/*
 * Two bonus kinds: a passive income or a modifier.
 */
namespace Enums
{
    public enum BonusType
    {
        PassiveIncome,
        Modifier,
    }
}
