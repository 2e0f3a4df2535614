/*
 * Wraps a required custom group id, marked as the payload object, in a SignatureValidation model.
 */
using Evritor.Reviewer.Api.Models.Validation;
using Evritor.Reviewer.Common.Signature;
using System.ComponentModel.DataAnnotations;

namespace Evritor.Reviewer.Api.Models
{
    public class CustomGroupIdSigned : SignatureValidation
	{
        [Required]
        [PayloadObject]
		public string GroupId { get; set; }
    }
}
