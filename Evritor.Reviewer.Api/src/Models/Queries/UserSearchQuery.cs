/*
 * Carries one free-text search string, with no attribute rules beyond ValidatedModel.
 */
using Evritor.Reviewer.Api.Models.Validation;

namespace Evritor.Reviewer.Api.Models.Queries
{
    public class UserSearchQuery : ValidatedModel
    {
        public string QuickSearch { get; set; }
    }
}
