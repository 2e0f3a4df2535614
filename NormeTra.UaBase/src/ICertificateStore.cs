using System;
using System.Collections.Generic;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A store of certificates and CRLs, for example a directory.
    /// </summary>
    public interface ICertificateStore : IEnumerable<ICertificate>, IDisposable
    {
        /// <summary>The type of the store (like "Directory").</summary>
        string StoreType { get; }

        /// <summary>The path of the store.</summary>
        string StorePath { get; }

        /// <summary>The provider that created the store.</summary>
        ISecurityProvider SecurityProvider { get; }

        /// <summary>Finds a certificate by its thumbprint.</summary>
        ICertificate Find(string thumbprint, bool needPrivateKey = false);

        /// <summary>Finds a certificate by subject name and/or thumbprint.</summary>
        ICertificate Find(string subjectName, string thumbprint, bool needPrivateKey = false, string privateKeyPassword = null);

        /// <summary>Adds a certificate.</summary>
        void Add(ICertificate certificate, bool replaceExisting = true, bool savePrivateKey = false, string privateKeyPassword = null);

        /// <summary>Removes the certificate with the thumbprint.</summary>
        void Remove(string thumbprint);

        /// <summary>Parses a CRL in DER form.</summary>
        ICertificateRevocationList ParseCRL(byte[] derData);

        /// <summary>Returns the CRLs, only those of the issuer when one is given.</summary>
        IList<ICertificateRevocationList> GetCRLs(ICertificate issuer = null);

        /// <summary>Adds CRLs, optionally replacing all that exist.</summary>
        void AddCRLs(IList<ICertificateRevocationList> crls, bool deleteExisting = false);

        /// <summary>
        /// Checks the CRLs of an issuer for a certificate; BadNotSupported when the store keeps no
        /// revocation lists it can check.
        /// </summary>
        StatusCode IsRevoked(ICertificate issuer, ICertificate certificate);

        /// <summary>
        /// Returns the file of the private key of a certificate; null when the store keeps no files.
        /// </summary>
        string GetPrivateKeyFilePath(string thumbprint);
    }
}
