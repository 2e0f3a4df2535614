/*
 * Extends DataSection with start, end and group earliest/latest times as DateTimeOffset values, so
 * each keeps its UTC offset.
 */
namespace Evritor.Reviewer.Data.ElasticSearch.DataModels
{
    public class CardWithTimeZoneDst : DataSection
    {
        public DateTimeOffset StartTime { get; set; }

        public DateTimeOffset EndTime { get; set; }

        public DateTimeOffset GroupEarliestTime { get; set; }

        public DateTimeOffset GroupLatestTime { get; set; }
    }
}
