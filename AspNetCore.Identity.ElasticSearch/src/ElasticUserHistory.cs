/*
 * Defines the log record kept for a user event and a result type that carries a batch of such
 * records together with a total count.
 */
using System;
using System.Collections.Generic;
using Nest;

namespace AspNetCore.Identity.ElasticSearch
{
    [ElasticsearchType(RelationName = "logs", IdProperty = nameof(Id))]
    public class ElasticUserHistory : ElasticBaseRecord
    {
        /// <summary>
        /// Gets or sets the id of the user.
        /// </summary>
        [Keyword]
        public string UserId { get; set; }

        [Date]
        public DateTimeOffset Date { get; set; }

        /// <summary>
        /// The keyword mapping keeps LogType unanalysed, so term queries match it only as a whole
        /// exact value.
        /// </summary>
        [Keyword]
        public string LogType { get; set; }

        public string Result { get; set; }

        public string Description { get; set; }
        public string ReasonDiff { get; set; }
        public string IpFrom { get; set; }

    }

    public class ElasticUserHistoryResponse
    {
        public long TotalCount { get; set; }
        public List<ElasticUserHistory> Logs { get; set; }
    }
}
