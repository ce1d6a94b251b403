/*
 * Carries a new player name; DataShareSystem raises it after a cloud save replaces the local one.
 */
namespace Events
{
    public class DisplayNameChanged : GameEvent
    {
        public readonly string NewName;

        public DisplayNameChanged(string newName)
        {
            NewName = newName;
        }
    }
}
