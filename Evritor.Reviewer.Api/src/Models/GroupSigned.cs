/*
 * Wraps a domain Group, marked as the payload object, in a SignatureValidation model; it is not
 * required.
 */
using Evritor.Reviewer.Api.Models.Validation;
using Evritor.Reviewer.Common.Signature;
using Evritor.Reviewer.Domain;

namespace Evritor.Reviewer.Api.Models
{
    public class GroupSigned: SignatureValidation
    {
        [PayloadObject]
        public Group Group { get; set; }
    }
}
