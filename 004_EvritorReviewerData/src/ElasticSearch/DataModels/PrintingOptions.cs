using Evritor.Reviewer.Common.EsMigration;
using Nest;

namespace Evritor.Reviewer.Data.ElasticSearch.DataModels
{
    /// <summary>
    /// The print settings of one group ("Default" for the settings every other group starts from),
    /// as stored in the metadata index.
    /// </summary>
    public class PrintingOptions : BaseRecord
    {
        [Date(Name = "@timestamp")]
        public DateTime TimeStamp { get; set; }

        [Keyword]
        public string GroupId { get; set; }

        /// <summary>
        /// The group's own header image, base64-encoded; empty when it uses the shared one.
        /// </summary>
        public string PrintImage { get; set; }

        /// <summary>
        /// Which details a print shows, by feature name.
        /// </summary>
        public List<KeyValuePair<string, bool>> PrintDetailFeatures { get; set; }
    }
}
