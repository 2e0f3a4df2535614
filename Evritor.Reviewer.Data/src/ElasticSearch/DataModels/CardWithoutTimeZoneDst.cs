/*
 * Holds the same four times as CardWithTimeZoneDst, but as plain DateTime values with no UTC
 * offset.
 */
namespace Evritor.Reviewer.Data.ElasticSearch.DataModels
{
    public class CardWithoutTimeZoneDst : DataSection
    {
        public DateTime StartTime { get; set; }

        public DateTime EndTime { get; set; }

        public DateTime GroupEarliestTime { get; set; }

        public DateTime GroupLatestTime { get; set; }
    }
}
