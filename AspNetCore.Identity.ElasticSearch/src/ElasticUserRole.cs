/*
 * Links a user to a role as a separate "user_roles" document, with the normalized role name and
 * user id stored as exact-match keywords and the document id taken from Id.
 */
using Nest;
using JoinField = Nest.JoinField;

namespace AspNetCore.Identity.ElasticSearch
{
    [ElasticsearchType(RelationName = "user_roles", IdProperty = nameof(Id))]
    public class ElasticUserRole : ElasticBaseRecord
    {
        public ElasticUserRole(string normalizedRoleName, string userId)
        {
            NormalizedRoleName = normalizedRoleName;
            UserId = userId;
        }

        [Keyword]
        public string NormalizedRoleName { get; set; }

        [Keyword]
        public string UserId { get; set; }
    }
}
