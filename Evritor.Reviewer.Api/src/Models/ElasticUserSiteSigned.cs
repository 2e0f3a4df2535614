/*
 * Wraps a required ElasticUserSite, marked as the payload object, in a SignatureValidation model.
 */
using AspNetCore.Identity.ElasticSearch;
using Evritor.Reviewer.Api.Models.Validation;
using Evritor.Reviewer.Common.Signature;
using System.ComponentModel.DataAnnotations;

namespace Evritor.Reviewer.Api.Models
{
    public class ElasticUserSiteSigned : SignatureValidation
	{
        [Required]
        [PayloadObject]
        public ElasticUserSite Site { get; set; }
	}
}
