/*
 * Reads the JSON body of an Elasticsearch delete-by-query response into properties, matched by the
 * JsonProperty names. Deleted counts the documents removed and Total the documents the query
 * matched.
 */
using Newtonsoft.Json;

namespace Evritor.Reviewer.Data.ElasticSearch.DataModels
{
    /// <summary>
    /// Model to read json from ES delete by query API responses.
    /// </summary>
    public class ElasticSearchDeleteByQueryResponse
    {
        [JsonProperty(PropertyName = "took")]
        public int Took { get; set; }

        [JsonProperty(PropertyName = "timed_out")]
        public bool TimedOut { get; set; }

        [JsonProperty(PropertyName = "deleted")]
        public int Deleted { get; set; }

        [JsonProperty(PropertyName = "batches")]
        public int Batches { get; set; }

        /// <summary>
        /// Counts documents that changed after the query began, which were therefore not deleted.
        /// </summary>
        [JsonProperty(PropertyName = "version_conflicts")]
        public int VersionConflicts { get; set; }

        [JsonProperty(PropertyName = "noops")]
        public int Noops { get; set; }

        [JsonProperty(PropertyName = "throttled_millis")]
        public int ThrottledMillis { get; set; }

        [JsonProperty(PropertyName = "total")]
        public int Total { get; set; }
    }
}
