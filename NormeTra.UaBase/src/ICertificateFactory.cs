using System;

namespace NormeTra.UaBase
{
    /// <summary>
    /// Creates certificates, certificate requests and CRL objects.
    /// </summary>
    public interface ICertificateFactory : IDisposable
    {
        /// <summary>The provider that created the factory.</summary>
        ISecurityProvider SecurityProvider { get; }

        /// <summary>Creates a certificate with private key and saves it in the store.</summary>
        ICertificate CreateCertificate(string storePath, CreateCertificateSettings settings);

        /// <summary>Creates a PKCS#10 certificate signing request.</summary>
        byte[] CreateCertificateRequest(CertificateKeyPair requestor, CreateRequestSettings settings);

        /// <summary>Combines a new certificate with the private key of the old one.</summary>
        ICertificate UpdateCertificate(ICertificate certificateWithoutPrivateKey, ICertificate oldCertificate);

        /// <summary>Parses a CRL in DER form.</summary>
        ICertificateRevocationList LoadCRL(byte[] derData);
    }
}
