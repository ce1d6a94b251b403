/*
 * Carries the reward of a used click bonus together with the transform of the bonus object that
 * was used.
 */
using ClickBonuses;
using UnityEngine;

namespace Events
{
    public class ClickBonusUsedEvent : GameEvent
    {
        public readonly IClickBonus Bonus;
        public readonly Transform BonusTransform;

        public ClickBonusUsedEvent(IClickBonus bonus, Transform bonusTransform)
        {
            Bonus = bonus;
            BonusTransform = bonusTransform;
        }
    }
}
