using System;
using System.IO;
using ClickBonuses;
using Cloud;
using CodeStage.AntiCheat.ObscuredTypes;
using Events;
using UnityEngine;
using Utils;

namespace Saves
{
    /// <summary>
    /// Owns the one save: loads it from persistentDataPath, records what the game's events change
    /// and writes it after each change; while autosave is on, a written save also goes to the cloud.
    /// </summary>
    public class SaveSystem : PersistentSingleton<SaveSystem>
    {
        private OnlineSaveData _save;
        private EventManager _eventManager;

        private static string SavePath => Path.Combine(Application.persistentDataPath, "save.json");

        public OnlineSaveData GetLastSave()
        {
            if (_save == null)
            {
                _save = File.Exists(SavePath)
                    ? JsonUtility.FromJson<OnlineSaveData>(File.ReadAllText(SavePath))
                    : new OnlineSaveData();
            }
            return _save;
        }

        /// <summary>
        /// Stamps this install's id and the current prestige, writes the file, and autosaves.
        /// </summary>
        public void Save()
        {
            var save = GetLastSave();
            save.DeviceId = ObscuredPrefs.GetString(PrefNames.NakamaUsedId, string.Empty);
            save.Prestige = PersistentSingleton<ScoreSystem>.Instance.AllCrowns;
            File.WriteAllText(SavePath, JsonUtility.ToJson(save, true));
            if (ObscuredPrefs.GetBool(PrefNames.AutosaveEnabled, true))
            {
                CloudService.SendSaveToCloud(save).Catch(e => Debug.LogFormat("Cloud autosave not sent: {0}", e.Message));
            }
        }

        public void ReplaceSave(OnlineSaveData save)
        {
            _save = save;
            Save();
        }

        private void OnEnable()
        {
            _eventManager = PersistentSingleton<EventManager>.Instance;
            _eventManager.AddListener<DisplayNameChanged>(OnDisplayNameChanged);
            _eventManager.AddListener<AvatarSelectEvent>(OnAvatarSelect);
            _eventManager.AddListener<AvatarPurchaseEvent>(OnAvatarPurchase);
            _eventManager.AddListener<GameOverEvent>(OnGameOver);
            _eventManager.AddListener<VideoAdRewardEvent>(OnVideoAdReward);
            _eventManager.AddListener<ClickBonusUsedEvent>(OnClickBonusUsed);
        }

        private void OnDisable()
        {
            _eventManager.RemoveListener<DisplayNameChanged>(OnDisplayNameChanged);
            _eventManager.RemoveListener<AvatarSelectEvent>(OnAvatarSelect);
            _eventManager.RemoveListener<AvatarPurchaseEvent>(OnAvatarPurchase);
            _eventManager.RemoveListener<GameOverEvent>(OnGameOver);
            _eventManager.RemoveListener<VideoAdRewardEvent>(OnVideoAdReward);
            _eventManager.RemoveListener<ClickBonusUsedEvent>(OnClickBonusUsed);
        }

        private void OnDisplayNameChanged(DisplayNameChanged e)
        {
            GetLastSave().PlayerDisplayName = e.NewName;
            Save();
        }

        private void OnAvatarSelect(AvatarSelectEvent e)
        {
            GetLastSave().SelectedAvatar = e.AvatarData.SystemName;
            Save();
        }

        /// <summary>
        /// Records the avatar in the purchases; a price in gems is paid, and without enough gems
        /// nothing is recorded.
        /// </summary>
        private void OnAvatarPurchase(AvatarPurchaseEvent e)
        {
            var save = GetLastSave();
            var avatar = e.AvatarData;
            if (Array.IndexOf(save.Purchases, avatar.SystemName) >= 0)
            {
                return;
            }
            if (avatar.PriceToUnlock > save.Gems)
            {
                Debug.LogFormat("Not enough gems for avatar {0}", avatar.SystemName);
                return;
            }
            save.Gems -= avatar.PriceToUnlock;
            Array.Resize(ref save.Purchases, save.Purchases.Length + 1);
            save.Purchases[save.Purchases.Length - 1] = avatar.SystemName;
            Debug.LogFormat("Avatar {0} unlocked", avatar.SystemName);
            Save();
        }

        /// <summary>
        /// Counts the tower game and keeps the location's best score (the tower's blocks but the
        /// first), before the other systems read them.
        /// </summary>
        private void OnGameOver(GameOverEvent e)
        {
            var save = GetLastSave();
            save.TowerGamesCount++;
            var location = save.GetLocation(PersistentSingleton<DataShareSystem>.Instance.CurrentLocation.Name);
            location.BestScore = Math.Max(location.BestScore, e.Tower.Count - 1);
            Save();
        }

        private void OnVideoAdReward(VideoAdRewardEvent e)
        {
            GetLastSave().VideoAdCount++;
            Save();
        }

        /// <summary>
        /// Pays a gems bonus to Gems and a coins bonus to the current location's Capital; the tower
        /// and upgrade bonuses belong to parts not in this code.
        /// </summary>
        private void OnClickBonusUsed(ClickBonusUsedEvent e)
        {
            var save = GetLastSave();
            if (e.Bonus is ClickBonusGems gems)
            {
                save.Gems += gems.Gems;
            }
            else if (e.Bonus is ClickBonusCoins coins)
            {
                save.GetLocation(PersistentSingleton<DataShareSystem>.Instance.CurrentLocation.Name).Capital += coins.Value;
            }
            Save();
        }
    }
}
