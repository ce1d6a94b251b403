/*
 * Builds the Location scene in code. It loads the scene by name, creates the persistent singletons
 * one after another by touching their Instance, then builds the canvas, UI and click bonus
 * spawner. Components whose fields must be set from outside go on objects made through Inactive;
 * those objects are switched on only after the fields are filled. Create makes an object,
 * optionally under a parent. The order of the singleton lines matters because of who listens
 * first.
 */
using Achievements;
using Avatars;
using ClickBonuses;
using Cloud;
using Locations;
using Quests;
using Saves;
using Sound;
using UI;
using UI.LocationTabs;
using UI.SaveSettings;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Utils;

namespace Host
{
    /// <summary>
    /// Builds what the "Location" scene holds, as the engine would load it: each object is filled in
    /// while inactive, then switched on, so its Awake sees its fields set.
    /// </summary>
    public static class LocationScene
    {
        public static void Build()
        {
            SceneManager.LoadScene("Location");

            // The save listens first: the other systems read what it records for each event.
            _ = PersistentSingleton<SaveSystem>.Instance;
            // The rest are only touched so they are created in this order; the discard keeps no
            // reference.
            _ = PersistentSingleton<ScoreSystem>.Instance;
            _ = PersistentSingleton<DataShareSystem>.Instance;
            _ = PersistentSingleton<BuildingsPool>.Instance;
            _ = PersistentSingleton<MainUiSystem>.Instance;
            _ = PersistentSingleton<SoundSystem>.Instance;
            _ = PersistentSingleton<CountryDetector>.Instance;
            _ = PersistentSingleton<AnalyticsSystem>.Instance;
            _ = PersistentSingleton<SecretAvatarsObserver>.Instance;
            _ = PersistentSingleton<AchievementSystem>.Instance;
            _ = PersistentSingleton<QuestSystem>.Instance;
            _ = PersistentSingleton<CloudService>.Instance;

            // The root canvas has no parent. Its tag lets other code find it by "MainCanvas", and
            // its size is a 1080 by 1920 portrait.
            var canvas = Create("MainCanvas", null);
            canvas.tag = "MainCanvas";
            canvas.AddComponent<RectTransform>().sizeDelta = new Vector2(1080, 1920);

            // Components that need no fields set from outside go straight onto active objects.
            Create("LocationTabs", canvas).AddComponent<LocationUiSystem>();

            var nameLabel = Create("DisplayName", canvas);
            // Text is added first, so it is already on the object when DisplayNameText is added.
            nameLabel.AddComponent<Text>();
            nameLabel.AddComponent<DisplayNameText>();

            var popup = Create("SaveSyncPopup", canvas).AddComponent<SaveSyncPopup>();
            popup.Panel = Create("Panel", popup.gameObject);
            // The panel holding the popup's title, gems and prestige texts starts hidden.
            popup.Panel.SetActive(false);
            popup.Title = Create("Title", popup.Panel).AddComponent<Text>();
            popup.Gems = Create("Gems", popup.Panel).AddComponent<Text>();
            popup.Prestige = Create("Prestige", popup.Panel).AddComponent<Text>();

            // Created inactive, so this component does not wake until GemPrefab and Target are set
            // and it is switched on below.
            var gemsAnimation = Inactive("GemsPickAnimation", canvas).AddComponent<GemsPickAnimation>();
            gemsAnimation.GemPrefab = Engine.Prefab("Gem");
            gemsAnimation.GemPrefab.AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("UI/Gem");
            // The target is a separate counter object under the canvas, placed at (4, 8, 0).
            gemsAnimation.Target = Create("GemsCounter", canvas).transform;
            gemsAnimation.Target.position = new Vector3(4, 8, 0);
            gemsAnimation.gameObject.SetActive(true);

            // Same pattern: switched on only after CurrencyPanel, PlayTowerButton, ShowBounds and
            // UpgradePopupPrefab are set.
            var bonusesUi = Inactive("ClickBonusesUi", canvas).AddComponent<ClickBonusesUi>();
            bonusesUi.CurrencyPanel = Create("CurrencyPanel", canvas).AddComponent<CurrencyGroup>();
            bonusesUi.CurrencyPanel.gameObject.AddComponent<CanvasGroup>();
            bonusesUi.CurrencyPanel.Value = Create("Value", bonusesUi.CurrencyPanel.gameObject).AddComponent<Text>();
            bonusesUi.PlayTowerButton = Create("PlayTowerButton", canvas).AddComponent<RectTransform>();
            bonusesUi.PlayTowerButton.gameObject.AddComponent<Button>();
            bonusesUi.ShowBounds = Create("ShowBounds", canvas).AddComponent<RectTransform>();
            // The show bounds area is 10 by 18.
            bonusesUi.ShowBounds.sizeDelta = new Vector2(10, 18);
            bonusesUi.UpgradePopupPrefab = Engine.Prefab("UpgradeTip");
            bonusesUi.UpgradePopupPrefab.AddComponent<RectTransform>();
            bonusesUi.gameObject.SetActive(true);

            // The click bonus prefab has its own sprite plus a child Glow renderer, which
            // ClickBonusObject holds as GlowSprite.
            var bonusPrefab = Engine.Prefab("ClickBonus");
            bonusPrefab.AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("ClickBonuses/Bonus");
            var glow = Create("Glow", bonusPrefab).AddComponent<SpriteRenderer>();
            glow.sprite = Resources.Load<Sprite>("ClickBonuses/Glow");
            bonusPrefab.AddComponent<ClickBonusObject>().GlowSprite = glow;

            // The spawner sits at the scene root and stays inactive until its prefab list and
            // spawn points are filled.
            var spawnerObject = Inactive("ClickBonusSpawner", null);
            var isoSpawner = spawnerObject.AddComponent<IsoSpawner>();
            isoSpawner.ObjectsForSpawn = new[] {bonusPrefab};
            isoSpawner.SpawnPoints = new Transform[4];
            for (var i = 0; i < isoSpawner.SpawnPoints.Length; i++)
            {
                isoSpawner.SpawnPoints[i] = Create("SpawnPoint" + i, spawnerObject).transform;
                // x = 2i − 3 and y = ±1 alternating give (-3,-1), (-1,1), (1,-1) and (3,1): a
                // zigzag.
                isoSpawner.SpawnPoints[i].position = new Vector3(i * 2 - 3, i % 2 * 2 - 1, 0);
            }
            // Added after the IsoSpawner is filled in; both components wake when the object is
            // switched on on the next line.
            spawnerObject.AddComponent<ClickBonusSpawner>();
            spawnerObject.SetActive(true);
        }

        /// <summary>
        /// A null parent leaves the object at the scene root.
        /// </summary>
        private static GameObject Create(string name, GameObject parent)
        {
            var go = new GameObject(name);
            if (parent != null)
            {
                go.transform.SetParent(parent.transform);
            }
            return go;
        }

        /// <summary>
        /// The object is switched off before any component is added, so components added to it wait
        /// to wake until it is switched on.
        /// </summary>
        private static GameObject Inactive(string name, GameObject parent)
        {
            var go = Create(name, parent);
            go.SetActive(false);
            return go;
        }
    }
}
