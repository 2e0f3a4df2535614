/*
 * Signed request wrapper that carries a NotificationUpdateRequest marked as the payload object.
 */
using Evritor.Reviewer.Api.Models.Validation;
using Evritor.Reviewer.Common.Signature;

namespace Evritor.Reviewer.Api.Models
{
    public class NotificationUpdateRequestSigned: SignatureValidation
    {
        [PayloadObject]
        public NotificationUpdateRequest NotificationUpdateRequest { get; set; }
    }
}
