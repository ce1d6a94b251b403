using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    /// <summary>
    /// The balance simulator's scene: one GameSimulator that simulates on start and quits when done.
    /// Each `Field=value` setting sets a public field, as the inspector would.
    /// </summary>
    public static class SimulatorScene
    {
        public static GameSimulator Build(string location, int targetPrestige, params string[] settings)
        {
            SceneManager.LoadScene("Simulator");
            var go = new GameObject("GameSimulator");
            go.SetActive(false);
            var simulator = go.AddComponent<GameSimulator>();
            simulator.LocationName = location;
            simulator.TargetPrestige = targetPrestige;
            foreach (var setting in settings)
            {
                var pair = setting.Split('=', 2);
                var field = (pair.Length == 2 ? typeof(GameSimulator).GetField(pair[0]) : null) ?? throw new ArgumentException($"no field {setting}");
                field.SetValue(simulator, Commands.Parse(pair[1], field.FieldType));
            }
            go.SetActive(true);
            return simulator;
        }
    }
}
