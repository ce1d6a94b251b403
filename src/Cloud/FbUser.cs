using UnityEngine;

namespace Cloud
{
    /// <summary>
    /// A Facebook friend; Prestige stays below 0 until a leaderboard record is found for them.
    /// </summary>
    public class FbUser
    {
        public string NakamaId;
        public string FacebookId;
        public string Name;
        public double Prestige = -1;
        public Sprite Avatar;
    }
}
