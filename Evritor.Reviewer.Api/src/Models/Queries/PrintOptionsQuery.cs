using System;
using System.ComponentModel.DataAnnotations;
using Evritor.Reviewer.Api.Models.Validation;
using Evritor.Reviewer.Data;

namespace Evritor.Reviewer.Api.Models.Queries
{
    /// <summary>
    /// Print options lookup for a group, scoped to the signed-in user.
    /// </summary>
    public class PrintOptionsQuery : ValidatedModel
    {
        [RegularExpression("^[0-9A-Za-z+/=-]+$", ErrorMessage = "Group ID must be in a valid format")]
        public string GroupId { get; set; }

        /// <summary>
        /// Throws on a null user; the group ID may be null.
        /// </summary>
        public Domain.Queries.PrintOptionsQuery ToDomainModel(ReviewerUser currentUser)
        {
            if (currentUser == null)
            {
                throw new ArgumentNullException("Missing argument");
            }
            return new Domain.Queries.PrintOptionsQuery()
            {
                GroupId = GroupId,
                UserName = currentUser.UserName,
            };
        }
    }
}
