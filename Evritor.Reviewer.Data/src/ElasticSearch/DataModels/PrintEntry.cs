using Evritor.Reviewer.Common.EsMigration;
using Nest;

namespace Evritor.Reviewer.Data.ElasticSearch.DataModels
{
    /// <summary>
    /// The file a batch was printed to, as stored in the metadata index.
    /// </summary>
    public class PrintEntry : BaseRecord
    {
        [Date(Name = "@timestamp")]
        public DateTime TimeStamp { get; set; }

        [Keyword]
        public string GroupId { get; set; }

        [Keyword]
        public string BatchId { get; set; }

        [Keyword]
        public string BatchName { get; set; }

        [Date]
        public DateTime BatchEnd { get; set; }

        [Keyword]
        public string FilePath { get; set; }

        [Date]
        public DateTime Created { get; set; }
    }
}
