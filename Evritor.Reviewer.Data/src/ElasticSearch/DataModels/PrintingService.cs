using Evritor.Reviewer.Common.EsMigration;
using Nest;

namespace Evritor.Reviewer.Data.ElasticSearch.DataModels
{
    /// <summary>
    /// A data-collection service that prints for the web service: its id, and the SignalR
    /// connection it is reached on now.
    /// </summary>
    public class PrintingService : BaseRecord
    {
        [Date(Name = "@timestamp")]
        public DateTime TimeStamp { get; set; }

        [Keyword]
        public string ServicesId { get; set; }

        [Keyword]
        public string ConnectionId { get; set; }
    }
}
