/*
 * Describes one avatar as serialized data and derives its live state from other systems. Unlocked
 * combines a purchase check against the last save's purchase list with a prestige check against
 * crown counts from ScoreSystem, and Sprite picks the normal or locked icon from that result.
 * NewToUser and SetAsSeen share one PlayerPrefs key per SystemName.
 */
using Locations;
using Saves;
using UnityEngine;
using Utils;

namespace Avatars
{
    [System.Serializable]
    public class AvatarData
    {
        public Sprite Icon => ResourceLoader.GetAvatar(SystemName, false);

        public Sprite LockedIcon => ResourceLoader.GetAvatar(SystemName, true);

        /// <summary>
        /// Both conditions start as true and are tested only when configured. An entry with no
        /// price, not secret, zero prestige and no location is therefore always unlocked.
        /// </summary>
        public bool Unlocked
        {
            get
            {
                var unlockedByPurchase = true;
                var unlockedByPrestige = true;

                if (PriceToUnlock > 0 || IsSecret)
                {
                    var purchases = PersistentSingleton<SaveSystem>.Instance.GetLastSave().Purchases;
                    unlockedByPurchase = System.Array.IndexOf(purchases, SystemName) >= 0;
                }

                // With zero required prestige and a location set, the result follows that
                // location's own unlock state. With a positive value, crowns are counted for the
                // location, or across all locations when none is set. For example,
                // PrestigeToUnlock 5, no location and 4 crowns in total gives locked.
                if (PrestigeToUnlock <= 0 && PrestigeLocation != null)
                {
                    unlockedByPrestige = PrestigeLocation.Unlocked;
                }
                else if (PrestigeToUnlock > 0)
                {
                    if (PrestigeLocation == null)
                    {
                        unlockedByPrestige = PersistentSingleton<ScoreSystem>.Instance.AllCrowns >= PrestigeToUnlock;
                    }
                    else
                    {
                        unlockedByPrestige = PersistentSingleton<ScoreSystem>.Instance.GetCrowns(PrestigeLocation.Name) >= PrestigeToUnlock;
                    }
                }

                return unlockedByPurchase && unlockedByPrestige;
            }
        }
        
        public bool NewToUser
        {
            get
            {
                if (!Unlocked) return false;
                // A missing key returns -1, so the avatar counts as new until SetAsSeen stores 1.
                var avatarSeen = PlayerPrefs.GetInt(PrefNames.AvatarSeen(SystemName), -1);
                return avatarSeen < 0;
            }
        }

        public bool NeedToBuy => PriceToUnlock > 0;

        public Sprite Sprite => Unlocked ? Icon : LockedIcon;

        [Tooltip("Служебное название")]
        public string SystemName;

        [Space]
        [Tooltip("Цена в кристаллах, 0 если доступна без покупки")]
        public int PriceToUnlock;
        [Tooltip("Кол-во престижа для разблокировки, 0 если доступна сразу")]
        public int PrestigeToUnlock;
        [Tooltip("Если доступна за престиж в определенной локации, null если за общий престиж")]
        public LocationInfo PrestigeLocation;

        [Tooltip("Секретная аватарка?")]
        public bool IsSecret;

        public void SetAsSeen()
        {
            PlayerPrefs.SetInt(PrefNames.AvatarSeen(SystemName), 1);
        }
    }
}
