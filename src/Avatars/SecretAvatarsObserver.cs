/*
 * Watches game events and announces a secret avatar once the player reaches one of its milestones.
 * The milestones are an exact count of rewarded videos, tower games or daily wonder-worker uses,
 * owning every store-tab item, or beating a best score above 90 after using a continue. Each
 * handler finds the avatar by SystemName in SecretAvatars and raises an AvatarPurchaseEvent only
 * if it is not yet unlocked. Listeners are added in OnEnable and removed in OnDisable.
 */
using System;
using Events;
using Saves;
using Store;
using UnityEngine;
using Utils;

namespace Avatars
{
    public class SecretAvatarsObserver : PersistentSingleton<SecretAvatarsObserver>
    {
        public AvatarList SecretAvatars;
        
        /// <summary>
        /// Awake replaces this array with the SystemName of each item in the store-tab list, so
        /// these initial entries apply only before Awake runs.
        /// </summary>
        private string[] PurchasesForAvatar = new string[]
        {
            "store_item_1",
            "store_item_2",
            "store_item_3",
            "store_item_4",
            "store_item_5",
            "store_item_6"
        }; 

        /// <summary>
        /// Best score of the current location as it stood at game start; OnGameOver compares the
        /// new best against it.
        /// </summary>
        private int _bestScore;

        private const int MinRecordForAvatar = 90;
        private const int WorkersPurchasesForAvatar = 3;
        private const int AdViewsForAvatar = 500;
        private const int Tower1000Plays = 1000;
        private const int Tower10000Plays = 10000;

        private const string SadoMazo = "SadoMazo";
        private const string BlueMonster = "BlueMonster";
        private const string Leshiy = "Leshiy";
        private const string Gmo = "Gmo";
        private const string Zombie = "Zombie";
        private const string Orc = "Orc";

        private EventManager _eventManager;
        
        public override void Awake()
        {
            base.Awake();
            
            // An inspector assignment takes precedence; otherwise the list is loaded from
            // resources.
            if (SecretAvatars == null)
            {
                SecretAvatars = ResourceLoader.GetData<AvatarList>(@"Avatars/SecretAvatars");
            }

            var storeItems = ResourceLoader.GetData<StoreItemsList>(@"Store/Items_StoreTab").StoreItems;
            PurchasesForAvatar = new string[storeItems.Length];
            for (var i = 0; i < storeItems.Length; i++)
            {
                PurchasesForAvatar[i] = storeItems[i].SystemName;
            }
        }

        private void OnEnable()
        {
            _eventManager = PersistentSingleton<EventManager>.Instance;
            _eventManager.AddListener<GameStartEvent>(OnGameStart);
            _eventManager.AddListener<GameOverEvent>(OnGameOver);
            _eventManager.AddListener<PurchaseSuccessEvent>(OnPurchaseSuccess);
            _eventManager.AddListener<VideoAdRewardEvent>(OnVideoAdReward);
            _eventManager.AddListener<WonderWorkersUsedEvent>(OnWonderWorkersUsed);
        }

        private void OnDisable()
        {
            // _eventManager is set only in OnEnable, so this guards a disable that happens before
            // any enable.
            if (_eventManager == null)
            {
                return;
            }
            
            _eventManager.RemoveListener<GameStartEvent>(OnGameStart);
            _eventManager.RemoveListener<GameOverEvent>(OnGameOver);
            _eventManager.RemoveListener<PurchaseSuccessEvent>(OnPurchaseSuccess);
            _eventManager.RemoveListener<VideoAdRewardEvent>(OnVideoAdReward);
            _eventManager.RemoveListener<WonderWorkersUsedEvent>(OnWonderWorkersUsed);
        }

        private void OnVideoAdReward(VideoAdRewardEvent e)
        {
            var save = PersistentSingleton<SaveSystem>.Instance.GetLastSave();

            // Exact equality makes this fire only on the call where the saved count equals 500,
            // not on every later reward.
            if (save.VideoAdCount == AdViewsForAvatar)
            {
                var data = Array.Find(SecretAvatars.Avatars.Array,
                    avatar => string.Equals(avatar.SystemName, SadoMazo));
            
                if (!data.Unlocked)
                {
                    PersistentSingleton<EventManager>.Instance.TriggerEvent(new AvatarPurchaseEvent(data));
                }
            }
        }

        private void OnPurchaseSuccess(PurchaseSuccessEvent e)
        {
            var save = PersistentSingleton<SaveSystem>.Instance.GetLastSave();

            var everythingPurchased = true;
            // Stops at the first store item missing from the save, so BlueMonster is offered only
            // when every item listed in Awake has been bought.
            foreach (var purchase in PurchasesForAvatar)
            {
                var purchased = Array.FindIndex(save.Purchases, s => string.Equals(s, purchase)) >= 0;
                if (!purchased)
                {
                    everythingPurchased = false;
                    break;
                }
            }

            if (everythingPurchased)
            {
                var data = Array.Find(SecretAvatars.Avatars.Array, avatar => string.Equals(avatar.SystemName, BlueMonster));
                if (!data.Unlocked)
                {
                    PersistentSingleton<EventManager>.Instance.TriggerEvent(new AvatarPurchaseEvent(data));
                }
            }
        }

        private void OnGameStart(GameStartEvent e)
        {
            // Snapshots the best score before play, so a record set during this game can be
            // detected at game over.
            _bestScore = PersistentSingleton<ScoreSystem>.Instance.GetBestScore(
                PersistentSingleton<DataShareSystem>.Instance.CurrentLocation.Name);
        }

        private void OnGameOver(GameOverEvent e)
        {
            if (e.ContinueUsed)
            {
                var score = PersistentSingleton<ScoreSystem>.Instance.GetBestScore(
                    PersistentSingleton<DataShareSystem>.Instance.CurrentLocation.Name);
                
                // Needs a previous best above 90 and a higher best now. For example, 95 before and
                // 120 after qualifies, but 80 before does not.
                if (_bestScore > MinRecordForAvatar && score > _bestScore)
                {
                    var data = Array.Find(SecretAvatars.Avatars.Array, avatar => string.Equals(avatar.SystemName, Gmo));
            
                    if (!data.Unlocked)
                    {
                        PersistentSingleton<EventManager>.Instance.TriggerEvent(new AvatarPurchaseEvent(data));
                    }
                }
            }

            var save = PersistentSingleton<SaveSystem>.Instance.GetLastSave();

            // Fires only in the game over where TowerGamesCount is exactly 10000 or exactly 1000;
            // the two values differ, so at most one avatar is offered per game.
            if (save.TowerGamesCount == Tower10000Plays)
            {
                var data = Array.Find(SecretAvatars.Avatars.Array, avatar => string.Equals(avatar.SystemName, Leshiy));
            
                if (!data.Unlocked)
                {
                    PersistentSingleton<EventManager>.Instance.TriggerEvent(new AvatarPurchaseEvent(data));
                }
            }
            else if (save.TowerGamesCount == Tower1000Plays)
            {
                var data = Array.Find(SecretAvatars.Avatars.Array, avatar => string.Equals(avatar.SystemName, Zombie));
            
                if (!data.Unlocked)
                {
                    PersistentSingleton<EventManager>.Instance.TriggerEvent(new AvatarPurchaseEvent(data));
                }
            }
        }

        private void OnWonderWorkersUsed(WonderWorkersUsedEvent e)
        {
            Debug.Log(e.CountToday);
            // Only the third use of the day qualifies, because CountToday must equal 3 exactly.
            if (e.CountToday == WorkersPurchasesForAvatar)
            {
                var data = Array.Find(SecretAvatars.Avatars.Array, avatar => string.Equals(avatar.SystemName, Orc));
            
                if (!data.Unlocked)
                {
                    PersistentSingleton<EventManager>.Instance.TriggerEvent(new AvatarPurchaseEvent(data));
                }
            }
        }
    }
}
