/*
 * Role type for the reviewer identity; it adds no members to ElasticRole.
 */
using AspNetCore.Identity.ElasticSearch;

namespace Evritor.Reviewer.Data
{
    public class ReviewerRole : ElasticRole
    {
        public ReviewerRole()
        {

        }
    }
}
