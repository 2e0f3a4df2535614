/*
 * Represents a licensed product identified by a certificate, and signs or checks license blobs
 * with that certificate. Both constructors fill ProductId and ProductVendorName from the CN and O
 * parts of the certificate subject; the string constructor first turns a base64 product key into
 * an X509Certificate2. EncryptLicense serializes an ApplicationLicense, signs the bytes through an
 * ISecurityProvider crypto provider using the Basic256 profile, and appends the signature.
 * ValidateLicence splits that layout again, verifies the signature and deserializes the license.
 * Both report failures as ApplicationLicenseException.
 */
using System;
using System.IO;
using System.Security;
using System.Xml.Serialization;
using System.Security.Cryptography.X509Certificates;

namespace NormeTra.UaBase
{
    /// <summary>
    /// An object that encodes the application license information.
    /// </summary>
    [XmlRoot(Namespace = "http://www.normetra.com/licensing/")]
    public class LicensedProduct : IFormattable
    {
        #region Constructors

        /// <summary>
        /// Initializes the object with a certificate.
        /// </summary>
        public LicensedProduct(ICertificate certificate)
        {
            if (certificate == null)
            {
                throw new ArgumentNullException(nameof(certificate));
            }

            // Subject parts are matched by prefix, case-sensitively: a part "CN=Demo" sets
            // ProductId to "Demo". Other parts are ignored, a repeated part leaves its last value,
            // and a missing part leaves the property null.
            foreach (string s in SecurityUtils.ParseDistinguishedName(certificate.SubjectName))
            {
                if (s.StartsWith("CN="))
                {
                    ProductId = s.Substring("CN=".Length);
                    continue;
                }

                if (s.StartsWith("O="))
                {
                    ProductVendorName = s.Substring("O=".Length);
                    continue;
                }
            }

            Certificate = certificate;
        }

        /// <summary>
        /// Initializes the object with a product key.
        /// </summary>
        public LicensedProduct(string productKey)
        {
            // Empty keys raise ArgumentNullException just as null ones do.
            if (String.IsNullOrEmpty(productKey))
            {
                throw new ArgumentNullException(nameof(productKey));
            }

            // Text that is not valid base64 raises FormatException here, which FindLicense turns
            // into a null result.
            byte[] data = Convert.FromBase64String(productKey);

            using (SecureString password = new SecureString())
            {
                // The bytes are loaded with an empty password into the user key set, marked
                // exportable; bytes that are not a certificate raise CryptographicException.
                X509Certificate2 certificate = new X509Certificate2(data, password, X509KeyStorageFlags.UserKeySet | X509KeyStorageFlags.Exportable);

                foreach (string s in SecurityUtils.ParseDistinguishedName(certificate.Subject))
                {
                    if (s.StartsWith("CN="))
                    {
                        ProductId = s.Substring("CN=".Length);
                        continue;
                    }

                    if (s.StartsWith("O="))
                    {
                        ProductVendorName = s.Substring("O=".Length);
                        continue;
                    }
                }

                // The X509Certificate2 is wrapped in Certificate so that signing and verification
                // work through ICertificate.
                Certificate = new Certificate(certificate);
            }
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// The machine readable id for the product.
        /// </summary>
        [XmlElement]
        public string ProductId { get; set; }

        /// <summary>
        /// The name of the company that makes the product. 
        /// </summary>
        [XmlElement]
        public string ProductVendorName { get; set; }

        /// <summary>
        /// The certificate associated with the product.
        /// </summary>
        public ICertificate Certificate { get; private set; }
        #endregion

        #region Encode Functions

        /// <summary>
        /// Encrypts the license.
        /// </summary>
        public EncryptedLicense EncryptLicense(ISecurityProvider securityProvider, ApplicationLicense license)
        {
            try
            {
                // add a GUID so that the signature is different even if nothing else changes.
                if (String.IsNullOrEmpty(license.Guid))
                {
                    // The Guid is written into the caller's license object, so encrypting the same
                    // object again reuses it rather than making a new one.
                    license.Guid = Guid.NewGuid().ToString();
                }

                // encode the license.
                var stream = new MemoryStream();
                license.Serialize(stream);
                stream.ToArray();

                byte[] rawLicense = stream.ToArray();
                byte[] signature = null;

                // sign the license.
                using (ICryptoProvider hmac = securityProvider.CreateCryptoProvider(new CryptoProviderSettings { SecurityProfileUri = "http://opcfoundation.org/UA/SecurityPolicy#Basic256" }))
                {
                    // The provider sizes the signature for this certificate, and ValidateLicence
                    // uses the same call to find where the signature starts, so both sides need
                    // the same certificate and the Basic256 profile.
                    signature = new byte[hmac.GetAsymmetricSignatureSize(Certificate)];
                    hmac.AsymmetricSign(Certificate, new ArraySegment<byte>(rawLicense), new ArraySegment<byte>(signature));
                }

                // combine license and signature.
                byte[] encryptedData = SecurityUtils.Concat(new byte[][] { rawLicense, signature });

                // return an encrypted license.
                return new EncryptedLicense
                {
                    ProductId = license.ProductId,
                    ProductKey = Convert.ToBase64String(Certificate.GetRawData(false)),
                    EncryptedData = Convert.ToBase64String(encryptedData)
                };
            }
            catch (Exception)
            {
                // Any failure in the try, including a null license or a signing error, is reported
                // as this exception with a fixed message.
                throw new ApplicationLicenseException(this, "Could not create license.");
            }
        }
        #endregion

        #region Decode Functions

        /// <summary>
        /// Returns an application license for the current product.
        /// </summary>
        public ApplicationLicense ValidateLicence(ISecurityProvider securityProvider, string licence)
        {
            ApplicationLicense application = null;

            // decode the license.
            try
            {
                // licence must be base64 text; invalid text raises FormatException, which the
                // catch below wraps.
                byte[] encryptedData = Convert.FromBase64String(licence);
                int length = encryptedData.Length;
                bool verified = false;

                using (ICryptoProvider hmac = securityProvider.CreateCryptoProvider(new CryptoProviderSettings { SecurityProfileUri = "http://opcfoundation.org/UA/SecurityPolicy#Basic256" }))
                {
                    int signatureSize = hmac.GetAsymmetricSignatureSize(Certificate);
                    // The last signatureSize bytes are the signature and the bytes before them are
                    // the license. With 1156 bytes and a reported size of 256, bytes 0–899 are
                    // checked against bytes 900–1155. Input shorter than the signature makes the
                    // ArraySegment constructor throw, and that is wrapped below.
                    length -= signatureSize;

                    verified = hmac.AsymmetricVerify(Certificate, new ArraySegment<byte>(encryptedData, 0, length), new ArraySegment<byte>(encryptedData, length, signatureSize));
                }

                // Only verified bytes are deserialized; a failed verification leaves application
                // null and ends in the "License is not valid" exception.
                if (verified)
                {
                    using (MemoryStream istrm = new MemoryStream(encryptedData, 0, length))
                    {
                        application = ApplicationLicense.Deserialize(istrm);
                    }
                }
            }
            catch (Exception e)
            {
                throw new ApplicationLicenseException(this, "Could not verify license key.", e);
            }

            if (application == null)
            {
                throw new ApplicationLicenseException(this, "License is not valid.");
            }

            // An expired license is only warned about and still returned, and MinValue marks a
            // license with no expiry. Callers that must refuse expired licenses check ExpiryDate
            // themselves, as AddProcessLicenses does.
            if (application.ExpiryDate != DateTime.MinValue && application.ExpiryDate < DateTime.UtcNow)
            {
                TraceBase<TraceStackModuleInfo>.Warning("License key has expired. Falling back to trial");
            }

            return application;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Returns the string representation of the license.
        /// </summary>
        public override string ToString()
        {
            return ToString(null, null);
        }

        /// <summary>
        /// Returns the string representation of the license.
        /// </summary>
        public string ToString(string format, IFormatProvider formatProvider)
        {
            // Only a null or empty format is accepted and anything else throws FormatException;
            // the result is ProductId, which is null when the certificate subject had no CN part.
            if (!String.IsNullOrEmpty(format))
            {
                throw new FormatException("The format string is not supported. '" + format + "'");
            }

            return ProductId;
        }
        #endregion
    }
}
