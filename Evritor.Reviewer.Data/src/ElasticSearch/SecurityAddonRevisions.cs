/*
 * Maps a revision record to Elasticsearch: a "@timestamp" date and two revision strings, with
 * document ids taken from Id.
 */
using System;
using AspNetCore.Identity.ElasticSearch;
using Nest;

namespace Evritor.Reviewer.Data.ElasticSearch
{
    [ElasticsearchType(RelationName = "revisions", IdProperty = "Id")]
    public class SecurityAddonRevisions : ElasticBaseRecord
    {
        [Date(Name = "@timestamp")]
        public DateTime TimeStamp { get; set; }

        /// <summary>
        /// Keyword fields are not analyzed, so term searches must match the whole revision string
        /// exactly.
        /// </summary>
        [Keyword]
        public string ConfigRevisionNumber { get; set; }

        [Keyword]
        public string SecurityRevisionNumber { get; set; }
    }
}
