/*
 * One circular x-axis tick: optional date and time labels and a millisecond value.
 */
namespace Evritor.Reviewer.Services.ExportFormatting.Html.Models
{
    public class CircularXAxisTick
    {
        public string? TickDate { get; set; }
        public string? TickTime { get; set; }
        public long TickMilliseconds { get; set; }
    }
}
