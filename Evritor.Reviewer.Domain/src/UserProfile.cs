/*
 * Links a user id to the group ids it covers.
 */
using System.Collections.Generic;

namespace Evritor.Reviewer.Domain
{
    public class UserProfile
    {
        public string UserId { get; set; } = null!;
        public List<string> GroupIds { get; set; } = null!;
    }
}
