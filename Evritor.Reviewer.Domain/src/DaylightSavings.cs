/*
 * Daylight saving settings: an on/off flag plus start and end rule strings.
 */
namespace Evritor.Reviewer.Domain
{
    public class DaylightSavings
    {
        public bool Use { get; set; }
        public string StartRules { get; set; } = null!;
        public string EndRules { get; set; } = null!;
    }
}
