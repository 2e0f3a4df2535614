/*
 * Carries the flag that turns custom groups on or off, marked as the payload object, with
 * signature validation.
 */
using Evritor.Reviewer.Api.Models.Validation;
using Evritor.Reviewer.Common.Signature;

namespace Evritor.Reviewer.Api.Models
{
    public class CustomGroupsOptionsSigned : SignatureValidation
	{
        [PayloadObject]
        public bool CustomGroupsEnabled { get; set; }
	}
}
