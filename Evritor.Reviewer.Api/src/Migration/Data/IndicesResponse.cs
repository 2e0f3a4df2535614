using Newtonsoft.Json;

namespace Evritor.Reviewer.Api.Migration.Data
{
    /// <summary>
    /// One index of the previous database as its index list (_cat/indices, sizes in bytes) gives it.
    /// </summary>
    public class IndicesResponse
    {
        [JsonProperty("health")]
        public string Health { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("index")]
        public string Index { get; set; }

        [JsonProperty("docs.count")]
        public long DocCount { get; set; }

        [JsonProperty("store.size")]
        public long Size { get; set; }
    }
}
