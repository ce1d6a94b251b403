/*
 * Checks the cloud layer against a Nakama server and a Facebook client whose users and storage the
 * tests read directly. It covers device sign-in, session reuse and expiry, Facebook linking and
 * account switching, save upload, offering another device's save, and invites. Promises settle
 * only as game time passes, so Net.Get waits 0.2 s and fails if a promise is still open. Many
 * checks count log lines, because the number of logins, links or requests shows whether a step ran
 * again. A new install keeps the server's users but replaces the data folder and prefs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Cloud;
using CodeStage.AntiCheat.ObscuredTypes;
using Events;
using Facebook.Unity;
using Host;
using Nakama;
using RSG;
using Saves;
using UI;
using UnityEngine;
using Utils;
using Xunit;

namespace Tests
{
    /// <summary>What the cloud tests share: promises settled over frames, the player's server account, installs.</summary>
    internal static class Net
    {
        /// <summary>
        /// Keys passed to NakamaServer.Records when counting the records written under each.
        /// </summary>
        public const string Prestige = "ec64e429-c6f1-4675-96b2-ca55857c2c95";
        public const string Megapolis = "e231f8d0-b9c9-4eea-a100-b03feec3ab00";

        public static OnlineSaveData Save => PersistentSingleton<SaveSystem>.Instance.GetLastSave();

        /// <summary>
        /// The server's user for the account the client is signed into now; Single throws if there
        /// is none.
        /// </summary>
        public static NakamaUser Me => NakamaServer.Users.Single(u => u.Id == NakamaClient.Self.Id);

        /// <summary>
        /// Counts lines that hold the text anywhere, so a short text also matches longer messages
        /// that contain it.
        /// </summary>
        public static int Logged(string text) => Debug.Lines.Count(l => l.Contains(text));

        /// <summary>
        /// Handlers are attached first, then 0.2 s of game time lets the promise settle. A
        /// rejection is thrown again so callers see its exception, and a promise still open fails
        /// the assertion.
        /// </summary>
        public static T Get<T>(Commands game, IPromise<T> promise)
        {
            var value = default(T);
            Exception error = null;
            var settled = false;
            promise.Then(v => { value = v; settled = true; }).Catch(e => { error = e; settled = true; });
            game.Wait(0.2f);
            Assert.True(settled, "the promise is still pending");
            return error == null ? value : throw error;
        }

        /// <summary>
        /// A promise without a value is chained to a resolved bool so that the generic version can
        /// wait on it.
        /// </summary>
        public static void Get(Commands game, IPromise promise) => Get(game, promise.Then(() => Promise<bool>.Resolved(true)));

        /// <summary>
        /// Returns the message of whatever Get throws. The assertion failure for a pending promise
        /// is an Exception too, so its message would be returned as well.
        /// </summary>
        public static string Error<T>(Commands game, IPromise<T> promise) => Assert.ThrowsAny<Exception>(() => Get(game, promise)).Message;

        public static string Error(Commands game, IPromise promise) => Error(game, promise.Then(() => Promise<bool>.Resolved(true)));

        public static bool FacebookLogin(Commands game, string user)
        {
            // The login's user is chosen through the FB_TEST_USER environment variable before the
            // login starts. In these tests the result is true for the cancel user and false for a
            // completed login.
            Environment.SetEnvironmentVariable("FB_TEST_USER", user);
            return Get(game, CloudService.FacebookLogin());
        }

        /// <summary>The app installed afresh on another device: new data folder, logged out of Facebook; the server stays.</summary>
        public static Commands NewInstall()
        {
            FB.Reset();
            // Each install gets a fresh temporary folder, and the prefs file is reset to an empty
            // object, so no device id, session or Facebook id carries over.
            Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            File.WriteAllText(Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"), "{}");
            return World.Restart();
        }

        /// <summary>
        /// Null when nothing is stored for the current user.
        /// </summary>
        public static string CloudSave => NakamaServer.ReadStorage(Me.Id, CloudService.NakamaSaveBucket, CloudService.NakamaSaveCollection, CloudService.NakamaSaveRecord);

        /// <summary>
        /// Writes through the client without going through the game's own save path; the tests then
        /// see the game pick it up after a focus.
        /// </summary>
        public static void WriteCloudSave(Commands game, OnlineSaveData save) =>
            Get(game, NakamaClient.WriteBucketValue(CloudService.NakamaSaveBucket, CloudService.NakamaSaveCollection, CloudService.NakamaSaveRecord, new CloudSaveRecord(save).ToJson()));

        public static MainUiSystem.PopupState Popup => PersistentSingleton<MainUiSystem>.Instance.CurrentPopup;
    }

    public class CloudTests
    {
        [Fact]
        public void SignsInByDeviceAndSyncsTheProfile()
        {
            var game = World.Start();
            Assert.True(FB.IsInitialized);
            Assert.True(NakamaClient.Connected);
            // The first start creates exactly one account, tied to the device id saved in prefs.
            var user = Assert.Single(NakamaServer.Users);
            var deviceId = PlayerPrefs.GetString(PrefNames.NakamaUsedId);
            Assert.Equal(new[] {deviceId}, user.DeviceIds);
            var region = RegionInfo.CurrentRegion.TwoLetterISORegionName;
            // A two-letter region code other than IV, the invariant region, is sent as it is; any
            // other code becomes INT.
            Assert.Equal(("Player", "", region.Length == 2 && region != "IV" ? region : "INT"), (user.Fullname, user.AvatarUrl, user.Location));

            game = World.Restart();
            Assert.Equal(deviceId, PlayerPrefs.GetString(PrefNames.NakamaUsedId));
            Assert.Same(user, Assert.Single(NakamaServer.Users));
            // The restart reuses the saved session: the same user and no login by id.
            Assert.Equal(0, Net.Logged("Nakama login with id"));
            Assert.True(NakamaClient.Connected);

            game.Execute("quit");
            // Quitting closes the connection.
            Assert.False(NakamaClient.Connected);
        }

        [Fact]
        public void AnExpiredSessionLogsInByDeviceWithoutProfileWritesAnUnreadableOneFails()
        {
            World.Start();
            var user = Net.Me;
            // A hand-made session token: Base64 of JSON holding the user's id and an exp of 1,
            // long expired if read as Unix seconds, so the restart must log in again.
            var expired = Convert.ToBase64String(Encoding.UTF8.GetBytes("{\"uid\":\"" + user.Id + "\",\"exp\":1}"));
            PlayerPrefs.SetString(PrefNames.NakamaSessionKey, expired);
            World.Restart();
            Assert.True(NakamaClient.Connected);
            Assert.Same(user, Assert.Single(NakamaServer.Users));
            // One login by id, with no registration and no profile or location update, because the
            // account already exists.
            Assert.Equal(1, Net.Logged("Nakama login with id"));
            Assert.Equal(0, Net.Logged("register"));
            Assert.Equal(0, Net.Logged("Start update"));
            Assert.Equal(0, Net.Logged("Location update"));

            PlayerPrefs.SetString(PrefNames.NakamaSessionKey, "not-a-token");
            var game = World.Restart();
            // A saved session that is not Base64 makes the device login fail with a
            // FormatException.
            Assert.IsType<FormatException>(Assert.ThrowsAny<Exception>(() => Net.Get(game, NakamaClient.DeviceLogin())));
        }

        [Fact]
        public void FocusAndResumeLogInAgain()
        {
            var game = World.Start();
            game.Execute("focus on");
            // Focus drops the connection at once, and a new device login restores it within 0.2 s.
            // Resuming from pause does the same, and neither creates another user.
            Assert.False(NakamaClient.Connected);
            game.Wait(0.2f);
            Assert.True(NakamaClient.Connected);
            Assert.Equal(2, Net.Logged("Device login"));
            game.Execute("pause off");
            game.Wait(0.2f);
            Assert.True(NakamaClient.Connected);
            Assert.Equal(3, Net.Logged("Device login"));
            Assert.Single(NakamaServer.Users);
        }

        [Fact]
        public void FacebookLoginLinksTheAccount()
        {
            var game = World.Start();
            var raised = 0;
            PersistentSingleton<EventManager>.Instance.AddListener<FacebookLoginSuccess>(e => raised++);
            Net.WriteCloudSave(game, new OnlineSaveData {DeviceId = "another", Gems = 7});
            var user = Net.Me;

            // A cloud save from another device is already present, so linking offers it in the
            // SaveSync popup.
            Assert.False(Net.FacebookLogin(game, "A"));
            Assert.Equal("A", user.FacebookId);
            Assert.Equal("A", CloudUserMetadata.FromJson(user.Metadata).FacebookId);
            Assert.Equal("A", PlayerPrefs.GetString(PrefNames.FacebookId));
            Assert.Equal(1, raised);
            // The link writes exactly one record under the first key and none under the second.
            Assert.Single(NakamaServer.Records(Net.Prestige));
            Assert.Empty(NakamaServer.Records(Net.Megapolis));
            Assert.Equal(MainUiSystem.PopupState.SaveSync, Net.Popup);

            // Logging out of Facebook keeps the same device account connected.
            Net.Get(game, CloudService.FacebookLogout());
            Assert.False(FB.IsLoggedIn);
            Assert.True(NakamaClient.Connected);
            Assert.Equal(user.Id, NakamaClient.Self.Id);
            Assert.Single(NakamaServer.Users);
        }

        [Fact]
        public void FacebookLoginCancelledOrOffline()
        {
            var game = World.Start();
            // A cancelled login links nothing and never requests the Facebook profile.
            Assert.True(Net.FacebookLogin(game, "cancel"));
            Assert.Null(Net.Me.FacebookId);
            Assert.Equal(0, Net.Logged("fb/me start"));
            Net.FacebookLogin(game, "A");
            // Focus drops the connection, so a login started at once fails with NoInternet before
            // it reaches the profile request.
            game.Execute("focus on");
            Assert.Equal("NoInternet", Net.Error(game, CloudService.FacebookLogin()));
            Assert.Equal(1, Net.Logged("fb/me start"));
        }

        [Fact]
        public void TheSameFacebookIdIsKeptAndAnotherOneRelinked()
        {
            var game = World.Start();
            Net.FacebookLogin(game, "A");
            game.Execute("focus on");
            game.Wait(0.2f);
            var links = Net.Logged("LinkFacebook start");
            // Logging in again with the same id makes no new link, only one metadata update.
            Assert.False(Net.FacebookLogin(game, "A"));
            Assert.Equal(links, Net.Logged("LinkFacebook start"));
            Assert.Equal(1, Net.Logged("Start updating facebook metadata"));

            // A different id unlinks the old one and links the new one on the same user.
            Assert.False(Net.FacebookLogin(game, "B"));
            Assert.Equal(1, Net.Logged("UnlinkFb Success"));
            var user = Assert.Single(NakamaServer.Users);
            Assert.Equal("B", user.FacebookId);
            Assert.Equal("B", CloudUserMetadata.FromJson(user.Metadata).FacebookId);
            Assert.Equal("B", PlayerPrefs.GetString(PrefNames.FacebookId));

            Assert.False(Net.FacebookLogin(game, "C"));
            Assert.Equal("C", user.FacebookId);
            Net.Get(game, CloudService.FacebookLogout());
            // After a logout, a new id still relinks the same account.
            Assert.False(Net.FacebookLogin(game, "D"));
            Assert.Equal("D", user.FacebookId);
        }

        [Fact]
        public void AFacebookIdHeldByAnotherAccountSwitchesToIt()
        {
            var game = World.Start();
            Net.FacebookLogin(game, "A");
            game.Execute("event GameOver 5");
            var first = Net.Me;
            // A new install signs in by device and so gets a second account.
            game = Net.NewInstall();
            var second = Net.Me;
            Assert.NotSame(first, second);
            var raised = new List<string>();
            PersistentSingleton<EventManager>.Instance.AddListener<FacebookLoginSuccess>(e => raised.Add(NakamaClient.Self.Id));

            // Logging in with A, which the first account holds, switches the client to that
            // account. The second account keeps no Facebook id, the success event fires once while
            // signed into the first, and a save is offered.
            Assert.False(Net.FacebookLogin(game, "A"));
            Assert.True(NakamaClient.Connected);
            Assert.Same(first, Net.Me);
            Assert.Null(second.FacebookId);
            Assert.Equal(new[] {first.Id}, raised);
            Assert.Equal(MainUiSystem.PopupState.SaveSync, Net.Popup);
            // GetBool's default of true makes a missing autosave pref count as on.
            Assert.True(ObscuredPrefs.GetBool(PrefNames.AutosaveEnabled, true));

            Net.Get(game, CloudService.FacebookLogout());
            // Logging out returns the client to the device's own account.
            Assert.Same(second, Net.Me);
        }

        [Fact]
        public void AFailedSwitchTurnsAutosaveOffAndFallsBackToTheDevice()
        {
            var game = World.Start();
            Net.FacebookLogin(game, "A");
            game = Net.NewInstall();
            var device = Net.Me;
            // While the server hands out sessions that are dead on arrival, the switch's login fails.
            NakamaServer.SessionLifetime = TimeSpan.Zero;
            // While sessions expire at once the switch fails: no link is made, autosave is turned
            // off, Facebook is logged out and two logins by id are logged.
            Assert.ThrowsAny<NakamaException>(() => Net.FacebookLogin(game, "A"));
            Assert.Equal(0, Net.Logged("Facebook linked"));
            Assert.False(ObscuredPrefs.GetBool(PrefNames.AutosaveEnabled, true));
            Assert.False(FB.IsLoggedIn);
            Assert.Equal(2, Net.Logged("Nakama login with id"));
            NakamaServer.SessionLifetime = TimeSpan.FromHours(1);
            // With normal sessions again, a focus brings the client back to the device account.
            game.Execute("focus on");
            game.Wait(0.2f);
            Assert.Same(device, Net.Me);
        }

        [Fact]
        public void AClockThatRunsOutMaySendAgain()
        {
            var game = World.Start();
            NakamaClient.Disconnect();
            NakamaServer.SessionLifetime = TimeSpan.Zero;
            // The connect fails, so what is sent from now on waits for an answer that never comes.
            Net.Error(game, NakamaClient.CustomLogin("other"));
            IPromise retry = null;
            NakamaClient.FetchSelf().Catch(e => retry = NakamaClient.FetchSelf());
            // 11 s of game time lets both requests run out; the retry is sent from inside the
            // first request's failure handler.
            game.Wait(11);
            Assert.IsType<TimeoutException>(Assert.ThrowsAny<Exception>(() => Net.Get(game, retry)));
            // .NET's message for a collection changed while being enumerated must not appear, so
            // sending from a failure handler leaves the pending requests undisturbed.
            Assert.Equal(0, Net.Logged("Collection was modified"));
        }

        [Fact]
        public void SavesGoToTheCloudAndAnotherDevicesSaveIsOffered()
        {
            var game = World.Start();
            Net.FacebookLogin(game, "A");
            game.Execute("event GameOver 5");
            game.Wait(0.2f);
            // The game over was uploaded, and the cloud copy counts one game.
            Assert.Equal(1, CloudSaveRecord.FromJson(Net.CloudSave).TowerGamesCount);
            NakamaClient.Disconnect();
            // Loading the cloud save still works after a disconnect.
            Assert.Equal(1, Net.Get(game, CloudService.LoadOnlineSave()).Key.TowerGamesCount);

            Net.WriteCloudSave(game, new OnlineSaveData {DeviceId = "another", Gems = 500, PlayerDisplayName = "Cloud City"});
            game.Execute("focus on");
            game.Wait(0.2f);
            Assert.Equal(MainUiSystem.PopupState.SaveSync, Net.Popup);
            // Accepting loads the other device's save, with its 500 gems and its display name, and
            // the popup closes.
            game.Execute("click SaveSyncPopup YesButtonClick");
            Assert.Equal(500, Net.Save.Gems);
            game.Execute("click DisplayNameText ChangeName");
            Assert.Equal("Cloud City", TouchScreenKeyboard.Current.text);
            Assert.Equal(MainUiSystem.PopupState.None, Net.Popup);
        }

        [Fact]
        public void NoCloudSaveWithoutFacebook()
        {
            var game = World.Start();
            // Without Facebook, both send and load reject with NeedFbLogin, and a game over
            // uploads nothing.
            Assert.Equal("NeedFbLogin", Net.Error(game, CloudService.SendSaveToCloud(Net.Save)));
            Assert.Equal("NeedFbLogin", Net.Error(game, CloudService.LoadOnlineSave()));
            game.Execute("event GameOver 5");
            game.Wait(0.2f);
            Assert.Null(Net.CloudSave);
        }

        [Fact]
        public void AutosaveFollowsItsSettingAndTheOwnSaveIsNotOffered()
        {
            var game = World.Start();
            Net.FacebookLogin(game, "A");
            // With autosave off a game over uploads nothing. Once it is back on, the next game
            // over uploads a save counting both games.
            ObscuredPrefs.SetBool(PrefNames.AutosaveEnabled, false);
            game.Execute("event GameOver 5");
            game.Wait(0.2f);
            Assert.Null(Net.CloudSave);

            ObscuredPrefs.SetBool(PrefNames.AutosaveEnabled, true);
            game.Execute("event GameOver 5");
            game.Wait(0.2f);
            Assert.Equal(2, CloudSaveRecord.FromJson(Net.CloudSave).TowerGamesCount);
            game.Execute("focus on");
            game.Wait(0.2f);
            // The device's own save is not offered back to it.
            Assert.Equal(MainUiSystem.PopupState.None, Net.Popup);
        }

        [Fact]
        public void TheSameCloudSaveIsOfferedOnceAndNoKeepsTheGame()
        {
            var game = World.Start();
            Net.FacebookLogin(game, "A");
            Net.WriteCloudSave(game, new OnlineSaveData {DeviceId = "another", Gems = 500});
            game.Execute("focus on");
            game.Wait(0.2f);
            Assert.Equal(MainUiSystem.PopupState.SaveSync, Net.Popup);
            // No keeps the local game with 0 gems. The same cloud save is not offered again, but a
            // changed one is.
            game.Execute("click SaveSyncPopup NoButtonClick");
            Assert.Equal(0, Net.Save.Gems);
            Assert.Equal(MainUiSystem.PopupState.None, Net.Popup);

            game.Execute("focus on");
            game.Wait(0.2f);
            Assert.Equal(MainUiSystem.PopupState.None, Net.Popup);

            Net.WriteCloudSave(game, new OnlineSaveData {DeviceId = "another", Gems = 600});
            game.Execute("focus on");
            game.Wait(0.2f);
            Assert.Equal(MainUiSystem.PopupState.SaveSync, Net.Popup);
        }

        [Fact]
        public void InviteInitsThenLogsInThenInvites()
        {
            var game = World.Start();
            FB.Reset();
            // The first click only initializes Facebook and the second logs in without inviting.
            // Only the third logs an invite result carrying the app's link.
            game.Execute("click CloudService InviteFriends");
            Assert.True(FB.IsInitialized);
            Assert.False(FB.IsLoggedIn);
            game.Execute("click CloudService InviteFriends");
            game.Wait(0.2f);
            Assert.True(FB.IsLoggedIn);
            Assert.Equal(0, Net.Logged("Invite result"));
            game.Execute("click CloudService InviteFriends");
            Assert.Equal(1, Net.Logged($"Invite result: {{\"app_link_url\":\"https://fb.me/{FB.AppId}\"}}"));
        }
    }
}
