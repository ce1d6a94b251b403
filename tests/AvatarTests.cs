/*
 * Checks when avatars count as unlocked and what buying one does: gems are spent through a
 * purchase event, and the save records the name. Secret avatars unlock themselves when ad, game,
 * worker, store-item and score milestones are hit. Unlocked is read from the last save at each
 * query, so the tests change save fields directly and ask again. Secret unlocks are observed by
 * listening for the same purchase event the game raises for them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Avatars;
using Events;
using Locations;
using Saves;
using UnityEngine;
using Utils;
using Xunit;

namespace Tests
{
    public class AvatarTests
    {
        private static OnlineSaveData Save => PersistentSingleton<SaveSystem>.Instance.GetLastSave();

        private static LocationInfo Location(string name) => PersistentSingleton<ScoreSystem>.Instance.LocationsList.GetByName(name);

        /// <summary>
        /// Looks a secret avatar up by name in the loaded resource list; Array.Find gives null when
        /// no entry matches.
        /// </summary>
        private static AvatarData Secret(string name) =>
            Array.Find(ResourceLoader.GetData<AvatarList>("Avatars/SecretAvatars").Avatars.Array, a => a.SystemName == name);

        /// <summary>
        /// Buying is done by raising the purchase event, so the charge and the save happen in
        /// whatever listens for it.
        /// </summary>
        private static void Buy(AvatarData avatar) => PersistentSingleton<EventManager>.Instance.TriggerEvent(new AvatarPurchaseEvent(avatar));

        private static List<string> Unlocks()
        {
            var names = new List<string>();
            // Only events raised after this call are recorded, so the list holds, in order, the
            // unlocks caused by the steps that follow.
            PersistentSingleton<EventManager>.Instance.AddListener<AvatarPurchaseEvent>(e => names.Add(e.AvatarData.SystemName));
            return names;
        }

        [Fact]
        public void ABoughtAvatarUnlocksAndIsNewUntilSeen()
        {
            World.Start();
            var avatar = new AvatarData {SystemName = "Cat", PriceToUnlock = 10};
            Save.Gems = 10;
            // The sprite name carries a _locked suffix until the avatar is unlocked.
            Assert.Equal("Cat_locked", avatar.Sprite.name);
            Buy(avatar);
            Assert.True(avatar.Unlocked);
            Assert.Equal("Cat", avatar.Sprite.name);
            // 10 gems less the price of 10 leaves 0, and the save file on disk already contains
            // the avatar's name.
            Assert.Equal(0, Save.Gems);
            Assert.Contains("\"Cat\"", File.ReadAllText(Path.Combine(Application.persistentDataPath, "save.json")));
            Assert.True(avatar.NewToUser);
            avatar.SetAsSeen();
            Assert.False(avatar.NewToUser);
        }

        [Fact]
        public void APriceIsPaidOnceAndOnlyWithEnoughGems()
        {
            World.Start();
            var avatar = new AvatarData {SystemName = "Cat", PriceToUnlock = 10};
            Assert.True(avatar.NeedToBuy);
            Save.Gems = 9;
            Buy(avatar);
            Assert.False(avatar.Unlocked);
            // With 9 of 10 gems nothing changes: the avatar stays locked and is not marked new,
            // the gems are kept, and only a log line appears.
            Assert.False(avatar.NewToUser);
            Assert.Equal(9, Save.Gems);
            Assert.Contains("Not enough gems for avatar Cat", Debug.Lines);
            Save.Gems = 25;
            Buy(avatar);
            Buy(avatar);
            // Two buys with 25 gems charge only once: 25 − 10 = 15. The name is also recorded
            // once.
            Assert.Equal(15, Save.Gems);
            Assert.Equal(new[] {"Cat"}, Save.Purchases);
        }

        [Fact]
        public void AFreeSecretAvatarStaysLockedUntilRecorded()
        {
            World.Start();
            var avatar = new AvatarData {SystemName = "Ghost", IsSecret = true};
            // A free secret avatar needs no purchase yet stays locked; having its name in the
            // purchases is enough to unlock it.
            Assert.False(avatar.NeedToBuy);
            Assert.False(avatar.Unlocked);
            Save.Purchases = new[] {"Ghost"};
            Assert.True(avatar.Unlocked);
        }

        [Fact]
        public void PrestigeCountsAllCrownsOneLocationsOrThatLocationsUnlock()
        {
            World.Start();
            var total = new AvatarData {SystemName = "A", PrestigeToUnlock = 5};
            var island = new AvatarData {SystemName = "B", PrestigeToUnlock = 3, PrestigeLocation = Location("Island")};
            var egypt = new AvatarData {SystemName = "C", PrestigeLocation = Location("Egypt")};
            var paid = new AvatarData {SystemName = "D", PriceToUnlock = 1, PrestigeToUnlock = 8};
            Save.Purchases = new[] {"D"};
            Save.GetLocation("Megapolis").Capital = 1e4;
            // Megapolis at 1e4 alone reaches none of the thresholds. D stays locked even though it
            // was bought, because it also needs a prestige of 8.
            Assert.False(total.Unlocked || island.Unlocked || egypt.Unlocked || paid.Unlocked);
            Save.GetLocation("Island").Capital = 1000;
            // Adding Island at 1000 meets both the total of 5 and Island's own 3. It meets neither
            // Egypt's unlock nor a total of 8; Megapolis at 1e7 then meets both.
            Assert.True(total.Unlocked && island.Unlocked);
            Assert.False(egypt.Unlocked || paid.Unlocked);
            Save.GetLocation("Megapolis").Capital = 1e7;
            Assert.True(egypt.Unlocked && paid.Unlocked);
        }

        [Fact]
        public void The500thAdUnlocksSadoMazo()
        {
            var game = World.Start();
            var unlocks = Unlocks();
            // 499 plus the rewarded ad makes the 500th. SadoMazo is then raised as unlocked, added
            // to the purchases and shown as unlocked in the resource list.
            Save.VideoAdCount = 499;
            game.Execute("event VideoAdReward");
            Assert.Equal(new[] {"SadoMazo"}, unlocks);
            Assert.Contains("SadoMazo", Save.Purchases);
            Assert.True(Secret("SadoMazo").Unlocked);
        }

        [Fact]
        public void AdsGamesAndWorkersCountOnlyAtTheirExactNumberAndOnce()
        {
            var game = World.Start();
            var unlocks = Unlocks();
            // A count of 500 before the reward is past the milestone, so nothing unlocks. Game
            // counts unlock only when the stored count is 999 or 9999, and workers only at exactly
            // 3.
            Save.VideoAdCount = 500;
            game.Execute("event VideoAdReward");
            foreach (var played in new[] {998, 1000, 10000})
            {
                Save.TowerGamesCount = played;
                game.Execute("event GameOver 5");
            }
            game.Execute("event WonderWorkersUsed 2");
            game.Execute("event WonderWorkersUsed 4");
            Assert.Empty(unlocks);
            Save.TowerGamesCount = 999;
            game.Execute("event GameOver 5");
            Save.TowerGamesCount = 9999;
            game.Execute("event GameOver 5");
            game.Execute("event WonderWorkersUsed 3");
            // The second 3 raises nothing, so each secret unlock is reported once, in the order
            // Zombie, Leshiy, Orc.
            game.Execute("event WonderWorkersUsed 3");
            Assert.Equal(new[] {"Zombie", "Leshiy", "Orc"}, unlocks);
            Assert.True(Secret("Zombie").Unlocked && Secret("Leshiy").Unlocked && Secret("Orc").Unlocked);
        }

        [Fact]
        public void BlueMonsterNeedsEveryStoreItem()
        {
            var game = World.Start();
            var unlocks = Unlocks();
            // Items 1 to 5 are not enough. Adding store_item_6 completes the set, and BlueMonster
            // unlocks on the next purchase event.
            Save.Purchases = Enumerable.Range(1, 5).Select(i => "store_item_" + i).ToArray();
            game.Execute("event PurchaseSuccess");
            Assert.Empty(unlocks);
            Save.Purchases = Save.Purchases.Append("store_item_6").ToArray();
            game.Execute("event PurchaseSuccess");
            Assert.Equal(new[] {"BlueMonster"}, unlocks);
        }

        [Fact]
        public void GmoNeedsARecordOver90BeatenInAGameWithAContinue()
        {
            var game = World.Start();
            var unlocks = Unlocks();
            Save.GetLocation("Megapolis").BestScore = 90;
            // Read as a best score that rises with each game: the 95 beats a best of only 90, the
            // 99 has no continue, and the second 99 only ties. The 100 with a continue then beats
            // a best of 99, which is over 90.
            foreach (var over in new[] {"95 continue", "99", "99 continue"})
            {
                game.Execute("event GameStart");
                game.Execute("event GameOver " + over);
            }
            Assert.Empty(unlocks);
            game.Execute("event GameStart");
            game.Execute("event GameOver 100 continue");
            Assert.Equal(new[] {"Gmo"}, unlocks);
        }
    }
}
