using System.Collections.Generic;
using AspNetCore.Identity.ElasticSearch;

namespace Evritor.Reviewer.Data
{
    /// <summary>
    /// Identity user kept in the search index, extended with a free-form data dictionary.
    /// </summary>
    public class ReviewerUser : ElasticUser
    {
        ///<summary>
        /// Gets or sets the user data.
        ///</summary>
        public Dictionary<string, object> UserData { get; set; }

        ///<summary>
        /// Gets or sets whether the user sees only the views of their own sites, and none that no
        /// site holds.
        ///</summary>
        public bool UsersCantSeeUnassignedViews { get; set; }

        ///<summary>
        /// Initializes a new instance of the "ReviewerUser" class.
        ///</summary>
        public ReviewerUser()
        {

        }
    }
}
