/*
 * Wraps an ElasticUserRoleGroup in a SignatureValidation model; nothing here requires it or marks
 * a payload.
 */
using AspNetCore.Identity.ElasticSearch;
using Evritor.Reviewer.Api.Models.Validation;

namespace Evritor.Reviewer.Api.Models
{
    public class ElasticUserRoleSigned : SignatureValidation
	{
        public ElasticUserRoleGroup ElasticUserRoleGroup { get; set; }
	}
}
