/*
 * Wraps a required CustomGroup, marked as the payload object, in a SignatureValidation model.
 */
using Evritor.Reviewer.Api.Models.Validation;
using Evritor.Reviewer.Common.Signature;
using System.ComponentModel.DataAnnotations;

namespace Evritor.Reviewer.Api.Models
{
    public class CustomGroupSigned : SignatureValidation
	{
        [Required]
        [PayloadObject]
		public CustomGroup CustomGroup { get; set; }
    }
}
