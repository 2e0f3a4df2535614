/*
 * MigrationTask records the progress of migrating one index. The other classes map a search
 * response read with Newtonsoft.Json: items under hits.hits carry _index, _type, _id and _source
 * into TaskItem, and _source is read as TaskItemDetail, holding Nest's TaskInfo and an
 * Elasticsearch.Net ServerError.
 */
using Newtonsoft.Json;
using Nest;
using System;
using Elasticsearch.Net;

namespace Evritor.Reviewer.Api.Migration.Data
{
    public class MigrationTask
    {
        public IndicesResponse Indice { get; set; }

        public bool Running { get; set; }

        public DateTime? Start { get; set; }

        public DateTime? End { get; set; }

        public bool Finished { get; set; }

        /// <summary>
        /// MigrationData.MigratedDocumentsCount reads this only for unfinished tasks; finished
        /// tasks count their index's full DocCount instead.
        /// </summary>
        public long RunningTaskDocumentCount { get; set; }

        public bool IsValid { get; set; }

        public string ErrorMessage { get; set; }
    }

    public class QueryTaskResponse
    {
        [JsonProperty(PropertyName = "hits")]
        public TaskHit Hits { get; set; }
    }

    public class TaskHit
    {
        [JsonProperty(PropertyName = "hits")]
        public System.Collections.Generic.List<TaskItem> Tasks { get; set; }
    }

    public class TaskItem
    {
        [JsonProperty(PropertyName = "_index")]
        public string Index { get; set; }

        [JsonProperty(PropertyName = "_type")]
        public string Type { get; set; }

        [JsonProperty(PropertyName = "_id")]
        public string TaskId { get; set; }

        [JsonProperty(PropertyName = "_source")]
        public TaskItemDetail Task { get; set; }
    }

    public class TaskItemDetail
    {
        public bool Completed { get; set; }
        public TaskInfo Task { get; set; }

        public ServerError ServerError { get; set; }
    }
}
