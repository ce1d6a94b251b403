/*
 * Drives the game through host text commands to follow a display-name change from the on-screen
 * label into the label text, the last save, the save file and the Nakama server's user and
 * records. Each test begins with World.Start, which builds the scene in a fresh data folder, so
 * the name always starts as "Player". Rename bundles the click, type and half-second wait that
 * most tests repeat, and the reads happen only after that wait.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Events;
using Nakama;
using Saves;
using UI.LocationTabs;
using UnityEngine;
using UnityEngine.UI;
using Utils;
using Xunit;

namespace Tests
{
    public class DisplayNameTests
    {
        /// <summary>
        /// Looks the label up again on every read, so after World.Restart it reads the rebuilt
        /// scene's object, not the one destroyed by the reset.
        /// </summary>
        private static string Label => Object.FindObjectOfType<DisplayNameText>().GetComponent<Text>().text;

        private static string Saved => PersistentSingleton<SaveSystem>.Instance.GetLastSave().PlayerDisplayName;

        private static void Rename(Host.Commands game, string input)
        {
            game.Execute("click DisplayNameText ChangeName");
            game.Execute(input);
            game.Wait(0.5f);
        }

        [Fact]
        public void ATypedNameReachesTheLabelTheSaveAndTheServer()
        {
            var game = World.Start();
            game.Wait(0.5f);
            game.Execute("click DisplayNameText ChangeName");
            Assert.Equal("Player", TouchScreenKeyboard.Current.text);
            // The input has two leading spaces and one trailing space, and the checks below expect
            // "My City", so the name is trimmed before it is shown, saved or sent.
            game.Execute("type   My City ");
            game.Wait(0.5f);
            Assert.Equal("My City", Label);
            Assert.Contains("\"My City\"", File.ReadAllText(Path.Combine(Application.persistentDataPath, "save.json")));
            Assert.Equal("My City", NakamaServer.Users.Single().Fullname);
            // Fetches the single record stored under this fixed id; its Metadata is JSON that
            // CloudLeaderboardMetadata parses back to the name.
            var prestige = NakamaServer.Records("ec64e429-c6f1-4675-96b2-ca55857c2c95").Single();
            Assert.Equal("My City", Cloud.CloudLeaderboardMetadata.FromJson(prestige.Metadata).DisplayName);
        }

        [Fact]
        public void ANameIsTrimmedThenCutTo20()
        {
            var game = World.Start();
            // Traced: two spaces, nineteen a's, "bcdef" and a space trim to 24 characters, and
            // keeping the first 20 leaves nineteen a's then "b".
            Rename(game, "type  " + new string('a', 19) + "bcdef ");
            Assert.Equal(new string('a', 19) + "b", Saved);
        }

        [Fact]
        public void ABlankOrCancelledEntryChangesNothing()
        {
            var game = World.Start();
            var changes = new List<DisplayNameChanged>();
            // Collects every DisplayNameChanged event, so both the whitespace-only entry and the
            // cancelled one below must raise none.
            PersistentSingleton<EventManager>.Instance.AddListener<DisplayNameChanged>(changes.Add);
            Rename(game, "type    ");
            game.Execute("click DisplayNameText ChangeName");
            TouchScreenKeyboard.Current.text = "Abandoned";
            game.Execute("cancel");
            game.Wait(0.5f);
            Assert.Empty(changes);
            Assert.Equal("Player", Label);
        }

        [Fact]
        public void TheLabelShowsTheSavedNameAfterARestart()
        {
            var game = World.Start();
            Rename(game, "type Town");
            // Restart keeps the prefs and save files but destroys every object, so the label must
            // reload "Town" from what was persisted.
            World.Restart();
            Assert.Equal("Town", Label);
        }
    }
}
