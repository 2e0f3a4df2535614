using System;
using System.Runtime.Caching;
using System.Globalization;

namespace Evritor.Data.Uhh
{
    public static class TimeZoneAndDst
    {
        private static readonly ObjectCache Cache = MemoryCache.Default;
        private static readonly CacheItemPolicy Policy = new CacheItemPolicy
        {
            // Sliding - amount of time cached even if the item has not been accessed
            // Absolute - date and time at which cache will be removed - item is cached even if cache entry changes
            // 1 hour seems like a reasonable way to ensure that we can process a large file even if it causes the cache to timeout
            // while it is still being processed. Effectively cache is removed 1 hour after the last time it was accessed.
            SlidingExpiration = new TimeSpan(hours: 1, minutes: 0, seconds: 0)
        };

        private const string IsoFormatValue = "yyyy-MM-ddTHH:mm:ss.fffzzz";

        public static string IsoFormat => IsoFormatValue;

        /// <summary>
        /// Results are cached per year and rule strings, so repeated conversions skip reparsing.
        /// </summary>
        public static DaylightSavingsTimes DstRuleAsDateTime(int year, string startRule, string endRule)
        {
            // Check for cached timeZone status details
            string ruleId = RuleId(year, startRule, endRule);
            DaylightSavingsTimes dst = Cache[ruleId] as DaylightSavingsTimes;
            if (dst != null)
            {
                return dst;
            }

            // Not cached, add new entry 
            dst = new DaylightSavingsTimes()
            {
                DstStart = ConvertDstRule(year, startRule, false),
                DstEnd = ConvertDstRule(year, endRule, true)
            };

            // Note sliding policy should always be used in case there are extended periods
            // of inactivity whilst we are processing a file.
            Cache.Set(ruleId, dst, Policy);
            return dst;
        }

        /// <summary>
        /// The wall-clock part of the input is treated as UTC. Offset is in milliseconds from UTC,
        /// and DST is tested against UTC plus that offset.
        /// </summary>
        public static DateTimeOffset ConvertToLocalTime(DateTimeOffset dateTimeParam, int offset, bool useDst, string startRule, string endRule)
        {
            // Get datetime relative to a +00 offset. This is so we can calculate whether it falls in or out of DST.
            DateTimeOffset timeInTz = new DateTimeOffset(dateTimeParam.DateTime, TimeSpan.Zero);
            bool isInDaylightSavingsTime = IsInDaylightSavingsTime(timeInTz, useDst, startRule, endRule,
                timeInTz.AddMilliseconds(offset));

            // See what the localTime in this settings requires as a datetime format offset
            return timeInTz.ToOffset(LocalOffsetFromUtc(offset, isInDaylightSavingsTime));
        }

        private static TimeSpan LocalOffsetFromUtc(int offset, bool isInDst)
        {
            // isInDst is passed in because we need to be able to alter the time zone according to dst - eg the "US/Central" tz

            // Offset is in milliseconds. Add 1 hour if dst is active on the changed time.
            if (isInDst)
            {
                // A DST shift of exactly one hour is assumed.
                offset += 3600000;
            }

            TimeSpan tzOffset;
            // Get the offset for the requested time zone. 
            if (offset == 0)
            {
                tzOffset = new TimeSpan(0, 0, 0);
            }
            else
            {
                // Integer division truncates toward zero, so negative offsets give a negative
                // hours and minutes pair, e.g. -19800000 gives -5 h -30 min.
                int minutes = offset / 60000;
                int hours = minutes / 60;
                minutes %= 60;

                tzOffset = new TimeSpan(hours, minutes, 0);
            }

            return tzOffset;
        }

        public static bool IsInDaylightSavingsTime(DateTimeOffset utc, bool useDst, string startRule, string endRule, DateTimeOffset localTime)
        {
            if (useDst)
            {

                // The rules are resolved for the UTC year, so a local time near New Year is tested
                // against that year's window.
                DaylightSavingsTimes dst = DstRuleAsDateTime(utc.Year, startRule, endRule);

                // north in  : start < end
                if (dst.DstStart < dst.DstEnd)
                {
                    if (localTime >= dst.DstStart && localTime < dst.DstEnd)
                    {
                        return true;
                    }
                }

                // south in
                else
                {
                    // When the start falls after the end, as in the southern hemisphere, DST spans
                    // the new year, so either side counts.
                    if (localTime >= dst.DstStart || localTime < dst.DstEnd)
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
        /// The rule is "month,week,day,ms". Month is 0-11, day 1-7 counts from Sunday, and a
        /// negative week counts back from the month end. Missing parts throw
        /// IndexOutOfRangeException, and non-numeric parts throw FormatException.
        /// </summary>
        private static DateTimeOffset ConvertDstRule(int year, string rule, bool isEndRule)
        {
            string errMsg = (isEndRule) ? "endRule" : "startRule";
            string[] dstParts = rule.Split(',');

            //Overall validation
            int month = Convert.ToInt32(dstParts[0], CultureInfo.InvariantCulture);
            if (month < 0 || month > 11)
            {
                throw new ParserException($"{errMsg}: The month value must be between 0 and 11");
            }

            int week = Convert.ToInt32(dstParts[1], CultureInfo.InvariantCulture);
            if (week < -5 || week > 5)
            {
                throw new ParserException($"{errMsg}: The week value must be between -5 and 5");
            }

            if (Convert.ToInt32(dstParts[2], CultureInfo.InvariantCulture) < 1 ||
                Convert.ToInt32(dstParts[2], CultureInfo.InvariantCulture) > 7)
            {
                throw new ParserException($"{errMsg}: The day value must be between 1 and 7");
            }
            int day = Convert.ToInt32(dstParts[2], CultureInfo.InvariantCulture) - 1; //zero based day here. Sun Mon Tues Wed Thurs Fri Sat = 0 1 2 3 4 5 6

            long timeOffset = Convert.ToInt64(dstParts[3], CultureInfo.InvariantCulture);
            // The limit is in milliseconds, allowing 60 days despite the message.
            if (timeOffset < 0 || timeOffset > 5184000000)
            {
                throw new ParserException($"{errMsg}: The time offset is limited to one day");
            }

            // Based on https://nodatime.org/3.0.x/userguide/recurrence#complex-recurrence-rules
            DateTimeOffset result = new DateTimeOffset(year, 1, 1, 0, 0, 0, TimeSpan.Zero);
            result = result.AddMonths(month);               // e.g. June

            // Need to add 1 to all week figures to make maths work but -1 first to restore valid 1-5 range.
            if (week < 0)
            {
                // For negative weeks, start from the first of the next month; adding week*7 then
                // steps back. For example, -1 lands on the last matching day.
                result = result.AddMonths(1);               // Need first day of following month
            }
            else
            {
                week--;                                     // 1st week is 0
            }

            DayOfWeek firstDayOfCurrentMonth = result.DayOfWeek;

            // Calc day offset which may be -ve
            int daysOffset = day - (int)firstDayOfCurrentMonth;
            if (daysOffset < 0)
            {
                // Moves forward to the first matching weekday on or after the 1st.
                daysOffset = 7 + daysOffset;
            }

            result = result.AddDays(daysOffset);            // Day in day of week e.g. Mon
            result = result.AddDays(week * 7);              // in x week
            result = result.AddMilliseconds(timeOffset);    // With 01:30 time

            // Compensate for clock back so that we know when dst time window ends
            if (isEndRule)
            {
                // The window closes at the old local time, one hour before the rule's time.
                result = result.AddHours(-1);
            }

            return result;
        }
    }
}
