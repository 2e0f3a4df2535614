using Evritor.Reviewer.Api.Models.Validation;
using Evritor.Reviewer.Common.Signature;
using Evritor.Reviewer.Services.Scheduler.Data;

namespace Evritor.Reviewer.Api.Models
{
    /// <summary>
    /// Signed request carrying a clean-up job node as its payload.
    /// </summary>
    public class CleanUpItemSigned : SignatureValidation
    {
        [PayloadObject]
        public CleanUpItem CleanUpItem { get; set; }
    }

    /// <summary>
    /// A clean-up job node confirmed by the user's signature request, which names the permission it
    /// was signed for.
    /// </summary>
    public class CleanUpItemConfirmed
    {
        public CleanUpItem CleanUpItem { get; set; }
        public UserSignatureRequest SignatureRequest { get; set; }
    }
}
