using System;

namespace Utils
{
    /// <summary>
    /// A value by level: Base * Multiplier^(level - 1) + Step * (level - 1).
    /// </summary>
    [Serializable]
    public class Formula
    {
        public double Base;
        public double Multiplier = 1;
        public double Step;

        public double GetDoubleValue(int level)
        {
            return NumberFormat.ClampToMax(Base * Math.Pow(Multiplier, level - 1) + Step * (level - 1));
        }
    }
}
