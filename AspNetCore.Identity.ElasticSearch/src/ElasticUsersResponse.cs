/*
 * Holds a list of users of type T together with a total count.
 */
using System.Collections.Generic;

namespace AspNetCore.Identity.ElasticSearch
{
    public class ElasticUsersResponse<T>
    {
        public long TotalCount { get; set; }
        public List<T> Users { get; set;  }
    }
}
