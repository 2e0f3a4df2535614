/*
 * Wraps an ElasticIdentityOptions configuration in a SignatureValidation model; nothing here
 * requires it or marks a payload.
 */
using AspNetCore.Identity.ElasticSearch;
using Evritor.Reviewer.Api.Models.Validation;

namespace Evritor.Reviewer.Api.Models
{
    public class ElasticIdentityOptionsSigned : SignatureValidation
	{
        public ElasticIdentityOptions Config { get; set; }
	}
}
