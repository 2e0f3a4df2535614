/*
 * An Elasticsearch document of type customGroupRecord that adds to BaseGroupRecord a name, site,
 * channel and instrument lists, message types, misfired reports, a deleted flag, a sample interval
 * and a batch scope. QueryField copies Name as standard-analyzed text for searching.
 */
using Evritor.Reviewer.Domain.Enumerations;
using Nest;

namespace Evritor.Reviewer.Data.ElasticSearch.DataModels
{
    [ElasticsearchType(RelationName = "customGroupRecord")]
    public class CustomGroupRecord : BaseGroupRecord
    {
        /// <summary>
        /// The date format accepts a zone name, or a numeric zone offset with optional fractional seconds.
        /// </summary>
        [Date(Name = "@timestamp", Format = "yyyy-MM-dd'T'HH:mm:sszz||strict_date_optional_time")]
        public DateTime TimeStamp { get; set; }

        [Keyword]
        public string Name { get; set; }

        [Text(Analyzer = "standard", Fielddata = true)]
        public string QueryField => Name;

        public List<CustomChannelRecord> Channels { get; set; }

        /// <summary>
        /// The nested mapping keeps each instrument's fields together, so a query matches group and
        /// instrument names within the same instrument rather than across different ones.
        /// </summary>
        [Nested]
        public List<CustomInstrumentRecord> CustomInstruments { get; set; }

        public List<string> MessagesTypes { get; set; }

        public bool Deleted { get; set; }

        [Keyword]
        public string SiteId { get; set; }

        public List<MisfiredReport> MisfiredReports {get;set;}

        public int EstimatedRawDataSampleInterval {get;set;}
        
        public BatchScope BatchScope {get;set;}
    }
}
