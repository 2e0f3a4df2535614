/*
 * Carries the result of one user-name search: the search text, the total match count, a LoadMore
 * flag and the names returned.
 */
using System.Collections.Generic;

namespace Evritor.Reviewer.Api.Models.Results;

public class UserSearchResult
{
    public string SearchText { get; set; }

    public int TotalCount { get; set; }

    public bool LoadMore { get; set; }

    public List<string> UserNames { get; set; }
}
