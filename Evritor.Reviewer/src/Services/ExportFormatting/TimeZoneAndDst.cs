using System;

namespace Evritor.Reviewer.Services.ExportFormatting
{
    public class DaylightSavingsTimes
    {
        /// <summary>
        /// DST start time and day for the year in UTC
        /// </summary>
        public DateTimeOffset DstStart { get; set; }

        /// <summary>
        /// DST end time and day for the year in UTC
        /// </summary>
        public DateTimeOffset DstEnd { get; set; }
    }
    public static class TimeZoneAndDst
    {
        private const string IsoFormatValue = "yyyy-MM-ddTHH:mm:ss.fffzzz";

        /// <summary>
        /// Default ISO formatting string
        /// </summary>
        public static string IsoFormat { get { return IsoFormatValue; } }

        /// <summary>
        /// Builds the start and end transitions of the given year from two rule strings; both are
        /// compared as zero-offset values.
        /// </summary>
        public static DaylightSavingsTimes DstRuleAsDateTime(int year, string startRule, string endRule)
        {
            RuleId(year, startRule, endRule);

            DaylightSavingsTimes dstRule = new DaylightSavingsTimes()
            {
                DstStart = ConvertDstRule(year, startRule, false),
                DstEnd = ConvertDstRule(year, endRule, true)
            };

            return dstRule;
        }

        /// <summary>
        /// Converts a UTC <see cref="DateTimeOffset"/> to the local time using the local offset, then determining
        /// if the converted value is in Daylight Savings Time (DST).
        /// </summary>
        /// <param name="dateTimeParam">UTC <see cref="DateTimeOffset"/></param>
        /// <param name="offset">The <see cref="TimeZoneInfo.BaseUtcOffset"/></param>
        /// <param name="useDst">Is DST in effect for the local timezone?</param>
        /// <param name="startRule">The <see cref="TimeZoneInfo.TransitionTime"/> for the beginning of DST.</param>
        /// <param name="endRule">The <see cref="TimeZoneInfo.TransitionTime"/> for the end of DST.</param>
        /// <returns>The <see cref="DateTimeOffset"/> in the local timezone, with the <see cref="DateTimeOffset.Offset"/> for the
        /// local timezone.</returns>
        public static DateTimeOffset ConvertToLocalTime(DateTimeOffset dateTimeParam, int offset, bool useDst, string startRule, string endRule)
        {
            // Keeps the clock value of the input and treats it as UTC, whatever offset the input
            // carried.
            DateTimeOffset localTime = new DateTimeOffset(dateTimeParam.DateTime, TimeSpan.Zero);

            // Use the UTC time to determine if the DST rule should be used
            bool isInDst = IsInDaylightSavingsTime(localTime, useDst, startRule, endRule, localTime.AddMilliseconds(offset));

            // For example, offset -18000000 gives -05:00, or -04:00 when in DST.
            return localTime.ToOffset(LocalOffsetFromUtc(offset, isInDst));
        }

        /// <summary>
        /// Converts a PGA time offset to a <see cref="TimeSpan"/>.
        /// </summary>
        /// <param name="offset">The time offset in milliseconds.</param>
        /// <param name="isInDst">Is the result is within DST?</param>
        /// <returns>A <see cref="TimeSpan"/> representing the time offset.</returns>
        private static TimeSpan LocalOffsetFromUtc(int offset, bool isInDst)
        {
            // DST always adds exactly one hour (3600000 ms) to the base offset.
            if (isInDst)
            {
                offset += 3600000;
            }

            TimeSpan retVal;

            if (offset == 0)
            {
                retVal = new TimeSpan(0, 0, 0);
            }
            else
            {
                // Offset is in milliseconds; integer division drops seconds. For example,
                // -12600000 gives -210 minutes, which is -3 hours and -30 minutes.
                int minuteOffset = offset / 60000;
                int utcHoursOffset = minuteOffset / 60;
                minuteOffset = minuteOffset % 60;
                retVal = new TimeSpan(utcHoursOffset, minuteOffset, 0);
            }

            return retVal;
        }

        /// <summary>
        /// Returns true only when useDst is set and localTime falls in [DstStart, DstEnd) of the
        /// UTC year. If start is not before end, it is never true.
        /// </summary>
        public static bool IsInDaylightSavingsTime(DateTimeOffset utc, bool useDst, string startRule, string endRule, DateTimeOffset localTime)
        {
            bool isInDst = false;
            if (useDst)
            {
                DaylightSavingsTimes dstRule = DstRuleAsDateTime(utc.Year, startRule, endRule);
                // Both sides hold zero offsets, so this compares the standard-time clock with the
                // rule clock.
                if (localTime >= dstRule.DstStart && localTime < dstRule.DstEnd)
                {
                    isInDst = true;
                }
            }

            return isInDst;
        }

        /// <summary>
        /// Formats a year and its DST rules into a colon-separated rule ID.
        /// </summary>
        private static string RuleId(int year, string startRule, string endRule)
        {
            return (string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}:{1}:{2}", year, startRule, endRule));
        }

        /// <summary>
        /// Converts a PGA dst (start or end) rule string into a DateTimeOffset
        /// </summary>
        /// <param name="rule">A string in the format "month,weeksofmonth,dayofweek,timeoffset" where
        /// "month" is 0 - 11</param>
        /// <returns>A DateTimeOffset representing the rule.</returns>
        private static DateTimeOffset ConvertDstRule(int year, string rule, bool isEndRule)
        {
            string ruleError = isEndRule ? "endRule" : "startRule";
            // Expects at least four comma-separated fields; otherwise indexing or conversion
            // throws.
            string[] parm = rule.Split(',');
            int month = Convert.ToInt32(parm[0], System.Globalization.CultureInfo.InvariantCulture);
            if (month < 0 || month > 11)
            {
                throw new ArgumentOutOfRangeException(ruleError, "The month value must be between 0 and 11");
            }

            int weekOfMonth = Convert.ToInt32(parm[1], System.Globalization.CultureInfo.InvariantCulture);
            if (weekOfMonth < -3 || weekOfMonth > 5)
            {
                throw new ArgumentOutOfRangeException(ruleError, "The week value must be between -3 and 5");
            }

            if (Convert.ToInt32(parm[2], System.Globalization.CultureInfo.InvariantCulture) < 1 || Convert.ToInt32(parm[2], System.Globalization.CultureInfo.InvariantCulture) > 7)
            {
                throw new ArgumentOutOfRangeException(ruleError, "The day value must be between 1 and 7");
            }

            // Maps the 1–7 rule day to DayOfWeek, where Sunday is 0.
            int dayOfWeek = Convert.ToInt32(parm[2], System.Globalization.CultureInfo.InvariantCulture) - 1;

            Int64 offset = Convert.ToInt64(parm[3], System.Globalization.CultureInfo.InvariantCulture);
            if (offset < 0 || offset > 5184000000)
            {
                throw new ArgumentOutOfRangeException(ruleError, "The time offset is limited to one day");
            }

            // Create a DateTimeOffset for the transition date/time in UTC
            DateTimeOffset dstTransition = new DateTimeOffset(year, 1, 1, 0, 0, 0, TimeSpan.Zero);
            dstTransition = dstTransition.AddMonths(month);

            // A negative week counts back from the first day of the next month. For example, -1
            // gives the last matching weekday of the rule's month.
            if (weekOfMonth < 0)
            {
                dstTransition = dstTransition.AddMonths(1);
            }
            else
            {
                // Makes week 1 mean the first occurrence, with no extra weeks added.
                weekOfMonth--;
            }

            // Find the day of the month:  start with the day of the week of day 1.
            DayOfWeek firstDayOfMonth = dstTransition.DayOfWeek;

            // Gives the days from the 1st to the first matching weekday, wrapped into 0–6.
            int dayOfMonth = dayOfWeek - (int)firstDayOfMonth;
            if (dayOfMonth < 0)
            {
                dayOfMonth = 7 + dayOfMonth;
            }

            // For example, 2024 with rule "2,2,1,7200000": March 1 is a Friday, so this lands on
            // March 3. Adding one week gives March 10, and the offset gives 02:00.
            dstTransition = dstTransition.AddDays(dayOfMonth);
            dstTransition = dstTransition.AddDays(weekOfMonth * 7); // Add rule day/week
            dstTransition = dstTransition.AddMilliseconds(offset);

            if (isEndRule)
            {
                // Fixes off-by-one when converting dates within the DST range.
                dstTransition = dstTransition.AddHours(-1);
            }

            return dstTransition;
        }
    }
}
