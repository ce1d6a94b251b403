using System;
using System.Globalization;

namespace Utils
{
    public static class NumberFormat
    {
        /// <summary>
        /// Fixed decimals with the given separator; from 10^15 on, in exponent form (1.50E+020).
        /// </summary>
        public static string ToFormattedString(this double value, char separator, int decimals)
        {
            var format = Math.Abs(value) < 1e15 ? "F" + decimals : "E" + decimals;
            return value.ToString(format, CultureInfo.InvariantCulture).Replace('.', separator);
        }

        /// <summary>
        /// NaN and overflow become the largest value.
        /// </summary>
        public static double ClampToMax(double value)
        {
            if (double.IsNaN(value) || double.IsPositiveInfinity(value))
            {
                return double.MaxValue;
            }
            return double.IsNegativeInfinity(value) ? double.MinValue : value;
        }
    }
}
