/*
 * Carries how well one tower block landed, as a HitTypes value.
 */
using Enums;

namespace Events
{
    public class BlockHitEvent : GameEvent
    {
        public readonly HitTypes HitType;

        public BlockHitEvent(HitTypes hitType)
        {
            HitType = hitType;
        }
    }
}
