using System;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A certificate revocation list (CRL).
    /// </summary>
    public interface ICertificateRevocationList
    {
        /// <summary>The certificate of the issuer, when known.</summary>
        ICertificate Issuer { get; set; }

        /// <summary>The issuer as distinguished name string.</summary>
        string IssuerName { get; }

        /// <summary>When the list was issued.</summary>
        DateTime UpdateTime { get; }

        /// <summary>When the next list is due.</summary>
        DateTime NextUpdateTime { get; }

        /// <summary>The DER data of the list.</summary>
        byte[] RawData { get; }

        /// <summary>Whether the list names the certificate as revoked.</summary>
        bool IsRevoked(ICertificate certificate);

        /// <summary>Whether the list is signed by the key of the certificate.</summary>
        bool VerifySignature(ICertificate certificate);
    }
}
