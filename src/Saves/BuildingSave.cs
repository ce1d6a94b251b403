using System;

namespace Saves
{
    [Serializable]
    public class BuildingSave
    {
        public string Name;
        public int Level;
        /// <summary>
        /// UTC ticks when the running upgrade ends; 0 when none runs.
        /// </summary>
        public long UpgradeEndTicks;
    }
}
