/*
 * A signal with no data that a Facebook login succeeded.
 */
namespace Events
{
    public class FacebookLoginSuccess : GameEvent
    {
    }
}
