using Evritor.Reviewer.Api.Models.Validation;
using Evritor.Reviewer.Common.Signature;

namespace Evritor.Reviewer.Api.Models
{
    /// <summary>
    /// Signed request closing a user's sessions.
    /// </summary>
    public class CloseSessionSigned : SignatureValidation
    {
        [Payload("userName")]
        public string UserName { get; set; }
    }

    /// <summary>
    /// Signed request sending an administrator's message to a user's sessions.
    /// </summary>
    public class AdminMessageSigned : SignatureValidation
    {
        [PayloadObject]
        public AdminMessage Message { get; set; }
    }

    public class AdminMessage
    {
        [Payload("userName")]
        public string UserName { get; set; }
        [Payload("content")]
        public string Content { get; set; }
    }
}
