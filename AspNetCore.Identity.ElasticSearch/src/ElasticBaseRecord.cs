/*
 * Base Elasticsearch document for identity records. Each new instance gets a fresh GUID string id
 * and the local creation time, and it carries keyword, nested claim and soft-delete fields.
 */
using System;
using System.Collections.Generic;
using Nest;

namespace AspNetCore.Identity.ElasticSearch
{
    using Evritor.Reviewer.Common.EsMigration;

    public abstract class ElasticBaseRecord : BaseRecord
    {
        [Keyword]
        public string Id { get; set; } = Guid.NewGuid().ToString();

        [Keyword]
        public virtual string Normalized { get; set; }

        [Nested]
        public List<ElasticClaim> Claims { get; set; } = new List<ElasticClaim>();

        [Date]
        public DateTimeOffset? DeletedOn { get; set; }

        [Boolean]
        public bool Deleted { get; set; } = false;

        [Date]
        public DateTimeOffset CreatedOn { get; set; } = DateTimeOffset.Now;
    
    }
}
