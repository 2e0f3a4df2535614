using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace NormeTra.UaBase
{
    /// <summary>
    /// An X.509 certificate as the stack uses it; <see cref="Certificate"/> implements it on
    /// <see cref="X509Certificate2"/>.
    /// </summary>
    public interface ICertificate
    {
        /// <summary>The common name (CN) of the subject.</summary>
        string CommonName { get; }

        /// <summary>The thumbprint (SHA1 hash of the DER data) as hex string.</summary>
        string Thumbprint { get; }

        /// <summary>The subject as distinguished name string.</summary>
        string SubjectName { get; }

        /// <summary>The issuer as distinguished name string.</summary>
        string IssuerName { get; }

        /// <summary>The subject.</summary>
        X500DistinguishedName Subject { get; }

        /// <summary>The issuer.</summary>
        X500DistinguishedName Issuer { get; }

        /// <summary>The end of the validity period.</summary>
        DateTime ValidTo { get; }

        /// <summary>The start of the validity period.</summary>
        DateTime ValidFrom { get; }

        /// <summary>The size of the signature hash in bits.</summary>
        ushort HashSize { get; }

        /// <summary>The size of the public key in bits.</summary>
        ushort PublicKeySize { get; }

        /// <summary>The serial number as hex string.</summary>
        string SerialNumber { get; }

        /// <summary>Whether the private key is available.</summary>
        bool HasPrivateKey { get; }

        /// <summary>Whether the certificate is a CA certificate.</summary>
        bool IsCertificateAuthority { get; }

        /// <summary>Whether the certificate carries an application URI.</summary>
        bool IsApplicationCertificate { get; }

        /// <summary>Whether subject and issuer are the same.</summary>
        bool IsSelfSigned { get; }

        /// <summary>The extensions.</summary>
        X509ExtensionCollection Extensions { get; }

        /// <summary>The application URI of the subject alternative name.</summary>
        string ApplicationUri { get; }

        /// <summary>The domain names of the subject alternative name.</summary>
        IEnumerable<string> DomainNames { get; }

        /// <summary>The public key (an <see cref="RSA"/> key for RSA certificates).</summary>
        object PublicKey { get; }

        /// <summary>The private key (an <see cref="RSA"/> key), null without private key.</summary>
        object PrivateKey { get; }

        /// <summary>The issuer certificates that came with the certificate.</summary>
        IList<ICertificate> Issuers { get; }

        /// <summary>The key usages.</summary>
        X509KeyUsageFlags KeyUsages { get; }

        /// <summary>The enhanced key usages, null when the extension is missing.</summary>
        OidCollection EnhancedKeyUsages { get; }

        /// <summary>The path of the store the certificate was loaded from.</summary>
        string StorePath { get; set; }

        /// <summary>The .NET certificate.</summary>
        X509Certificate2 InternalCertificate { get; }

        /// <summary>
        /// Returns the DER data of the certificate, optionally followed by the DER data of its issuers.
        /// </summary>
        byte[] GetRawData(bool includeChain = false);
    }
}
