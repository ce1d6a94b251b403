/*
 * Runs the GameSimulator without the game scene and reads the semicolon-separated CSV report it
 * writes. Simulate starts an empty world, builds a simulator for a location and a target prestige,
 * sends reports to a "reports" folder, applies each test's settings, then advances the engine in
 * 0.02-second frames until the simulator asks to quit or 1000 frames pass. It returns the report
 * lines, or null when no CSV was written. Column turns a header title into that column's values,
 * and the tests compare those values across settings.
 */
using System;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class SimulatorTests
    {
        private static string[] Simulate(Action<GameSimulator> setUp, string location = "Megapolis", int prestige = 5)
        {
            World.Start(false);
            var simulator = SimulatorScene.Build(location, prestige);
            simulator.SavePath = Path.Combine(Application.persistentDataPath, "reports");
            simulator.OpenFileAfterComplete = false;
            setUp(simulator);
            // 1000 frames of 0.02 s cap a run at 20 simulated seconds; the loop ends earlier once
            // the simulator requests quit.
            for (var frame = 0; frame < 1000 && !Engine.QuitRequested; frame++)
            {
                Engine.Frame(0.02f);
            }
            // A missing folder and an empty folder both give null, which the unknown-location test
            // relies on; Single throws if more than one CSV was written.
            var reports = Directory.Exists(simulator.SavePath) ? Directory.GetFiles(simulator.SavePath, "*.csv") : new string[0];
            // Splitting on CRLF with empty entries removed keeps a final line break from adding a
            // blank row.
            return reports.Length == 0 ? null : File.ReadAllText(reports.Single()).Split("\r\n", StringSplitOptions.RemoveEmptyEntries);
        }

        private static string[] Column(string[] report, string title)
        {
            // The header starts with a byte-order mark, stripped here so the first title
            // "prestige" can match; an absent title gives -1, and the indexing below then throws.
            var index = Array.IndexOf(report[0].TrimStart('\uFEFF').Split(';'), title);
            return report.Skip(1).Select(row => row.Split(';')[index]).ToArray();
        }

        [Fact]
        public void SimulatesToTheTargetWritesTheReportAndQuits()
        {
            var report = Simulate(s => { });

            Assert.True(Engine.QuitRequested);
            Assert.StartsWith("\uFEFFprestige;tower games;avg tower games;tower ratio;House_lvl;House_ratio", report[0]);
            // With the default target of 5, there is one data row for each prestige from 1 through
            // 6.
            Assert.Equal(new[] {"1", "2", "3", "4", "5", "6"}, Column(report, "prestige"));
            Assert.True(int.Parse(Column(report, "House_lvl").Last()) > int.Parse(Column(report, "House_lvl").First()));
        }

        [Fact]
        public void FullReportHasAColumnForEachTitle()
        {
            var report = Simulate(s => s.UseCompactReport = false);

            Assert.Contains("tower time", report[0]);
            Assert.Contains("Shop_upgradeTime", report[0]);
            // The full report must keep the header and every row the same width, with one field
            // per title.
            var titles = report[0].Split(';').Length;
            Assert.All(report.Skip(1), row => Assert.Equal(titles, row.Split(';').Length));
        }

        [Fact]
        public void ModifiersShowTheBoosterAndTheImprovements()
        {
            var withAll = Simulate(s =>
            {
                s.ShowModifiers = true;
                s.UseX2Booster = true;
                s.UseX2OnPrestige = 1;
            });
            var without = Simulate(s =>
            {
                s.ShowModifiers = true;
                s.CalcWithImprovements = false;
            });

            // The x2 booster from prestige 1, then the AllCoins x1.5 improvement from prestige 2.
            Assert.EndsWith(";AllCoins:All:2.00", withAll[1]);
            // The second data row shows 3.00, the x2 booster times the x1.5 improvement.
            Assert.Contains("AllCoins:All:3.00", withAll[2]);
            Assert.Contains("PassiveCoins:House:2.00", withAll[3]);
            // With improvements off and no booster, no row shows either coin modifier.
            Assert.DoesNotContain(without, row => row.Contains("AllCoins") || row.Contains("PassiveCoins"));
        }

        [Fact]
        public void UpgradeOrderFollowsTheSettings()
        {
            // The three runs differ only in upgrade order; each check reads the third data row,
            // index 2.
            var cheapestFirst = Simulate(s => { }, prestige: 3);
            var towerFirst = Simulate(s => s.UpgradeTowerFirst = true, prestige: 3);
            var dearestFirst = Simulate(s => s.BuildingPricePriotity = GameSimulator.Order.Desc, prestige: 3);

            // At prestige 3: the cheap houses first; the stadium (the tower's modifier) first; the
            // dearest affordable first.
            Assert.Equal(new[] {"7", "0", "0"}, new[] {Column(cheapestFirst, "House_lvl")[2], Column(cheapestFirst, "Stadium_lvl")[2], Column(cheapestFirst, "Workshop_lvl")[2]});
            Assert.Equal("1", Column(towerFirst, "Stadium_lvl")[2]);
            // Buying the dearest affordable building first leaves only 4 houses, because the
            // stadium and the workshop each take a level.
            Assert.Equal(new[] {"4", "1", "1"}, new[] {Column(dearestFirst, "House_lvl")[2], Column(dearestFirst, "Stadium_lvl")[2], Column(dearestFirst, "Workshop_lvl")[2]});
        }

        [Fact]
        public void UnknownLocationIsLoggedAndNothingIsWritten()
        {
            Assert.Null(Simulate(s => { }, "Atlantis"));
            Assert.Contains("Error: Select location", Debug.Lines);
            // A run that fails on its location writes no report and never requests quit.
            Assert.False(Engine.QuitRequested);
        }

        [Fact]
        public void StopSavesWhatWasDoneIntoPersistentDataPath()
        {
            World.Start(false);
            // SavePath is left unset here, so the report goes to persistentDataPath with a name
            // starting with the location and prestige, and a target of 50 cannot be reached in
            // these frames.
            var simulator = SimulatorScene.Build("Megapolis", 50);
            simulator.OpenFileAfterComplete = false;
            Engine.Run(4, 0.02f);
            simulator.StopSimulation();
            Engine.Run(10, 0.02f);

            var report = File.ReadAllLines(Directory.GetFiles(Application.persistentDataPath, "Megapolis_50_*.csv").Single());
            // Stopping after 4 frames leaves the header plus between 1 and 9 data rows, and the
            // stop does not request quit.
            Assert.InRange(report.Length, 2, 10);
            Assert.False(Engine.QuitRequested);
        }
    }
}
