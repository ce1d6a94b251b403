namespace Events
{
    /// <summary>
    /// Base of every event sent through the EventManager.
    /// </summary>
    public abstract class GameEvent
    {
    }
}
