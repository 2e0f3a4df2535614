using System;

namespace NormeTra.UaBase
{
    /// <summary>
    /// The cryptographic functions of one security policy.
    /// </summary>
    public interface ICryptoProvider : IDisposable
    {
        /// <summary>The URI of the security policy.</summary>
        string SecurityProfileUri { get; }

        /// <summary>The URI of the asymmetric encryption algorithm.</summary>
        string AsymmetricEnryptionAlgorithmUri { get; }

        /// <summary>The URI of the asymmetric signature algorithm.</summary>
        string AsymmetricSignatureAlgorithmUri { get; }

        /// <summary>The largest asymmetric key size in bits.</summary>
        int MaxAsymmetricKeySize { get; }

        /// <summary>The smallest asymmetric key size in bits.</summary>
        int MinAsymmetricKeySize { get; }

        /// <summary>The size of the symmetric signing key in bytes.</summary>
        int SymmetricSigningKeySize { get; }

        /// <summary>The size of the symmetric encrypting key in bytes.</summary>
        int SymmetricEncryptingKeySize { get; }

        /// <summary>The size of the initialization vector in bytes.</summary>
        int SymmetricInitializationVectorSize { get; }

        /// <summary>The block size of the symmetric cipher in bytes.</summary>
        int SymmetricBlockSize { get; }

        /// <summary>The length of the secure channel nonces in bytes.</summary>
        int SecureChannelNonceLength { get; }

        /// <summary>Data the owner attaches to the provider.</summary>
        object UserData { get; set; }

        /// <summary>The provider that created this one.</summary>
        ISecurityProvider SecurityProvider { get; }

        /// <summary>The settings.</summary>
        CryptoProviderSettings Settings { get; }

        /// <summary>Whether the certificate can be used with the policy.</summary>
        bool IsCertificateAllowed(ICertificate certificate);

        /// <summary>The size of the plain text of an asymmetrically encrypted block.</summary>
        int GetAsymmetricPlainTextDataSize(ICertificate certificate, int cipherTextLength);

        /// <summary>Decrypts with the private key of the certificate.</summary>
        void AsymmetricDecrypt(ICertificate certificate, ArraySegment<byte> cipherText, ArraySegment<byte> plainText);

        /// <summary>The size of the cipher text for a plain text.</summary>
        int GetAsymmetricEncryptedDataSize(ICertificate certificate, int plainTextLength);

        /// <summary>The padding needed for a plain text.</summary>
        int GetAsymmetricPadding(ICertificate certificate, int plainTextLength);

        /// <summary>Encrypts with the public key of the certificate.</summary>
        void AsymmetricEncrypt(ICertificate certificate, ArraySegment<byte> plainText, ArraySegment<byte> cipherText);

        /// <summary>The size of an asymmetric signature.</summary>
        int GetAsymmetricSignatureSize(ICertificate signingCertificate);

        /// <summary>Signs with the private key of the certificate.</summary>
        void AsymmetricSign(ICertificate certificate, ArraySegment<byte> dataToSign, ArraySegment<byte> signature);

        /// <summary>Verifies a signature with the public key of the certificate.</summary>
        bool AsymmetricVerify(ICertificate certificate, ArraySegment<byte> dataToSign, ArraySegment<byte> signature);

        /// <summary>Derives keys of the given lengths from a secret and a seed.</summary>
        byte[][] DerviveKeys(byte[] secret, byte[] seed, params int[] lengths);

        /// <summary>Fills a buffer with random bytes.</summary>
        void GetRandomBytes(byte[] buffer, int offset, int count);

        /// <summary>The size of the cipher text for a plain text.</summary>
        int GetSymmetricEncryptedDataSize(int plainTextLength);

        /// <summary>The padding needed for a plain text.</summary>
        int GetSymmetricPadding(int plainTextLength);

        /// <summary>The size of the plain text for a cipher text.</summary>
        int GetSymmetricPlainTextDataSize(int cipherTextLength);

        /// <summary>The size of a symmetric signature.</summary>
        int GetSymmetricSignatureSize();

        /// <summary>Decrypts with a symmetric key.</summary>
        void SymmetricDecrypt(byte[] key, byte[] iv, ArraySegment<byte> cipherText, ArraySegment<byte> plainText);

        /// <summary>Encrypts with a symmetric key.</summary>
        void SymmetricEncrypt(byte[] key, byte[] iv, ArraySegment<byte> plainText, ArraySegment<byte> cipherText);

        /// <summary>Signs with a symmetric key.</summary>
        void SymmetricSign(byte[] key, ArraySegment<byte> dataToSign, ArraySegment<byte> signature);

        /// <summary>Verifies a signature with a symmetric key.</summary>
        bool SymmetricVerify(byte[] key, ArraySegment<byte> dataToSign, ArraySegment<byte> signature);
    }

    /// <summary>
    /// The settings of a crypto provider.
    /// </summary>
    public class CryptoProviderSettings
    {
        /// <summary>The URI of the security policy.</summary>
        public string SecurityProfileUri { get; set; }
    }
}
