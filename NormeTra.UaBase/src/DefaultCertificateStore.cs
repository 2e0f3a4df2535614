using System;
using System.Collections.Generic;
using NormeTra.UaSchema;

namespace NormeTra.UaBase {
    /// <summary>
    ///     A simple certificate store that keeps its certificates in memory.
    /// </summary>
    public class DefaultCertificateStore : ICertificateStore {
        /// <summary>
        ///     A dictionary of certificates indexed by thumbprint.
        /// </summary>
        private readonly Dictionary<string, ICertificate> m_certificates = new Dictionary<string, ICertificate>();

        /// <summary>
        ///     A list of revocation lists.
        /// </summary>
        private readonly List<ICertificateRevocationList> m_crls = new List<ICertificateRevocationList>();

        public StatusCode IsRevoked(ICertificate issuer, ICertificate certificate) => StatusCodes.BadNotSupported;

        public string GetPrivateKeyFilePath(string thumbprint) => null;

        /// <summary>
        ///     A map of passwords by thumprint.
        /// </summary>
        private readonly Dictionary<string, string> m_passwords = new Dictionary<string, string>();

        /// <summary>
        ///     The lock object.
        /// </summary>
        private readonly object m_lock = new object();

        private bool m_disposed;

        /// <summary>
        ///     The security provider that owns the store.
        /// </summary>
        public ISecurityProvider SecurityProvider { get; private set; }

        /// <summary>
        ///     The configuration for the store.
        /// </summary>
        public CertificateStoreSettings Settings { get; private set; }

        /// <summary>
        ///     Creates an instance of a store.
        /// </summary>
        /// <param name="provider">The owning security provider.</param>
        /// <param name="settings">The configuration for the store.</param>
        public DefaultCertificateStore(ISecurityProvider provider, CertificateStoreSettings settings) {
            if (provider == null) {
                throw new ArgumentNullException(nameof(provider));
            }

            if (settings == null) {
                throw new ArgumentNullException(nameof(settings));
            }

            SecurityProvider = provider;
            Settings = settings;

            if (string.IsNullOrEmpty(settings.StorePath)) {
                throw new ArgumentException("A non-null StorePath must be specified", nameof(settings));
            }
        }

        /// <summary>
        ///     An overrideable version of the Dispose.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
            if (!m_disposed) {
                m_disposed = true;
            }
        }

        /// <summary>
        ///     An overrideable version of the Dispose.
        /// </summary>
        public void Dispose() {
            Dispose(true);
        }

        #region ICertificateStore Members

        /// <summary>
        ///     The type of store.
        /// </summary>
        /// <value>The type of store.</value>
        public string StoreType => "InMemory";

        /// <summary>
        ///     The path of the store.
        /// </summary>
        /// <value>The path of the store.</value>
        public string StorePath => Settings.StorePath;

        /// <summary>
        ///     Finds a certificate in the store using its unique identifier.
        /// </summary>
        /// <param name="thumbprint">The unique thumbprint for the certificate.</param>
        /// <param name="needPrivateKey">
        ///     If set to <c>true</c> then the certificate must have a private key to be returned.
        /// </param>
        /// <returns>
        ///     A certificate object if found; otherwise <c>null</c>.
        /// </returns>
        public ICertificate Find(string thumbprint, bool needPrivateKey = false) {
            return Find(null, thumbprint, needPrivateKey);
        }

        /// <summary>
        ///     Find a certificate by thumbprint.
        /// </summary>
        /// <param name="subjectName">
        ///     The Subject of the certificate. Used to confirm that the certificate managed by the store has
        ///     not changed unexpectedly.
        /// </param>
        /// <param name="thumbprint">
        ///     The thumbprint. If this value is specified then no other values specified in the ID will be
        ///     used to identify the certificate.
        /// </param>
        /// <param name="needPrivateKey">
        ///     If set to <c>true</c> only match certificates that have a private key. If
        ///     <c>privateKeyPassword</c> is  specified when the certificate was added then the same password must be
        ///     specified or the private key is not compatible.
        /// </param>
        /// <param name="privateKeyPassword">
        ///     private key password. Must be null or the password that protects the private key in
        ///     the other store. If a private key is required and a password was supplied when the certificate was added,
        ///     a different value causes status code Bad_UserAccessDenied to be thrown.
        ///     When passed as null, when a private key is required, only private keys that
        ///     don't have a privateKeyPassword set when added are returned.
        /// </param>
        /// <returns>
        ///     A matching certificate
        /// </returns>
        /// <remarks>
        ///     Each store implements its own logic for matching. The most stringent match is defined as: thumbprint, subject
        ///     name, needPrivateKey and privateKeyPassword all match. There may be cases where some of the parameters are
        ///     not used in the matching algorithm. In the event of multiple certificates for the same thumbprint,
        ///     specifying this additional matching information may be required to resolve the certificate in the store
        ///     by a particular validator.
        /// </remarks>
        public ICertificate Find(string subjectName, string thumbprint, bool needPrivateKey = false,
            string privateKeyPassword = null) {
            ICertificate certificate = null;

            lock (m_lock) {
                if (thumbprint != null) {
                    thumbprint = thumbprint.ToUpper();

                    if (!m_certificates.TryGetValue(thumbprint, out certificate)) {
                        return null;
                    }

                    if (subjectName != null &&
                        !SecurityUtils.CompareDistinguishedName(certificate.SubjectName, subjectName)) {
                        return null;
                    }
                }
                else {
                    foreach (var entry in m_certificates) {
                        if (SecurityUtils.CompareDistinguishedName(entry.Value.SubjectName, subjectName)) {
                            if (!needPrivateKey || entry.Value.HasPrivateKey) {
                                certificate = entry.Value;
                                break;
                            }
                        }
                    }
                }

                if (certificate == null) {
                    return null;
                }

                if (!certificate.HasPrivateKey) {
                    if (needPrivateKey) {
                        return null;
                    }

                    return certificate;
                }

                if (!needPrivateKey) {
                    return new Certificate(certificate.GetRawData(false), true);
                }

                string password = null;

                if (m_passwords.TryGetValue(certificate.Thumbprint.ToUpper(), out password)) {
                    if (password != privateKeyPassword) {
                        throw new StatusException(StatusCodes.BadUserAccessDenied);
                    }

                    return certificate;
                }

                if (!string.IsNullOrEmpty(privateKeyPassword)) {
                    return null;
                }

                return certificate;
            }
        }

        /// <summary>
        ///     Add a certificate.
        /// </summary>
        /// <param name="certificate">The certificate to add. Must be non-null and must be identifiable by thumbpint.</param>
        /// <param name="replaceExisting">Replace existing certificate</param>
        /// <param name="savePrivateKey">Save private key within the store</param>
        /// <param name="privateKeyPassword">
        ///     If savePrivateKey is true, the password that must be supplied to find the certificate with its private key.
        /// </param>
        /// <remarks>
        ///     If the replaceExisting flag is set then the certificate with the same thumbprint will be replaced.
        ///     In the event that <c>certificate</c> has an associated private key, savePrivateKey indicates whether the private key
        ///     should be saved in the store and privateKeyPassword the password to decrypt the private key.
        /// </remarks>
        public void Add(ICertificate certificate, bool replaceExisting = true, bool savePrivateKey = false,
            string privateKeyPassword = null) {
            if (certificate == null) {
                throw new ArgumentNullException(nameof(certificate));
            }

            if (Settings.ReadOnly) {
                throw new StatusException(StatusCodes.BadNotWritable, "Cannot update a read-only store.");
            }

            if (savePrivateKey) {
                if (!certificate.HasPrivateKey) {
                    throw new ArgumentException("Certificate does not have a PrivateKey that can be saved.", nameof(certificate));
                }

                if (Settings.NoPrivateKeys) {
                    throw new StatusException(StatusCodes.BadNotWritable,
                        "Cannot save private keys in a store that does not support private keys.");
                }
            }

            lock (m_lock) {
                var thumbprint = certificate.Thumbprint.ToUpper();

                if (!replaceExisting && m_certificates.ContainsKey(thumbprint)) {
                    throw new StatusException(StatusCodes.BadEntryExists, "A certificate already exists.");
                }

                if (!savePrivateKey && certificate.HasPrivateKey) {
                    certificate = new Certificate(certificate.GetRawData(false), true);
                }

                m_certificates[thumbprint] = certificate;

                if (savePrivateKey && !string.IsNullOrEmpty(privateKeyPassword)) {
                    m_passwords[thumbprint] = privateKeyPassword;
                }
                else {
                    m_passwords.Remove(thumbprint);
                }
            }

            certificate.StorePath = StorePath;
        }

        /// <summary>
        ///     Removes a certificate and its password from the store.
        /// </summary>
        /// <param name="thumbprint">The Thumbprint used to locate the certificate.</param>
        public void Remove(string thumbprint) {
            if (thumbprint == null) {
                throw new ArgumentNullException(nameof(thumbprint));
            }

            // always normalize to upper case.
            thumbprint = thumbprint.ToUpper();

            if (Settings.ReadOnly) {
                throw new StatusException(StatusCodes.BadNotWritable, "Cannot update a read-only store.");
            }

            lock (m_lock) {
                ICertificate certificate = null;

                if (!m_certificates.TryGetValue(thumbprint, out certificate)) {
                    throw new StatusException(StatusCodes.BadNoEntryExists, "A certificate does not exist.");
                }

                m_certificates.Remove(thumbprint);
                m_passwords.Remove(thumbprint);
            }
        }

        /// <summary>
        ///     Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>
        ///     A <see cref="T:System.Collections.Generic.IEnumerator`1" /> that can be used to iterate through the collection.
        /// </returns>
        public IEnumerator<ICertificate> GetEnumerator() {
            return m_certificates.Values.GetEnumerator();
        }

        /// <summary>
        ///     Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>
        ///     A <see cref="T:System.Collections.IEnumerator" /> object that can be used to iterate through the collection.
        /// </returns>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }

        /// <summary>
        ///     An empty CRL.
        /// </summary>
        private class EmptyCRL : ICertificateRevocationList {
            public ICertificate Issuer { get; set; }

            public string IssuerName => Issuer.SubjectName;

            public DateTime UpdateTime { get; set; }
            public DateTime NextUpdateTime { get; set; }

            public bool IsRevoked(ICertificate certificate) {
                return false;
            }

            public byte[] RawData => new byte[0];

            public bool VerifySignature(ICertificate certificate) {
                return true;
            }
        }

        /// <summary>
        ///     Parses a CRL in DER form and returns the CRL object.
        /// </summary>
        /// <param name="derData">The DER data.</param>
        public ICertificateRevocationList ParseCRL(byte[] derData) {
            return new EmptyCRL();
        }

        /// <summary>
        ///     Returns the CRLs in the store. If the issuer is specified only the CRLs for that issuer are returned.
        /// </summary>
        /// <param name="issuer">The certificate of the issuer.</param>
        public IList<ICertificateRevocationList> GetCRLs(ICertificate issuer = null) {
            var serials = new List<ICertificateRevocationList>();

            foreach (ICertificateRevocationList crl in m_crls) {
                if (issuer == null || (crl.Issuer != null && crl.Issuer.Thumbprint == issuer.Thumbprint)) {
                    serials.Add(crl);
                }
            }

            return serials;
        }

        /// <summary>
        ///     Adds a list of CRLs to the store.
        /// </summary>
        public void AddCRLs(IList<ICertificateRevocationList> crls, bool deleteExisting = false) {
            if (deleteExisting) {
                m_crls.Clear();
            }

            if (crls != null) {
                m_crls.AddRange(crls);
            }
        }

        #endregion
    }
}
