/*
 * Links a user id and a site id with a Selected flag.
 */
namespace Evritor.Reviewer.Api.Models;

public class UserSite
{
    public string UserId { get; set; }
    public string SiteId { get; set; }
    public bool Selected { get; set; }
}
