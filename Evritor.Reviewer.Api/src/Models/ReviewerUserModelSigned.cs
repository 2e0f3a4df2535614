using System.Collections.Generic;
using AspNetCore.Identity.ElasticSearch;
using Evritor.Reviewer.Api.Models.Validation;
using Evritor.Reviewer.Common.Signature;

namespace Evritor.Reviewer.Api.Models
{
    /// <summary>
    /// Signed request creating an account; the password comes encrypted with the secret of the
    /// sign session named by Uuid.
    /// </summary>
    public class ReviewerUserModelSigned : SignatureValidation
    {
        [PayloadObject]
        public ReviewerUserModel User { get; set; }
    }

    public class ReviewerUserModel
    {
        public string Uuid { get; set; }
        [Payload("userName")]
        public string UserName { get; set; }
        [Payload("email")]
        public string Email { get; set; }
        public string Password { get; set; }
        public bool PasswordNeverExpires { get; set; }
        public List<ElasticUserRoleGroup> Groups { get; set; }
    }
}
