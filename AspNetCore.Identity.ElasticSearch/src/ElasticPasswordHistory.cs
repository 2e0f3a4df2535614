/*
 * One earlier password hash with its date; the validator sorts these by date to check for reuse.
 */
using System;
using Nest;

namespace AspNetCore.Identity.ElasticSearch
{
    public class ElasticPasswordHistory
    {
        [Date]
        public DateTimeOffset Date { get; set; }

        [Keyword]
        public string PasswordHash { get; set; }
    }
}
