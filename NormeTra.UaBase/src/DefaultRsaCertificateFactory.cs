using System;
using System.Formats.Asn1;
using System.Numerics;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace NormeTra.UaBase
{
    /// <summary>
    /// Creates RSA application instance certificates with .NET's <see cref="CertificateRequest"/>
    /// and reads CRLs.
    /// </summary>
    public class DefaultRsaCertificateFactory : DefaultCertificateFactory
    {
        #region Constructors
        /// <summary>
        /// Creates the factory of a provider.
        /// </summary>
        public DefaultRsaCertificateFactory(ISecurityProvider provider) : base(provider)
        {
        }
        #endregion

        #region DefaultCertificateFactory Members
        /// <inheritdoc/>
        public override ICertificate CreateCertificate(string storePath, CreateCertificateSettings settings)
        {
            if (settings == null)
            {
                throw new ArgumentNullException(nameof(settings));
            }

            // Defaults are filled in before the key size, names and times are read below.
            settings = SetSuitableDefaults(settings);

            using (RSA rsa = RSA.Create(settings.KeySize))
            {
                // The hash is the smallest family that covers the requested size. For example, 224
                // bits gives SHA-256 and 500 gives SHA-512.
                var hashAlgorithm = settings.HashSizeInBits <= 160 ? HashAlgorithmName.SHA1 :
                    settings.HashSizeInBits <= 256 ? HashAlgorithmName.SHA256 :
                    settings.HashSizeInBits <= 384 ? HashAlgorithmName.SHA384 : HashAlgorithmName.SHA512;

                var request = new CertificateRequest(
                    SecurityUtils.ChangeSubjectNameDelimiter(settings.SubjectName, ','),
                    rsa,
                    hashAlgorithm,
                    RSASignaturePadding.Pkcs1);

                // The basic constraints are critical and set no path length limit.
                request.CertificateExtensions.Add(new X509BasicConstraintsExtension(settings.IsCA, false, 0, true));

                var keyUsages = X509KeyUsageFlags.DigitalSignature | X509KeyUsageFlags.NonRepudiation |
                    X509KeyUsageFlags.KeyEncipherment | X509KeyUsageFlags.DataEncipherment;

                if (settings.IsCA)
                {
                    // A CA key only signs certificates, CRLs and data, so the encipherment usages
                    // are dropped.
                    keyUsages = X509KeyUsageFlags.KeyCertSign | X509KeyUsageFlags.CrlSign | X509KeyUsageFlags.DigitalSignature;
                }

                request.CertificateExtensions.Add(new X509KeyUsageExtension(keyUsages, true));

                if (!settings.IsCA)
                {
                    request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(
                        new OidCollection { new Oid("1.3.6.1.5.5.7.3.1"), new Oid("1.3.6.1.5.5.7.3.2") },
                        false));
                    // Only end-entity certificates carry the application URI and domain names.
                    request.CertificateExtensions.Add(new X509SubjectAltNameExtension(settings.ApplicationUri, settings.DomainNames));
                }

                request.CertificateExtensions.Add(new X509SubjectKeyIdentifierExtension(request.PublicKey, false));

                // SpecifyKind does not convert anything: a local StartTime is read as if it were
                // already UTC.
                var notBefore = new DateTimeOffset(DateTime.SpecifyKind(settings.StartTime, DateTimeKind.Utc));
                var notAfter = notBefore.AddMonths(settings.LifetimeInMonths);

                X509Certificate2 certificate;

                if (settings.Issuer != null && settings.Issuer.Certificate != null && settings.Issuer.Certificate.HasPrivateKey)
                {
                    var serialNumber = SecurityUtils.GetNonce(16);
                    // Clearing the top bit keeps the 16-byte serial number a positive DER integer.
                    serialNumber[0] &= 0x7F;

                    using (var signed = request.Create(settings.Issuer.Certificate.InternalCertificate, notBefore, notAfter, serialNumber))
                    {
                        // A certificate from Create holds only the public key, so the RSA key is
                        // attached here to let the result sign.
                        certificate = signed.CopyWithPrivateKey(rsa);
                    }
                }
                else
                {
                    certificate = request.CreateSelfSigned(notBefore, notAfter);
                }

                // The key is moved into an exportable PKCS#12 copy, so the store can save it.
                ICertificate result;

                using (certificate)
                {
                    result = SecurityUtils.CreateCertificateFromPKCS12(certificate.Export(X509ContentType.Pfx, settings.PrivateKeyPassword), settings.PrivateKeyPassword);
                }

                // Without a store path the certificate is only returned, not saved.
                if (!string.IsNullOrEmpty(storePath))
                {
                    using (ICertificateStore store = SecurityProvider.CreateCertificateStore(storePath, false))
                    {
                        store.Add(result, true, true, settings.PrivateKeyPassword);
                    }

                    result.StorePath = storePath;
                }

                return result;
            }
        }

        /// <inheritdoc/>
        public override ICertificateRevocationList LoadCRL(byte[] derData)
        {
            return new CertificateRevocationList(derData);
        }
        #endregion
    }

    /// <summary>
    /// A certificate revocation list read from its DER data (RFC 5280 CertificateList).
    /// </summary>
    public class CertificateRevocationList : ICertificateRevocationList
    {
        #region Constructors
        /// <summary>
        /// Reads a CRL.
        /// </summary>
        public CertificateRevocationList(byte[] derData)
        {
            RawData = derData ?? throw new ArgumentNullException(nameof(derData));

            var reader = new AsnReader(derData, AsnEncodingRules.DER);
            var certificateList = reader.ReadSequence();

            // The signed part is copied with its tag and length before it is read, because the
            // signature covers exactly these bytes. VerifySignature hashes them as they stand.
            m_tbsData = certificateList.PeekEncodedValue().ToArray();
            var tbs = certificateList.ReadSequence();

            // The outer algorithm follows the signed part and is the one used to verify.
            m_signatureAlgorithm = ReadAlgorithm(certificateList);
            m_signature = certificateList.ReadBitString(out _);

            // version is optional; the algorithm in the signed part repeats the outer one.
            if (tbs.PeekTag().HasSameClassAndValue(Asn1Tag.Integer))
            {
                tbs.ReadInteger();
            }

            ReadAlgorithm(tbs);
            IssuerName = new X500DistinguishedName(tbs.ReadEncodedValue().ToArray()).Name;
            UpdateTime = ReadTime(tbs);

            // nextUpdate is optional, and without it NextUpdateTime keeps its default value.
            if (tbs.HasData && IsTime(tbs.PeekTag()))
            {
                NextUpdateTime = ReadTime(tbs);
            }

            // CRL extensions are context-tagged, so only a plain SEQUENCE here is the revoked
            // list. If the list is absent, no serial number counts as revoked.
            if (tbs.HasData && tbs.PeekTag().HasSameClassAndValue(Asn1Tag.Sequence))
            {
                var revoked = tbs.ReadSequence();

                while (revoked.HasData)
                {
                    var entry = revoked.ReadSequence();
                    // Only the serial number of each entry is read, and the rest of the entry
                    // stays unread in its own reader. Repeated serial numbers collapse into one in
                    // the set.
                    m_revokedSerialNumbers.Add(entry.ReadInteger());
                }
            }
        }
        #endregion

        #region ICertificateRevocationList Members
        /// <inheritdoc/>
        public ICertificate Issuer { get; set; }

        /// <inheritdoc/>
        public string IssuerName { get; }

        /// <inheritdoc/>
        public DateTime UpdateTime { get; }

        /// <inheritdoc/>
        public DateTime NextUpdateTime { get; }

        /// <inheritdoc/>
        public byte[] RawData { get; }

        /// <inheritdoc/>
        public bool IsRevoked(ICertificate certificate)
        {
            if (certificate == null)
            {
                throw new ArgumentNullException(nameof(certificate));
            }

            // A CRL covers only certificates of its own issuer, so any other certificate is
            // reported as not revoked.
            if (!SecurityUtils.CompareDistinguishedName(certificate.IssuerName, IssuerName))
            {
                return false;
            }

            // GetSerialNumber returns the bytes little-endian, which is the order the BigInteger
            // constructor takes, so the value matches the one read from the CRL.
            var serialNumber = new BigInteger(certificate.InternalCertificate.GetSerialNumber());
            return m_revokedSerialNumbers.Contains(serialNumber);
        }

        /// <inheritdoc/>
        public bool VerifySignature(ICertificate certificate)
        {
            if (certificate == null)
            {
                return false;
            }

            using (RSA rsa = certificate.InternalCertificate.GetRSAPublicKey())
            {
                // A certificate without an RSA key never verifies, and neither does an algorithm
                // not listed below.
                if (rsa == null)
                {
                    return false;
                }

                switch (m_signatureAlgorithm)
                {
                    case "1.2.840.113549.1.1.5": return rsa.VerifyData(m_tbsData, m_signature, HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1);
                    case "1.2.840.113549.1.1.11": return rsa.VerifyData(m_tbsData, m_signature, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                    case "1.2.840.113549.1.1.12": return rsa.VerifyData(m_tbsData, m_signature, HashAlgorithmName.SHA384, RSASignaturePadding.Pkcs1);
                    case "1.2.840.113549.1.1.13": return rsa.VerifyData(m_tbsData, m_signature, HashAlgorithmName.SHA512, RSASignaturePadding.Pkcs1);
                    case "1.2.840.113549.1.1.10": return rsa.VerifyData(m_tbsData, m_signature, HashAlgorithmName.SHA256, RSASignaturePadding.Pss);
                    default: return false;
                }
            }
        }
        #endregion

        #region Private Methods
        private static string ReadAlgorithm(AsnReader reader)
        {
            var algorithm = reader.ReadSequence();
            var oid = algorithm.ReadObjectIdentifier();

            // Any parameters are skipped so the reader ends up after the whole algorithm
            // identifier.
            while (algorithm.HasData)
            {
                algorithm.ReadEncodedValue();
            }

            return oid;
        }

        private static bool IsTime(Asn1Tag tag)
        {
            return tag.HasSameClassAndValue(Asn1Tag.UtcTime) || tag.HasSameClassAndValue(Asn1Tag.GeneralizedTime);
        }

        private static DateTime ReadTime(AsnReader reader)
        {
            if (reader.PeekTag().HasSameClassAndValue(Asn1Tag.UtcTime))
            {
                return reader.ReadUtcTime().UtcDateTime;
            }

            return reader.ReadGeneralizedTime().UtcDateTime;
        }
        #endregion

        #region Private Fields
        private readonly byte[] m_tbsData;
        private readonly string m_signatureAlgorithm;
        private readonly byte[] m_signature;
        private readonly System.Collections.Generic.HashSet<BigInteger> m_revokedSerialNumbers = new System.Collections.Generic.HashSet<BigInteger>();
        #endregion
    }
}
