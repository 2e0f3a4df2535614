/*
 * Encrypts a string to Base64 and decrypts it back with Rijndael in CBC mode. The key is 32 bytes
 * derived from a pass phrase, and the IV is the UTF-8 bytes of a constant fetched through
 * Utils.GetConst. Both methods build the same key and IV, so a ciphertext only decrypts with the
 * pass phrase it was made with.
 */
using Evritor.Reviewer.Common;
using System.Security.Cryptography;
using System.Text;

namespace Evritor.Reviewer.Api.Hosting.Authentication;

public static class AESCryptoExtensions
{
	#region Settings

	/// <summary>
	/// Key size in bits; divided by 8 it gives the 32 key bytes requested from PasswordDeriveBytes.
	/// </summary>
	private const int Keysize = 256;

	/// <summary>
	/// Encrypt data with AES-256
	/// </summary>
	public static string EncryptString(string plainText, string passPhrase)
	{
		var initVectorBytes = Encoding.UTF8.GetBytes(Utils.GetConst("kujgdik1").Key);
		var plainTextBytes = Encoding.UTF8.GetBytes(plainText);
		var password = new PasswordDeriveBytes(passPhrase, null);
		var keyBytes = password.GetBytes(Keysize / 8);
		var symmetricKey = new RijndaelManaged
		{

			Mode = CipherMode.CBC
		};

		var encryptor = symmetricKey.CreateEncryptor(keyBytes, initVectorBytes);

		using (var memoryStream = new MemoryStream())
		{
			using (var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
			{
				cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
				// FlushFinalBlock writes the padded last block before the buffer is read, so with
				// the default PKCS7 padding a 5-byte input becomes 16 bytes, or 24 Base64
				// characters.
				cryptoStream.FlushFinalBlock();
				var cipherTextBytes = memoryStream.ToArray();
				memoryStream.Close();
				cryptoStream.Close();
				return Convert.ToBase64String(cipherTextBytes);
			}
		}
	}


	/// <summary>
	/// Decryption with AES-256
	/// </summary>
	public static string DecryptString(string cipherText, string passPhrase)
	{
		var initVectorBytes = Encoding.UTF8.GetBytes(Utils.GetConst("kujgdik1").Key);
		var cipherTextBytes = Convert.FromBase64String(cipherText);
		var password = new PasswordDeriveBytes(passPhrase, null);
		var keyBytes = password.GetBytes(Keysize / 8);
		var symmetricKey = new RijndaelManaged
		{

			Mode = CipherMode.CBC
		};
		var decryptor = symmetricKey.CreateDecryptor(keyBytes, initVectorBytes);

		using (var memoryStream = new MemoryStream(cipherTextBytes))
		{
			using (var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
			{
				// The ciphertext length bounds the plaintext because padding only adds bytes;
				// reads repeat until the stream returns 0, and only decryptedByteCount bytes are
				// decoded.
				var plainTextBytes = new byte[cipherTextBytes.Length];
				var decryptedByteCount = 0;
				int read;
				while ((read = cryptoStream.Read(plainTextBytes, decryptedByteCount, plainTextBytes.Length - decryptedByteCount)) > 0)
				{
					decryptedByteCount += read;
				}
				memoryStream.Close();
				cryptoStream.Close();
				return Encoding.UTF8.GetString(plainTextBytes, 0, decryptedByteCount);
			}
		}
	}

	#endregion

}
