using System;
using System.Linq;
using Cloud;
using CodeStage.AntiCheat.ObscuredTypes;
using Facebook.Unity;
using Host;
using Nakama;
using UnityEngine;
using Utils;
using Xunit;

namespace Tests
{
    public class LeaderboardTests
    {
        private const string Island = "3866aaee-d8bc-4fa5-a601-585bfe947e5d";
        /// <summary>
        /// Month, then year, with no padding; the same shape as the stale value written in the
        /// monthly test below.
        /// </summary>
        private static readonly string ThisMonth = $"{DateTime.UtcNow.Month}_{DateTime.UtcNow.Year}";

        private static CloudLeaderboardMetadata Meta(INLeaderboardRecord record) => CloudLeaderboardMetadata.FromJson(record.Metadata);

        /// <summary>
        /// The trailing space stops a score matching a longer one with the same leading digits,
        /// e.g. 1 against 11.
        /// </summary>
        private static int Sent(int score) => Net.Logged($"Senging prestige: {score} ");

        /// <summary>A Facebook user registered straight on the server, with a prestige record when crowns are given.</summary>
        private static void FacebookUser(Commands game, string id, long? crowns)
        {
            // Disconnecting first makes the login below run as this Facebook user, not as the
            // current session.
            NakamaClient.Disconnect();
            Environment.SetEnvironmentVariable("FB_TEST_USER", id);
            FB.LogInWithReadPermissions(null, result => { });
            var login = NakamaClient.FacebookLogin().Then(() => NakamaClient.UpdateFacebookMetadata(id));
            Net.Get(game, crowns == null ? login : login.Then(() => NakamaClient.SetLeaderboardValue(Net.Prestige, crowns.Value * 100, id, "")));
        }

        private static void GenerateBots(Commands game)
        {
            game.Execute("click CloudService GenerateBots");
            // Waits up to 30 s, stopping as soon as "Complete" is logged.
            for (var i = 0; i < 30 && !Debug.Lines.Contains("Complete"); i++)
            {
                game.Wait(1);
            }
        }

        [Fact]
        public void TheTowerBestIsPostedOnGameOver()
        {
            var game = World.Start();
            // The posted tower score is one less than the event's value: 12 gives 11 and 20 gives
            // 19.
            game.Execute("event GameOver 12");
            game.Wait(0.2f);
            var record = Assert.Single(NakamaServer.Records(Net.Megapolis));
            Assert.Equal((Net.Me.Id, 11L, "Player"), (record.OwnerId, record.Score, Meta(record).DisplayName));
            Assert.Equal(11, PlayerPrefs.GetInt(PrefNames.LastSendedTowerTop("Megapolis")));
            Assert.Equal(ThisMonth, PlayerPrefs.GetString(PrefNames.LastSendedTowerTopDate("Megapolis")));

            // A better score still reaches the server after a disconnect.
            NakamaClient.Disconnect();
            game.Execute("event GameOver 20");
            game.Wait(0.2f);
            Assert.Equal(19L, Assert.Single(NakamaServer.Records(Net.Megapolis)).Score);
        }

        [Fact]
        public void OnlyABetterTowerOfTheMonthIsPosted()
        {
            var game = World.Start();
            // Only the first 12 is posted; the repeat and the worse 5 are not.
            foreach (var blocks in new[] {12, 12, 5})
            {
                game.Execute("event GameOver " + blocks);
                game.Wait(0.2f);
            }
            Assert.Equal(1, Sent(11));
            Assert.Equal(0, Sent(4));

            // A stale month lets even the worse 4 post, and it becomes the stored best for this
            // month.
            ObscuredPrefs.SetString(PrefNames.LastSendedTowerTopDate("Megapolis"), "1_2000");
            game.Execute("event GameOver 5");
            game.Wait(0.2f);
            Assert.Equal(1, Sent(4));
            Assert.Equal(4, PlayerPrefs.GetInt(PrefNames.LastSendedTowerTop("Megapolis")));
            Assert.Equal(ThisMonth, PlayerPrefs.GetString(PrefNames.LastSendedTowerTopDate("Megapolis")));

            // A stored best with no month does not block the post: 11 is sent despite 50.
            ObscuredPrefs.SetInt(PrefNames.LastSendedTowerTop("Megapolis"), 50);
            ObscuredPrefs.DeleteKey(PrefNames.LastSendedTowerTopDate("Megapolis"));
            game.Execute("event GameOver 12");
            game.Wait(0.2f);
            Assert.Equal(1, Sent(11));
        }

        [Fact]
        public void UnknownLocationsHaveNoTowerBoard()
        {
            var game = World.Start();
            // An unknown location rejects with a message naming it, and nothing is sent.
            Assert.Contains("Nowhere", Net.Error(game, CloudService.SendTowerBestResult(5, "Nowhere", "Player", "")));
            Assert.Contains("Nowhere", Net.Error(game, CloudService.LoadTowerLeaderboard("Nowhere")));
            Assert.Contains("Nowhere", Net.Error(game, CloudService.LoadMeInTowerLeaderboard("Nowhere")));
            Assert.Equal(0, Net.Logged("Senging prestige"));
        }

        [Fact]
        public void PrestigeIsPostedEveryMinute()
        {
            var game = World.Start();
            Net.Save.GetLocation("Megapolis").Capital = 1000;
            // Nothing is posted at 59 s; one record exists by 61 s.
            game.Wait(59);
            Assert.Empty(NakamaServer.Records(Net.Prestige));
            game.Wait(2);
            var record = Assert.Single(NakamaServer.Records(Net.Prestige));
            // Capital 1000 gives prestige 3, posted as 300.
            Assert.Equal((300L, "Player"), (record.Score, Meta(record).DisplayName));
            Assert.Equal(3, ObscuredPrefs.GetDouble(PrefNames.LastPrestigeSended), 6);
        }

        [Fact]
        public void PrestigeIsPostedOnFocusLossAndPauseOnceItMoved()
        {
            var game = World.Start();
            Net.Save.GetLocation("Megapolis").Capital = 1000;
            // Losing focus posts the prestige at once.
            game.Execute("focus off");
            game.Wait(0.2f);
            Assert.Equal(300, Assert.Single(NakamaServer.Records(Net.Prestige)).Score);

            // Capital 10^3.009 still gives 300, so neither event posts again.
            Net.Save.GetLocation("Megapolis").Capital = Math.Pow(10, 3.009);
            game.Execute("focus off");
            game.Execute("pause on");
            game.Wait(0.2f);
            Assert.Equal(1, Sent(300));

            // Capital 10^3.02 gives 302, which has moved, so the pause posts it.
            Net.Save.GetLocation("Megapolis").Capital = Math.Pow(10, 3.02);
            game.Execute("pause on");
            game.Wait(0.2f);
            Assert.Equal(302, Assert.Single(NakamaServer.Records(Net.Prestige)).Score);
        }

        [Fact]
        public void ANewAvatarOrNameIsRepostedOnEveryOpenBoard()
        {
            var game = World.Start();
            game.Execute("event GameOver 12");
            // The avatar is reposted on every board that already holds a record. The Island board
            // has none and stays empty.
            game.Execute("event AvatarSelect FireMan");
            game.Wait(0.2f);
            Assert.Equal("FireMan", Net.Me.AvatarUrl);
            Assert.Equal("FireMan", Meta(Assert.Single(NakamaServer.Records(Net.Prestige))).Avatar);
            var tower = Assert.Single(NakamaServer.Records(Net.Megapolis));
            Assert.Equal((11L, "FireMan"), (tower.Score, Meta(tower).Avatar));
            Assert.Empty(NakamaServer.Records(Island));

            game.Execute("click DisplayNameText ChangeName");
            game.Execute("type My City");
            game.Wait(0.2f);
            Assert.Equal("My City", Net.Me.Fullname);
            Assert.Equal("My City", Meta(Assert.Single(NakamaServer.Records(Net.Prestige))).DisplayName);
            Assert.Equal("My City", Meta(Assert.Single(NakamaServer.Records(Net.Megapolis))).DisplayName);
        }

        [Fact]
        public void BoardsLoadWithNamesAvatarsAndScores()
        {
            var game = World.Start();
            game.Execute("event AvatarSelect FireMan");
            Net.Save.GetLocation("Megapolis").Capital = 1000;
            game.Execute("event GameOver 12");
            game.Execute("focus off");
            game.Wait(0.2f);

            var top = Assert.Single(Net.Get(game, CloudService.LoadPrestigeLeaderboard()));
            // Board rows carry their place, while the "me" loads return place -1.
            Assert.Equal((Net.Me.Id, "Player", "FireMan", 3.0, 1), (top.UserId, top.DisplayName, top.Avatar, top.Score, top.Place));
            var tower = Assert.Single(Net.Get(game, CloudService.LoadTowerLeaderboard("Megapolis")));
            Assert.Equal((11.0, 1), (tower.Score, tower.Place));
            var me = Net.Get(game, CloudService.LoadMeInPrestigeLeaderboard());
            Assert.Equal((Net.Me.Id, 3.0, -1), (me.UserId, me.Score, me.Place));
            game.Execute("focus on");
            me = Net.Get(game, CloudService.LoadMeInTowerLeaderboard("Megapolis"));
            Assert.Equal(("FireMan", 11.0, -1), (me.Avatar, me.Score, me.Place));
            // A location with no record of the player gives null.
            Assert.Null(Net.Get(game, CloudService.LoadMeInTowerLeaderboard("Egypt")));
        }

        [Fact]
        public void FriendsLoadWithTheirPrestigeAndPictures()
        {
            var game = World.Start();
            Net.FacebookLogin(game, "A");
            Net.Save.GetLocation("Megapolis").Capital = 1000;
            game.Execute("focus off");
            game.Wait(0.2f);
            var friendId = Net.Me.Id;

            game = Net.NewInstall();
            // Before any Facebook login the friends list is empty.
            Assert.Empty(Net.Get(game, CloudService.LoadFriendsLeaderboard()));
            Net.FacebookLogin(game, "B");
            var friend = Assert.Single(Net.Get(game, CloudService.LoadFriendsLeaderboard()));
            Assert.Equal((friendId, "A", "Player", 3.0), (friend.NakamaId, friend.FacebookId, friend.Name, friend.Prestige));
            Assert.NotNull(friend.Avatar);
        }

        [Fact]
        public void AtMostTwentyFriendsWithPrestigeBestFirst()
        {
            var game = World.Start();
            FacebookUser(game, "none", null);
            FacebookUser(game, "F1", 7);
            FacebookUser(game, "me", null);
            Assert.Equal(7, Assert.Single(Net.Get(game, CloudService.LoadFriendsLeaderboard())).Prestige);
            // i * 7 % 23 for i from 2 to 22 gives 21 distinct values from 1 to 22 except 7, which
            // F1 holds. The best 20 run from 22 down to 3. "none" has no record and is left out.
            for (var i = 2; i <= 22; i++)
            {
                FacebookUser(game, "F" + i, i * 7 % 23);
            }
            // Logging in as "me" again makes the friends load below run as that user.
            FacebookUser(game, "me", null);

            var friends = Net.Get(game, CloudService.LoadFriendsLeaderboard());
            Assert.Equal(Enumerable.Range(3, 20).Reverse().Select(i => (double) i), friends.Select(f => f.Prestige));
            Assert.All(friends, f => Assert.NotNull(f.Avatar));
        }

        [Fact]
        public void AFriendWhosePictureNeverComesIsLeftOut()
        {
            var game = World.Start();
            FacebookUser(game, "F1", 7);
            FacebookUser(game, "F2", 5);
            FacebookUser(game, "me", null);
            // F2's picture request is never answered, so after 5.5 s that friend is dropped and F1
            // is still returned.
            FB.Unanswered.Add("/F2/picture");
            var friends = CloudService.LoadFriendsLeaderboard();
            game.Wait(5.5f);
            Assert.Equal("F1", Assert.Single(Net.Get(game, friends)).FacebookId);
        }

        [Fact]
        public void ASecondPageFollowsAFullFirstOne()
        {
            var game = World.Start();
            GenerateBots(game);
            var rows = Net.Get(game, CloudService.LoadPrestigeLeaderboard());
            // The 210 bot records fill a first page, so a second one is fetched; the rows are
            // capped at 200, with places 1 to 200.
            Assert.Equal(200, rows.Count);
            Assert.Equal(Enumerable.Range(1, 200), rows.Select(r => r.Place));
        }

        [Fact]
        public void GenerateBotsWritesTestEntries()
        {
            var game = World.Start();
            var player = Net.Me;
            GenerateBots(game);
            Assert.Same(player, Net.Me);
            World.Restart();
            Assert.Same(player, Net.Me);
            var records = NakamaServer.Records(Net.Prestige);
            // Sorted by the number after the 10-character prefix "Test User ".
            Assert.Equal(Enumerable.Range(0, 210).Select(i => $"Test User {i}"), records.Select(r => Meta(r).DisplayName).OrderBy(n => int.Parse(n.Substring(10))));
            Assert.All(records, r => Assert.InRange(r.Score, 1000, 9999));
            // 210 bots plus the player, whose session stays the same through generation and
            // restart.
            Assert.Equal(211, NakamaServer.Users.Count);
        }
    }
}
