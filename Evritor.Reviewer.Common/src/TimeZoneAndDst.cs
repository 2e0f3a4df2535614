/*
 * Converts stored clock readings to local time using a fixed UTC offset in milliseconds, plus an
 * optional daylight saving window described by two rule strings. ConvertDstRule turns each rule
 * into a point in a given year, and DstRuleAsDateTime pairs the start and end points.
 * IsInDaylightSavingsTime and OffsetFromUtc then test a standard local time against that pair and
 * add one hour when it falls inside the window.
 */
using System;
using System.Globalization;
using System.Linq;

namespace Evritor.Reviewer.Common
{
    public static class TimeZoneAndDst
    {
        // Keep this in sync with ISO_FORMAT in Message.ts
        private const string IsoFormatValue = "yyyy-MM-ddTHH:mm:ss.fffzzz";
        public static string IsoFormat => IsoFormatValue;

        /// <summary>
        /// Start and end come from the same year. When end is earlier than start, the window wraps
        /// over the new year, and callers treat that as the southern hemisphere case.
        /// </summary>
        public static DaylightSavingsTimes DstRuleAsDateTime(int year, string startRule, string endRule)
        {
            string ruleId = RuleId(year, startRule, endRule);
            return new DaylightSavingsTimes
            {
                DstStart = ConvertDstRule(year, startRule, false),
                DstEnd = ConvertDstRule(year, endRule, true)
            };
        }

        /// <summary>
        /// Uses only the clock reading of dateTimeParam and treats it as UTC, dropping any offset
        /// it carried. The local standard time is that reading plus offset, still at zero offset,
        /// so it is compared with the rule points as a wall-clock value. Example: offset 3600000
        /// with a reading inside the window gives an output offset of +02:00.
        /// </summary>
        public static DateTimeOffset ConvertToLocalTime(DateTimeOffset dateTimeParam, int offset, bool useDst, string startRule, string endRule)
        {
            DateTimeOffset utc = new(dateTimeParam.DateTime, TimeSpan.Zero);
            bool isInDst = IsInDaylightSavingsTime(utc, useDst, startRule, endRule, utc.AddMilliseconds(offset));
            return utc.ToOffset(LocalOffsetFromUtc(offset, isInDst));
        }

        /// <summary>
        /// Returns timezoneOffset, or timezoneOffset plus 3600000 when useDst is true and the local
        /// standard time lies in the window, so the result stays in milliseconds.
        /// </summary>
        public static int OffsetFromUtc(int timezoneOffset, bool useDst, string startRule, string endRule, DateTime utcTime)
        {
            int offset = timezoneOffset;
            DateTimeOffset localTime = utcTime.AddMilliseconds(timezoneOffset);

            if (useDst)
            {
                DaylightSavingsTimes dstRules = DstRuleAsDateTime(utcTime.Year, startRule, endRule);
                if (dstRules.DstStart < dstRules.DstEnd)
                {
                    // Northern hemisphere
                    if (localTime >= dstRules.DstStart && localTime < dstRules.DstEnd)
                    {
                        offset += 60 /*seconds*/ * 60 /*mins*/ * 1000 /*ms*/;
                    }
                }
                else
                {
                    // Southern hemisphere
                    if (localTime >= dstRules.DstStart || localTime < dstRules.DstEnd)
                    {
                        offset += 60 /*seconds*/ * 60 /*mins*/ * 1000 /*ms*/;
                    }
                }
            }

            return offset;
        }

        /// <summary>
        /// Splits milliseconds into hours and minutes. C# integer division and remainder keep the
        /// sign, so -12600000 gives minutes -210, hours -3 and remainder -30, which builds a
        /// TimeSpan of -3:30.
        /// </summary>
        private static TimeSpan LocalOffsetFromUtc(int offset, bool isInDst)
        {
            if (isInDst)
            {
                offset += 60 /*mins*/ * 60 /*secs*/ * 1000 /*ms*/;
            }
            TimeSpan timezone;
            if (offset == 0)
            {
                timezone = new TimeSpan(0, 0, 0);
            }
            else
            {
                int minutes = offset / 60000;
                int hours = minutes / 60;
                minutes %= 60;
                timezone = new TimeSpan(hours, minutes, 0);
            }
            return timezone;
        }

        /// <summary>
        /// Only the year of utc selects the rules, and localTime is what gets tested. Near the new
        /// year, the rules of utc's year apply even if localTime has already crossed into the next
        /// year.
        /// </summary>
        public static bool IsInDaylightSavingsTime(DateTimeOffset utc, bool useDst, string startRule, string endRule, DateTimeOffset localTime)
        {
            if (useDst)
            {
                DaylightSavingsTimes dstRules = DstRuleAsDateTime(utc.Year, startRule, endRule);
                if (dstRules.DstStart < dstRules.DstEnd)
                {
                    // Northern hemiphere
                    if (localTime >= dstRules.DstStart && localTime < dstRules.DstEnd)
                    {
                        return true;
                    }
                }
                else
                {
                    // Southern hemisphere
                    if (localTime >= dstRules.DstStart || localTime < dstRules.DstEnd)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private static string RuleId(int year, string startRule, string endRule)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}", year, startRule, endRule);
        }

        /// <summary>
        /// Builds the point for a rule of the form month,week,day,milliseconds. Month is zero-based
        /// from January. Day 1 to 7 becomes 0 to 6 to match DayOfWeek, where Sunday is 0. A
        /// negative week counts back from the following month. Missing parts or non-numeric text
        /// raise IndexOutOfRangeException or FormatException rather than
        /// ArgumentOutOfRangeException.
        /// </summary>
        private static DateTimeOffset ConvertDstRule(int year, string rule, bool isEndRule)
        {
            // rule is now of the form: MM,XX,DD,SS
            // see DatabaseServiceApi for further details about this parameter
            string ruleName = isEndRule ? "endRule" : "startRule";
            string[] dst = rule.Split(',');

            int month = Convert.ToInt32(dst[0], CultureInfo.InvariantCulture);
            if (month < 0 || month > 11)
            {
                throw new ArgumentOutOfRangeException(ruleName, "The month value must be between 0 and 11");
            }

            int week = Convert.ToInt32(dst[1], CultureInfo.InvariantCulture);
            if (week < -3 || week > 5)
            {
                throw new ArgumentOutOfRangeException(ruleName, "The week value must be between -3 and 5");
            }

            if (Convert.ToInt32(dst[2], CultureInfo.InvariantCulture) < 1 || Convert.ToInt32(dst[2], CultureInfo.InvariantCulture) > 7)
            {
                throw new ArgumentOutOfRangeException(ruleName, "The day value must be between 1 and 7");
            }

            int day = Convert.ToInt32(dst[2], CultureInfo.InvariantCulture) - 1;

            long time = Convert.ToInt64(dst[3], CultureInfo.InvariantCulture);
            if (time < 0 || time > 24L * 60 * 60 * 1000 * 60)
            {
                throw new ArgumentOutOfRangeException(ruleName, "The time offset is limited to one day");
            }

            DateTimeOffset dstDateTime = new(year, 1, 1, 0, 0, 0, TimeSpan.Zero);

            dstDateTime = dstDateTime.AddMonths(month);

            // with the week rules "the last" is at the 6th position, but from -1 to 5, the range is 7 places, hence the next block
            if (week < 0)
            {
                dstDateTime = dstDateTime.AddMonths(1);
            }
            else
            {
                // A positive week is made zero-based, so week 1 lands on the first matching
                // weekday on or after the first of the month.
                week--;
            }

            // Now take us to the start of the given day of the week i.e. xxx(-nth/xxxx) Sunday to kick this off
            DayOfWeek dayOfWeek = dstDateTime.DayOfWeek;
            // add is the forward distance to the wanted weekday, from 0 to 6 days; a negative
            // difference wraps around by adding 7.
            int add = day - (int)dayOfWeek;
            if (add < 0)
            {
                add = 7 + add;
            }

            dstDateTime = dstDateTime.AddDays(add);
            // Now take us to the required week of that day e.g. xxxx(1st/-4th...)  xxxx Sunday
            dstDateTime = dstDateTime.AddDays(week * 7);

            // Handle the millisecond offsets
            dstDateTime = dstDateTime.AddMilliseconds(time);

            if (isEndRule)
            {
                // Offset the end back by one hour to ensure the correct ranges are used
                dstDateTime = dstDateTime.AddHours(-1);
            }

            return dstDateTime;
        }
    }
}
