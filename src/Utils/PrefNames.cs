/*
 * Collects string keys as constants, each equal to its own identifier, plus three builders that
 * append a caller's name or location to a fixed prefix so each item gets its own key.
 */
namespace Utils
{
    public static class PrefNames
    {
        public const string ClickBonusUnused = "ClickBonusUnused";
        public const string ClickBonusNextSpawnTime = "ClickBonusNextSpawnTime";
        public const string ClickBonusUpgradeSeen = "ClickBonusUpgradeSeen";
        public const string FacebookId = "FacebookId";
        public const string NakamaSessionKey = "NakamaSessionKey";
        public const string NakamaUsedId = "NakamaUsedId";
        public const string MyLastCountry = "MyLastCountry";
        public const string CloudNameUpdated = "CloudNameUpdated";
        public const string CloudAvatarUpdated = "CloudAvatarUpdated";
        public const string LastPrestigeSended = "LastPrestigeSended";
        public const string LastCloudSaveData = "LastCloudSaveData";
        public const string AutosaveEnabled = "AutosaveEnabled";

        /// <summary>
        /// For example, "knight" gives "AvatarSeen_knight"; a null name gives "AvatarSeen_", since
        /// string concatenation treats null as empty.
        /// </summary>
        public static string AvatarSeen(string systemName)
        {
            return "AvatarSeen_" + systemName;
        }

        public static string LastSendedTowerTop(string location)
        {
            return "LastSendedTowerTop_" + location;
        }

        /// <summary>
        /// The "Date" in the prefix keeps this key apart from LastSendedTowerTop's key for the same
        /// location.
        /// </summary>
        public static string LastSendedTowerTopDate(string location)
        {
            return "LastSendedTowerTopDate_" + location;
        }
    }
}
