/*
 * Process-wide date and time format strings in static settable properties, so every caller shares
 * one set and each string is null until assigned.
 */
namespace Evritor.Reviewer.Domain
{
    public static class GlobalDateFormats
    {
        public static string LongFormat { get; set; } = null!;
        public static string LongFormatWithoutTimezoneNos { get; set; } = null!;
        public static string LongFormatNoMs { get; set; } = null!;
        public static string LongFormatWithMs { get; set; } = null!;
        public static string ShortDateFormat { get; set; } = null!;
        public static string TimesFormatShortWithAMPM { get; set; } = null!;
        public static string TimesFormat { get; set; } = null!;
    }
}
