using System;
using Utils;

namespace Simulation
{
    /// <summary>
    /// Coins on hand and the capital ever earned; crowns are log10 of the capital.
    /// </summary>
    public class SimulateScore
    {
        public double Coins { get; private set; }
        public double Capital { get; private set; }

        public void AddCoins(double coins)
        {
            Coins = NumberFormat.ClampToMax(Coins + coins);
            Capital = NumberFormat.ClampToMax(Capital + coins);
        }

        public void RemoveCoins(double coins)
        {
            Coins -= coins;
        }

        public float GetCrowns()
        {
            return Capital < 1 ? 0 : (float) Math.Log10(Capital);
        }
    }
}
