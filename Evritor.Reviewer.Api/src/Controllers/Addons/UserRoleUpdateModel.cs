/*
 * Pairs a user id with a role id, both as plain strings.
 */
namespace Evritor.Reviewer.Api.Controllers.Addons;

public class UserRoleUpdateModel
{
    public string UserId { get; set; }
    public string RoleId { get; set; }
}
