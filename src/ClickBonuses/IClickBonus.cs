/*
 * A click bonus reward, identified only by its bonus kind.
 */
namespace ClickBonuses
{
    public interface IClickBonus
    {
        Enums.ClickBonuses BonusType { get; }
    }
}
