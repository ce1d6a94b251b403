using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The start: plays the engine's part for the game's scripts. `Simulator [location] [prestige]`
    /// builds the balance simulator's scene instead of the city.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            var simulator = args.Length > 0 && args[0] == "Simulator";
            if (simulator)
            {
                SimulatorScene.Build(args.Length > 1 ? args[1] : "Megapolis", args.Length > 2 ? int.Parse(args[2]) : 10);
            }
            else
            {
                LocationScene.Build();
            }

            // Input is read on its own thread; the frames run on this one, between commands.
            var lines = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    lines.Add(line);
                }
                if (!simulator)
                {
                    lines.Add("quit");
                }
            }) {IsBackground = true}.Start();

            var commands = new Commands(true);
            while (!Engine.QuitRequested)
            {
                if (lines.TryTake(out var line))
                {
                    commands.Execute(line);
                }
                else
                {
                    commands.Tick();
                }
            }
        }
    }
}
