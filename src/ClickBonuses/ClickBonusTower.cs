/*
 * Bonus value holding a tower income multiplier and how many seconds it lasts, reported as the
 * TowerX2 bonus type.
 */
using Enums;

namespace ClickBonuses
{
    public class ClickBonusTower : IClickBonus
    {
        public Enums.ClickBonuses BonusType => Enums.ClickBonuses.TowerX2;
        public readonly float Multiplier;
        public readonly int DurationSeconds;
        
        public ClickBonusTower(float multiplier, int durationSeconds)
        {
            Multiplier = multiplier;
            DurationSeconds = durationSeconds;
        }
    }
}
