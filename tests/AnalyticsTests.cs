/*
 * Drives the game through text commands and checks the design events the analytics layer passes to
 * GameAnalytics, read back as key and optional value pairs. Each test starts a fresh world and
 * feeds it game events, a button call or a tap on a bonus. It then looks for exact pairs in the
 * recorded list, so both the key format and the value must match.
 */
using System.Collections.Generic;
using System.Linq;
using GameAnalyticsSDK;
using Xunit;

namespace Tests
{
    public class AnalyticsTests
    {
        private static List<KeyValuePair<string, float?>> Events => GameAnalytics.DesignEvents;

        [Fact]
        public void GameEventsBecomeDesignEvents()
        {
            var game = World.Start();
            game.Execute("event GameStart");
            game.Execute("event BlockHit Normal");
            game.Execute("event BlockHit Normal");
            game.Execute("event BlockHit Perfect");
            game.Execute("event BlockHit Miss");
            game.Execute("event GameOver 12");
            game.Execute("event BuildingUpgradeComplete House 3 5");
            game.Execute("event BuildingUpgradeComplete Wonder 0 1");
            game.Execute("click AnalyticsSystem OnTimeCheatingDetected");

            // Hit counts are sent per kind for Megapolis: two Normal and one Perfect. Good is
            // still sent with 0 though no Good hit happened.
            Assert.Contains(new KeyValuePair<string, float?>("hits:Megapolis:Normal", 2), Events);
            Assert.Contains(new KeyValuePair<string, float?>("hits:Megapolis:Good", 0), Events);
            Assert.Contains(new KeyValuePair<string, float?>("hits:Megapolis:Perfect", 1), Events);
            Assert.Contains(new KeyValuePair<string, float?>("achievements:received:tower_games:1", 1), Events);
            Assert.Contains(new KeyValuePair<string, float?>("achievements:allCount", 1), Events);
            Assert.Contains(new KeyValuePair<string, float?>("quest_complete:tower_10", null), Events);
            // Each expected value equals the gap between the event's two numbers: 5 − 3 = 2 for
            // House and 1 − 0 = 1 for Wonder. The middle part of the key is Megapolis for the
            // House and Wonder for the Wonder.
            Assert.Contains(new KeyValuePair<string, float?>("building_upgrade:Megapolis:House", 2), Events);
            Assert.Contains(new KeyValuePair<string, float?>("building_upgrade:Wonder:Wonder", 1), Events);
            Assert.Contains(new KeyValuePair<string, float?>("cheat:time", 1), Events);
        }

        [Fact]
        public void NoHitsAfterAContinue()
        {
            var game = World.Start();
            game.Execute("event GameStart");
            game.Execute("event BlockHit Good");
            // A game ended with a continue sends no hit counts at all, not even for the Good hit
            // before it.
            game.Execute("event GameOver 3 continue");
            Assert.DoesNotContain(Events, e => e.Key.StartsWith("hits:"));
        }

        [Fact]
        public void ATappedClickBonusIsReported()
        {
            var game = World.Start();
            // A custom bonus is on screen without waiting for the schedule, so a single tap picks
            // it.
            Utils.Singleton<ClickBonuses.ClickBonusSpawner>.Instance.SpawnCustomBonus(new ClickBonuses.ClickBonusGems(3));
            game.Execute("tap");
            Assert.Contains(new KeyValuePair<string, float?>("clickBonus:Gems", null), Events);
        }
    }
}
