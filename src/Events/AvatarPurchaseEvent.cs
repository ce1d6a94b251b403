/*
 * Raised to buy an avatar; the host sends it only for avatars marked NeedToBuy.
 */
using Avatars;

namespace Events
{
    public class AvatarPurchaseEvent : GameEvent
    {
        public readonly AvatarData AvatarData;

        public AvatarPurchaseEvent(AvatarData avatarData)
        {
            AvatarData = avatarData;
        }
    }
}
