using System;
using NormeTra.UaSchema;

namespace NormeTra.UaBase
{
    /// <summary>
    /// The security provider on .NET's System.Security.Cryptography and X509Certificate2.
    /// </summary>
    public class DefaultSecurityProvider : ISecurityProvider
    {
        #region ISecurityProvider Members
        /// <inheritdoc/>
        public ICryptoProvider CreateCryptoProvider(CryptoProviderSettings settings)
        {
            // A null settings object gets the RSA provider, not the None provider. An empty
            // profile URI counts as None.
            if (settings != null && (string.IsNullOrEmpty(settings.SecurityProfileUri) || settings.SecurityProfileUri == SecurityPolicies.None))
            {
                return new NoSecurityCryptoProvider(this, settings);
            }

            return new DefaultRsaCryptoProvider(this, settings);
        }

        /// <inheritdoc/>
        public ICertificateFactory CreateCertificateFactory()
        {
            return new DefaultRsaCertificateFactory(this);
        }

        /// <inheritdoc/>
        public ICertificateStore CreateCertificateStore(string storePath, bool noPrivateKeys, bool readOnly = false)
        {
            // A null or empty path here gives an in-memory store.
            return CreateCertificateStore(new CertificateStoreSettings { StorePath = storePath, NoPrivateKeys = noPrivateKeys, ReadOnly = readOnly });
        }

        /// <inheritdoc/>
        public ICertificateStore CreateCertificateStore(CertificateStoreSettings settings)
        {
            if (settings == null)
            {
                throw new ArgumentNullException(nameof(settings));
            }

            // A store without a path lives in memory only; every other path is a directory (a
            // Windows store name like "LocalMachine\My" included, so it works on every platform).
            if (string.IsNullOrEmpty(settings.StorePath))
            {
                return new DefaultCertificateStore(this, settings);
            }

            return new DirectoryCertificateStore(this, settings);
        }

        /// <inheritdoc/>
        public ICertificateValidator CreateCertificateValidator(CertificateValidatorSettings settings)
        {
            return new DefaultCertificateValidator(this, settings);
        }

        /// <inheritdoc/>
        public ISecureChannel CreateSecureChannel(SecureChannelSettings settings)
        {
            return new DefaultSecureChannel(this, settings);
        }

        /// <inheritdoc/>
        public void SetSecurityLevel(ApplicationInstanceBase application, EndpointDescription description)
        {
            if (description == null)
            {
                throw new ArgumentNullException(nameof(description));
            }

            // The level grows with the strength of the policy; encryption ranks above signing only.
            int policyRank;

            // Policies missing from this list, None included, get rank 0.
            switch (description.SecurityPolicyUri)
            {
                case SecurityPolicies.Basic128Rsa15: policyRank = 1; break;
                case SecurityPolicies.Basic256: policyRank = 2; break;
                case SecurityPolicies.Aes128_Sha256_RsaOaep: policyRank = 3; break;
                case SecurityPolicies.Basic256Sha256: policyRank = 4; break;
                case SecurityPolicies.Aes256_Sha256_RsaPss: policyRank = 5; break;
                default: policyRank = 0; break;
            }

            int level = 0;

            // Rank 0 keeps the level at 0 whatever the mode, so an endpoint without a known policy
            // ranks below every secured one.
            if (policyRank > 0)
            {
                // Mode None, or any mode not listed, leaves the level at 0.
                switch (description.SecurityMode)
                {
                    case MessageSecurityMode.Sign: level = policyRank * 10; break;
                    case MessageSecurityMode.SignAndEncrypt: level = policyRank * 10 + 5; break;
                }
            }

            // For example, Basic256Sha256 with SignAndEncrypt gives 4 * 10 + 5 = 45, and with Sign
            // gives 40. The highest value, 55, fits in a byte.
            description.SecurityLevel = (byte)level;
        }
        #endregion
    }

    /// <summary>
    /// The crypto provider of the security policy None: nothing is signed or encrypted, every
    /// certificate (or none) is accepted, nonces and keys are empty.
    /// </summary>
    public class NoSecurityCryptoProvider : ICryptoProvider
    {
        #region Constructors
        /// <summary>
        /// Creates the provider.
        /// </summary>
        public NoSecurityCryptoProvider(ISecurityProvider provider, CryptoProviderSettings settings)
        {
            SecurityProvider = provider;
            Settings = settings;
        }
        #endregion

        #region ICryptoProvider Members
        /// <inheritdoc/>
        public string SecurityProfileUri => SecurityPolicies.None;

        /// <inheritdoc/>
        public string AsymmetricEnryptionAlgorithmUri => null;

        /// <inheritdoc/>
        public string AsymmetricSignatureAlgorithmUri => null;

        /// <inheritdoc/>
        public int MaxAsymmetricKeySize => 0;

        /// <inheritdoc/>
        public int MinAsymmetricKeySize => 0;

        /// <inheritdoc/>
        public int SymmetricSigningKeySize => 0;

        /// <inheritdoc/>
        public int SymmetricEncryptingKeySize => 0;

        /// <inheritdoc/>
        public int SymmetricInitializationVectorSize => 0;

        /// <inheritdoc/>
        public int SymmetricBlockSize => 1;

        /// <inheritdoc/>
        public int SecureChannelNonceLength => 0;

        /// <inheritdoc/>
        public object UserData { get; set; }

        /// <inheritdoc/>
        public ISecurityProvider SecurityProvider { get; }

        /// <inheritdoc/>
        public CryptoProviderSettings Settings { get; }

        /// <inheritdoc/>
        public bool IsCertificateAllowed(ICertificate certificate) => true;

        /// <inheritdoc/>
        public int GetAsymmetricPlainTextDataSize(ICertificate certificate, int cipherTextLength) => cipherTextLength;

        /// <inheritdoc/>
        public void AsymmetricDecrypt(ICertificate certificate, ArraySegment<byte> cipherText, ArraySegment<byte> plainText) => Copy(cipherText, plainText);

        /// <inheritdoc/>
        public int GetAsymmetricEncryptedDataSize(ICertificate certificate, int plainTextLength) => plainTextLength;

        /// <inheritdoc/>
        public int GetAsymmetricPadding(ICertificate certificate, int plainTextLength) => 0;

        /// <inheritdoc/>
        public void AsymmetricEncrypt(ICertificate certificate, ArraySegment<byte> plainText, ArraySegment<byte> cipherText) => Copy(plainText, cipherText);

        /// <inheritdoc/>
        public int GetAsymmetricSignatureSize(ICertificate signingCertificate) => 0;

        /// <inheritdoc/>
        public void AsymmetricSign(ICertificate certificate, ArraySegment<byte> dataToSign, ArraySegment<byte> signature)
        {
            // No signature: the signature segment is empty.
        }

        /// <inheritdoc/>
        public bool AsymmetricVerify(ICertificate certificate, ArraySegment<byte> dataToSign, ArraySegment<byte> signature) => signature.Count == 0;

        /// <inheritdoc/>
        public byte[][] DerviveKeys(byte[] secret, byte[] seed, params int[] lengths)
        {
            // Each key has the requested length, but its bytes are never set. With no lengths the
            // result is an empty array.
            var keys = new byte[lengths.Length][];

            for (int ii = 0; ii < lengths.Length; ii++)
            {
                keys[ii] = new byte[lengths[ii]];
            }

            return keys;
        }

        /// <inheritdoc/>
        public void GetRandomBytes(byte[] buffer, int offset, int count)
        {
            // Unlike the keys, these bytes are random even under the policy None.
            using (var rng = System.Security.Cryptography.RandomNumberGenerator.Create()) rng.GetBytes(buffer, offset, count);
        }

        /// <inheritdoc/>
        public int GetSymmetricEncryptedDataSize(int plainTextLength) => plainTextLength;

        /// <inheritdoc/>
        public int GetSymmetricPadding(int plainTextLength) => 0;

        /// <inheritdoc/>
        public int GetSymmetricPlainTextDataSize(int cipherTextLength) => cipherTextLength;

        /// <inheritdoc/>
        public int GetSymmetricSignatureSize() => 0;

        /// <inheritdoc/>
        public void SymmetricDecrypt(byte[] key, byte[] iv, ArraySegment<byte> cipherText, ArraySegment<byte> plainText) => Copy(cipherText, plainText);

        /// <inheritdoc/>
        public void SymmetricEncrypt(byte[] key, byte[] iv, ArraySegment<byte> plainText, ArraySegment<byte> cipherText) => Copy(plainText, cipherText);

        /// <inheritdoc/>
        public void SymmetricSign(byte[] key, ArraySegment<byte> dataToSign, ArraySegment<byte> signature)
        {
            // No signature: the signature segment is empty.
        }

        /// <inheritdoc/>
        public bool SymmetricVerify(byte[] key, ArraySegment<byte> dataToSign, ArraySegment<byte> signature) => signature.Count == 0;
        #endregion

        #region IDisposable Members
        /// <inheritdoc/>
        public void Dispose()
        {
            // The provider holds nothing to release.
            GC.SuppressFinalize(this);
        }
        #endregion

        #region Private Methods
        private static void Copy(ArraySegment<byte> source, ArraySegment<byte> target)
        {
            // The data stays as it is; when both segments are the same bytes nothing moves.
            if (source.Array != target.Array || source.Offset != target.Offset)
            {
                // Only the smaller of the two counts is copied, so a shorter target is never
                // overrun.
                Buffer.BlockCopy(source.Array, source.Offset, target.Array, target.Offset, Math.Min(source.Count, target.Count));
            }
        }
        #endregion
    }
}
