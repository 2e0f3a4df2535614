using Evritor.Reviewer.Common.EsMigration;
using Nest;

namespace Evritor.Reviewer.Data.ElasticSearch.DataModels
{
    /// <summary>
    /// A printer as stored in the metadata index (document type "printer"); the name is the lookup
    /// key, and ServicesId names the printing service that reaches it.
    /// </summary>
    public class Printer : BaseRecord
    {
        [Date(Name = "@timestamp")]
        public DateTime TimeStamp { get; set; }

        [Keyword]
        public string PrinterName { get; set; }

        [Boolean]
        public bool Selected { get; set; }

        [Keyword]
        public string ServicesId { get; set; }
    }
}
