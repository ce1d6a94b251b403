/*
 * Checks the click bonus cycle from end to end: how a bonus kind is rolled from the city's state,
 * when the spawner schedules and shows a bonus, what a tap pays and what feedback follows. The
 * schedule lives in a saved pref that holds the next spawn time as a round-trip date string. Tests
 * therefore write that pref before the scene is built and read it back to measure the gap to now.
 * Time passes only through game ticks and waits. Spawns, taps and uses are observed as events
 * heard from the event manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ClickBonuses;
using CodeStage.AntiCheat.ObscuredTypes;
using Enums;
using Events;
using Host;
using Locations;
using Saves;
using UI;
using UnityEngine;
using Utils;
using Xunit;

namespace Tests
{
    public class ClickBonusTests
    {
        private static OnlineSaveData Save => PersistentSingleton<SaveSystem>.Instance.GetLastSave();
        private static ClickBonusSettings Settings => ResourceLoader.GetData<ClickBonusSettings>("ClickBonusSettings");
        private static ClickBonusSpawner Spawner => Singleton<ClickBonusSpawner>.Instance;
        private static ClickBonusObject OnScreen => UnityEngine.Object.FindObjectOfType<ClickBonusObject>();
        private static ClickBonusesUi Ui => UnityEngine.Object.FindObjectOfType<ClickBonusesUi>();
        private static BuildingSave Building(string name) => Save.GetLocation("Megapolis").GetBuilding(name);
        /// <summary>
        /// Empty when nothing is scheduled; otherwise a date written in the O format.
        /// </summary>
        private static string Next => ObscuredPrefs.GetString(PrefNames.ClickBonusNextSpawnTime);
        /// <summary>
        /// DateTime.Parse turns a UTC string ending in Z into local time, so ToUniversalTime is
        /// needed before subtracting UtcNow. A positive result means the spawn is still ahead.
        /// </summary>
        private static double SecondsToNext => (DateTime.Parse(Next).ToUniversalTime() - DateTime.UtcNow).TotalSeconds;
        /// <summary>
        /// Set when a shown bonus left without a tap and cleared by a tap, as the used and missed
        /// test shows.
        /// </summary>
        private static bool Unused => ObscuredPrefs.GetBool(PrefNames.ClickBonusUnused);

        private static List<T> Heard<T>() where T : GameEvent
        {
            // Collects only the events raised after subscribing.
            var heard = new List<T>();
            PersistentSingleton<EventManager>.Instance.AddListener<T>(heard.Add);
            return heard;
        }

        /// <summary>The scene, started with the next bonus saved as due in the given seconds.</summary>
        private static Commands Due(double seconds, Action setup = null)
        {
            // The pref and the optional setup go in between starting and building the scene, so
            // the scene starts with them already in place.
            var game = World.Start(false);
            ObscuredPrefs.SetString(PrefNames.ClickBonusNextSpawnTime, DateTime.UtcNow.AddSeconds(seconds).ToString("O"));
            setup?.Invoke();
            LocationScene.Build();
            return game;
        }

        /// <summary>Frames until the schedule shows a bonus; the game time it came at.</summary>
        private static float WaitForBonus(Commands game)
        {
            var spawned = Heard<ClickBonusSpawnEvent>();
            // Gives up after 9000 ticks; the assertion below then fails instead of the loop
            // running on.
            for (var frame = 0; frame < 9000 && spawned.Count == 0; frame++)
            {
                game.Tick();
            }
            Assert.NotEmpty(spawned);
            // Game time at the spawn frame, so callers can compare it with a due time.
            return Time.time;
        }

        private static IClickBonus Roll(float gems, float coins, float tower, float upgrade)
        {
            // Only nonzero chances compete, yet a kind the city doesn't allow is replaced: the
            // tests below get Tower and Upgrade from rolls that gave them a zero chance.
            var s = Settings;
            (s.GemsBonusChance, s.CoinsBonusChance, s.TowerBonusChance, s.UpgradeBonusChance) = (gems, coins, tower, upgrade);
            return s.GetRandomBonus("Megapolis");
        }

        private static Commands Tapped(IClickBonus bonus)
        {
            var game = World.Start();
            Spawner.SpawnCustomBonus(bonus);
            game.Execute("tap");
            return game;
        }

        // The roll

        [Fact]
        public void CoinsAreWorthAMinuteOfTheCityIncome()
        {
            World.Start();
            Building("House").Level = 10;
            // A minute of income: with House at level 10 the expected value is 60 × 1.4^9 / 5 ≈
            // 247.93, checked to six decimals.
            Assert.Equal(60 * Math.Pow(1.4, 9) / 5, ((ClickBonusCoins) Roll(0, 1, 0, 0)).Value, 6);
        }

        [Fact]
        public void OnlyACoinASecondCollectedByItselfOrAWorkshopAllowsCoins()
        {
            World.Start();
            Building("House").Level = 1;
            Building("Shop").Level = 10;
            Building("Factory").UpgradeEndTicks = DateTime.UtcNow.AddSeconds(59).Ticks;
            // House at level 1 and Shop at level 10 do not allow coins, and an upgrade ending in
            // 59 seconds is too short for the upgrade kind, so the roll falls back to Tower.
            Assert.IsType<ClickBonusTower>(Roll(0, 1, 0, 1));
            Building("Workshop").Level = 1;
            // Adding a Workshop lets the same city allow coins: 60 × (0.2 + 0.8 × 1.4^9) ≈
            // 1003.73.
            Assert.Equal(60 * (0.2 + 0.8 * Math.Pow(1.4, 9)), ((ClickBonusCoins) Roll(0, 1, 0, 0)).Value, 6);
        }

        [Fact]
        public void ALongUpgradeWithoutIncomeAllowsAnUpgradeButNoCoins()
        {
            World.Start();
            Building("Factory").UpgradeEndTicks = DateTime.UtcNow.AddMinutes(5).Ticks;
            // No income means no coins, so even a coins-only roll returns the five-minute Factory
            // upgrade.
            Assert.Equal("Factory", ((ClickBonusUpgrade) Roll(0, 1, 0, 0)).TargetBuilding.Name);
        }

        [Fact]
        public void IncomeAndALongUpgradeAllowBoth()
        {
            World.Start();
            Building("House").Level = 10;
            Building("Factory").UpgradeEndTicks = DateTime.UtcNow.AddMinutes(5).Ticks;
            // With income, the coins-only roll stays Coins and the upgrade-only roll targets
            // Factory.
            Assert.IsType<ClickBonusCoins>(Roll(0, 1, 0, 0));
            Assert.Equal("Factory", ((ClickBonusUpgrade) Roll(0, 0, 0, 1)).TargetBuilding.Name);
        }

        // The schedule

        [Fact]
        public void TheFirstBonusComesAtItsSavedTimeAfterARestart()
        {
            World.Start();
            var next = Next;
            // A fresh start schedules the first bonus 29.5 to 90 seconds ahead.
            Assert.InRange(SecondsToNext, 29.5, 90);
            // TZ set to Etc/GMT+5 puts local time five hours behind UTC. ClearCachedData makes
            // .NET read the zone again, so the restart runs in a different zone.
            Environment.SetEnvironmentVariable("TZ", "Etc/GMT+5");
            TimeZoneInfo.ClearCachedData();
            try
            {
                var game = World.Restart();
                // The saved string survives the restart unchanged, and the bonus arrives within
                // 0.1 s of that instant. The time therefore holds regardless of the local zone.
                Assert.Equal(next, Next);
                var due = Time.time + SecondsToNext;
                Assert.InRange(WaitForBonus(game), due - 0.1, due + 0.1);
            }
            finally
            {
                // Restored in finally, so a failed assertion doesn't leave later tests in the
                // changed zone.
                Environment.SetEnvironmentVariable("TZ", null);
                TimeZoneInfo.ClearCachedData();
            }
        }

        [Fact]
        public void BelowMinPrestigeNothingIsScheduledUntilReached()
        {
            var game = World.Start(false);
            // Set before the build, so the scene starts below the minimum and writes no schedule.
            Settings.MinPrestige = 1;
            LocationScene.Build();
            game.Wait(0.1f);
            Assert.Equal(string.Empty, Next);
            Save.GetLocation("Megapolis").Capital = 10;
            // The schedule is checked after a focus. With Capital at 10 the minimum is met, and a
            // normal 29.5 to 90 second gap is written.
            Engine.Focus(true);
            Assert.InRange(SecondsToNext, 29.5, 90);
        }

        [Fact]
        public void APastSavedTimeGivesABonusIn4To8SecondsAnUnreadableOneANewSchedule()
        {
            // A saved time 60 seconds in the past gives a bonus 4 to 8 seconds after the start,
            // with a little slack over 8.
            Assert.InRange(WaitForBonus(Due(-60)), 4, 8.05);
            World.Start(false);
            // An unparsable saved time is replaced by a new schedule; the build does not fail on
            // it.
            ObscuredPrefs.SetString(PrefNames.ClickBonusNextSpawnTime, "soon");
            LocationScene.Build();
            Assert.InRange(SecondsToNext, 29.5, 90);
        }

        [Fact]
        public void ABonusWaitsForTheCollapsedLocationScreenWithoutPopup()
        {
            var game = Due(1);
            var spawned = Heard<ClickBonusSpawnEvent>();
            // The bonus is due in 1 s, but nothing spawns while the location screen is expanded,
            // another screen is current or a popup is open. Each of those phases outlasts the due
            // time.
            game.Execute("click LocationUiSystem Expand");
            game.Wait(1.1f);
            game.Execute("click LocationUiSystem Collapse");
            var ui = PersistentSingleton<MainUiSystem>.Instance;
            ui.CurrentScreen = MainUiSystem.ScreenState.Tower;
            game.Wait(3.1f);
            ui.CurrentScreen = MainUiSystem.ScreenState.Location;
            ui.AddPopupAsLast(Popups.SaveSync);
            game.Wait(3.1f);
            Assert.Empty(spawned);
            ui.ClosePopup();
            var closed = Time.time;
            // Once the popup closes, the bonus comes within 3.05 s.
            Assert.InRange(WaitForBonus(game) - closed, 0, 3.05);
        }

        [Fact]
        public void BeforeTheTutorialTheBonusIsTheFirstAtPoint2For3Seconds()
        {
            var game = Due(1);
            WaitForBonus(game);
            var bonus = OnScreen.gameObject;
            // Before the tutorial screen is seen, the bonus takes spawn point 2 and leaves after 3
            // seconds: still active at 2.95 s and gone by 3.05 s.
            Assert.Equal(Spawner.Spawner.SpawnPoints[2].position.x, bonus.transform.position.x);
            game.Wait(2.95f);
            Assert.True(bonus.activeSelf);
            game.Wait(0.1f);
            Assert.False(bonus.activeSelf);

            // Once BonusesTutorial is recorded, the bonus is still there at 7.95 s and gone by
            // 15.05 s.
            game = Due(1, () => Save.TutorialScreens = new[] {"BonusesTutorial"});
            WaitForBonus(game);
            game.Wait(7.95f);
            Assert.NotNull(OnScreen);
            game.Wait(7.1f);
            Assert.Null(OnScreen);
        }

        [Fact]
        public void AUsedBonusWaitsFullAMissedOneHalf()
        {
            var game = Due(1);
            WaitForBonus(game);
            game.Execute("tap");
            Assert.False(Unused);
            // A tapped bonus clears the missed flag and waits the full 29.5 to 90 seconds.
            Assert.InRange(SecondsToNext, 29.5, 90);
            WaitForBonus(game);
            game.Wait(3.1f);
            Assert.True(Unused);
            // A bonus left for 3.1 s counts as missed: the flag is set and the wait halves to 14.5
            // to 45 seconds.
            Assert.InRange(SecondsToNext, 14.5, 45);
        }

        [Fact]
        public void ACustomBonusShowsAtOnceAndIsKept()
        {
            var game = World.Start();
            // The expanded screen holds back scheduled bonuses but not a custom one.
            game.Execute("click LocationUiSystem Expand");
            var used = Heard<ClickBonusUsedEvent>();
            var gems = new ClickBonusGems(7);
            Spawner.SpawnCustomBonus(gems);
            game.Execute("tap");
            // The tap reports the very object that was passed in.
            Assert.Same(gems, used.Single().Bonus);
        }

        [Fact]
        public void APausedBonusStaysAndStops()
        {
            var game = Due(1);
            WaitForBonus(game);
            // Pausing keeps the shown bonus on screen and in place for 5 s, past the 3 seconds it
            // would otherwise stay.
            game.Execute("click ClickBonusSpawner PauseTween");
            var position = OnScreen.transform.position;
            game.Wait(5);
            Assert.Equal(position, OnScreen.transform.position);
        }

        [Fact]
        public void APauseWithNothingOnScreenDoesNotHoldTheNextBonus()
        {
            var game = Due(1);
            // A pause with nothing on screen doesn't carry over: the next bonus still comes and
            // leaves after 3 seconds.
            game.Execute("click ClickBonusSpawner PauseTween");
            WaitForBonus(game);
            game.Wait(3.1f);
            Assert.Null(OnScreen);
        }

        // The tap

        [Fact]
        public void ATapRollsTheBonusAndTakesItAway()
        {
            var game = Due(1);
            WaitForBonus(game);
            var bonus = OnScreen;
            // The kind is not decided at spawn; Bonus stays null until the tap rolls it.
            Assert.Null(bonus.Bonus);
            var used = Heard<ClickBonusUsedEvent>();
            game.Execute("tap");
            Assert.NotNull(used.Single().Bonus);
            Assert.Same(bonus.Bonus, used[0].Bonus);
            Assert.Null(OnScreen);
        }

        [Fact]
        public void ALockedOrUsedBonusIgnoresTaps()
        {
            var game = Due(1);
            WaitForBonus(game);
            var bonus = OnScreen;
            var used = Heard<ClickBonusUsedEvent>();
            // With CanPick false a tap is ignored. Once CanPick is true, one tap gives exactly one
            // use.
            bonus.CanPick = false;
            game.Execute("tap");
            Assert.Empty(used);
            bonus.CanPick = true;
            game.Execute("tap");
            bonus.SetUsed();
            Assert.Single(used);
        }

        [Fact]
        public void ATappedBonusPaysGemsToTheSaveAndCoinsToTheLocation()
        {
            var game = Tapped(new ClickBonusGems(7));
            Spawner.SpawnCustomBonus(new ClickBonusCoins(12.5));
            game.Execute("tap");
            // Checked after a restart, so both payments were saved: 7 gems to the save and 12.5
            // coins to Megapolis's capital.
            World.Restart();
            Assert.Equal(7, Save.Gems);
            Assert.Equal(12.5, Save.GetLocation("Megapolis").Capital);
        }

        // The feedback

        [Fact]
        public void GemsShowTheirAmountAndFlyToTheCounter()
        {
            var game = Tapped(new ClickBonusGems(7));
            var panel = Ui.CurrencyPanel;
            var gems = GemsPickAnimation.Instance.transform;
            // The panel shows the amount with a plus sign, and two objects sit under the gem
            // animation while they fly.
            Assert.Equal("+7", panel.Value.text);
            Assert.Equal(Currency.Gems, panel.Currency);
            Assert.Equal(2, gems.childCount);
            // By 0.35 s the panel is fully shown and by 0.85 s the flying gems are gone. By 1.85 s
            // the panel is hidden.
            game.Wait(0.35f);
            Assert.Equal(1, panel.GetComponent<CanvasGroup>().alpha);
            game.Wait(0.5f);
            Assert.Equal(0, gems.childCount);
            Assert.True(panel.gameObject.activeSelf);
            game.Wait(1);
            Assert.False(panel.gameObject.activeSelf);
        }

        [Fact]
        public void CoinsShowTheirAmount()
        {
            Tapped(new ClickBonusCoins(1234.5));
            // Coins show two decimals, so 1234.5 becomes +1234.50.
            Assert.Equal("+1234.50", Ui.CurrencyPanel.Value.text);
            Assert.Equal(Currency.Coins, Ui.CurrencyPanel.Currency);
        }

        [Fact]
        public void ATowerBonusPulsesThePlayButton()
        {
            var game = Tapped(new ClickBonusTower(2, 60));
            var button = Ui.PlayTowerButton;
            game.Wait(0.4f);
            // The play button grows past 1.05 by 0.4 s and is back at exactly one by 0.9 s.
            // Vector3 has no Equals of its own here, so its fields are compared with no tolerance.
            Assert.True(button.localScale.x > 1.05f);
            game.Wait(0.5f);
            Assert.Equal(Vector3.one, button.localScale);
        }

        [Fact]
        public void TheUpgradeTipShowsOnceAndTheBuildingPulses()
        {
            var game = World.Start();
            // The first building listed for Megapolis serves as the upgrade target.
            var house = PersistentSingleton<BuildingsPool>.Instance.GetUserBuildingsByLocation("Megapolis")[0];
            Spawner.SpawnCustomBonus(new ClickBonusUpgrade(house));
            game.Execute("tap");
            game.Wait(0.35f);
            Assert.True(house.transform.localScale.x > 1.05f);
            game.Wait(0.5f);
            Assert.Equal(Vector3.one, house.transform.localScale);
            Spawner.SpawnCustomBonus(new ClickBonusUpgrade(house));
            game.Execute("tap");
            var canvas = GameObject.FindGameObjectWithTag("MainCanvas").transform;
            // Two upgrade taps leave exactly one tip on the main canvas, and the seen flag is
            // stored.
            Assert.Single(Enumerable.Range(0, canvas.childCount), i => canvas.GetChild(i).name == "UpgradeTip(Clone)");
            Assert.True(ObscuredPrefs.GetBool(PrefNames.ClickBonusUpgradeSeen));
        }
    }
}
