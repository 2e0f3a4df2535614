/*
 * Request body naming a user, a group, and whether to select it.
 */
namespace Evritor.Reviewer.Api.Models
{
    public class UserGroup
    {
        public string UserId { get; set; }
        public string GroupId { get; set; }
        public bool Selected { get; set; }
    }
}
