using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using NormeTra.UaSchema;

namespace NormeTra.UaBase
{
    /// <summary>
    /// The kinds of Windows certificate stores.
    /// </summary>
    public enum WindowsStoreType
    {
        /// <summary>The stores of the machine (store path "LocalMachine\...").</summary>
        MyComputer,

        /// <summary>The stores of the current user (store path "CurrentUser\...").</summary>
        CurrentUser
    }

    /// <summary>
    /// A Windows certificate store (like "LocalMachine\My"), opened through <see cref="X509Store"/>.
    /// </summary>
    public class WindowsCertificateStore : ICertificateStore
    {
        #region Constructors
        /// <summary>
        /// Opens the store named by the settings' store path.
        /// </summary>
        /// <param name="securityProvider">The provider that creates the store.</param>
        /// <param name="settings">The settings; the path is "LocalMachine\name" or "CurrentUser\name".</param>
        public WindowsCertificateStore(ISecurityProvider securityProvider, CertificateStoreSettings settings)
        {
            if (settings == null)
            {
                throw new ArgumentNullException(nameof(settings));
            }

            if (!SecurityUtils.IsWindowStorePath(settings.StorePath))
            {
                throw new StatusException(StatusCodes.BadConfigurationError, "Not a Windows store path: " + settings.StorePath);
            }

            int index = settings.StorePath.IndexOf('\\');

            m_location = settings.StorePath.StartsWith("LocalMachine", StringComparison.OrdinalIgnoreCase) ? StoreLocation.LocalMachine : StoreLocation.CurrentUser;
            m_storeName = settings.StorePath.Substring(index + 1);
            m_settings = settings;
            SecurityProvider = securityProvider;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// The name of the store in its location (like "My"), shown in the store lists.
        /// </summary>
        public string SymbolicName
        {
            get { return m_storeName; }
        }

        /// <inheritdoc cref="ICertificateStore.StoreType"/>
        public string StoreType => "Windows";

        /// <inheritdoc cref="ICertificateStore.StorePath"/>
        public string StorePath => m_settings.StorePath;

        /// <inheritdoc cref="ICertificateStore.SecurityProvider"/>
        public ISecurityProvider SecurityProvider { get; private set; }
        #endregion

        #region Public Methods
        /// <summary>
        /// Lists the system stores of a store type.
        /// </summary>
        /// <param name="storeType">The store type.</param>
        /// <param name="computerName">The computer; null or empty for this computer, the only one supported.</param>
        /// <param name="securityProvider">The provider the stores are created with.</param>
        /// <returns>One store for each system store.</returns>
        public static IEnumerable<WindowsCertificateStore> EnumerateStores(WindowsStoreType storeType, string computerName, ISecurityProvider securityProvider)
        {
            if (!String.IsNullOrEmpty(computerName) && String.Compare(computerName, Environment.MachineName, StringComparison.OrdinalIgnoreCase) != 0)
            {
                throw new StatusException(StatusCodes.BadNotSupported, "Only the stores of this computer can be listed.");
            }

            string prefix = (storeType == WindowsStoreType.MyComputer) ? "LocalMachine\\" : "CurrentUser\\";
            List<WindowsCertificateStore> stores = new List<WindowsCertificateStore>();

            foreach (StoreName name in Enum.GetValues(typeof(StoreName)))
            {
                stores.Add(new WindowsCertificateStore(securityProvider, new CertificateStoreSettings { StorePath = prefix + name }));
            }

            return stores;
        }

        /// <inheritdoc cref="ICertificateStore.Find(string, bool)"/>
        public ICertificate Find(string thumbprint, bool needPrivateKey = false)
        {
            return Find(null, thumbprint, needPrivateKey, null);
        }

        /// <inheritdoc cref="ICertificateStore.Find(string, string, bool, string)"/>
        public ICertificate Find(string subjectName, string thumbprint, bool needPrivateKey = false, string privateKeyPassword = null)
        {
            // As in the directory store, no filter at all finds nothing.
            if (String.IsNullOrEmpty(subjectName) && String.IsNullOrEmpty(thumbprint))
            {
                return null;
            }

            if (needPrivateKey && m_settings.NoPrivateKeys)
            {
                return null;
            }

            foreach (Certificate certificate in Load())
            {
                if (!String.IsNullOrEmpty(thumbprint) && String.Compare(certificate.Thumbprint, thumbprint, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    continue;
                }

                if (!String.IsNullOrEmpty(subjectName) && !SecurityUtils.CompareDistinguishedName(certificate.SubjectName, subjectName))
                {
                    continue;
                }

                if (needPrivateKey && !certificate.HasPrivateKey)
                {
                    continue;
                }

                return certificate;
            }

            return null;
        }

        /// <inheritdoc cref="ICertificateStore.Add"/>
        public void Add(ICertificate certificate, bool replaceExisting = true, bool savePrivateKey = false, string privateKeyPassword = null)
        {
            if (certificate == null)
            {
                throw new ArgumentNullException(nameof(certificate));
            }

            if (m_settings.ReadOnly)
            {
                throw new StatusException(StatusCodes.BadNotWritable, "Cannot update a read-only store.");
            }

            if (savePrivateKey && m_settings.NoPrivateKeys)
            {
                throw new StatusException(StatusCodes.BadNotWritable, "Cannot save private keys in a store that does not support private keys.");
            }

            using (X509Store store = new X509Store(m_storeName, m_location))
            {
                store.Open(OpenFlags.ReadWrite);

                X509Certificate2Collection existing = store.Certificates.Find(X509FindType.FindByThumbprint, certificate.Thumbprint, false);

                if (existing.Count > 0)
                {
                    if (!replaceExisting)
                    {
                        throw new StatusException(StatusCodes.Bad, "Certificate already exists in store.");
                    }

                    store.RemoveRange(existing);
                }

                // The certificate with its key is stored only when asked for; otherwise the
                // public part alone.
                Certificate full = certificate as Certificate;

                if (savePrivateKey && full != null && full.InternalCertificate != null)
                {
                    store.Add(full.InternalCertificate);
                }
                else
                {
                    store.Add(new X509Certificate2(certificate.GetRawData()));
                }
            }
        }

        /// <inheritdoc cref="ICertificateStore.Remove"/>
        public void Remove(string thumbprint)
        {
            if (m_settings.ReadOnly)
            {
                throw new StatusException(StatusCodes.BadNotWritable, "Cannot update a read-only store.");
            }

            using (X509Store store = new X509Store(m_storeName, m_location))
            {
                store.Open(OpenFlags.ReadWrite);
                store.RemoveRange(store.Certificates.Find(X509FindType.FindByThumbprint, thumbprint, false));
            }
        }

        /// <inheritdoc cref="ICertificateStore.ParseCRL"/>
        public ICertificateRevocationList ParseCRL(byte[] derData)
        {
            using (ICertificateFactory certificateFactory = SecurityProvider.CreateCertificateFactory())
            {
                return certificateFactory.LoadCRL(derData);
            }
        }

        /// <summary>
        /// Returns the CRLs; a Windows store opened through <see cref="X509Store"/> keeps none.
        /// </summary>
        public IList<ICertificateRevocationList> GetCRLs(ICertificate issuer = null)
        {
            return new List<ICertificateRevocationList>();
        }

        /// <summary>
        /// Adds CRLs; a Windows store opened through <see cref="X509Store"/> cannot keep them.
        /// </summary>
        public void AddCRLs(IList<ICertificateRevocationList> crls, bool deleteExisting = false)
        {
            throw new StatusException(StatusCodes.BadNotSupported, "A Windows certificate store keeps no CRLs.");
        }

        /// <summary>
        /// Checks the CRLs of an issuer; BadNotSupported as the store keeps no CRLs.
        /// </summary>
        public StatusCode IsRevoked(ICertificate issuer, ICertificate certificate)
        {
            return StatusCodes.BadNotSupported;
        }

        /// <summary>
        /// Returns the file of a private key; null as a Windows store keeps its keys itself.
        /// </summary>
        public string GetPrivateKeyFilePath(string thumbprint)
        {
            return null;
        }

        /// <summary>
        /// Returns the store path.
        /// </summary>
        public override string ToString()
        {
            return StorePath;
        }
        #endregion

        #region IEnumerable Members
        /// <inheritdoc/>
        public IEnumerator<ICertificate> GetEnumerator()
        {
            foreach (Certificate certificate in Load())
            {
                yield return certificate;
            }
        }

        /// <inheritdoc/>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        #endregion

        #region IDisposable Members
        /// <summary>
        /// Nothing to release: the store is opened for each call.
        /// </summary>
        public void Dispose()
        {
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Reads the certificates of the store; a store that does not exist yet is empty.
        /// </summary>
        private List<Certificate> Load()
        {
            List<Certificate> certificates = new List<Certificate>();

            using (X509Store store = new X509Store(m_storeName, m_location))
            {
                try
                {
                    store.Open(OpenFlags.ReadOnly | OpenFlags.OpenExistingOnly);
                }
                catch (Exception)
                {
                    return certificates;
                }

                foreach (X509Certificate2 x509 in store.Certificates)
                {
                    Certificate certificate = new Certificate(x509);
                    certificate.StorePath = StorePath;
                    certificates.Add(certificate);
                }
            }

            return certificates;
        }
        #endregion

        #region Private Fields
        private readonly CertificateStoreSettings m_settings;
        private readonly StoreLocation m_location;
        private readonly string m_storeName;
        #endregion
    }
}
