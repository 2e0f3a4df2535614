using Newtonsoft.Json;

namespace Evritor.Reviewer.Data.ElasticSearch.DataModels
{
    /// <summary>
    /// JSON response from ES websevice for creation/deletion.
    /// </summary>
    public class ElasticSearchAcknowledgement
    {
        /// <summary>
        /// Set from the "acknowledged" flag in the reply; false when the field is absent.
        /// </summary>
        [JsonProperty(PropertyName = "acknowledged")]
        public bool Acknowledged { get; set; }
    }
}
