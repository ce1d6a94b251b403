using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    /// <summary>
    /// The balance simulator's scene: one GameSimulator that simulates on start and quits when done.
    /// </summary>
    public static class SimulatorScene
    {
        public static GameSimulator Build(string location, int targetPrestige)
        {
            SceneManager.LoadScene("Simulator");
            var go = new GameObject("GameSimulator");
            go.SetActive(false);
            var simulator = go.AddComponent<GameSimulator>();
            simulator.LocationName = location;
            simulator.TargetPrestige = targetPrestige;
            go.SetActive(true);
            return simulator;
        }
    }
}
