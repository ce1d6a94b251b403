using System;
using System.IO;
using Facebook.Unity;
using GameAnalyticsSDK;
using Host;
using Nakama;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// A clean start for each test: the engine, the services' stand-ins and a new data folder, then
    /// the scene the host builds, driven by the host's own commands at 60 frames a second.
    /// </summary>
    public static class World
    {
        public static Commands Start(bool buildScene = true)
        {
            Engine.Reset();
            FB.Reset();
            NakamaServer.Reset();
            GameAnalytics.DesignEvents.Clear();
            Environment.SetEnvironmentVariable("FB_TEST_USER", null);
            Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            var game = new Commands(false);
            if (buildScene)
            {
                LocationScene.Build();
                game.Wait(0.1f);
            }
            return game;
        }

        /// <summary>
        /// The app closed and opened again: the objects go, the files (prefs, save) and the server
        /// stay.
        /// </summary>
        public static Commands Restart()
        {
            var prefs = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
            var kept = File.ReadAllText(prefs);
            Engine.Reset();
            File.WriteAllText(prefs, kept);
            Application.persistentDataPath = Application.persistentDataPath;
            var game = new Commands(false);
            LocationScene.Build();
            game.Wait(0.1f);
            return game;
        }
    }
}
