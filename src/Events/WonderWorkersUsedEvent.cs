/*
 * Carries how many times wonder workers have been used today.
 */
namespace Events
{
    public class WonderWorkersUsedEvent : GameEvent
    {
        public readonly int CountToday;

        public WonderWorkersUsedEvent(int countToday)
        {
            CountToday = countToday;
        }
    }
}
