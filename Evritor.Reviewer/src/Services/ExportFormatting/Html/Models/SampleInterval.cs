/*
 * Turns a sample interval in milliseconds into a two-item list: the number followed by its unit
 * word. It picks the largest unit that still fits, up to days, below one week.
 */
using System;
using System.Collections.Generic;

namespace Evritor.Reviewer.Services.ExportFormatting.Html.Models
{
    public static class SampleInterval
    {
        /// <summary>
        /// Each branch divides by its unit and rounds to two decimals. For example, 90000 ms fails
        /// the seconds test (under 60000), so 90000 / 60000 = 1.5 gives "1.5", "minutes". The
        /// singular word appears only at exactly one unit.
        /// </summary>
        public static List<string> GetSampleInterval(int sampleIntervalInMilliseconds)
        {
            // Negative values also land here and are shown unchanged.
            if (sampleIntervalInMilliseconds < 500)
            {
                return new List<string>
                {
                    $"{sampleIntervalInMilliseconds}",
                    "milliseconds",
                };
            }

            if (sampleIntervalInMilliseconds < 1000 * 60)
            {
                return new List<string>
                {
                    $"{Math.Round(sampleIntervalInMilliseconds / 1000d, 2)}",
                    sampleIntervalInMilliseconds == 1000 ? "second" : "seconds",
                };
            }

            if (sampleIntervalInMilliseconds < 1000 * 60 * 60)
            {
                return new List<string>
                {
                    $"{Math.Round(sampleIntervalInMilliseconds / (1000d * 60d), 2)}",
                    sampleIntervalInMilliseconds == 1000 * 60 ? "minute" : "minutes",
                };
            }

            if (sampleIntervalInMilliseconds < 1000 * 60 * 60 * 24)
            {
                return new List<string>
                {
                    $"{Math.Round(sampleIntervalInMilliseconds / (1000d * 60d * 60d), 2)}",
                    sampleIntervalInMilliseconds == 1000 * 60 * 60 ? "hour" : "hours",
                };
            }
            if (sampleIntervalInMilliseconds < 1000 * 60 * 60 * 24 * 7)
            {
                return new List<string>
                {
                    $"{Math.Round(sampleIntervalInMilliseconds / (1000d * 60d * 60d * 24d), 2)}",
                    sampleIntervalInMilliseconds == 1000 * 60 * 60 * 24 ? "day" : "days",
                };
            }

            // Intervals of seven days or more fall back to a fixed one-hour label.
            return new List<string> { "1", "hour" };
        }
    }
}
