/*
 * Plain data holders for channel excursions: a per-channel summary list giving each channel's
 * excursion count and total duration, kept alongside the individual excursion records with their
 * start, end, type, limits and formatted values.
 */
namespace Evritor.Reviewer.Services.ExportFormatting
{
    public class ChannelExcursionsInfoWithSummary
    {
        public List<ChannelExcursionSummary> ChannelExcursionSummaryList {get; set;}
        public List<DataExcursion> Excursions { get; set; }
    }

    public class ChannelExcursionSummary
    {
        public Domain.Channels.Channel Channel { get; set; }
        /// <summary>
        /// Held as a long number, while DataExcursion.Duration is kept as a string; nothing in
        /// these types fixes a unit.
        /// </summary>
        public long TotalExcursionsDuration { get; set; }
        public int NumberOfExcursions { get; set; }

    }

    public class DataExcursion
    {
        public Domain.Channels.Channel Channel { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public string Duration { get; set; }
        public string Type { get; set; }
        public double LowerLimit { get; set; }
        public double UpperLimit { get; set; }
        public string MinMaxValue { get; set; }
    }
}
