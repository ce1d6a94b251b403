/*
 * Schedules and places click bonuses one at a time. The spawn time is stored as a UTC round-trip
 * string in ObscuredPrefs, so the schedule survives restarts. CheckSpawnTime runs on enable, on
 * focus and on resume, and turns the stored time into a countdown on a Clock driven from Update.
 * When the clock expires, SpawnRandomBonus waits for the collapsed location screen with no popup,
 * then places an object through IsoSpawner. A used bonus schedules the next one from the full
 * minute range; one that disappears unused sets a flag that halves that range next time.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using Events;
using Gamelogic.Extensions;
using Locations;
using Saves;
using UI;
using UI.LocationTabs;
using UnityEngine;
using Utils;

namespace ClickBonuses
{
    public class ClickBonusSpawner : Singleton<ClickBonusSpawner>
    {
        public ClickBonusSettings Settings;
        public IsoSpawner Spawner;
        
        /// <summary>
        /// True while a bonus is on screen; it blocks scheduling and further spawns until the bonus
        /// is used or lost.
        /// </summary>
        private bool _spawned;
        
        /// <summary>
        /// Range in seconds for the short delay used when a stored spawn time has already passed.
        /// </summary>
        private readonly Vector2 _waitTime = new Vector2(4f, 8f);

        private Clock _timer;
        private EventManager _eventManager;

        private void Awake()
        {
            if (Settings == null)
            {
                Settings = ResourceLoader.GetData<ClickBonusSettings>("ClickBonusSettings");
            }

            if (Spawner == null)
            {
                Spawner = GetComponent<IsoSpawner>();
            }
        }

        private void OnApplicationFocus(bool hasFocus)
        {
            if (hasFocus)
            {
                CheckSpawnTime();
            }
        }

        private void OnApplicationPause(bool pauseStatus)
        {
            if (!pauseStatus)
            {
                CheckSpawnTime();
            }
        }

        private void OnEnable()
        {
            instance = this;
            
            CheckSpawnTime();
            
            _eventManager = PersistentSingleton<EventManager>.Instance;
            _eventManager.AddListener<ClickBonusUsedEvent>(OnBonusUsed);
        }

        private void OnDisable()
        {
            _eventManager.RemoveListener<ClickBonusUsedEvent>(OnBonusUsed);
            
            StopAllCoroutines();

            // A bonus still showing at disable counts as unused, so the next scheduled wait is
            // halved.
            if (_spawned)
            {
                ObscuredPrefs.SetBool(PrefNames.ClickBonusUnused, true);
                _spawned = false;
            }

            instance = null;
        }

        private void Update()
        {
            if (_timer != null)
            {
                _timer.Update(Time.deltaTime);
            }
        }

        private void CheckSpawnTime()
        {
            // Nothing is scheduled while a bonus is showing, or before the player has MinPrestige
            // crowns in total.
            if (_spawned || PersistentSingleton<ScoreSystem>.Instance.AllCrowns < Settings.MinPrestige)
            {
                return;
            }

            DateTime timeToSpawn;
            var nextString = ObscuredPrefs.GetString(PrefNames.ClickBonusNextSpawnTime, string.Empty);
            // A missing or unparsable value, as on the first run, creates and stores a fresh
            // random time.
            if (!DateTime.TryParse(nextString, out timeToSpawn))
            {
                timeToSpawn = NextRandomSpawnTime();
                StartTimerToNextSpawn(timeToSpawn);
            }
            else
            {
                // Converts the parsed value back to UTC so it compares correctly with
                // DateTime.UtcNow.
                timeToSpawn = timeToSpawn.ToUniversalTime();
                // An overdue time, such as after the app stayed closed past it, spawns after 4 to
                // 8 seconds instead; this short delay is not written to prefs.
                if (DateTime.UtcNow > timeToSpawn)
                {
                    var seconds = UnityEngine.Random.Range(_waitTime.x, _waitTime.y);
                    timeToSpawn = DateTime.UtcNow.AddSeconds(seconds);
                    StartTimerToNextSpawn(timeToSpawn);
                }
                else
                {
                    StartTimerToNextSpawn(timeToSpawn);
                }
            }
        }

        private void SpawnRandomBonus()
        {
            if (_spawned) return;
            
            var currentScreen = PersistentSingleton<MainUiSystem>.Instance.CurrentScreen;
            var currentPopup = PersistentSingleton<MainUiSystem>.Instance.CurrentPopup;
            var currentState = Singleton<LocationUiSystem>.Instance.State.CurrentState;
            // Outside the collapsed location view, or with a popup open, the spawn is retried
            // after 1 to 3 seconds. _spawned stays false so the retry can run.
            if (currentState != LocationUiSystem.Collapsed || currentScreen != MainUiSystem.ScreenState.Location || 
                currentPopup != MainUiSystem.PopupState.None)
            {
                float seconds = UnityEngine.Random.Range(1f, 3f);
                var timeToSpawn = DateTime.UtcNow.AddSeconds(seconds);
                StartTimerToNextSpawn(timeToSpawn);
            }
            else
            {
                var save = PersistentSingleton<SaveSystem>.Instance.GetLastSave();
                var index = Array.FindIndex(save.TutorialScreens, s => string.Equals(s, "BonusesTutorial"));
                // While BonusesTutorial is not yet recorded in the save, the first spawnable
                // object is passed with extra arguments; otherwise null and -1 defaults are used.
                if (index == -1)
                {
                    _spawned = true;
                    var spawned = Spawner.SpawnRandom(Spawner.ObjectsForSpawn[0], 3f, 2);
                    PersistentSingleton<EventManager>.Instance.TriggerEvent(new ClickBonusSpawnEvent(spawned));
                }
                else
                {
                    _spawned = true;
                    var spawned = Spawner.SpawnRandom(null, -1f, -1);
                    PersistentSingleton<EventManager>.Instance.TriggerEvent(new ClickBonusSpawnEvent(spawned));
                }
            }
        }
        
        public void PauseTween()
        {
            Spawner.PauseAll();
        }

        public void KillObject()
        {
            Spawner.KillAll();
        }

        /// <summary>
        /// Places a bonus chosen by the caller instead of rolling one. It skips the timer and
        /// screen checks and only logs the bonus details.
        /// </summary>
        public void SpawnCustomBonus(IClickBonus bonus)
        {
            switch (bonus.BonusType)
            {
                case Enums.ClickBonuses.Coins:
                    var coinsBonus = (ClickBonusCoins) bonus;
                    Debug.LogFormat("Coins bonus spawned: {0} coins", coinsBonus.Value.ToFormattedString('.', 2));
                    break;
                case Enums.ClickBonuses.Gems:
                    var gemsBonus = (ClickBonusGems) bonus;
                    Debug.LogFormat("Gems bonus spawned: {0} gems", gemsBonus.Gems);
                    break;
                case Enums.ClickBonuses.TowerX2:
                    var towerBonus = (ClickBonusTower) bonus;
                    Debug.LogFormat("Tower bonus spawned: {0:F2}x {1}sec", towerBonus.Multiplier,
                        towerBonus.DurationSeconds);
                    break;
                case Enums.ClickBonuses.FastUpgrade:
                    var upgradeBonus = (ClickBonusUpgrade) bonus;
                    Debug.LogFormat("Upgrade bonus spawned: {0}", upgradeBonus.TargetBuilding.Name);
                    break;
            }
            
            var spawnedObject = Spawner.SpawnRandom(null, -1f, -1);
            var bonusObject = spawnedObject.GetComponent<ClickBonusObject>();
            bonusObject.SetBonus(bonus);
            // _spawned is set after placing, so the later used or not-used callback reschedules
            // the timer.
            _spawned = true;
        }

        private DateTime NextRandomSpawnTime()
        {
            var bonusUnused = ObscuredPrefs.GetBool(PrefNames.ClickBonusUnused, false);
            // After an unused bonus both bounds are halved, so a 10 to 20 minute setting becomes 5
            // to 10 minutes.
            var randomMinutes = bonusUnused ? 
                UnityEngine.Random.Range(Settings.RandomMinutesFrom / 2, Settings.RandomMinutesTo / 2) : 
                UnityEngine.Random.Range(Settings.RandomMinutesFrom, Settings.RandomMinutesTo);
            
            var nextTime = DateTime.UtcNow.AddMinutes(randomMinutes);
            // Saved in round-trip format so CheckSpawnTime can restore it after a restart.
            ObscuredPrefs.SetString(PrefNames.ClickBonusNextSpawnTime, nextTime.ToString("O"));
            return nextTime;
        }

        private void StartTimerToNextSpawn(DateTime spawnTime)
        {
            // The Clock and its expiry handler are created once, so SpawnRandomBonus is subscribed
            // a single time.
            if (_timer == null)
            {
                _timer = new Clock();
                _timer.OnClockExpired += SpawnRandomBonus;
            }
            
            var timeToSpawn = spawnTime - DateTime.UtcNow;
            
            // A time already in the past only logs an error and leaves the timer as it was.
            if (timeToSpawn.TotalSeconds < 0)
            {
                Debug.LogErrorFormat("timeToSpawn < 0 ({0:F0})", timeToSpawn.TotalSeconds);
                return;
            }
            
            _timer.Reset((float) timeToSpawn.TotalSeconds);
            _timer.Unpause();
        }

        private void OnBonusUsed(ClickBonusUsedEvent e)
        {
            // Ignored unless this spawner has a bonus out. Clearing the unused flag lets the next
            // wait use the full range.
            if (!_spawned) return;

            _spawned = false;
            ObscuredPrefs.SetBool(PrefNames.ClickBonusUnused, false);
            
            var nextTime = NextRandomSpawnTime();
            StartTimerToNextSpawn(nextTime);
        }

        /// <summary>
        /// Called by a ClickBonusObject that is disabled without being used; it sets the flag so
        /// the next wait is halved.
        /// </summary>
        public void ClickBonusNotUsed()
        {
            if (!_spawned) return;

            _spawned = false;
            ObscuredPrefs.SetBool(PrefNames.ClickBonusUnused, true);
            
            var nextTime = NextRandomSpawnTime();
            StartTimerToNextSpawn(nextTime);
        }
    }
}
