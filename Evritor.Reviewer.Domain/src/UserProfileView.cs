/*
 * A user id with the group rows shown in its profile.
 */
using System.Collections.Generic;

namespace Evritor.Reviewer.Domain
{
    public class UserProfileView
    {
        public UserProfileView()
        {
            // Runs after the null initializer, so the list starts empty, not null.
            this.GroupsProfileView = new List<GroupUserProfileView>();
        }
        public string UserId { get; set; } = null!;

        public List<GroupUserProfileView> GroupsProfileView { get; set; } = null!;
    }
}
