/*
 * Describes an OPC UA certificate as the API exchanges it: its status, names, issuer, self-signed
 * flag, expiry and thumbprint. Validation attributes mark most of these as required, while the
 * application URI, domain name and user name are optional.
 */
using System.ComponentModel.DataAnnotations;
using Evritor.Reviewer.Api.Models.Validation;

namespace Evritor.Reviewer.Api.Models
{
    public class OpcUaCertificate : ValidatedModel
    {
        public enum StatusType
        {
            None,
            ApplicationCertificate,
            Trusted,
            UnTrusted
        }

        [Required]
        public StatusType Status { get; set; }
        public string? ApplicationUri { get; set; }
        [Required]
        public string CommonName { get; set; }
        public string? DomainName { get; set; }
        [Required]
        public string IssuerName { get; set; }
        [Required]
        public bool IsSelfSigned { get; set; }
        /// <summary>
        /// The type is nullable, so an absent value binds as null and fails the Required check
        /// instead of quietly defaulting to DateTime.MinValue.
        /// </summary>
        [Required]
        public DateTime? ValidTo { get; set; }
        [Required]
        public string Thumbprint { get; set; }
        public string? UserName { get; set; }
    }
}
