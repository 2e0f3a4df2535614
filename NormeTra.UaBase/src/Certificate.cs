namespace NormeTra.UaBase;

using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Collections.Generic;

/// <summary>
/// A class that stores a X509 certificate.
/// </summary>
public class Certificate : ICertificate, IFormattable
{
    #region Fields
    private readonly X509Certificate2 m_certificate;
    private string m_commonName;
    private bool? m_isSelfSigned;
    private IList<ICertificate> m_issuers;
    #endregion

    #region Constructors
    /// <summary>
    /// Initializes a new instance of the <see cref="Certificate"/> class by loading the certificate from a file.
    /// </summary>
    /// <param name="fileName">
    /// Filename of the certificate file.
    /// If the file contains a PFX/PKCS#12 encoded CRT/KEY pair the password is assumed to be empty.
    /// </param>
    public Certificate(string fileName)
    {
        // No storage flags are given, so the key is loaded with the library defaults.
        m_certificate = new X509Certificate2(fileName);
    }

    /// <summary>
    /// Load the certificate from a byte array.
    /// </summary>
    /// <param name="privateKey">The private key.</param>
    /// <param name="password">The password.</param>
    public Certificate(byte[] privateKey, string password)
    {
        // Exportable lets the private key loaded from these bytes be exported again later.
        m_certificate = new X509Certificate2(privateKey, FormatPassword(password), X509KeyStorageFlags.Exportable);
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Certificate"/> class by loading the certificate from a file with a password.
    /// </summary>
    /// <param name="fileName">
    /// Filename of the certificate file.
    /// If the file contains a PFX/PKCS#12 encoded CRT/KEY pair the password is assumed to be empty.
    /// </param>
    /// <param name="password">The password.</param>
    public Certificate(string fileName, string password)
    {
        // Unlike the single-argument file constructor, this one marks the key as exportable.
        m_certificate = new X509Certificate2(fileName, FormatPassword(password), X509KeyStorageFlags.Exportable);
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Certificate"/> class.
    /// </summary>
    /// <param name="bytes">The certificate data encoded as a byte array.</param>
    /// <param name="extractIssuers">if set to <c>true</c> loads and parses the issuer list from the cert bytes.</param>
    public Certificate(byte[] bytes, bool extractIssuers = true)
    {
        // The chain is parsed from the same bytes that are then used to build the wrapped
        // certificate.
        if (extractIssuers)
        {
            m_issuers = SecurityUtils.LoadCertificateChain(bytes);
        }

        m_certificate = new X509Certificate2(bytes);
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Certificate"/> class.
    /// </summary>
    /// <param name="certificate">The certificate.</param>
    public Certificate(X509Certificate2 certificate)
    {
        // The given instance is stored as is, so InternalCertificate and the explicit conversion
        // return that same object.
        m_certificate = certificate;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Certificate"/> class.
    /// </summary>
    /// <param name="handle">A pointer to the certificate.</param>
    public Certificate(nint handle)
    {
        m_certificate = new X509Certificate2(handle);
    }

    private Certificate()
    {
        
    }
    #endregion

    #region Public Properties
    /// <summary>
    /// Gets the common name.
    /// </summary>
    /// <value>The common name.</value>
    public string CommonName
    {
        get
        {
            // The placeholder is stored before parsing. A subject without a common name therefore
            // still yields a non-empty value, and the parse is not repeated on later reads.
            if (string.IsNullOrEmpty(m_commonName))
            {
                m_commonName = "(unknown)";

                if (SecurityUtils.TryGetCommonName(SecurityUtils.ParseDistinguishedName(m_certificate.Subject), out string commonName))
                {
                    m_commonName = commonName;
                }
            }

            return m_commonName;
        }
    }

    /// <summary>
    /// Gets the thumbprint.
    /// </summary>
    /// <value>The thumbprint.</value>
    public string Thumbprint => m_certificate.Thumbprint;

    /// <summary>
    /// Gets the name of the subject.
    /// </summary>
    /// <value>The name of the subject.</value>
    public string SubjectName => m_certificate.Subject;

    /// <summary>
    /// Gets the name of the issuer.
    /// </summary>
    /// <value>The name of the issuer.</value>
    public string IssuerName => m_certificate.Issuer;

    /// <summary>
    /// Gets the subject.
    /// </summary>
    /// <value>The subject.</value>
    public X500DistinguishedName Subject => m_certificate.SubjectName;

    /// <summary>
    /// Gets the issuer.
    /// </summary>
    /// <value>The issuer.</value>
    public X500DistinguishedName Issuer => m_certificate.IssuerName;

    /// <summary>
    /// Gets the ValidTo date.
    /// </summary>
    /// <value>The ValidTo date.</value>
    public System.DateTime ValidTo => m_certificate.NotAfter;

    /// <summary>
    /// Gets the ValidFrom date.
    /// </summary>
    /// <value>The ValidFrom date.</value>
    public System.DateTime ValidFrom => m_certificate.NotBefore;

    /// <summary>
    /// Gets the size of the hashing algorithm.
    /// </summary>
    /// <value>The size of the hashing algorithm.</value>
    public ushort HashSize => SecurityUtils.GetHashSize(this);

    /// <summary>
    /// Gets the size of the public key.
    /// </summary>
    /// <value>The size of the public key.</value>
    public ushort PublicKeySize => SecurityUtils.GetPublicKeySize(this);

    /// <summary>
    /// Gets the serial number.
    /// </summary>
    /// <value>The serial number.</value>
    public string SerialNumber => m_certificate.SerialNumber;

    /// <summary>
    /// Gets a value indicating whether the certificate has a private key.
    /// </summary>
    /// <value><c>true</c> if has private key; otherwise, <c>false</c>.</value>
    public bool HasPrivateKey => m_certificate.HasPrivateKey;

    /// <summary>
    /// Gets a value indicating whether this instance is certificate authority.
    /// </summary>
    /// <value><c>true</c> if this instance is certificate authority; otherwise, <c>false</c>.</value>
    public bool IsCertificateAuthority
    {
        get
        {
            // Only the first basic-constraints extension is consulted. A certificate without one
            // is reported as not being a CA.
            foreach (X509Extension extension in m_certificate.Extensions)
            {
                if (extension is X509BasicConstraintsExtension basicConstraints)
                {
                    return basicConstraints.CertificateAuthority;
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Gets a value indicating whether [is application cert].
    /// </summary>
    /// <value><c>true</c> if [is application cert]; otherwise, <c>false</c>.</value>
    public bool IsApplicationCertificate => !string.IsNullOrEmpty(SecurityUtils.GetApplicationUriFromCertficate(m_certificate));

    /// <summary>
    /// Gets a value indicating whether this instance is self signed.
    /// </summary>
    /// <value><c>true</c> if this instance is self signed; otherwise, <c>false</c>.</value>
    public bool IsSelfSigned
    {
        get
        {
            // Computed once and cached. Self-signed here means only that the subject and issuer
            // names compare equal. No signature is checked.
            if (!m_isSelfSigned.HasValue)
            {
                m_isSelfSigned = SecurityUtils.CompareDistinguishedName(m_certificate.Subject, m_certificate.Issuer);
            }

            return m_isSelfSigned.Value;
        }
    }

    /// <summary>
    /// Gets the extensions.
    /// </summary>
    /// <value>The extensions.</value>
    public X509ExtensionCollection Extensions => m_certificate.Extensions;

    /// <summary>
    /// Gets the application uri.
    /// </summary>
    /// <value>The application uri.</value>
    public string ApplicationUri => SecurityUtils.GetApplicationUriFromCertficate(m_certificate);

    /// <summary>
    /// Gets the domain names.
    /// </summary>
    /// <value>The domain names.</value>
    public IEnumerable<string> DomainNames => SecurityUtils.GetDomainsFromCertficate(m_certificate);

    /// <summary>
    /// Exports the raw data.
    /// </summary>
    /// <param name="includeChain">If <c>true</c> is specified, the chain of issuers is included in the raw data.</param>
    /// <returns>The raw data as contained in the certificate.</returns>
    public byte[] GetRawData(bool includeChain = false)
    {
        // The result with the chain is this certificate's DER bytes followed by each issuer's DER
        // bytes, concatenated in Issuers order. Without issuers, only this certificate's bytes are
        // returned.
        if (includeChain && Issuers != null && Issuers.Count > 0)
        {
            MemoryStream stream = null;

            // MemoryStream.ToArray still works after disposal, so the buffer is read after the
            // using block ends.
            using (stream = new MemoryStream())
            {
                byte[] bytes = m_certificate.RawData;
                stream.Write(bytes, 0, bytes.Length);

                for (int ii = 0; ii < Issuers.Count; ii++)
                {
                    // Passing false makes each issuer contribute only its own bytes, so no
                    // certificate is written more than once through nested chains.
                    bytes = Issuers[ii].GetRawData(false);
                    stream.Write(bytes, 0, bytes.Length);
                }
            }

            return stream.ToArray();
        }

        return m_certificate.RawData;
    }

    /// <summary>
    /// Gets the public key.
    /// </summary>
    /// <value>The public key.</value>
    public object PublicKey => PlatformUtils.GetPublicKey(this);

    /// <summary>
    /// Gets the private key for the certificate.
    /// </summary>
    /// <value>The private key.</value>
    public object PrivateKey => PlatformUtils.GetPrivateKey((ICertificate)this);

    /// <summary>
    /// Gets the issuers.
    /// </summary>
    /// <value>
    /// The issuers.
    /// </value>
    public IList<ICertificate> Issuers
    {
        get
        {
            // Created on first access, so callers always get a list they can add to, even when the
            // issuers were not extracted.
            if (m_issuers == null)
            {
                m_issuers = [];
            }

            return m_issuers;
        }
    }

    /// <summary>
    /// Gets the key usages.
    /// </summary>
    /// <value>
    /// The key usages.
    /// </value>
    public X509KeyUsageFlags KeyUsages
    {
        get
        {
            // The first key-usage extension wins. When there is none, the result is None, with no
            // flags set.
            foreach (X509Extension extension in m_certificate.Extensions)
            {
                var ext = extension as X509KeyUsageExtension;

                if (ext != null)
                {
                    return ext.KeyUsages;
                }
            }

            return X509KeyUsageFlags.None;
        }
    }

    /// <summary>
    /// Gets the enhanced key usages.
    /// </summary>
    /// <value>
    /// The enhanced key usages.
    /// </value>
    public System.Security.Cryptography.OidCollection EnhancedKeyUsages
    {
        get
        {
            // Returns null rather than an empty collection when there is no enhanced-key-usage
            // extension, so callers must check for null.
            foreach (X509Extension extension in m_certificate.Extensions)
            {
                var ext = extension as X509EnhancedKeyUsageExtension;

                if (ext != null)
                {
                    return ext.EnhancedKeyUsages;
                }
            }

            return null;
        }
    }

    /// <summary>
    /// Gets or sets the store path.
    /// </summary>
    /// <value>
    /// The store path.
    /// </value>
    public string StorePath { get; set; }

    /// <summary>
    /// Gets the wrapped certificate.
    /// </summary>
    /// <value>The wrapped certificate.</value>
    public X509Certificate2 InternalCertificate => m_certificate;
    #endregion

    /// <summary>
    /// Performs an explicit conversion from <see cref="Certificate"/> to <see cref="X509Certificate2"/>.
    /// </summary>
    /// <param name="certificate">The certificate.</param>
    /// <returns>The result of the conversion.</returns>
    public static explicit operator X509Certificate2(Certificate certificate)
    {
        // Converting a null Certificate yields null instead of throwing.
        if (certificate != null)
        {
            return certificate.m_certificate;
        }

        return null;
    }

    #region Private Members
    private static string FormatPassword(string password)
    {
        // Null and empty passwords are both normalized to string.Empty before being passed to the
        // loader.
        if (string.IsNullOrEmpty(password))
        {
            return string.Empty;
        }

        return password;
    }

    /// <summary>
    /// The certificate cache.
    /// </summary>
    private static readonly Dictionary<string, Certificate> s_certificates = [];

    /// <summary>
    /// Load an X509 certificate and private key from a file.
    /// </summary>
    /// <param name="filePath">The file path.</param>
    /// <param name="password">The password.</param>
    /// <returns>The requested certificate.</returns>
    public static Certificate LoadPrivateKey(string filePath, string password)
    {
        // The order sets the preference: the user key set first, then the machine key set, then
        // each of those with persisted keys, and finally the bare default. Every option keeps the
        // key exportable.
        X509KeyStorageFlags[] StorageFlags = new[] {

            X509KeyStorageFlags.UserKeySet | X509KeyStorageFlags.Exportable,
            X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable,
            X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet,
            X509KeyStorageFlags.UserKeySet | X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet,
            X509KeyStorageFlags.Exportable
        };

        // The lock makes concurrent loads run one at a time and guards reads of the shared
        // s_certificates cache.
        lock (s_certificates)
        {
            X509Certificate2 publicKey = null;
            Exception error = null;
            int errors = 0;

            // Stops at the first flag set for which both construction and the private-key read
            // succeed. A failed attempt is traced, and the next set is then tried.
            for (int ii = 0; ii < StorageFlags.Length; ii++)
            {
                try
                {
                    publicKey = new X509Certificate2(filePath, password, StorageFlags[ii]);

                    // code may fail on some X509KeyStorageFlags options
                    int keySize = PlatformUtils.GetPrivateKey(publicKey).KeySize;

                    if (TraceBase<TraceStackModuleInfo>.IncludeInfo)
                    {
                        TraceBase<TraceStackModuleInfo>.Info($"Loaded certificate {filePath} using X509KeyStorageFlags {StorageFlags[ii]}");
                    }

                    break;
                }
                catch (Exception e)
                {
                    publicKey = null;

                    if (TraceBase<TraceStackModuleInfo>.IncludeInfo)
                    {
                        TraceBase<TraceStackModuleInfo>.Info($"Could not load certificate using X509KeyStorageFlags {StorageFlags[ii]} ({e})");
                    }

                    if (errors++ == 1)
                    {
                        error = e;
                    }
                }
            }

            if (publicKey == null)
            {
                if (TraceBase<TraceStackModuleInfo>.IncludeError)
                {
                    TraceBase<TraceStackModuleInfo>.Error("Cannot load certificate at " + filePath);
                }

                throw error;
            }

            // always use a cached copy to minimize memory usage.
            Certificate certificate = null;

            // When a cached instance with the same thumbprint exists, it is returned instead of
            // wrapping the certificate just loaded.
            if (s_certificates.TryGetValue(publicKey.Thumbprint, out certificate))
            {
                return certificate;
            }

            return new Certificate(publicKey);
        }
    }
    #endregion

    #region Overridden Methods
    /// <inheritdoc/>
    public override string ToString()
    {
        return ToString(null, null);
    }
    #endregion

    #region IFormattable Members
    /// <inheritdoc/>
    public string ToString(string format, IFormatProvider formatProvider)
    {
        // The format and provider are ignored. The subject name is preferred, and the thumbprint
        // is used only when there is no subject.
        if (SubjectName != null)
        {
            return SubjectName;
        }

        return Thumbprint;
    }
    #endregion
}
