/*
 * Formats a count of seconds as hours:minutes:seconds text, optionally with a leading day count.
 */
using System;

namespace Utils
{
    public static class TimeHelper
    {
        /// <summary>
        /// Hours, minutes and seconds, for example 26:03:09; with days, 1d 02:03:09.
        /// </summary>
        public static string FormatTime(double seconds, bool withDays)
        {
            // NaN and positive infinity become double.MaxValue, negatives become 0, and fractions
            // are dropped, so 3723.9 gives 1:02:03.
            var total = Math.Floor(Math.Max(0, NumberFormat.ClampToMax(seconds)));
            var hours = Math.Floor(total / 3600);
            var minutes = (int) (total % 3600 / 60);
            var secs = (int) (total % 60);
            // Days appear only from 24 hours on: 90000 seconds prints 1d 01:00:00 with days, else
            // 25:00:00.
            if (withDays && hours >= 24)
            {
                var days = Math.Floor(hours / 24);
                return $"{days.ToFormattedString('.', 0)}d {hours % 24:00}:{minutes:00}:{secs:00}";
            }
            return $"{hours.ToFormattedString('.', 0)}:{minutes:00}:{secs:00}";
        }
    }
}
