using Evritor.Reviewer.Api.Models.Validation;
using Evritor.Reviewer.Common.Signature;

namespace Evritor.Reviewer.Api.Models
{
    /// <summary>
    /// Signed request to generate, renew or delete a self-signed certificate: its name, the root
    /// key's password and both validities in years.
    /// </summary>
    public class CertificateSigned : SignatureValidation
    {
        [Payload("certificateName")]
        public string CertificateName { get; set; }
        public string RootPassword { get; set; }
        public int CertRootValidity { get; set; }
        public int CertValidity { get; set; }
    }
}
