/*
 * Describes a named group stored as a "groups" document, holding a role list, a BuiltIn flag, a
 * groupInherit string and linked external groups. ElasticExternalGroup is a plain record of ids,
 * name and type for one such external group.
 */
using System.Collections.Generic;
using Nest;

namespace AspNetCore.Identity.ElasticSearch
{
    [ElasticsearchType(RelationName = "groups", IdProperty = nameof(Id))]
    public class ElasticUserRoleGroup : ElasticBaseRecord
    {
        /// <summary>
        /// Neither constructor sets Roles or ExternalGroups, so both stay null until assigned.
        /// </summary>
        public ElasticUserRoleGroup()
        {
        }

        public ElasticUserRoleGroup(string name)
        {
            Name = name;
        }
        /// <summary>
        /// Only Name is mapped as a keyword; the other properties use default mapping.
        /// </summary>
        [Keyword]
        public string Name { get; set; }
        public List<ElasticRole> Roles { get; set; }
        public bool BuiltIn { get; set; }
        public string groupInherit { get; set; }
        public List<ElasticExternalGroup> ExternalGroups { get; set; }
    }

    public class ElasticExternalGroup
    {
        /// <summary>
        /// Site - Group relation 
        /// </summary>
        public string GroupId { get; set; }

        /// <summary>
        /// Site - Group relation 
        /// </summary>
        public string SiteId { get; set; }

        public string ExternalType { get; set; }
        public string Id { get; set; }
        public string Name { get; set; }
    }
}
