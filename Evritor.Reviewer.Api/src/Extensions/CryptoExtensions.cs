using System;
using System.Security.Cryptography;
using System.Text;

namespace Evritor.Reviewer.Api.Extensions
{
  public static class CryptoExtensions
  {
    /// <summary>
    /// The SHA-256 of the text's UTF-8 bytes in lower-case hex, the form in which service user ids
    /// and the shared secret are stored and compared.
    /// </summary>
    public static string Sha256(this string value)
    {
      return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(value ?? string.Empty))).ToLowerInvariant();
    }
  }
}
