/*
 * Models a site stored as a "sites" document, with a required keyword name and its external
 * groups. ElasticUserSiteOption copies a site and adds an Inherited flag.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Evritor.Reviewer.Common.Signature;
using Nest;

namespace AspNetCore.Identity.ElasticSearch
{
    /// <summary>
    /// Represents User Site.
    /// </summary>
    [ElasticsearchType(RelationName = "sites", IdProperty = nameof(Id))]
    public class ElasticUserSite : ElasticBaseRecord
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ElasticUserSite"/> class.
        /// </summary>
        public ElasticUserSite()
        {
        }

        public ElasticUserSite(string name)
        {
            Name = name;
        }

        /// <summary>
        /// Copies Name, Id and the ExternalGroups reference. The list is shared rather than cloned,
        /// so edits to it show in both objects. A null site leaves every property unset.
        /// </summary>
        public ElasticUserSite(ElasticUserSite site)
        {
            if (site != null)
            {
                Name = site.Name;
                ExternalGroups = site.ExternalGroups;
                Id = site.Id;
            }
        }

  
        /// <summary>
        /// With AllowEmptyStrings false, data-annotation validation rejects null, empty and
        /// whitespace-only names.
        /// </summary>
        [Keyword]
        [Payload("name")]
        [Required(AllowEmptyStrings = false)]
        public string Name { get; set; }

        public List<ElasticExternalGroup> ExternalGroups { get; set; }
    }

    public class ElasticUserSiteOption : ElasticUserSite
    {
        public ElasticUserSiteOption(ElasticUserSite site) : base(site)
        {
        }

        public bool Inherited { get; set;  }
    }
}
