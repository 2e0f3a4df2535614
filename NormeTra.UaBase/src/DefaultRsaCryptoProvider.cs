/*
 * Implements RSA and AES operations whose parameters are all fixed in the constructor from the
 * policy URI in the settings: RSA key-size limits, symmetric key, IV and nonce lengths, RSA
 * encryption padding and the algorithm URIs. The asymmetric methods cut data into blocks. Each
 * plain-text block is the key length in bytes minus the padding overhead from
 * GetPlainTextBlockSize, and each cipher block is the full key length. Callers therefore size the
 * buffers for AsymmetricEncrypt and AsymmetricDecrypt with the size and padding helpers. Signing,
 * HMAC and key derivation use SHA-1 for Basic128Rsa15 and Basic256 and SHA-256 for every other
 * accepted policy, with PSS signatures only for Aes256_Sha256_RsaPss. Symmetric encryption is
 * AES-CBC without padding, and one random generator created in the constructor and released by
 * Dispose backs GetRandomBytes.
 */
#region Using Directives

using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.IO;

#endregion

namespace NormeTra.UaBase;

/// <summary>
/// Provides basic crypto functions based on the Microsoft base classes.
/// </summary>
public class DefaultRsaCryptoProvider : ICryptoProvider, IDisposable
{
    #region IDisposable Pattern
    /// <summary>
    /// An overrideable version of the Dispose.
    /// </summary>
    protected virtual void Dispose(
        bool disposing)
    {
        // Makes repeated Dispose calls do nothing after the first one.
        if (!m_disposed)
        {
            if (disposing)
            {
                // The random generator is released only on the disposing path; after this
                // GetRandomBytes can no longer use it.
                m_random.Dispose();
            }

            m_disposed = true;
        }
    }

    /// <summary>
    /// Frees any unmanaged resources.
    /// </summary>
    public void Dispose()
    {
        // Passes true so the managed random generator is released as well.
        Dispose(true);
    }
    #endregion

    #region Fields
    /// <summary>
    /// The paddings supported by the library.
    /// </summary>
    private enum RsaPaddingMode
    {
        /// <summary>
        /// PKCS #1 v1.5 encryption padding, chosen only for Basic128Rsa15; it costs 11 bytes of
        /// each RSA block.
        /// </summary>
        Pkcs1,
        /// <summary>
        /// OAEP with SHA-1, used by Basic256, Basic256Sha256 and Aes128_Sha256_RsaOaep; it costs 42
        /// bytes of each block.
        /// </summary>
        OaepSha1,
        /// <summary>
        /// OAEP with SHA-256, used only by Aes256_Sha256_RsaPss; it costs 66 bytes of each block.
        /// </summary>
        OaepSha256,
    }

    /// <summary>
    /// Created once in the constructor and shared by every GetRandomBytes call until Dispose
    /// releases it.
    /// </summary>
    private readonly RandomNumberGenerator m_random;

    /// <summary>
    /// If the instance has been disposed.
    /// </summary>
    private bool m_disposed;

    #endregion

    #region Constructors
    /// <summary>
    /// Initializes the instance.
    /// </summary>
    public DefaultRsaCryptoProvider(ISecurityProvider provider, CryptoProviderSettings settings)
    {
        if (provider == null)
        {
            throw new ArgumentNullException(nameof(provider));
        }

        if (settings == null)
        {
            throw new ArgumentNullException(nameof(settings));
        }

        m_random = RandomNumberGenerator.Create();

        // SecurityProfileUri reads through Settings, so every later policy switch depends on the
        // settings object kept here.
        SecurityProvider = provider;
        Settings = settings;

        // initialize default sizes
        MaxAsymmetricKeySize = 2048;
        // These defaults stay in force unless the policy case below overrides them;
        // Basic256Sha256, for instance, keeps 32-byte signing and encrypting keys and a 32-byte
        // nonce and only raises the RSA key range.
        MinAsymmetricKeySize = 1024;
        SymmetricInitializationVectorSize = 16;
        SymmetricBlockSize = 16;
        SymmetricSigningKeySize = 32;
        SymmetricEncryptingKeySize = 32;
        SecureChannelNonceLength = 32;

        // Each accepted policy sets the padding mode and both algorithm URIs. Any other URI
        // throws, so an instance that was constructed always carries one of these five policies,
        // and later switches can use a default branch for the remaining SHA-256 policies.
        switch (settings.SecurityProfileUri)
        {
            // Smallest parameters: 16-byte signing and encrypting keys, a 16-byte nonce and RSA
            // keys of 1024 to 2048 bits.
            case SecurityPolicies.Basic128Rsa15:
            {
                PaddingMode = RsaPaddingMode.Pkcs1;
                SymmetricSigningKeySize = 16;
                SymmetricEncryptingKeySize = 16;
                SecureChannelNonceLength = 16;
                AsymmetricEnryptionAlgorithmUri = "http://www.w3.org/2001/04/xmlenc#rsa-1_5";
                AsymmetricSignatureAlgorithmUri = "http://www.w3.org/2000/09/xmldsig#rsa-sha1";
                break;
            }

            // Keeps the default 32-byte encrypting key and nonce but uses a 24-byte signing key;
            // its HMAC stays SHA-1.
            case SecurityPolicies.Basic256:
            {
                PaddingMode = RsaPaddingMode.OaepSha1;
                SymmetricSigningKeySize = 24;
                AsymmetricEnryptionAlgorithmUri = "http://www.w3.org/2001/04/xmlenc#rsa-oaep";
                AsymmetricSignatureAlgorithmUri = "http://www.w3.org/2000/09/xmldsig#rsa-sha1";
                break;
            }

            // Pairs a 32-byte signing key with a 16-byte encrypting key and requires RSA keys of
            // 2048 to 4096 bits.
            case SecurityPolicies.Aes128_Sha256_RsaOaep:
            {
                PaddingMode = RsaPaddingMode.OaepSha1;
                MaxAsymmetricKeySize = 4096;
                MinAsymmetricKeySize = 2048;
                SymmetricSigningKeySize = 32;
                SymmetricEncryptingKeySize = 16;
                AsymmetricEnryptionAlgorithmUri = "http://www.w3.org/2001/04/xmlenc#rsa-oaep";
                AsymmetricSignatureAlgorithmUri = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
                break;
            }

            case SecurityPolicies.Basic256Sha256:
            {
                PaddingMode = RsaPaddingMode.OaepSha1;
                MaxAsymmetricKeySize = 4096;
                MinAsymmetricKeySize = 2048;
                AsymmetricEnryptionAlgorithmUri = "http://www.w3.org/2001/04/xmlenc#rsa-oaep";
                AsymmetricSignatureAlgorithmUri = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
                break;
            }

            // The only policy that encrypts with OAEP-SHA256; AsymmetricSign also gives it PSS
            // signatures.
            case SecurityPolicies.Aes256_Sha256_RsaPss:
            {
                PaddingMode = RsaPaddingMode.OaepSha256;
                MaxAsymmetricKeySize = 4096;
                MinAsymmetricKeySize = 2048;
                AsymmetricEnryptionAlgorithmUri = "http://opcfoundation.org/UA/security/rsa-oaep-sha2-256";
                AsymmetricSignatureAlgorithmUri = "http://opcfoundation.org/UA/security/rsa-pss-sha2-256";
                break;
            }

            // Unknown or empty policy URIs are rejected here, so no instance exists for them.
            default:
            {
                throw new StatusException(
                    StatusCodes.BadSecurityPolicyRejected,
                    "Security provider does not support the specified policy.");
            }
        }
    }

    #endregion

    #region ICryptoProvider Members
    /// <summary>
    /// The security profile URI for the crypto provider.
    /// </summary>
    public string SecurityProfileUri => Settings.SecurityProfileUri;

    /// <summary>
    /// The URI for asymmetric encryption.
    /// </summary>
    public string AsymmetricEnryptionAlgorithmUri { get; private set; }

    /// <summary>
    /// The URI for asymmetric signature.
    /// </summary>
    public string AsymmetricSignatureAlgorithmUri { get; private set; }

    /// <summary>
    /// The maximum size of an asymmmetric key.
    /// </summary>
    public int MaxAsymmetricKeySize { get; private set; }

    /// <summary>
    /// The minimum size of an asymmmetric key.
    /// </summary>
    public int MinAsymmetricKeySize { get; private set; }

    /// <summary>
    /// The length of the symmetric signature key.
    /// </summary>
    public int SymmetricSigningKeySize { get; private set; }

    /// <summary>
    /// The length of the symmetric encryption key.
    /// </summary>
    public int SymmetricEncryptingKeySize { get; private set; }

    /// <summary>
    /// The size of the symmetric IV (always the block size).
    /// </summary>
    public int SymmetricInitializationVectorSize { get; private set; }

    /// <summary>
    /// The size of the symmetric algorithm block size.
    /// </summary>
    public int SymmetricBlockSize { get; private set; }

    /// <summary>
    /// The length of the secure channel nonce.
    /// </summary>
    public int SecureChannelNonceLength { get; private set; }

    /// <summary>
    /// The RSA padding mode to use.
    /// </summary>
    private RsaPaddingMode PaddingMode { get; set; }

    /// <summary>
    /// Application defined data attached to the instance.
    /// </summary>
    public object UserData { get; set; }

    /// <summary>
    /// The security provider that owns the crypto provider.
    /// </summary>
    public ISecurityProvider SecurityProvider { get; private set; }

    /// <summary>
    /// The settings used to initialize the instance.
    /// </summary>
    public CryptoProviderSettings Settings { get; private set; }

    /// <summary>
    /// Whether the certificate can be used for the security profile.
    /// </summary>
    public bool IsCertificateAllowed(ICertificate certificate)
    {
        // A null certificate is reported as not allowed rather than raising an exception.
        if (certificate == null)
        {
            return false;
        }

        // Only RSA public keys qualify; a key of any other algorithm fails here.
        if (certificate.PublicKey is not RSA)
        {
            return false;
        }

        int keySize = PlatformUtils.GetPublicKeySize(certificate);

        // Both bounds are inclusive. Under Basic128Rsa15 a 1024-bit or 2048-bit key passes and a
        // 4096-bit key fails; under the SHA-256 policies 1024 fails and 2048 to 4096 passes.
        if (keySize < MinAsymmetricKeySize || keySize > MaxAsymmetricKeySize)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Gets the size of the asymmetric plain text data size.
    /// </summary>
    public int GetAsymmetricPlainTextDataSize(ICertificate certificate, int cipherTextLength)
    {
        if (certificate == null)
        {
            throw new ArgumentNullException(nameof(certificate));
        }

        // Reads the certificate's PublicKey property, whereas the encryption sizing methods call
        // GetRSAPublicKey on InternalCertificate.
        var key = certificate.PublicKey as RSA;

        if (key == null)
        {
            throw new StatusException(
                StatusCodes.BadSecurityChecksFailed,
                "No public key for certificate.");
        }

        // KeySize is in bits; dividing by 8 gives the length of one cipher block in bytes.
        int keySize = key.KeySize / 8;
        int blockSize = GetPlainTextBlockSize(certificate, PaddingMode);

        // Integer division counts whole cipher blocks, and each one yields at most one plain-text
        // block. Example: a 2048-bit key with OAEP-SHA1 has 256-byte cipher blocks and 214-byte
        // plain blocks, so 512 cipher bytes give 2 * 214 = 428.
        return (cipherTextLength / keySize) * blockSize;
    }

    /// <summary>
    /// Decrypts the data block between the offset and end of the input buffer.
    /// </summary>
    public void AsymmetricDecrypt(
        ICertificate certificate,
        ArraySegment<byte> cipherText,
        ArraySegment<byte> plainText)
    {
        if (certificate == null)
        {
            throw new ArgumentNullException(nameof(certificate));
        }

        // Decryption needs the private key, while the size helpers only need the public key.
        RSA key = certificate.InternalCertificate.GetRSAPrivateKey();

        if (key == null)
        {
            throw new StatusException(
                StatusCodes.BadSecurityChecksFailed,
                "No private key for certificate.");
        }

        int keySize = key.KeySize / 8;
        int blockSize = GetPlainTextBlockSize(certificate, PaddingMode);

        // The cipher text must be whole RSA blocks: with a 2048-bit key, 512 bytes is two blocks
        // and 500 bytes fails.
        if (cipherText.Count % keySize != 0)
        {
            throw new StatusException(
                StatusCodes.BadInvalidArgument,
                "Input buffer needs to be a multiple of the key size.");
        }

        // Compares block counts, so the output must have room for one plain-text block per cipher
        // block.
        if (plainText.Count / blockSize < cipherText.Count / keySize)
        {
            throw new StatusException(
                StatusCodes.BadInvalidArgument,
                "Output buffer is too small. Needs be {0} bytes.", (cipherText.Count / keySize) * blockSize);
        }

        // The writable MemoryStream wraps the caller's output segment, so writes land directly in
        // plainText and cannot grow past its Count.
        var ostrm = new MemoryStream(plainText.Array, plainText.Offset, plainText.Count, true);

        using (ostrm)
        {
            var inBuf = new byte[keySize];
            // Keeps only the first decryption failure, and the loop still runs through all
            // remaining blocks.
            Exception inner = null;

            for (int ii = cipherText.Offset; ii < cipherText.Offset + cipherText.Count; ii += keySize)
            {
                byte[] outBuf = null;

                try
                {
                    // inBuf is reused for each block, and every copy fills all keySize bytes of
                    // it.
                    Buffer.BlockCopy(cipherText.Array, ii, inBuf, 0, inBuf.Length);

                    switch (PaddingMode)
                    {
                        case RsaPaddingMode.Pkcs1:
                            outBuf = key.Decrypt(inBuf, RSAEncryptionPadding.Pkcs1);
                            break;
                        case RsaPaddingMode.OaepSha1:
                            outBuf = key.Decrypt(inBuf, RSAEncryptionPadding.OaepSHA1);
                            break;
                        case RsaPaddingMode.OaepSha256:
                            outBuf = key.Decrypt(inBuf, RSAEncryptionPadding.OaepSHA256);
                            break;
                    }
                }
                catch (Exception e)
                {
                    if (inner == null)
                    {
                        inner = e;
                    }

                    // A failed block is replaced by blockSize zero bytes so that the following
                    // blocks are written after a full block's space.
                    outBuf = new byte[blockSize];
                }
                finally
                {
                    // Runs on success and on failure. The written length follows outBuf, because a
                    // decrypted block can be shorter than blockSize.
                    ostrm.Write(outBuf, 0, outBuf.Length);
                }
            }

            // The first failure is rethrown only after every block has been processed and written.
            if (inner != null)
            {
                throw inner;
            }
        }
    }

    /// <summary>
    /// Gets the size of the asymmetric encrypted data size.
    /// </summary>
    public int GetAsymmetricEncryptedDataSize(ICertificate certificate, int plainTextLength)
    {
        if (certificate == null)
        {
            throw new ArgumentNullException(nameof(certificate));
        }

        // The public key is enough for sizing and for encryption.
        RSA key = certificate.InternalCertificate.GetRSAPublicKey();

        if (key == null)
        {
            throw new StatusException(
                StatusCodes.BadSecurityChecksFailed,
                "No public key for certificate.");
        }

        int blockSize = GetPlainTextBlockSize(certificate, PaddingMode);
        int keySize = key.KeySize / 8;

        // Rounds the plain-text length up to whole blocks, each costing keySize bytes. Example:
        // 300 bytes with a 2048-bit key and OAEP-SHA1 (214-byte blocks) gives 300/214 = 1, plus 1
        // for the remainder, so 2 * 256 = 512. A length of zero gives 0.
        return (plainTextLength / blockSize + ((plainTextLength % blockSize != 0) ? 1 : 0)) * keySize;
    }

    /// <summary>
    /// Gets the number of bytes of padding used then an asymmetric algorithm is applied.
    /// </summary>
    public int GetAsymmetricPadding(ICertificate certificate, int plainTextLength)
    {
        int blockSize = GetPlainTextBlockSize(certificate, PaddingMode);

        // Example: 300 bytes with 214-byte blocks leaves 86, so 128 padding bytes bring the length
        // to 428; an exact multiple needs no padding.
        int delta = plainTextLength % blockSize;

        if (delta > 0)
        {
            return blockSize - delta;
        }

        return 0;
    }

    /// <summary>
    /// Encrypts the data block between the offset and end of the input buffer.
    /// </summary>
    public void AsymmetricEncrypt(
        ICertificate certificate,
        ArraySegment<byte> plainText,
        ArraySegment<byte> cipherText)
    {
        if (certificate == null)
        {
            throw new ArgumentNullException(nameof(certificate));
        }

        RSA key = certificate.InternalCertificate.GetRSAPublicKey();

        if (key == null)
        {
            throw new StatusException(
                StatusCodes.BadSecurityChecksFailed,
                "No public key for certificate.");
        }

        int blockSize = GetPlainTextBlockSize(certificate, PaddingMode);
        int keySize = key.KeySize / 8;

        // The needed block count is the plain length rounded up to whole blocks, and the output
        // must hold that many cipher blocks of keySize bytes.
        if ((plainText.Count / blockSize + ((plainText.Count % blockSize != 0) ? 1 : 0)) > cipherText.Count / keySize)
        {
            throw new StatusException(
                StatusCodes.BadInvalidArgument,
                "Output buffer is too small. Needs be {0} bytes.", (plainText.Count / blockSize) * keySize);
        }

        // Writes land directly in the caller's cipherText segment.
        var ostrm = new MemoryStream(cipherText.Array, cipherText.Offset, cipherText.Count, true);

        using (ostrm)
        {
            // Holds one plain-text block; RSA encryption turns each block into keySize bytes.
            var inBuf = new byte[blockSize];

            for (int ii = plainText.Offset;
                ii < plainText.Offset + plainText.Count;
                ii += blockSize)
            {
                // Copies a full block whenever at least blockSize bytes remain.
                if (plainText.Offset + plainText.Count - ii >= blockSize)
                {
                    Buffer.BlockCopy(plainText.Array, ii, inBuf, 0, inBuf.Length);
                }
                else
                {
                    // For a shorter final chunk only the remaining bytes are copied, the rest of
                    // inBuf keeps what an earlier pass left there, and the whole buffer is still
                    // encrypted. Input padded by GetAsymmetricPadding is a block multiple and
                    // never takes this branch.
                    Buffer.BlockCopy(plainText.Array, ii, inBuf, 0, plainText.Offset + plainText.Count - ii);
                }

                byte[] outBuf = null;

                // The padding follows the PaddingMode set in the constructor, and it must match
                // the mode that AsymmetricDecrypt uses on the receiving side.
                switch (PaddingMode)
                {
                    case RsaPaddingMode.Pkcs1:
                        outBuf = key.Encrypt(inBuf, RSAEncryptionPadding.Pkcs1);
                        break;
                    case RsaPaddingMode.OaepSha1:
                        outBuf = key.Encrypt(inBuf, RSAEncryptionPadding.OaepSHA1);
                        break;
                    case RsaPaddingMode.OaepSha256:
                        outBuf = key.Encrypt(inBuf, RSAEncryptionPadding.OaepSHA256);
                        break;
                }

                ostrm.Write(outBuf, 0, outBuf.Length);
            }
        }
    }

    /// <summary>
    /// Gets the size of teh asymmetric signatures.
    /// </summary>
    public int GetAsymmetricSignatureSize(ICertificate signingCertificate)
    {
        // An RSA signature is as long as the modulus, so a 2048-bit key gives 256 bytes.
        return PlatformUtils.GetPublicKeySize(signingCertificate) / 8;
    }

    /// <summary>
    /// Creates an asymmetric signature.
    /// </summary>
    public void AsymmetricSign(
        ICertificate certificate,
        ArraySegment<byte> dataToSign,
        ArraySegment<byte> signature)
    {
        RSA key = null;

        try
        {
            // Signing needs the private key; a certificate without one raises
            // BadSecurityChecksFailed.
            key = certificate.InternalCertificate.GetRSAPrivateKey();

            if (key == null)
            {
                throw new StatusException(
                    StatusCodes.BadSecurityChecksFailed,
                    "No private key for certificate.");
            }
        }
        catch (InvalidCastException ex)
        {
            TraceBase<TraceStackModuleInfo>.Error("InvalidCastException: Used SDK version is not compatible. Switch to .Net Framework 4.8 or Standard versions of the SDK. {0}.", ex.Message);
        }

        try
        {
            // Hash and padding are chosen from the policy URI, not from PaddingMode. The two older
            // policies sign with SHA-1 and PKCS #1 v1.5, Aes256_Sha256_RsaPss signs with SHA-256
            // and PSS, and Basic256Sha256 and Aes128_Sha256_RsaOaep sign with SHA-256 and PKCS #1
            // v1.5.
            switch (SecurityProfileUri)
            {
                case SecurityPolicies.Basic256:
                case SecurityPolicies.Basic128Rsa15:
                {
                    byte[] signatureBytes = SignWithSHA1(key, dataToSign.Array, dataToSign.Offset, dataToSign.Count);
                    // Copies the whole signature, which is as long as the modulus, to the
                    // segment's offset. The signature array needs that many bytes from Offset, as
                    // GetAsymmetricSignatureSize reports.
                    Buffer.BlockCopy(signatureBytes, 0, signature.Array, signature.Offset, signatureBytes.Length);
                    break;
                }

                case SecurityPolicies.Aes256_Sha256_RsaPss:
                {
                    byte[] signatureBytes = SignWithSHA256Pss(key, dataToSign.Array, dataToSign.Offset, dataToSign.Count);
                    Buffer.BlockCopy(signatureBytes, 0, signature.Array, signature.Offset, signatureBytes.Length);
                    break;
                }

                default:
                {
                    byte[] signatureBytes = SignWithSHA256(key, dataToSign.Array, dataToSign.Offset, dataToSign.Count);
                    Buffer.BlockCopy(signatureBytes, 0, signature.Array, signature.Offset, signatureBytes.Length);
                    break;
                }
            }
        }
        catch (Exception ex)
        {
            // Only an inner InvalidOperationException adds a trace line, and every exception is
            // rethrown unchanged.
            if (ex.InnerException != null && ex.InnerException.GetType() == typeof(InvalidOperationException))
            {
                TraceBase<TraceStackModuleInfo>.Error("InvalidOperationException in Pkcs15Sha256_Sign: {0}. Make sure that \"Use FIPS compliant algorithms\" is disabled in Local Group Policy Editor", ex.InnerException.Message);
            }

            throw;
        }
    }

    /// <summary>
    /// Verifies an asymmetric signature.
    /// </summary>
    public bool AsymmetricVerify(
        ICertificate certificate,
        ArraySegment<byte> dataToSign,
        ArraySegment<byte> signature)
    {
        RSA key = null;

        try
        {
            // Verification uses only the public key.
            key = certificate.InternalCertificate.GetRSAPublicKey();

            if (key == null)
            {
                throw new StatusException(
                    StatusCodes.BadSecurityChecksFailed,
                    "No public key for certificate.");
            }
        }
        catch (InvalidCastException ex)
        {
            TraceBase<TraceStackModuleInfo>.Error("InvalidCastException: Used SDK version is not compatible. Switch to .Net Framework 4.8 or Standard versions of the SDK. {0}.", ex.Message);
        }

        try
        {
            // Uses the same policy-to-algorithm mapping as AsymmetricSign, so signer and verifier
            // must be built with the same policy URI.
            switch (SecurityProfileUri)
            {
                case SecurityPolicies.Basic256:
                case SecurityPolicies.Basic128Rsa15:
                {
                    return VerifyWithSHA1(key, dataToSign, signature);
                }

                case SecurityPolicies.Aes256_Sha256_RsaPss:
                {
                    return VerifyWithSHA256Pss(key, dataToSign, signature);
                }
            }

            // Reached for Basic256Sha256 and Aes128_Sha256_RsaOaep, which verify with SHA-256 and
            // PKCS #1 v1.5.
            return VerifyWithSHA256(key, dataToSign, signature);
        }
        catch (Exception ex)
        {
            if (ex.InnerException != null && ex.InnerException.GetType() == typeof(InvalidOperationException))
            {
                TraceBase<TraceStackModuleInfo>.Error("InvalidOperationException in AsymmetricVerify: {0}. Make sure that \"Use FIPS compliant algorithms\" is disabled in Local Group Policy Editor", ex.InnerException.Message);
            }

            // Rethrows, so a failure that raises an exception stays separate from a false result
            // for a signature that does not match.
            throw;
        }
    }

    /// <summary>
    /// Derives a set of keys based on a source security policies specific hash algorithm.
    /// </summary>
    public byte[][] DerviveKeys(byte[] secret, byte[] seed, params int[] lengths)
    {
        if (seed == null)
        {
            throw new ArgumentNullException(nameof(seed));
        }

        if (secret == null)
        {
            throw new ArgumentNullException(nameof(secret));
        }

        if (lengths == null)
        {
            throw new ArgumentNullException(nameof(lengths));
        }

        // Adds up all requested lengths so one derived byte stream can be produced and then cut
        // into consecutive keys.
        int keyDataLength = 0;
        var keys = new byte[lengths.Length][];

        for (int ii = 0; ii < lengths.Length; ii++)
        {
            keyDataLength += lengths[ii];
            keys[ii] = new byte[lengths[ii]];
        }

        byte[] keyData = null;

        // Uses SecurityUtils.PSHA1 for Basic128Rsa15 and Basic256 and PSHA256 for every other
        // policy, in step with CreateHMAC.
        switch (SecurityProfileUri)
        {
            case SecurityPolicies.Basic128Rsa15:
            case SecurityPolicies.Basic256:
            {
                keyData = SecurityUtils.PSHA1(secret, null, seed, 0, keyDataLength);
                break;
            }

            default:
            {
                keyData = SecurityUtils.PSHA256(secret, null, seed, 0, keyDataLength);
                break;
            }
        }

        int start = 0;

        // Cuts the keys in argument order. Example: lengths 32, 32 and 16 give 80 bytes; key 0
        // takes bytes 0-31, key 1 bytes 32-63 and key 2 bytes 64-79.
        for (int ii = 0; ii < lengths.Length; ii++)
        {
            Buffer.BlockCopy(keyData, start, keys[ii], 0, lengths[ii]);
            start += lengths[ii];
        }

        return keys;
    }

    /// <summary>
    /// Gets a set of random bytes.
    /// </summary>
    public void GetRandomBytes(byte[] buffer, int offset, int count)
    {
        // Fills a temporary array of count bytes and then copies it into buffer at offset, so the
        // target range must fit or BlockCopy throws.
        var bytes = new byte[count];
        m_random.GetBytes(bytes);
        Buffer.BlockCopy(bytes, 0, buffer, offset, count);
    }

    /// <summary>
    /// Gets the size of the symmetric encrypted data size.
    /// </summary>
    public int GetSymmetricEncryptedDataSize(int plainTextLength)
    {
        // Rounds up to a multiple of the 16-byte block: 20 becomes 32, 32 stays 32 and 0 stays 0.
        return (
            plainTextLength / SymmetricBlockSize +
            ((plainTextLength % SymmetricBlockSize != 0) ? 1 : 0)) *
            SymmetricBlockSize;
    }

    /// <summary>
    /// Gets the number of bytes of padding used when a symmetric algorithm is applied.
    /// </summary>
    public int GetSymmetricPadding(int plainTextLength)
    {
        // Example: 20 bytes leaves 4, so 12 bytes of padding reach 32; a multiple of 16 needs no
        // padding.
        int delta = plainTextLength % SymmetricBlockSize;

        if (delta > 0)
        {
            return SymmetricBlockSize - delta;
        }

        return 0;
    }

    /// <summary>
    /// Gets the size of the symmetric plain text data size.
    /// </summary>
    public int GetSymmetricPlainTextDataSize(int cipherTextLength)
    {
        // CBC without padding keeps the length, so cipher text and plain text are the same size.
        return cipherTextLength;
    }

    /// <summary>
    /// Gets the size of the symmetric signature data size.
    /// </summary>
    public int GetSymmetricSignatureSize()
    {
        // Matches the HMAC that CreateHMAC picks: HMAC-SHA1 yields 20 bytes and HMAC-SHA256 yields
        // 32.
        switch (SecurityProfileUri)
        {
            case SecurityPolicies.Basic128Rsa15:
            case SecurityPolicies.Basic256:
            {
                return 20;
            }

            default:
            {
                return 32;
            }
        }
    }

    /// <summary>
    /// Decrypts the data using the specified key and initialization vector without padding.
    /// </summary>
    /// <remarks>
    /// The input and output buffers can be the same buffer.
    /// </remarks>
    public void SymmetricDecrypt(byte[] key, byte[] iv, ArraySegment<byte> cipherText, ArraySegment<byte> plainText)
    {
        // The key must have the policy's encrypting size, 16 or 32 bytes, and that length selects
        // AES-128 or AES-256.
        if (key == null || key.Length != SymmetricEncryptingKeySize)
        {
            throw new ArgumentException("Key is not the correct length.", nameof(key));
        }

        if (iv == null || iv.Length != SymmetricInitializationVectorSize)
        {
            throw new ArgumentException("IV is not the correct length.", nameof(iv));
        }

        // The output must be at least as long as the input, because unpadded CBC keeps the length.
        if (cipherText.Count > plainText.Count)
        {
            throw new ArgumentException("Output buffer is not large enough.", nameof(cipherText));
        }

        // No padding is removed, so the input must be whole 16-byte blocks.
        if (cipherText.Count % SymmetricBlockSize != 0)
        {
            throw new ArgumentException(
                "Input buffer size is not a multiple of the block size.",
                nameof(plainText));
        }

        using (SymmetricAlgorithm aes = Aes.Create())
        {
            // With PaddingMode.None the transform neither adds nor strips padding; callers handle
            // padding with GetSymmetricPadding.
            aes.Mode = CipherMode.CBC;
            aes.Padding = System.Security.Cryptography.PaddingMode.None;
            aes.Key = key;
            aes.IV = iv;

            using (ICryptoTransform decryptor = aes.CreateDecryptor())
            {
                // The transform writes straight into the output segment, which the remarks allow
                // to be the same buffer as the input.
                decryptor.TransformBlock(
                    cipherText.Array,
                    cipherText.Offset,
                    cipherText.Count,
                    plainText.Array,
                    plainText.Offset);
            }
        }
    }

    /// <summary>
    /// Encrypts the data using the specified key and initialization vector without padding.
    /// </summary>
    public void SymmetricEncrypt(
        byte[] key,
        byte[] iv,
        ArraySegment<byte> plainText,
        ArraySegment<byte> cipherText)
    {
        if (key == null || key.Length != SymmetricEncryptingKeySize)
        {
            throw new ArgumentException("Key is not the correct length.", nameof(key));
        }

        if (iv == null || iv.Length != SymmetricInitializationVectorSize)
        {
            throw new ArgumentException("IV is not the correct length.", nameof(iv));
        }

        // The output must hold the whole input, because encryption keeps the length.
        if (plainText.Count > cipherText.Count)
        {
            throw new ArgumentException("Output buffer is not large enough.", nameof(cipherText));
        }

        // Callers must pad to the block size first, since this method adds no padding.
        if (plainText.Count % SymmetricBlockSize != 0)
        {
            throw new ArgumentException(
                "Input buffer size is not a multiple of the block size.",
                nameof(plainText));
        }

        // A fresh Aes instance is created for each call, so no cipher state carries over from one
        // call to the next.
        using (SymmetricAlgorithm aes = Aes.Create())
        {
            aes.Mode = CipherMode.CBC;
            aes.Padding = System.Security.Cryptography.PaddingMode.None;
            aes.Key = key;
            aes.IV = iv;

            using (ICryptoTransform encryptor = aes.CreateEncryptor())
            {
                // One TransformBlock call encrypts all blocks as a single CBC chain that starts
                // from iv.
                encryptor.TransformBlock(
                    plainText.Array,
                    plainText.Offset,
                    plainText.Count,
                    cipherText.Array,
                    cipherText.Offset);
            }
        }
    }

    /// <summary>
    /// Signs the data using the specified security policy.
    /// </summary>
    public void SymmetricSign(byte[] key, ArraySegment<byte> dataToSign, ArraySegment<byte> signature)
    {
        // The signing key length depends on the policy: 16, 24 or 32 bytes.
        if (key == null || key.Length != SymmetricSigningKeySize)
        {
            throw new ArgumentException("Key is not the correct length.", nameof(key));
        }

        using (HMAC hmac = CreateHMAC(SecurityProfileUri, key))
        {
            // Copies signature.Count bytes of the HMAC. GetSymmetricSignatureSize gives the HMAC
            // length (20 or 32) that the segment is sized against.
            Buffer.BlockCopy(
                hmac.ComputeHash(dataToSign.Array, dataToSign.Offset, dataToSign.Count),
                0,
                signature.Array,
                signature.Offset,
                signature.Count);
        }
    }

    /// <summary>
    /// Returns true if the signature is valid.
    /// </summary>
    public bool SymmetricVerify(byte[] key, ArraySegment<byte> dataToSign, ArraySegment<byte> signature)
    {
        if (key == null || key.Length != SymmetricSigningKeySize)
        {
            throw new ArgumentException("Key is not the correct length.", nameof(key));
        }

        using (HMAC hmac = CreateHMAC(SecurityProfileUri, key))
        {
            byte[] hash = hmac.ComputeHash(dataToSign.Array, dataToSign.Offset, dataToSign.Count);

            // check the signature length.
            if (hash.Length != signature.Count)
            {
                // A signature of the wrong length fails before any byte is compared.
                return false;
            }

            // check signature.
            int diff = 0;

            // ORs the XOR of every byte pair, so all bytes are examined wherever a mismatch lies,
            // and any difference leaves diff non-zero.
            for (int ii = 0; ii < hash.Length; ii++)
            {
                diff |= hash[ii] ^ signature.Array[signature.Offset + ii];
            }

            return diff == 0;
        }
    }
    #endregion

    #region Private Methods

    /// <summary>
    /// Gets the size of a plain text block (depends on the padding mode).
    /// </summary>
    private static int GetPlainTextBlockSize(ICertificate encryptingCertificate, RsaPaddingMode paddingMode)
    {
        // Key size in bits, taken from the certificate's public key.
        int keyLength = PlatformUtils.GetPublicKeySize(encryptingCertificate);

        switch (paddingMode)
        {
            case RsaPaddingMode.Pkcs1:
                // PKCS #1 v1.5 needs 11 bytes of overhead, so a 2048-bit (256-byte) key carries
                // 245 plain bytes per block.
                return (keyLength / 8) - 11;

            case RsaPaddingMode.OaepSha256:
                // OAEP overhead is twice the hash length plus 2, which is 66 for SHA-256, so a
                // 256-byte block carries 190 bytes.
                return (keyLength / 8) - 66;
        }

        // OaepSha1 ends up here: 2 * 20 + 2 = 42, which leaves 214 bytes for a 2048-bit key.
        return (keyLength / 8) - 42;
    }

    /// <summary>
    /// Creates a new HMAC object.
    /// </summary>
    private static HMAC CreateHMAC(string securityProfileUri, byte[] key)
    {
        // Same SHA-1 versus SHA-256 split as DerviveKeys and GetSymmetricSignatureSize; the caller
        // owns the returned HMAC and disposes it.
        switch (securityProfileUri)
        {
            case SecurityPolicies.Basic128Rsa15:
            case SecurityPolicies.Basic256:
            {
                return new HMACSHA1(key);
            }

            default:
            {
                return new HMACSHA256(key);
            }
        }
    }

    /// <summary>
    /// Does an sha1 hash and signing.
    /// </summary>
    private static byte[] SignWithSHA1(RSA rsa, byte[] dataToSign, int offset, int count)
    {
        // Hashes the segment first and then signs the digest, so the algorithm name passed to
        // SignHash must match this hasher.
        using (SHA1 hasher = SHA1.Create())
        {
            byte[] plainTextHash = hasher.ComputeHash(dataToSign, offset, count);
            // do padding
            return rsa.SignHash(plainTextHash, HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1);
        }
    }

    /// <summary>
    /// Does an sha1 signature verification.
    /// </summary>
    private static bool VerifyWithSHA1(RSA rsa, ArraySegment<byte> data, ArraySegment<byte> signature)
    {
        using (SHA1 hasher = SHA1.Create())
        {
            byte[] plainTextHash = hasher.ComputeHash(data.Array, data.Offset, data.Count);

            byte[] signatureBytes = new byte[signature.Count];
            Buffer.BlockCopy(signature.Array, signature.Offset, signatureBytes, 0, signatureBytes.Length);

            // The signature is copied into an array of exact length because VerifyHash takes a
            // whole array, not a segment.
            return rsa.VerifyHash(plainTextHash, signatureBytes, HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1);
        }
    }

    /// <summary>
    /// Does an sha-256 hash and signing.
    /// </summary>
    private static byte[] SignWithSHA256(RSA rsa, byte[] dataToSign, int offset, int count)
    {
        // Same hash-then-sign pattern with SHA-256 and PKCS #1 v1.5 padding.
        using (SHA256 hasher = SHA256.Create())
        {
            byte[] plainTextHash = hasher.ComputeHash(dataToSign, offset, count);
            // do padding
            return rsa.SignHash(plainTextHash, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        }
    }

    /// <summary>
    /// Does an sha-256 signature verification.
    /// </summary>
    private static bool VerifyWithSHA256(RSA rsa, ArraySegment<byte> data, ArraySegment<byte> signature)
    {
        using (SHA256 hasher = SHA256.Create())
        {
            byte[] plainTextHash = hasher.ComputeHash(data.Array, data.Offset, data.Count);

            byte[] signatureBytes = new byte[signature.Count];
            Buffer.BlockCopy(signature.Array, signature.Offset, signatureBytes, 0, signatureBytes.Length);

            // Must use the same hash and padding as SignWithSHA256 or valid signatures fail.
            return rsa.VerifyHash(plainTextHash, signatureBytes, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        }
    }

    /// <summary>
    /// Does an sha-256 pss hash and signing.
    /// </summary>
    private static byte[] SignWithSHA256Pss(RSA rsa, byte[] dataToSign, int offset, int count)
    {
        // PSS variant of the SHA-256 signer, used only for Aes256_Sha256_RsaPss.
        using (SHA256 hasher = SHA256.Create())
        {
            byte[] plainTextHash = hasher.ComputeHash(dataToSign, offset, count);
            // do padding
            return rsa.SignHash(plainTextHash, HashAlgorithmName.SHA256, RSASignaturePadding.Pss);

        }
    }

    /// <summary>
    /// Does an sha-256 pss signature verification.
    /// </summary>
    private static bool VerifyWithSHA256Pss(RSA rsa, ArraySegment<byte> data, ArraySegment<byte> signature)
    {
        using (SHA256 hasher = SHA256.Create())
        {
            byte[] plainTextHash = hasher.ComputeHash(data.Array, data.Offset, data.Count);

            byte[] signatureBytes = new byte[signature.Count];
            Buffer.BlockCopy(signature.Array, signature.Offset, signatureBytes, 0, signatureBytes.Length);
            // PSS verification, which matches the padding AsymmetricSign uses for
            // Aes256_Sha256_RsaPss.
            return rsa.VerifyHash(plainTextHash, signatureBytes, HashAlgorithmName.SHA256, RSASignaturePadding.Pss);
        }
    }
    #endregion
}
