/*
 * Reads the snapshot create/delete response. The outer object's "snapshot" key holds an
 * ElasticSearchSnapshot with the name, UUID, version, index names, state, start and end times and
 * duration.
 */
using Newtonsoft.Json;

namespace Evritor.Reviewer.Data.ElasticSearch.DataModels
{
    /// <summary>
    /// JSON response from ES webservice for create/delete snapshot.
    /// </summary>
    public class ElasticSearchSnapShotResponse
    {
        [JsonProperty(PropertyName = "snapshot")]
        public ElasticSearchSnapshot Snapshot { get; set; }
    }

    /// <summary>
    /// JSON object describing an ES snapshot.
    /// </summary>
    public class ElasticSearchSnapshot
    {
        /// <summary>
        /// Here the JSON key "snapshot" is the snapshot's name, while in the outer class the same
        /// key holds the whole object.
        /// </summary>
        [JsonProperty(PropertyName = "snapshot")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "uuid")]
        public string Uuid { get; set; }

        /// <summary>
        /// The numeric form of the version, read from "version_id", while Version holds the text
        /// form.
        /// </summary>
        [JsonProperty(PropertyName = "version_id")]
        public int Version_Id { get; set; }

        [JsonProperty(PropertyName = "version")]
        public string Version { get; set; }

        [JsonProperty(PropertyName = "indices")]
        public string[] Indices { get; set; }

        [JsonProperty(PropertyName = "state")]
        public string State { get; set; }

        [JsonProperty(PropertyName = "start_time")]
        public DateTime Start { get; set; }

        [JsonProperty(PropertyName = "end_time")]
        public DateTime End { get; set; }

        /// <summary>
        /// A number of milliseconds, per its JSON key, unlike Start and End, which are read as
        /// DateTime values.
        /// </summary>
        [JsonProperty(PropertyName = "duration_in_millis")]
        public int Duration { get; set; }
    }
}
