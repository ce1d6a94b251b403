/*
 * A signal with no data that a store purchase succeeded.
 */
namespace Events
{
    public class PurchaseSuccessEvent : GameEvent
    {
    }
}
