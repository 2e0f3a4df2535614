/*
 * Data holder for a certificate's application URI, common and domain names, issuer, self-signed
 * flag, expiry time and thumbprint.
 */
using System;

namespace Evritor.Reviewer.OpcUa.Models
{
    public class OpcUaCertificate
    {
        public string ApplicationUri { get; set; }
        public string CommonName { get; set; }             
        public string DomainName { get; set; }
        public string IssuerName { get; set; }
        public bool IsSelfSigned { get; set; }
        public DateTime ValidTo { get; set; }
        public string Thumbprint { get; set; }
    }
}
