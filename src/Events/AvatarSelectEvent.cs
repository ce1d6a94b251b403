/*
 * Raised when an avatar is chosen; the host sends it only for unlocked avatars.
 */
using Avatars;

namespace Events
{
    public class AvatarSelectEvent : GameEvent
    {
        public readonly AvatarData AvatarData;

        public AvatarSelectEvent(AvatarData avatarData)
        {
            AvatarData = avatarData;
        }
    }
}
