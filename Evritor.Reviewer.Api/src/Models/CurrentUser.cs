/*
 * Carries the name of the current user as a single string.
 */
namespace Evritor.Reviewer.Api.Models
{
    public class CurrentUser
    {
        public string Name { get; set; }
    }
}
