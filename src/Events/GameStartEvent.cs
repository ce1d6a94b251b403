/*
 * A signal with no data that a tower game started.
 */
namespace Events
{
    public class GameStartEvent : GameEvent
    {
    }
}
