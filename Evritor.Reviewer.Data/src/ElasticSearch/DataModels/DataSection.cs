/*
 * Base of both Card types: group and instrument identifiers, names and a description as plain
 * strings, with no mapping attributes.
 */
using Evritor.Reviewer.Data.ElasticSearch.DataModels;

namespace Evritor.Reviewer.Data.ElasticSearch.DataModels
{
    public class DataSection
    {
        public string GroupId { get; set; }

        public string InstrumentName { get; set; }

        public string InstrumentAddress { get; set; }

        public string MacAddr { get; set; }

        public string GroupName { get; set; }

        public string Description { get; set; }
    }
}
