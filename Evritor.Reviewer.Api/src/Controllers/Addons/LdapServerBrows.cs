/*
 * Plain data holders for browsing a directory server. Paged search responses and paged group lists
 * each keep a total count, page number, a load-more flag and a byte-array cookie. Group results
 * also record the search text that produced them. Organization units form a tree through their
 * Children lists.
 */
using System.Collections.Generic;
using System.DirectoryServices.Protocols;

namespace Evritor.Reviewer.Api.Controllers.Addons
{
    public class PagedResult
    {
        public PagedResult()
        {
            // Starts as an empty list, so responses can be appended without a null check.
            SearchResponses = new List<SearchResponse>();
        }
        public int TotalCount { get; set; }
        public int PageNumber { get; set; }
        public bool LoadMore { get; set; }
        public byte[] Cookie { get; set; }
        public List<SearchResponse> SearchResponses { get; set; }
    }
    public class GroupResult
    {
        public string SearchText { get; set; }
        public int TotalCount { get; set; }
        public int PageNumber { get; set; }
        public bool LoadMore { get; set; }
        public byte[] Cookie { get; set; }
        public List<LdapGroup> Response { get; set; }
    }
    public class OrganizationUnit
    {
        public OrganizationUnit()
        {
            Children = new List<OrganizationUnit>();
        }

        /// <summary>
        /// Read-only alias of Ou, so setting Ou also changes Id.
        /// </summary>
        public string Id { get { return Ou; } }
        public string Title { get; set; }
        public string Ou { get; set; }
        public List<OrganizationUnit> Children { get; set; }
    }
}
