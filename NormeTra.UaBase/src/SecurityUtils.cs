using System;
using System.Collections.Generic;
using System.Formats.Asn1;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace NormeTra.UaBase
{
    /// <summary>
    /// The certificate, name and key functions the stack shares.
    /// </summary>
    public static class SecurityUtils
    {
        #region Certificates
        /// <summary>
        /// Loads a certificate from DER data; the data may hold the issuer chain after the certificate.
        /// </summary>
        /// <param name="data">The DER data (null gives null).</param>
        /// <param name="extractIssuers">Whether the certificates after the first become its issuers.</param>
        public static ICertificate LoadCertificate(byte[] data, bool extractIssuers = false)
        {
            if (data == null || data.Length == 0)
            {
                return null;
            }

            var blobs = SplitChain(data);
            var certificate = new Certificate(blobs[0], false);

            if (extractIssuers)
            {
                for (int ii = 1; ii < blobs.Count; ii++)
                {
                    certificate.Issuers.Add(new Certificate(blobs[ii], false));
                }
            }

            return certificate;
        }

        /// <summary>
        /// Returns the issuer certificates that follow the first certificate in DER data.
        /// </summary>
        /// <param name="data">The DER data of a certificate and its chain.</param>
        /// <returns>The issuers (empty when there are none), or null without data.</returns>
        public static ICertificate[] LoadCertificateChain(byte[] data)
        {
            if (data == null || data.Length == 0)
            {
                return null;
            }

            var blobs = SplitChain(data);
            var issuers = new ICertificate[blobs.Count - 1];

            for (int ii = 1; ii < blobs.Count; ii++)
            {
                issuers[ii - 1] = new Certificate(blobs[ii], false);
            }

            return issuers;
        }

        /// <summary>
        /// Loads a certificate with its private key from PKCS#12 data.
        /// </summary>
        public static ICertificate CreateCertificateFromPKCS12(byte[] data, string password)
        {
            return new Certificate(data, password);
        }

        /// <summary>
        /// Creates a certificate store through the provider.
        /// </summary>
        public static ICertificateStore CreateStore(ISecurityProvider provider, string storePath, bool noPrivateKeys, bool readOnly)
        {
            if (provider == null)
            {
                throw new ArgumentNullException(nameof(provider));
            }

            return provider.CreateCertificateStore(storePath, noPrivateKeys, readOnly);
        }

        /// <summary>
        /// Whether a store path names a Windows certificate store (like "LocalMachine\My").
        /// </summary>
        public static bool IsWindowStorePath(string storePath)
        {
            if (string.IsNullOrEmpty(storePath))
            {
                return false;
            }

            return storePath.StartsWith("LocalMachine\\", StringComparison.OrdinalIgnoreCase) ||
                storePath.StartsWith("CurrentUser\\", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Returns the application URI of the subject alternative name extension.
        /// </summary>
        public static string GetApplicationUriFromCertficate(X509Certificate2 certificate)
        {
            var extension = FindSubjectAltName(certificate);
            return extension != null && extension.Uris.Count > 0 ? extension.Uris[0] : null;
        }

        /// <summary>
        /// Returns the DNS names and IP addresses of the subject alternative name extension.
        /// </summary>
        public static IList<string> GetDomainsFromCertficate(X509Certificate2 certificate)
        {
            var domains = new List<string>();
            var extension = FindSubjectAltName(certificate);

            if (extension != null)
            {
                domains.AddRange(extension.DomainNames);
                domains.AddRange(extension.IPAddresses);
            }

            return domains;
        }

        /// <summary>
        /// Whether the host of the URL is one of the domains of the certificate.
        /// </summary>
        public static bool DoesUrlMatchCertificate(X509Certificate2 certificate, Uri url)
        {
            if (certificate == null || url == null)
            {
                return false;
            }

            var host = url.DnsSafeHost;

            foreach (var domain in GetDomainsFromCertficate(certificate))
            {
                if (AreDomainsEqual(domain, host))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Whether the key and hash of the certificate suit the security policy.
        /// </summary>
        public static bool DoesCertificateSupportSecurityPolicy(ICertificate certificate, string securityPolicyUri)
        {
            if (string.IsNullOrEmpty(securityPolicyUri) || securityPolicyUri == SecurityPolicies.None)
            {
                return true;
            }

            if (certificate == null)
            {
                return false;
            }

            try
            {
                using (var provider = s_securityProvider.CreateCryptoProvider(new CryptoProviderSettings { SecurityProfileUri = securityPolicyUri }))
                {
                    return provider.IsCertificateAllowed(certificate);
                }
            }
            catch (StatusException)
            {
                // A policy the provider does not know is not supported.
                return false;
            }
        }

        /// <summary>
        /// Returns the size in bits of the hash of the certificate's signature.
        /// </summary>
        public static ushort GetHashSize(ICertificate certificate)
        {
            var name = GetHashAlgorithmName(certificate);

            if (name == HashAlgorithmName.SHA1) return 160;
            if (name == HashAlgorithmName.SHA384) return 384;
            if (name == HashAlgorithmName.SHA512) return 512;
            return 256;
        }

        /// <summary>
        /// Returns the size in bits of a hash algorithm.
        /// </summary>
        public static ushort GetHashSize(HashAlgorithm algorithm)
        {
            switch (algorithm)
            {
                case HashAlgorithm.SHA1: return 160;
                case HashAlgorithm.SHA384: return 384;
                case HashAlgorithm.SHA512: return 512;
                case HashAlgorithm.SHA256: return 256;
                default: return 0;
            }
        }

        /// <summary>
        /// Returns the size in bits of the public key of the certificate.
        /// </summary>
        public static ushort GetPublicKeySize(ICertificate certificate)
        {
            return (ushort)PlatformUtils.GetPublicKeySize(certificate);
        }

        /// <summary>
        /// Returns the key size in bits of a public key algorithm.
        /// </summary>
        public static ushort GetPublicKeySize(PublicKeyAlgorithm algorithm)
        {
            switch (algorithm)
            {
                case PublicKeyAlgorithm.RSA1024: return 1024;
                case PublicKeyAlgorithm.RSA2048: return 2048;
                case PublicKeyAlgorithm.RSA3072: return 3072;
                case PublicKeyAlgorithm.RSA4096: return 4096;
                default: return 0;
            }
        }

        /// <summary>
        /// Returns the hash algorithm of the certificate's signature.
        /// </summary>
        public static HashAlgorithmName GetHashAlgorithmName(ICertificate certificate)
        {
            switch (certificate.InternalCertificate.SignatureAlgorithm.Value)
            {
                case "1.2.840.113549.1.1.5": // sha1RSA
                case "1.3.14.3.2.29":
                    return HashAlgorithmName.SHA1;
                case "1.2.840.113549.1.1.12": // sha384RSA
                    return HashAlgorithmName.SHA384;
                case "1.2.840.113549.1.1.13": // sha512RSA
                    return HashAlgorithmName.SHA512;
                default:
                    return HashAlgorithmName.SHA256;
            }
        }
        #endregion

        #region Distinguished Names
        /// <summary>
        /// Splits a distinguished name ("CN=a, O=b" or "CN=a/O=b") into its fields ("CN=a", "O=b").
        /// </summary>
        public static List<string> ParseDistinguishedName(string name)
        {
            var fields = new List<string>();

            if (string.IsNullOrEmpty(name))
            {
                return fields;
            }

            // The delimiter is the first ',' or '/' that follows the first value.
            char delimiter = ',';
            int firstEquals = name.IndexOf('=');

            if (firstEquals >= 0)
            {
                for (int ii = firstEquals; ii < name.Length; ii++)
                {
                    if (name[ii] == '"')
                    {
                        ii = name.IndexOf('"', ii + 1);
                        if (ii < 0) break;
                        continue;
                    }

                    if (name[ii] == ',' || name[ii] == '/')
                    {
                        delimiter = name[ii];
                        break;
                    }
                }
            }

            var buffer = new StringBuilder();
            bool quoted = false;

            for (int ii = 0; ii < name.Length; ii++)
            {
                char ch = name[ii];

                if (ch == '"')
                {
                    quoted = !quoted;
                }

                if (ch == delimiter && !quoted)
                {
                    AddField(fields, buffer.ToString());
                    buffer.Clear();
                    continue;
                }

                buffer.Append(ch);
            }

            AddField(fields, buffer.ToString());
            return fields;
        }

        /// <summary>
        /// Finds the common name in the fields of a distinguished name.
        /// </summary>
        public static bool TryGetCommonName(IList<string> fields, out string commonName)
        {
            commonName = null;

            if (fields == null)
            {
                return false;
            }

            foreach (var field in fields)
            {
                if (field.StartsWith("CN=", StringComparison.OrdinalIgnoreCase))
                {
                    commonName = field.Substring(3).Trim().Trim('"');
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Writes a distinguished name with another delimiter ('/' gives "CN=a/O=b", ',' gives "CN=a, O=b").
        /// </summary>
        public static string ChangeSubjectNameDelimiter(string name, char delimiter)
        {
            if (string.IsNullOrEmpty(name))
            {
                return name;
            }

            var fields = ParseDistinguishedName(name);
            return string.Join(delimiter == ',' ? ", " : delimiter.ToString(), fields);
        }

        /// <summary>
        /// Whether two distinguished names hold the same fields (in any order and delimiter).
        /// </summary>
        public static bool CompareDistinguishedName(string name1, string name2)
        {
            if (ReferenceEquals(name1, name2) || name1 == name2)
            {
                return true;
            }

            if (string.IsNullOrEmpty(name1) || string.IsNullOrEmpty(name2))
            {
                return false;
            }

            var fields1 = Normalize(ParseDistinguishedName(name1));
            var fields2 = Normalize(ParseDistinguishedName(name2));

            return fields1.SequenceEqual(fields2);
        }

        /// <summary>
        /// Whether a distinguished name equals a name string.
        /// </summary>
        public static bool CompareDistinguishedName(X500DistinguishedName name1, string name2)
        {
            return CompareDistinguishedName(name1?.Name, name2);
        }

        /// <summary>
        /// Whether two distinguished names are the same.
        /// </summary>
        public static bool CompareDistinguishedName(X500DistinguishedName name1, X500DistinguishedName name2)
        {
            return CompareDistinguishedName(name1?.Name, name2?.Name);
        }

        /// <summary>
        /// Whether two host names are the same (case is ignored, as is a trailing dot).
        /// </summary>
        public static bool AreDomainsEqual(string domain1, string domain2)
        {
            if (string.IsNullOrEmpty(domain1) || string.IsNullOrEmpty(domain2))
            {
                return false;
            }

            domain1 = domain1.TrimEnd('.');
            domain2 = domain2.TrimEnd('.');

            if (string.Equals(domain1, domain2, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            // Addresses are compared by value, so "::1" and "0:0::1" match.
            if (IPAddress.TryParse(domain1.Trim('[', ']'), out IPAddress address1) &&
                IPAddress.TryParse(domain2.Trim('[', ']'), out IPAddress address2))
            {
                return address1.Equals(address2);
            }

            return false;
        }
        #endregion

        #region Bytes, Nonces and Signatures
        /// <summary>
        /// Concatenates byte arrays; null arrays are skipped.
        /// </summary>
        public static byte[] Concat(params byte[][] arrays)
        {
            if (arrays == null)
            {
                return new byte[0];
            }

            var length = arrays.Where(a => a != null).Sum(a => a.Length);
            var result = new byte[length];
            var position = 0;

            foreach (var array in arrays)
            {
                if (array != null)
                {
                    Array.Copy(array, 0, result, position, array.Length);
                    position += array.Length;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns a random nonce.
        /// </summary>
        public static byte[] GetNonce(uint length)
        {
            var nonce = new byte[length];
            using (var rng = RandomNumberGenerator.Create()) rng.GetBytes(nonce);
            return nonce;
        }

        /// <summary>
        /// The P_SHA1 pseudo random function of the secure channel key derivation.
        /// </summary>
        public static byte[] PSHA1(byte[] secret, string label, byte[] data, int offset, int length)
        {
            using (var hmac = new HMACSHA1(secret ?? new byte[0]))
            {
                return PSHA(hmac, label, data, offset, length);
            }
        }

        /// <summary>
        /// The P_SHA256 pseudo random function of the secure channel key derivation.
        /// </summary>
        public static byte[] PSHA256(byte[] secret, string label, byte[] data, int offset, int length)
        {
            using (var hmac = new HMACSHA256(secret ?? new byte[0]))
            {
                return PSHA(hmac, label, data, offset, length);
            }
        }

        /// <summary>
        /// Signs data with the private key of the certificate under the security policy.
        /// </summary>
        /// <returns>The signature; empty for the policy None.</returns>
        public static SignatureData Sign(ISecurityProvider provider, string securityPolicyUri, ICertificate certificate, byte[] dataToSign)
        {
            if (string.IsNullOrEmpty(securityPolicyUri) || securityPolicyUri == SecurityPolicies.None)
            {
                return new SignatureData();
            }

            using (var cryptoProvider = provider.CreateCryptoProvider(new CryptoProviderSettings { SecurityProfileUri = securityPolicyUri }))
            {
                var signature = new byte[cryptoProvider.GetAsymmetricSignatureSize(certificate)];
                cryptoProvider.AsymmetricSign(certificate, new ArraySegment<byte>(dataToSign), new ArraySegment<byte>(signature));

                return new SignatureData
                {
                    Algorithm = cryptoProvider.AsymmetricSignatureAlgorithmUri,
                    Signature = signature
                };
            }
        }

        /// <summary>
        /// Verifies a signature with the public key of the certificate under the security policy.
        /// </summary>
        public static bool Verify(ISecurityProvider provider, string securityPolicyUri, ICertificate certificate, byte[] dataToVerify, SignatureData signature)
        {
            if (string.IsNullOrEmpty(securityPolicyUri) || securityPolicyUri == SecurityPolicies.None)
            {
                return true;
            }

            if (signature == null || signature.Signature == null || certificate == null)
            {
                return false;
            }

            using (var cryptoProvider = provider.CreateCryptoProvider(new CryptoProviderSettings { SecurityProfileUri = securityPolicyUri }))
            {
                if (signature.Algorithm != null && signature.Algorithm != cryptoProvider.AsymmetricSignatureAlgorithmUri)
                {
                    return false;
                }

                return cryptoProvider.AsymmetricVerify(certificate, new ArraySegment<byte>(dataToVerify), new ArraySegment<byte>(signature.Signature));
            }
        }
        #endregion

        #region Private Methods
        private static byte[] PSHA(HMAC hmac, string label, byte[] data, int offset, int length)
        {
            byte[] seed = data ?? new byte[0];

            if (!string.IsNullOrEmpty(label))
            {
                seed = Concat(Encoding.UTF8.GetBytes(label), seed);
            }

            if (offset > 0 || length < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(offset));
            }

            // A(0) = seed; A(i) = HMAC(secret, A(i-1)); output = HMAC(secret, A(1) + seed) + HMAC(secret, A(2) + seed) + ...
            var output = new byte[length];
            byte[] a = seed;
            int position = 0;

            while (position < length)
            {
                a = hmac.ComputeHash(a);
                var block = hmac.ComputeHash(Concat(a, seed));
                var count = Math.Min(block.Length, length - position);
                Array.Copy(block, 0, output, position, count);
                position += count;
            }

            return output;
        }

        private static List<byte[]> SplitChain(byte[] data)
        {
            var blobs = new List<byte[]>();
            var remaining = new ReadOnlyMemory<byte>(data);

            while (remaining.Length > 0)
            {
                // Each certificate is one DER SEQUENCE; its encoded length tells where the next starts.
                if (!AsnDecoder.TryReadEncodedValue(remaining.Span, AsnEncodingRules.DER, out _, out _, out _, out int bytesConsumed))
                {
                    if (blobs.Count == 0)
                    {
                        // Not DER: let the certificate class try the whole buffer (it reads PEM too).
                        blobs.Add(data);
                    }

                    break;
                }

                blobs.Add(remaining.Slice(0, bytesConsumed).ToArray());
                remaining = remaining.Slice(bytesConsumed);
            }

            return blobs;
        }

        private static X509SubjectAltNameExtension FindSubjectAltName(X509Certificate2 certificate)
        {
            if (certificate == null)
            {
                return null;
            }

            foreach (X509Extension extension in certificate.Extensions)
            {
                if (extension.Oid != null && (extension.Oid.Value == X509SubjectAltNameExtension.SubjectAltName2Oid || extension.Oid.Value == X509SubjectAltNameExtension.SubjectAltNameOid))
                {
                    return new X509SubjectAltNameExtension(extension, extension.Critical);
                }
            }

            return null;
        }

        private static void AddField(List<string> fields, string field)
        {
            field = field.Trim();

            if (field.Length == 0)
            {
                return;
            }

            int index = field.IndexOf('=');

            if (index > 0)
            {
                // "cn = name" becomes "CN=name".
                field = field.Substring(0, index).Trim().ToUpperInvariant() + "=" + field.Substring(index + 1).Trim();
            }

            fields.Add(field);
        }

        private static List<string> Normalize(List<string> fields)
        {
            var result = fields.Select(f => f.Replace("\"", string.Empty).ToUpperInvariant()).ToList();
            result.Sort(StringComparer.Ordinal);
            return result;
        }

        private static readonly ISecurityProvider s_securityProvider = new DefaultSecurityProvider();
        #endregion
    }
}
