/*
 * Keeps certificates, private keys and certificate revocation lists as files under one store
 * directory: public certificates as .der files in a "certs" subfolder, PFX files with private keys
 * in "private", and CRLs in "crl". When "certs" is missing and private keys are off, a store root
 * that already holds .der files serves as the public folder instead. Nothing is cached between
 * calls, so the files on disk are the state every method shares; lookups re-list the folders and
 * parse each file on demand. GetFileName builds the base name "common name [thumbprint]", which
 * ties a certificate's .der and .pfx files together and names the CRLs of an issuer. The file also
 * holds a plain algorithm/data holder and a static class of security policy URI constants that
 * maps names to URIs by reflection over its own public fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using NormeTra.UaSchema;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A directory based certificate store.
    /// </summary>
    public class DirectoryCertificateStore : ICertificateStore, IEnumerable<ICertificate>, IEnumerable, IDisposable
    {
        /// <summary>
        /// Only Dispose(bool) reads or sets this flag.
        /// </summary>
        private bool disposedValue;

        /// <summary>
        /// The certificate store settings for this instance.
        /// </summary>
        private readonly CertificateStoreSettings m_settings;

        /// <summary>
        /// The path to the directory containing all the certificate stores.
        /// </summary>
        private readonly string m_storePath;

        /// <summary>
        /// File accessor to the public key directory.
        /// </summary>
        private readonly DirectoryInfo m_publicKeys;

        /// <summary>
        /// File accessor to the private key directory.
        /// </summary>
        private readonly DirectoryInfo m_privateKeys;

        /// <summary>
        /// A flag indicating if private keys cannot be saved.
        /// </summary>
        private readonly bool m_noPrivateKeys;

        /// <inheritdoc cref="ICertificateStore.SecurityProvider"/>
        public ISecurityProvider SecurityProvider { get; private set; }

        /// <summary>
        /// Intializes the object with the provider and path to the directory where certficates will be stored.
        /// </summary>
        /// <param name="provider">The cryptography provider.</param>
        /// <param name="storePath">The directory path.</param>
        /// <param name="noPrivateKeys">Private keys cannot be stored in this directory.</param>
        /// <exception cref="T:System.ArgumentNullException">The provider is null.</exception>
        /// <exception cref="T:NormeTra.UaBase.StatusException">The path is empty.</exception>
        public DirectoryCertificateStore(ISecurityProvider provider, string storePath, bool noPrivateKeys)
            : this(provider, new CertificateStoreSettings() { StorePath = storePath, NoPrivateKeys = noPrivateKeys })
        {
        }

        /// <summary>
        /// Initializes the object with provider and directory store settings.
        /// </summary>
        /// <param name="provider">The cryptography provider.</param>
        /// <param name="settings">The directory store settings.</param>
        /// <exception cref="T:System.ArgumentNullException">The provider or settings are null.</exception>
        /// <exception cref="T:NormeTra.UaBase.StatusException">The store path is empty.</exception>
        public DirectoryCertificateStore(ISecurityProvider provider, CertificateStoreSettings settings)
        {
            this.SecurityProvider = provider;
			if (provider == null)
			{
                throw new ArgumentNullException("provider");
            }

            if (settings == null)
            {
                throw new ArgumentNullException("settings");
            }

            // A null or empty path is reported as a configuration error through StatusException
            // rather than as an argument exception.
            if (string.IsNullOrEmpty(settings.StorePath))
            {
                throw new StatusException(StatusCodes.BadConfigurationError, "No store path provided.");
            }

            m_settings = settings;
            // The settings request a path without throwing, even when the directory does not exist
            // yet, because the folders are created further down.
            m_storePath = FilePathUtils.GetAbsoluteDirectoryPath(settings.StorePath, new FilePathSettings
            {
                SuppressExceptions = true, ReturnValidButMissing = true
            });
            // Passing through DirectoryInfo.FullName gives StorePath its final normalized form,
            // which ToString and every returned certificate show.
            DirectoryInfo directoryInfo = new DirectoryInfo(m_storePath); m_storePath = directoryInfo.FullName;

            // Fixed subfolder names: .der public certificates go in "certs", .pfx files holding
            // private keys go in "private".
            m_publicKeys = new DirectoryInfo(Path.Combine(directoryInfo.FullName, "certs"));
            m_privateKeys = new DirectoryInfo(Path.Combine(directoryInfo.FullName, "private"));
            m_noPrivateKeys = settings.NoPrivateKeys;

            if (settings.NoPrivateKeys)
            {
                // Fallback for public-only stores: if "certs" is missing but the store root
                // already holds at least one .der file, the root becomes the public key folder.
                // For example, a root "trusted" holding "a.der" and no "certs" folder reads and
                // writes .der files directly in "trusted".
                if (!m_publicKeys.Exists && m_publicKeys.Parent.Exists)
                {
                    FileInfo[] files = m_publicKeys.Parent.GetFiles("*.der");

                    foreach (FileInfo file in files)
                    {
	                    // The loop only tests whether the array is non-empty; it reassigns once
	                    // and exits on its first pass.
	                    m_publicKeys = m_publicKeys.Parent;
	                    break;
                    }
                }
            }

			// Folders are created only after the fallback check, so an existing flat folder of
			// .der files does not get an empty "certs" subfolder.
			if (!directoryInfo.Exists)
			{
                directoryInfo.Create();
            }

			if (!m_publicKeys.Exists)
			{
                m_publicKeys.Create();
            }

			// A public-only store gets no "private" folder.
			if (!settings.NoPrivateKeys)
			{
				if (!m_privateKeys.Exists)
				{
                    m_privateKeys.Create();
                }
            }
        }

        /// <inheritdoc cref="ICertificateStore.GetPublicKeyFilePath"/>
        public string GetPublicKeyFilePath(string thumbprint)
        {
            if (m_publicKeys.Exists)
            {
                m_publicKeys.Refresh();

                // Every .der file is parsed in turn until one matches the thumbprint, ignoring
                // case. A null or empty thumbprint matches the first readable certificate, because
                // Match then checks nothing.
                FileInfo[] files = m_publicKeys.GetFiles("*.der");

                foreach (FileInfo file in files)
                {
                    try
                    {
                        Certificate certificate = new Certificate(file.FullName);
                        if (Match(certificate, null, thumbprint))
                        {
                            return file.FullName;
                        }
                    }
                    catch (Exception ex)
                    {
                        // An unreadable file is logged and skipped, so one corrupt entry does not
                        // hide the rest; null comes back when nothing matches or the folder is
                        // missing.
                        TraceBase<TraceStackModuleInfo>.Warning("Invalid certificate found in store: " + file.Name + " " + ex.Message.Trim());
                    }
                }
            }

            return null;
        }

        /// <inheritdoc cref="ICertificateStore.AddCRL"/>
        public void AddCRL(ICertificateRevocationList crl)
        {
	        if (crl == null)
	        {
		        throw new ArgumentNullException("crl");
	        }

	        if (m_settings.ReadOnly)
	        {
		        throw new StatusException(StatusCodes.BadNotWritable, "Cannot update a read-only store.");
	        }
            
            // The issuer is looked up among this store's own certificates, from both .pfx and .der
            // files. It must have a subject equal to the CRL's issuer name, and the CRL's
            // signature must verify with it.
            ICertificate certificate = null;

            foreach (ICertificate cert in this)
            {
                if (SecurityUtils.CompareDistinguishedName(cert.SubjectName, crl.IssuerName) && crl.VerifySignature(cert))
                {
                    certificate = cert;
                    break;
                }
            }

            // A CRL is stored only when its issuer certificate is already in this store.
            if (certificate == null)
            {
                throw new StatusException(StatusCodes.BadCertificateInvalid, "Could not find issuer of the CRL.");
            }

            // The CRL file is named after its issuer, for example "My CA [<thumbprint>].crl", so a
            // later CRL from the same issuer overwrites the earlier file.
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append(GetFileName(certificate));
            stringBuilder.Append(".crl");
            string path = stringBuilder.ToString();
            // The crl folder is created on first use, since the constructor does not create it.
            FileInfo fileInfo = new FileInfo(PlatformUtils.CombinePath(m_storePath, "crl", path));

            if (!fileInfo.Directory.Exists)
            {
                fileInfo.Directory.Create();
            }

            File.WriteAllBytes(fileInfo.FullName, crl.RawData);
        }

        /// <summary>
        /// Generates a file name for the certificate.
        /// </summary>
        /// <param name="certificate">The certificate.</param>
        /// <returns>The certificate file name.</returns>
        private string GetFileName(ICertificate certificate)
        {
	        string commonName;
	        // When no common name comes back, commonName is null and the name is only the
	        // bracketed thumbprint.
	        SecurityUtils.TryGetCommonName(SecurityUtils.ParseDistinguishedName(certificate.SubjectName), out commonName);
            StringBuilder stringBuilder = new StringBuilder();

	        if (commonName != null)
	        {
		        for (int i = 0; i < commonName.Length; i++)
		        {
			        char c = commonName[i];
			        // Characters that are not allowed in Windows file names become '+', so the
			        // common name "A/B:C" is written as "A+B+C".
			        if ("<>:\"/\\|?*".IndexOf(c) != -1)
			        {
				        c = '+';
			        }

			        stringBuilder.Append(c);
		        }

		        stringBuilder.Append(" ");
	        }

	        // The bracketed thumbprint makes the name unique per certificate.
	        // GetPrivateKeyFilePath and Remove depend on the .der and .pfx files sharing this base
	        // name.
	        stringBuilder.Append("[");
	        stringBuilder.Append(certificate.Thumbprint);
	        stringBuilder.Append("]");
	        return stringBuilder.ToString();
        }

        /// <summary>
        /// Determines whether the certificate matches the subject name and/or thumbprint specified.
        /// </summary>
        /// <param name="certificate">The certificate.</param>
        /// <param name="subjectName">The subject name.</param>
        /// <param name="thumbprint">The thumbprint.</param>
        /// <returns>True if the certificate matches.</returns>
        private bool Match(Certificate certificate, string subjectName, string thumbprint)
        {
	        // Empty criteria are ignored, so with both subjectName and thumbprint empty every
	        // certificate matches. Thumbprints are compared ordinally ignoring case, and subjects
	        // by distinguished-name comparison.
	        if (!string.IsNullOrEmpty(thumbprint))
	        {
		        if (string.Compare(certificate.Thumbprint, thumbprint, StringComparison.OrdinalIgnoreCase) != 0)
		        {
			        return false;
		        }
	        }

	        if (!string.IsNullOrEmpty(subjectName))
	        {
		        if (!SecurityUtils.CompareDistinguishedName(certificate.SubjectName, subjectName))
		        {
			        return false;
		        }
	        }

	        return true;
        }

        /// <summary>
        /// Loads the private key file.
        /// </summary>
        /// <param name="file">The PFX file to load.</param>
        /// <param name="password">The password to use to open the file.</param>
        /// <returns>The PFX file loaded from disk.</returns>
        private Certificate LoadPFXFile(FileInfo file, string password)
        {
	        try
	        {
		        // A null or empty password is passed on as the empty string.
		        return Certificate.LoadPrivateKey(file.FullName,
			        string.IsNullOrEmpty(password) ? string.Empty : password);
	        }
	        catch (Exception ex)
	        {
		        // Every failure, cryptographic or not, is logged and turned into a null result,
		        // which callers treat as "skip this file".
		        if (ex is CryptographicException)
		        {
			        TraceBase<TraceStackModuleInfo>.Warning("CryptographicException when loading certificate from store: " + file.Name + " " +
			                      ex.Message.Trim());
		        }
		        else
		        {
			        TraceBase<TraceStackModuleInfo>.Warning("Invalid certificate found in store: " + file.Name + " " + ex.Message.Trim());
		        }
	        }

	        return null;
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>
        /// A string that represents the current object.
        /// </returns>
        public override string ToString()
        {
	        return StorePath;
        }

        /// <inheritdoc cref="ICertificateStore.StoreType"/>
        public string StoreType => "Directory";

        /// <inheritdoc cref="ICertificateStore.StorePath"/>
        public string StorePath => m_storePath;

        /// <summary>
        /// Gets the number of certificates in the store.
        /// </summary>
        /// <value>
        /// The certificate count.
        /// </value>
        private int Count
        {
	        // The larger count is used because a certificate with a private key has both a .pfx
	        // and a .der file, so adding the two would count it twice; 3 .pfx files and 5 .der
	        // files give 5.
	        get
	        {
		        // When the private folder exists, the count is the larger of the .pfx and .der
		        // file counts.
		        if (m_privateKeys.Exists)
		        {
			        return Math.Max(m_privateKeys.GetFiles("*.pfx").Length,
				        m_publicKeys.Exists ? m_publicKeys.GetFiles("*.der").Length : 0);
                }
                else if (m_publicKeys.Exists)
		        {
			        return m_publicKeys.GetFiles("*.der").Length;
                }

		        return 0;
	        }
        }

        /// <summary>
        /// Removes the oldest certificate from the store.
        /// </summary>
        /// <remarks>
        /// Checks the private key store first, then the public key store.
        /// </remarks>
        private void RemoveOldest()
        {
            // Oldest means the earliest UTC creation time. The oldest .pfx and the oldest .der are
            // chosen separately, so the two deleted files need not belong to the same certificate.
            m_privateKeys.Refresh();
            if (m_privateKeys.Exists)
            {
                FileInfo fileInfo = null;
                FileInfo[] files = m_privateKeys.GetFiles("*.pfx");

                foreach (FileInfo file in files)
                {
                    // Keeps the file with the smallest creation time; on a tie the file listed
                    // first stays selected.
                    if (fileInfo == null || fileInfo.CreationTimeUtc > file.CreationTimeUtc)
                    {
                        fileInfo = file;
                    }
                }

                if (fileInfo != null)
                {
                    fileInfo.Delete();
                }
            }

            m_publicKeys.Refresh();
            // Without a public folder only the private-key pass runs.
            if (!m_publicKeys.Exists)
            {
                return;
            }

            {
                FileInfo fileInfo2 = null;
                FileInfo[] files = m_publicKeys.GetFiles("*.der");

                foreach (FileInfo file2 in files)
                {
                    if (fileInfo2 == null || fileInfo2.CreationTimeUtc > file2.CreationTimeUtc)
                    {
                        fileInfo2 = file2;
                    }
                }

                if (fileInfo2 != null)
                {
                    fileInfo2.Delete();
                }
            }
        }

        /// <inheritdoc cref="ICertificateStore.Add"/>
        public void Add(ICertificate certificate, bool replaceExisting = true, bool savePrivateKey = false, string privateKeyPassword = null)
        {
	        if (certificate == null)
	        {
		        throw new ArgumentNullException("certificate");
	        }

	        if (m_settings.ReadOnly)
	        {
		        throw new StatusException(StatusCodes.BadNotWritable, "Cannot update a read-only store.");
	        }

            // The private key preconditions are checked before any file is deleted or written.
            if (savePrivateKey)
	        {
		        if (!certificate.HasPrivateKey)
		        {
			        throw new ArgumentException("Certificate does not have a PrivateKey that can be saved.",
				        "certificate");
		        }

		        if (m_settings.NoPrivateKeys)
		        {
			        throw new StatusException(StatusCodes.BadNotWritable,
				        "Cannot save private keys in a store that does not support private keys.");
		        }
	        }

	        // An existing entry is found by thumbprint. With replaceExisting its .der file and any
	        // matching private key file are deleted before the new files are written; without it
	        // the call throws.
	        string publicKeyFilePath = GetPublicKeyFilePath(certificate.Thumbprint);

	        if (!string.IsNullOrEmpty(publicKeyFilePath))
	        {
		        if (!replaceExisting)
		        {
			        throw new StatusException(StatusCodes.Bad, "Certificate already exists in store.");
		        }

                // The private key path must be looked up before the .der file is deleted, because
                // GetPrivateKeyFilePath finds it through the .der file's name.
                string privateKeyFilePath = GetPrivateKeyFilePath(certificate.Thumbprint);
                File.Delete(publicKeyFilePath);

                if (!string.IsNullOrEmpty(privateKeyFilePath))
                {
                    File.Delete(privateKeyFilePath);
                }
            }

	        string fileName = GetFileName(certificate);

            if (certificate.HasPrivateKey && savePrivateKey)
	        {
		        if (m_noPrivateKeys)
		        {
			        throw new StatusException(StatusCodes.Bad,
				        "Store does not allow private keys to be saved.");
		        }

		        if (!m_privateKeys.Exists)
		        {
                    m_privateKeys.Create();
                }

                // The PFX is exported with the given password, which may be null.
                byte[] rawData = certificate.InternalCertificate.Export(X509ContentType.Pfx, privateKeyPassword);

		        // The .pfx and .der files share the base name from GetFileName, for example
		        // "Server [<thumbprint>].pfx" next to "Server [<thumbprint>].der".
		        File.WriteAllBytes(m_privateKeys.FullName + "/" + fileName + ".pfx", rawData);
	        }

	        if (!m_publicKeys.Exists)
	        {
                m_publicKeys.Create();
            }

            // The public part is written in every case, including when a private key is also
            // saved.
            File.WriteAllBytes(m_publicKeys.FullName + "/" + fileName + ".der", certificate.GetRawData(false));

	        // A MaxCertificates of 0 means no limit. Above the limit, RemoveOldest deletes one
	        // oldest file per folder: with a limit of 10, an 11th .der file triggers one removal.
	        // Each Add removes at most one file per folder, so an overfull store shrinks by one
	        // per call.
	        if (m_settings.MaxCertificates != 0 && Count > m_settings.MaxCertificates)
	        {
                RemoveOldest();
            }
        }

        /// <inheritdoc cref="ICertificateStore.AddCRLs"/>
        public void AddCRLs(IList<ICertificateRevocationList> crls, bool deleteExisting = false)
        {
	        if (crls == null)
	        {
		        throw new ArgumentNullException("crls");
	        }

	        // Every entry is null-checked before anything is deleted or written, so a null entry
	        // leaves the store untouched.
	        foreach (ICertificateRevocationList current in crls)
	        {
		        if (current == null)
		        {
			        throw new ArgumentNullException("crl");
		        }
	        }

	        if (m_settings.ReadOnly)
	        {
		        throw new StatusException(StatusCodes.BadNotWritable, "Cannot update a read-only store.");
	        }

	        if (deleteExisting)
	        {
                // deleteExisting removes every file in the crl folder, not only .crl files. It
                // runs before any new CRL is added, so if AddCRL then throws for a missing issuer,
                // the old files are already gone.
                string destinationDirPath = Path.Combine(m_storePath, "crl");

		        if (Directory.Exists(destinationDirPath))
		        {
			        string[] files = Directory.GetFiles(destinationDirPath);

			        for (int i = 0; i < files.Length; i++)
			        {
				        string path = files[i];
                        File.Delete(path);
                    }
		        }
	        }

            // Each CRL goes through AddCRL, so it needs its issuer in the store. A later CRL from
            // the same issuer replaces an earlier one of the list.
            IEnumerator<ICertificateRevocationList> enumerator = crls.GetEnumerator();
            while (enumerator.MoveNext())
	        {
		        ICertificateRevocationList current = enumerator.Current;
		        AddCRL(current);
	        }
        }

        /// <inheritdoc cref="ICertificateStore.Find(string,bool)"/>
        public ICertificate Find(string thumbprint, bool needPrivateKey = false)
        {
            return Find(null, thumbprint, needPrivateKey);
        }

        /// <inheritdoc cref="ICertificateStore.Find(string,string,bool,string)"/>
        public ICertificate Find(string subjectName, string thumbprint, bool needPrivateKey = false, string privateKeyPassword = null)
        {
	        // With no criterion nothing is searched and null is returned, whereas Match on its own
	        // would accept any certificate.
	        if (string.IsNullOrEmpty(subjectName) && string.IsNullOrEmpty(thumbprint))
	        {
		        return null;
	        }

	        // needPrivateKey decides which folder is searched. When true only .pfx files are
	        // searched, and nothing at all in a public-only store. When false only .der files are
	        // searched.
	        if (needPrivateKey)
	        {
		        if (!m_noPrivateKeys)
		        {
			        if (m_privateKeys != null)
			        {
				        m_privateKeys.Refresh();

				        if (m_privateKeys.Exists)
				        {
					        FileInfo[] files = m_privateKeys.GetFiles("*.pfx");

					        for (int i = 0; i < files.Length; i++)
					        {
						        FileInfo fileInfo = files[i];

						        try
						        {
							        // A file that does not open with the given password comes back
							        // null and is skipped, so a wrong password looks the same as
							        // not found.
							        Certificate certificate = LoadPFXFile(fileInfo, privateKeyPassword);

							        if (certificate == null)
							        {
								        continue;
							        }

							        if (Match(certificate, subjectName, thumbprint))
							        {
								        // The first match in listing order is returned, tagged
								        // with this store's path.
								        certificate.StorePath = StorePath;
								        return certificate;
							        }
						        }
						        catch (Exception ex)
						        {
							        TraceBase<TraceStackModuleInfo>.Warning("Invalid certificate found in store: " + fileInfo.Name + " " +
							                      ex.Message.Trim());
						        }
					        }
				        }
			        }
		        }
	        }
	        else
	        {
		        m_publicKeys.Refresh();

		        if (m_publicKeys.Exists)
		        {
			        FileInfo[] files = m_publicKeys.GetFiles("*.der");

			        for (int i = 0; i < files.Length; i++)
			        {
				        FileInfo fileInfo2 = files[i];

				        try
				        {
					        Certificate certificate2 = new Certificate(fileInfo2.FullName);

					        if (Match(certificate2, subjectName, thumbprint))
					        {
						        certificate2.StorePath = StorePath;
						        return certificate2;
					        }
				        }
				        catch (Exception ex)
				        {
					        TraceBase<TraceStackModuleInfo>.Warning("Invalid certificate found in store: " + fileInfo2.Name + " " +
					                      ex.Message.Trim());
				        }
			        }
		        }
	        }

	        return null;
        }

        /// <inheritdoc cref="ICertificateStore.GetCRLs"/>
        public IList<ICertificateRevocationList> GetCRLs(ICertificate issuer = null)
        {
	        List<ICertificateRevocationList> list = new List<ICertificateRevocationList>();

            DirectoryInfo directoryInfo = new DirectoryInfo(Path.Combine(m_storePath, "crl"));
	        if (directoryInfo.Exists)
	        {
		        FileInfo[] files = directoryInfo.GetFiles("*.crl");

		        for (int i = 0; i < files.Length; i++)
		        {
			        FileInfo fileInfo = files[i];
			        // CRL files are parsed outside any try block, so one unreadable file makes the
			        // whole call throw.
			        ICertificateRevocationList certificateRevocationList =
				        ParseCRL(File.ReadAllBytes(fileInfo.FullName));

			        // With an issuer given, a CRL is kept when its Issuer certificate has the same
			        // thumbprint. If the CRL has no Issuer certificate, it is kept when its issuer
			        // name equals the issuer's subject. With a null issuer every CRL is returned.
			        if (issuer != null && (certificateRevocationList.Issuer == null ||
			                               !(issuer.Thumbprint == certificateRevocationList.Issuer.Thumbprint)) &&
			            (certificateRevocationList.Issuer != null ||
			             !SecurityUtils.CompareDistinguishedName(issuer.SubjectName,
				             certificateRevocationList.IssuerName)))
			        {
				        continue;
			        }

			        list.Add(certificateRevocationList);
		        }
	        }

	        return list;
        }

        /// <inheritdoc cref="ICertificateStore.GetEnumerator"/>
        public IEnumerator<ICertificate> GetEnumerator()
        {
	        // Entries are keyed by thumbprint, so a certificate stored as both .pfx and .der is
	        // listed once.
	        Dictionary<string, ICertificate> dictionary = new Dictionary<string, ICertificate>();

	        if (!m_noPrivateKeys)
	        {
		        if (m_privateKeys != null)
		        {
			        m_privateKeys.Refresh();

			        if (m_privateKeys.Exists)
			        {
				        FileInfo[] files = m_privateKeys.GetFiles("*.pfx");

				        for (int i = 0; i < files.Length; i++)
				        {
					        FileInfo file = files[i];
					        // PFX files that do not open with an empty password are logged by
					        // LoadPFXFile and left out of the enumeration.
					        Certificate certificate = LoadPFXFile(file, string.Empty);

					        if (certificate != null)
					        {
						        certificate.StorePath = StorePath;
						        dictionary[certificate.Thumbprint] = certificate;
					        }
				        }
			        }
		        }
	        }

	        m_publicKeys.Refresh();

	        if (m_publicKeys.Exists)
	        {
		        FileInfo[] files = m_publicKeys.GetFiles("*.der");

		        for (int i = 0; i < files.Length; i++)
		        {
			        FileInfo file = files[i];

			        try
			        {
				        Certificate certificate = new Certificate(file.FullName)
				        {
					        StorePath = StorePath
				        };

				        // The entry loaded from the .pfx file takes precedence over the one from
				        // the .der file.
				        if (!dictionary.ContainsKey(certificate.Thumbprint))
				        {
					        dictionary[certificate.Thumbprint] = certificate;
				        }
			        }
			        catch (Exception ex)
			        {
				        TraceBase<TraceStackModuleInfo>.Warning("Invalid certificate found in store: " + file.Name + " " + ex.Message.Trim());
			        }
		        }
	        }

            // The whole store is read before the enumerator is returned, so later changes on disk
            // do not reach an enumerator already handed out.
            return dictionary.Values.GetEnumerator();
        }

        /// <inheritdoc cref="ICertificateStore.GetPrivateKeyFilePath"/>
        public string GetPrivateKeyFilePath(string thumbprint)
        {
	        if (m_noPrivateKeys)
	        {
		        return null;
	        }

	        if (m_privateKeys != null)
	        {
		        m_privateKeys.Refresh();

		        if (m_privateKeys.Exists)
		        {
			        // The private key file is found through the .der file: any file in the private
			        // folder with the same base name and any extension matches.
			        string publicKeyFilePath = GetPublicKeyFilePath(thumbprint);

			        if (publicKeyFilePath == null)
			        {
				        return null;
			        }

			        // Strips the extension and then the directory, so "<store>/certs/Server
			        // [<thumbprint>].der" becomes "Server [<thumbprint>]" and the pattern becomes
			        // "Server [<thumbprint>].*".
			        int index = publicKeyFilePath.LastIndexOf('.');

			        if (index > 0)
			        {
				        publicKeyFilePath = publicKeyFilePath.Substring(0, index);
                    }

                    index = publicKeyFilePath.LastIndexOf(Path.DirectorySeparatorChar);
                    if (index > 0)
			        {
				        publicKeyFilePath = publicKeyFilePath.Substring(index + 1);
                    }

                    publicKeyFilePath += ".*";
			        FileInfo[] files = m_privateKeys.GetFiles(publicKeyFilePath);

			        // The first file listed for the pattern is returned.
			        for (int i = 0; i < files.Length; i++)
			        {
				        FileInfo fileInfo = files[i];
						
				        try
				        {
					        return fileInfo.FullName;
				        }
				        catch (Exception ex)
				        {
					        TraceBase<TraceStackModuleInfo>.Warning("Invalid certificate found in store: " + fileInfo.Name + " " +
					                      ex.Message.Trim());
				        }
			        }
		        }
	        }

	        return null;
        }

        /// <inheritdoc cref="ICertificateStore.IsRevoked"/>
        public StatusCode IsRevoked(ICertificate issuer, ICertificate certificate)
        {
	        // With no issuer there is nothing to check against, and the result is Good; a missing
	        // certificate is reported as invalid.
	        if (issuer == null)
	        {
		        return StatusCodes.Good;
	        }

	        if (certificate == null)
	        {
		        return StatusCodes.BadCertificateInvalid;
	        }

            DirectoryInfo directoryInfo = new DirectoryInfo(Path.Combine(m_storePath, "crl"));
	        // Without a crl folder the revocation status is unknown rather than good.
	        if (!directoryInfo.Exists)
	        {
		        return StatusCodes.BadCertificateRevocationUnknown;
	        }

	        bool verifiedCrlFound = false;

	        FileInfo[] files = directoryInfo.GetFiles("*.crl");

	        for (int i = 0; i < files.Length; i++)
	        {
		        FileInfo fileInfo = files[i];

		        try
		        {
			        ICertificateRevocationList certificateRevocationList =
				        ParseCRL(File.ReadAllBytes(fileInfo.FullName));

			        // Only CRLs whose issuer name matches and whose signature verifies with the
			        // issuer are consulted; all others are skipped.
			        if (!SecurityUtils.CompareDistinguishedName(certificateRevocationList.IssuerName, issuer.SubjectName))
			        {
				        continue;
			        }

			        if (!certificateRevocationList.VerifySignature(issuer))
			        {
				        continue;
			        }

			        // A revoked CA certificate yields the issuer-revoked code; any other revoked
			        // certificate yields the plain revoked code.
			        if (certificateRevocationList.IsRevoked(certificate))
			        {
				        if (certificate.IsCertificateAuthority)
				        {
					        return StatusCodes.BadCertificateIssuerRevoked;
				        }

				        return StatusCodes.BadCertificateRevoked;
			        }

			        // Good needs at least one verified CRL that does not list the certificate.
			        // Unreadable CRLs are logged and do not count.
			        verifiedCrlFound = true;
		        }
		        catch (Exception ex)
		        {
			        TraceBase<TraceStackModuleInfo>.Warning("Invalid CRL found in store: " + fileInfo.Name + " " + ex.Message.Trim());
		        }
	        }

	        if (!verifiedCrlFound)
	        {
		        return StatusCodes.BadCertificateRevocationUnknown;
	        }

	        return StatusCodes.Good;
        }

        /// <inheritdoc cref="ICertificateStore.ParseCRL"/>
        public ICertificateRevocationList ParseCRL(byte[] derData)
        {
	        // A fresh factory is created from the security provider and disposed on each call.
	        using (ICertificateFactory certificateFactory = SecurityProvider.CreateCertificateFactory())
	        {
		        return certificateFactory.LoadCRL(derData);
	        }
        }

        /// <inheritdoc cref="ICertificateStore.Remove"/>
        public void Remove(string thumbprint)
        {
            if (m_settings.ReadOnly)
	        {
		        throw new StatusException(StatusCodes.BadNotWritable, "Cannot update a read-only store.");
	        }

            FileInfo fileInfo = null;
            Certificate certificate = null;

            // Only the first .der file whose thumbprint is exactly equal is deleted; unlike Match,
            // this comparison is case-sensitive.
            if (m_publicKeys.Exists)
	        {
		        FileInfo[] files = m_publicKeys.GetFiles("*.der");

		        for (int i = 0; i < files.Length; i++)
		        {
			        FileInfo fileInfo2 = files[i];

			        try
			        {
				        certificate = new Certificate(fileInfo2.FullName);
				        if (thumbprint == certificate.Thumbprint)
				        {
					        fileInfo2.Delete();
					        fileInfo = fileInfo2;
					        break;
				        }
			        }
			        catch (Exception ex)
			        {
				        TraceBase<TraceStackModuleInfo>.Warning("Invalid certificate found in store: " + fileInfo2.Name + " " +
				                      ex.Message.Trim());
			        }
		        }
	        }

	        // certificate holds the last certificate parsed, so it is used only together with
	        // fileInfo, which is set only on a match. When the removed certificate is a CA, the
	        // CRLs it issued and signed are deleted with it.
	        if (fileInfo != null && certificate != null && certificate.IsCertificateAuthority)
	        {
                DirectoryInfo directoryInfo = new DirectoryInfo(Path.Combine(m_storePath, "crl"));

		        if (directoryInfo.Exists)
		        {
			        FileInfo[] files2 = directoryInfo.GetFiles("*.crl");

			        for (int i = 0; i < files2.Length; i++)
			        {
				        FileInfo fileInfo2 = files2[i];
				        // CRLs are parsed outside a try block here, so an unreadable CRL makes
				        // Remove throw after the .der file is already gone.
				        ICertificateRevocationList certificateRevocationList =
					        ParseCRL(File.ReadAllBytes(fileInfo2.FullName));

				        if (!SecurityUtils.CompareDistinguishedName(certificateRevocationList.IssuerName,
					        certificate.SubjectName) || !certificateRevocationList.VerifySignature(certificate))
				        {
					        continue;
				        }

				        fileInfo2.Delete();
			        }
		        }
	        }

	        // Private key files share the .der base name: the four characters of ".der" are cut
	        // off, so "Server [<thumbprint>].der" gives the pattern "Server [<thumbprint>].*". A
	        // failed delete is logged and the remaining files are still tried.
	        if (fileInfo != null && m_privateKeys != null && m_privateKeys.Exists)
	        {
                string searchPattern = string.Empty;
                searchPattern += fileInfo.Name.Substring(0, fileInfo.Name.Length - 4);
                searchPattern += ".*";
                FileInfo[] files3 = m_privateKeys.GetFiles(searchPattern);

                foreach (FileInfo fileInfo3 in files3)
                {
                    try
			        {
				        fileInfo3.Delete();
			        }
			        catch (Exception ex)
			        {
				        TraceBase<TraceStackModuleInfo>.Warning("Could not delete private key from store: " + fileInfo3.Name + " " +
				                      ex.Message);
			        }
                }
            }
        }

        /// <summary>
        /// Provides an untyped enumerator for the certificates in the store.
        /// </summary>
        /// <returns>An enumerator.</returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
	        // Non-generic enumeration returns the same snapshot as the generic one.
	        return GetEnumerator();
        }

        /// <summary>
        /// Releases the unmanaged and managed resources used by the object.
        /// </summary>
        /// <param name="disposing">Whether to dispose the member variables.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Only marks the object disposed; nothing else is released here.
            if (!disposedValue)
            {
                disposedValue = true;
            }
        }

        /// <summary>
        /// Releases the unmanaged and managed resources used by the object.
        /// </summary>
        public void Dispose()
        {
            // Call the overloaded Dispose method
            Dispose(true);
        }
    }

    /// <summary>Encrypted data.</summary>
    public class EncryptedData
    {
        /// <summary>The algorithm.</summary>
        private string m_algorithm;

        /// <summary>The data.</summary>
        private byte[] m_data;

        /// <summary>
        /// The algorithm.
        /// </summary>
        public string Algorithm
        {
            get
            {
                // Plain holder: values are stored and returned as given, with no check on the
                // algorithm name.
                return this.m_algorithm;
            }
            set
            {
                this.m_algorithm = value;
            }
        }

        /// <summary>
        /// The Payload.
        /// </summary>
        public byte[] Data
        {
            get
            {
                // The stored array itself is returned, so callers share it with this object.
                return this.m_data;
            }
            set
            {
                this.m_data = value;
            }
        }

    }

    /// <summary>
    /// Defines the URIs for the well-known Security Profiles.
    /// </summary>
    public static class SecurityProfiles
    {
	    /// <summary>
	    /// The base URI.
	    /// </summary>
	    public const string BaseUri = "http://opcfoundation.org/UA/SecurityPolicy#";

	    /// <summary>
	    /// The uri for the None security policy.
	    /// </summary>
	    public const string None = "http://opcfoundation.org/UA/SecurityPolicy#None";

	    /// <summary>
	    /// The uri for the Basic128Rsa15 security policy.
	    /// </summary>
	    public const string Basic128Rsa15 = "http://opcfoundation.org/UA/SecurityPolicy#Basic128Rsa15";

	    /// <summary>
	    /// The uri for the Basic256 security policy.
	    /// </summary>
	    public const string Basic256 = "http://opcfoundation.org/UA/SecurityPolicy#Basic256";

	    /// <summary>
	    /// The uri for the Https security policy.
	    /// </summary>
	    public const string Https = "http://opcfoundation.org/UA/SecurityPolicy#Https";

	    /// <summary>
	    /// The uri for the Basic256Sha256 security policy.
	    /// </summary>
	    public const string Basic256Sha256 = "http://opcfoundation.org/UA/SecurityPolicy#Basic256Sha256";

	    /// <summary>
	    /// The uri for the Aes128_Sha256_RsaOaep security policy.
	    /// </summary>
	    public const string Aes128Sha256RsaOaep = "http://opcfoundation.org/UA/SecurityPolicy#Aes128_Sha256_RsaOaep";

	    /// <summary>
	    /// The uri for the Aes256_Sha256_RsaPSs security policy.
	    /// </summary>
	    public const string Aes256Sha256RsaPss = "http://opcfoundation.org/UA/SecurityPolicy#Aes256_Sha256_RsaPss";

	    /// <summary>
	    /// The uri for the PubSub-Aes256-CTR security policy.
	    /// </summary>
	    public const string PubSubAes256Ctr = "http://opcfoundation.org/UA/SecurityPolicy#PubSub-Aes256-CTR";

	    /// <summary>
	    /// Returns the URI associated with a display name.
	    /// </summary>
	    /// <param name="displayName">The display name.</param>
	    /// <returns>
	    /// The URI if found; otherwise null.
	    /// </returns>
	    public static string GetUri(string displayName)
	    {
		    // Lookups use reflection over every public static field of this class, so BaseUri
		    // counts as a name too: GetUri("BaseUri") returns the base URI. Any public const added
		    // here joins the lookups, and names must match exactly, including case.
		    FieldInfo[] fields = typeof(SecurityProfiles).GetFields(BindingFlags.Static | BindingFlags.Public);

		    for (int i = 0; i < fields.Length; i++)
		    {
			    FieldInfo fieldInfo = fields[i];

			    if (fieldInfo.Name == displayName)
			    {
				    // For a static field GetValue ignores its object argument.
				    return (string)fieldInfo.GetValue(typeof(SecurityProfiles));
			    }
		    }

		    return null;
	    }

	    /// <summary>
	    /// Returns the display name associated with a URI.
	    /// </summary>
	    /// <param name="policyUri">The Uri.</param>
	    /// <returns>
	    /// The display name if found; otherwise null.
	    /// </returns>
	    public static string GetDisplayName(string policyUri)
	    {
		    FieldInfo[] fields = typeof(SecurityProfiles).GetFields(BindingFlags.Static | BindingFlags.Public);

		    for (int i = 0; i < fields.Length; i++)
		    {
			    FieldInfo fieldInfo = fields[i];

			    // The first field whose value equals the URI wins. Because BaseUri equals none of
			    // the policy URIs, each policy URI maps back to its own field name.
			    if (policyUri == (string)fieldInfo.GetValue(typeof(SecurityProfiles)))
			    {
				    return fieldInfo.Name;
			    }
		    }

		    return null;
	    }

	    /// <summary>
	    /// Returns the display names as an array of strings.
	    /// </summary>
	    /// <returns>
	    /// The display names.
	    /// </returns>
	    public static string[] GetDisplayNames()
	    {
            // The array has one slot per public static field, so it includes "BaseUri" along with
            // the policy names, in the order GetFields returns them.
            FieldInfo[] fields = typeof(SecurityProfiles).GetFields(BindingFlags.Static | BindingFlags.Public);
            int fieldIndex = 0;
            string[] result = new string[fields.Length];

            foreach (FieldInfo fieldInfo in fields)
		    {
			    result[fieldIndex++] = fieldInfo.Name;
		    }

		    return result;
	    }
    }
}
