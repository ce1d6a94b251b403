using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The start: plays the engine's part for the game's scripts. `Simulator [location] [prestige]
    /// [Field=value ...]` builds the balance simulator's scene instead of the city; it ends when the
    /// simulator has nothing left to run, with status 1 if it logged an error.
    /// </summary>
    public static class Program
    {
        private const string Usage = "Usage: Simulator [location] [prestige] [Field=value ...]";

        public static int Main(string[] args)
        {
            var simulator = args.Length > 0 && args[0] == "Simulator";
            GameSimulator simulation = null;
            if (simulator)
            {
                try
                {
                    simulation = SimulatorScene.Build(args.Length > 1 ? args[1] : "Megapolis", args.Length > 2 ? int.Parse(args[2]) : 10, args.Skip(3).ToArray());
                }
                catch (Exception e) when (e is FormatException || e is ArgumentException || e is InvalidCastException)
                {
                    Console.WriteLine(e.Message + "\n" + Usage);
                    return 1;
                }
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
            // The scene's first frame runs before the first command.
            commands.Tick();
            while (!Engine.QuitRequested && (!simulator || Engine.Running(simulation)))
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
            return simulator && Debug.Lines.Exists(l => l.StartsWith("Error: ") || l.StartsWith("Exception: ")) ? 1 : 0;
        }
    }
}
