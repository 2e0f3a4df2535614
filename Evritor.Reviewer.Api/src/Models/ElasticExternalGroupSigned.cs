/*
 * Wraps a required ElasticExternalGroup in a SignatureValidation model; no property carries a
 * payload mark.
 */
using AspNetCore.Identity.ElasticSearch;
using Evritor.Reviewer.Api.Models.Validation;
using System.ComponentModel.DataAnnotations;

namespace Evritor.Reviewer.Api.Models
{
    public class ElasticExternalGroupSigned : SignatureValidation
	{
        [Required]
        public ElasticExternalGroup ExternalGroup { get; set; }
    }
}
