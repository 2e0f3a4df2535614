/*
 * Maps a country code to .NET custom date and time format strings, so dates are shown in the field
 * order and clock style chosen for that code. Every method matches the code exactly and
 * case-sensitively. Any other value, including null, falls to the day-first, 24-hour default.
 */
namespace Evritor.Reviewer.Common
{
    public static class DateFormatStrings
    {
        /// <summary>
        /// "US" gives a 12-hour clock with an AM/PM designator and a month-first date, "USM" a
        /// 24-hour clock with a month-first date, and "UKM" a day-first date with the abbreviated
        /// month name, whose text depends on the formatting culture. When showTimeZone is true, zzz
        /// appends the UTC offset, for example +01:00.
        /// </summary>
        public static string LongFormat(string countryCode, bool showTimeZone)
        {
            return countryCode switch
            {
                "US" => showTimeZone ? "h:mm:ss tt MM/dd/yyyy zzz" : "h:mm:ss tt MM/dd/yyyy",
                "USM" => showTimeZone ? "HH:mm:ss MM/dd/yyyy zzz" : "HH:mm:ss MM/dd/yyyy",
                "UKM" => showTimeZone ? "HH:mm:ss dd/MMM/yyyy zzz" : "HH:mm:ss dd/MMM/yyyy",
                _ => showTimeZone ? "HH:mm:ss dd/MM/yyyy zzz" : "HH:mm:ss dd/MM/yyyy",
            };
        }

        /// <summary>
        /// Uses the same layouts as LongFormat but without seconds; showTimeZone still appends the
        /// offset.
        /// </summary>
        public static string LongFormatNosNoTimezone(string countryCode, bool showTimeZone)
        {
            return countryCode switch
            {
                "US" => showTimeZone ? "h:mm tt MM/dd/yyyy zzz" : "h:mm tt MM/dd/yyyy",
                "USM" => showTimeZone ? "HH:mm MM/dd/yyyy zzz" : "HH:mm MM/dd/yyyy",
                "UKM" => showTimeZone ? "HH:mm dd/MMM/yyyy zzz" : "HH:mm dd/MMM/yyyy",
                _ => showTimeZone ? "HH:mm dd/MM/yyyy zzz" : "HH:mm dd/MM/yyyy",
            };
        }
        /// <summary>
        /// Puts the quoted literal GMT before the offset, so a time one hour ahead of UTC ends in
        /// GMT+01:00.
        /// </summary>
        public static string LongFormatNoMs(string countryCode, bool showTimeZone)
        {
            return countryCode switch
            {
                "US" => showTimeZone ? "h:mm:ss tt MM/dd/yyyy \"GMT\"zzz" : "h:mm:ss tt MM/dd/yyyy",
                "USM" => showTimeZone ? "HH:mm:ss MM/dd/yyyy \"GMT\"zzz" : "HH:mm:ss MM/dd/yyyy",
                "UKM" => showTimeZone ? "HH:mm:ss dd/MMM/yyyy \"GMT\"zzz" : "HH:mm:ss dd/MMM/yyyy",
                _ => showTimeZone ? "HH:mm:ss dd/MM/yyyy \"GMT\"zzz" : "HH:mm:ss dd/MM/yyyy",
            };
        }
        /// <summary>
        /// The fff specifier adds milliseconds as three digits.
        /// </summary>
        public static string LongFormatWithMs(string countryCode, bool showTimeZone)
        {
            return countryCode switch
            {
                "US" => showTimeZone ? "h:mm:ss.fff tt MM/dd/yyyy \"GMT\"zzz" : "h:mm:ss.fff tt MM/dd/yyyy",
                "USM" => showTimeZone ? "HH:mm:ss.fff MM/dd/yyyy \"GMT\"zzz" : "HH:mm:ss.fff MM/dd/yyyy",
                "UKM" => showTimeZone ? "HH:mm:ss.fff dd/MMM/yyyy \"GMT\"zzz" : "HH:mm:ss.fff dd/MMM/yyyy",
                _ => showTimeZone ? "HH:mm:ss.fff dd/MM/yyyy \"GMT\"zzz" : "HH:mm:ss.fff dd/MM/yyyy",
            };

        }

        public static string ShortDateFormat(string countryCode)
        {
            return countryCode switch
            {
                "US" => "MM/dd/yyyy",
                "USM" => "MM/dd/yyyy",
                "UKM" => "dd/MMM/yyyy",
                _ => "dd/MM/yyyy",
            };
        }

        /// <summary>
        /// Only "US" gets the 12-hour clock here; "USM", "UKM" and every other code get 24-hour.
        /// </summary>
        public static string TimesFormat(string countryCode)
        {
            return countryCode == "US" ? "h:mm:ss tt" : "HH:mm:ss";
        }

        public static string TimesFormatShortWithAMPM(string countryCode)
        {
            return countryCode == "US" ? "h:mm tt" : "HH:mm";
        }

    }
}
