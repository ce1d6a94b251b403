/*
 * A signal with no data that a video ad reward is due.
 */
namespace Events
{
    public class VideoAdRewardEvent : GameEvent
    {
    }
}
