using System.Collections.Generic;
using Evritor.Reviewer.Api.Models.Validation;
using Evritor.Reviewer.Domain;

namespace Evritor.Reviewer.Api.Models;

public class UserProfile : ValidatedModel
{
    /// <summary>
    /// Required fails only on a null list, so an empty list passes.
    /// </summary>
    [System.ComponentModel.DataAnnotations.Required(ErrorMessage = "Group Ids should be valid")]
    public List<string> GroupIds { get; set; }

    internal Domain.UserProfile ToDomainModel(CurrentUser currentUser)
    {
        return new Domain.UserProfile
        {
            GroupIds = this.GroupIds,
            UserId = currentUser.Name,
        };
    }
}
