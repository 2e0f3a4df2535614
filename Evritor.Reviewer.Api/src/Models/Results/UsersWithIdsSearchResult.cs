/*
 * Wraps a list of users, each pairing a user id with a name.
 */
using System.Collections.Generic;

namespace Evritor.Reviewer.Api.Models.Results;

public class UsersWithIdsSearchResult
{
    public List<UserWithId> Users { get; set; }
}
