/*
 * Pairs a user's id with the user's name.
 */
namespace Evritor.Reviewer.Api.Models;

public class UserWithId
{
    public string UserId { get; set; }
    public string UserName { get; set; }
}
