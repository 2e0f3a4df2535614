using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Microsoft.Win32;
using Serilog;

namespace Evritor.Reviewer.Common
{
    /// <summary>
    /// Process-wide helpers shared by the web service and the data-collection service: named
    /// constants, symmetric encryption of stored secrets, the settings kept in the Windows registry
    /// and the Windows event log. Registry and event-log members touch Windows only; on other
    /// systems a registry value counts as absent and event-log text goes to the Serilog log.
    /// </summary>
    public static class Utils
    {
        private const string EventLogName = "Application";
        private const int AesBlockSize = 16;
        private const int MacSize = 32;

        /// <summary>
        /// Windows forbids these in file names whatever the system the file is written on, so names
        /// built here stay valid when copied to a Windows share.
        /// </summary>
        private static readonly char[] InvalidFileNameChars =
            Path.GetInvalidFileNameChars()
                .Concat(new[] { '<', '>', ':', '"', '/', '\\', '|', '?', '*' })
                .Concat(Enumerable.Range(0, 32).Select(x => (char)x))
                .Distinct()
                .ToArray();

        private static readonly ConcurrentDictionary<string, byte[]> _derivedKeys = new ConcurrentDictionary<string, byte[]>();

        #region Constants

        /// <summary>
        /// Looks up a named constant. The name itself is the constant's text and its number is 0;
        /// there is no table behind it, so GetConst("ProductName").Key is "ProductName".
        /// </summary>
        public static KeyValuePair<string, int> GetConst(string name)
        {
            return new KeyValuePair<string, int>(name, 0);
        }

        /// <summary>
        /// Turns a constant from GetConst into the key text that Encrypt and Decrypt take. The
        /// constant's text is the key; the number 0 leaves it as it is.
        /// </summary>
        public static string EncryptDecrypt(KeyValuePair<string, int> constant)
        {
            return constant.Key;
        }

        #endregion

        #region Encryption

        /// <summary>
        /// Encrypts text for storage with AES-256 in CBC mode under a random IV, and appends an
        /// HMAC-SHA256 tag over IV and ciphertext, so Decrypt can tell a wrong key from a right
        /// one. The result is Base64 of IV, ciphertext and tag. Null stays null and an empty
        /// string stays empty, so unset fields round-trip unchanged.
        /// </summary>
        public static string Encrypt(string plainText, string key)
        {
            if (string.IsNullOrEmpty(plainText))
            {
                return plainText;
            }

            byte[] keys = DeriveKeys(key);
            using (Aes aes = Aes.Create())
            {
                aes.Key = keys.AsSpan(0, 32).ToArray();
                aes.GenerateIV();
                byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(plainText), aes.IV, PaddingMode.PKCS7);

                byte[] result = new byte[AesBlockSize + cipher.Length + MacSize];
                Buffer.BlockCopy(aes.IV, 0, result, 0, AesBlockSize);
                Buffer.BlockCopy(cipher, 0, result, AesBlockSize, cipher.Length);
                byte[] mac = HMACSHA256.HashData(keys.AsSpan(32, 32), result.AsSpan(0, AesBlockSize + cipher.Length));
                Buffer.BlockCopy(mac, 0, result, AesBlockSize + cipher.Length, MacSize);
                return Convert.ToBase64String(result);
            }
        }

        /// <summary>
        /// Reverses Encrypt. Text that was not encrypted under this key (another key, or not
        /// ciphertext at all) is unreadable and gives null, as a field that was never set does, so
        /// property getters built on it keep working. Null and empty input come back unchanged.
        /// </summary>
        public static string Decrypt(string cipherText, string key)
        {
            if (string.IsNullOrEmpty(cipherText))
            {
                return cipherText;
            }

            byte[] data;
            try
            {
                data = Convert.FromBase64String(cipherText);
            }
            catch (FormatException)
            {
                return null;
            }

            int cipherLength = data.Length - AesBlockSize - MacSize;
            if (cipherLength <= 0 || cipherLength % AesBlockSize != 0)
            {
                return null;
            }

            byte[] keys = DeriveKeys(key);
            byte[] mac = HMACSHA256.HashData(keys.AsSpan(32, 32), data.AsSpan(0, AesBlockSize + cipherLength));
            if (!CryptographicOperations.FixedTimeEquals(mac, data.AsSpan(AesBlockSize + cipherLength, MacSize)))
            {
                return null;
            }

            using (Aes aes = Aes.Create())
            {
                aes.Key = keys.AsSpan(0, 32).ToArray();
                byte[] plain = aes.DecryptCbc(data.AsSpan(AesBlockSize, cipherLength), data.AsSpan(0, AesBlockSize), PaddingMode.PKCS7);
                return Encoding.UTF8.GetString(plain);
            }
        }

        /// <summary>
        /// Decrypts a password sent by the browser: Base64 of AES in CBC mode with PKCS7 padding,
        /// where the key and the IV are both the UTF-8 bytes of the session nonce (16 characters
        /// from GetUniqueString, so AES-128). A missing or wrong nonce, or text that is not such
        /// ciphertext, gives an empty string, which then fails the login like a wrong password.
        /// </summary>
        public static string DecryptStringAES(string cipherText, string key)
        {
            if (string.IsNullOrEmpty(cipherText) || string.IsNullOrEmpty(key))
            {
                return string.Empty;
            }

            try
            {
                byte[] keyBytes = Encoding.UTF8.GetBytes(key);
                using (Aes aes = Aes.Create())
                {
                    aes.Key = keyBytes;
                    byte[] plain = aes.DecryptCbc(Convert.FromBase64String(cipherText), keyBytes.AsSpan(0, AesBlockSize), PaddingMode.PKCS7);
                    return Encoding.UTF8.GetString(plain);
                }
            }
            catch (Exception ex) when (ex is CryptographicException || ex is FormatException || ex is ArgumentException)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// A random string of letters and digits from the system's cryptographic generator, for
        /// example a 16-character login nonce.
        /// </summary>
        public static string GetUniqueString(int length)
        {
            return RandomNumberGenerator.GetString("ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789", length);
        }

        /// <summary>
        /// 32 bytes of AES key followed by 32 bytes of HMAC key, both derived from the key text with
        /// HKDF-SHA256. The key texts are program constants, so each is derived once.
        /// </summary>
        private static byte[] DeriveKeys(string key)
        {
            return _derivedKeys.GetOrAdd(key ?? string.Empty,
                k => HKDF.DeriveKey(HashAlgorithmName.SHA256, Encoding.UTF8.GetBytes(k), 64, null, Encoding.UTF8.GetBytes(nameof(Utils))));
        }

        #endregion

        #region Network

        /// <summary>
        /// True for a loopback address (127.0.0.1, ::1, or 127.0.0.1 mapped into IPv6) and for any
        /// address of this machine's own network interfaces.
        /// </summary>
        public static bool IsLocalhost(string ipAddress)
        {
            if (!IPAddress.TryParse(ipAddress, out IPAddress address))
            {
                return false;
            }

            if (address.IsIPv4MappedToIPv6)
            {
                address = address.MapToIPv4();
            }

            if (IPAddress.IsLoopback(address))
            {
                return true;
            }

            return NetworkInterface.GetAllNetworkInterfaces()
                .SelectMany(x => x.GetIPProperties().UnicastAddresses)
                .Any(x => x.Address.Equals(address));
        }

        /// <summary>
        /// True when a TCP listener on this machine already holds the port, on any address.
        /// </summary>
        public static bool IsPortAlreadyTaken(int port)
        {
            return IPGlobalProperties.GetIPGlobalProperties()
                .GetActiveTcpListeners()
                .Any(x => x.Port == port);
        }

        #endregion

        #region Registry

        /// <summary>
        /// The port stored under HKEY_LOCAL_MACHINE\subKey. When the value is absent, unreadable or
        /// not a port number, the default port AppConstants.PORT_DEFAULT (443) is used.
        /// </summary>
        public static ushort ReadPortFromRegistryKey(string subKey, string valueName)
        {
            object value = ReadRegistryValue(subKey, valueName);
            if (value != null && ushort.TryParse(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture), out ushort port))
            {
                return port;
            }

            return AppConstants.PORT_DEFAULT;
        }

        /// <summary>
        /// The protocol ("http" or "https") stored under HKEY_LOCAL_MACHINE\subKey, or null when the
        /// value is absent; callers treat null as no configured protocol.
        /// </summary>
        public static string ReadProtocolFromRegistryKey(string subKey, string valueName)
        {
            return ReadRegistryValue(subKey, valueName) as string;
        }

        /// <summary>
        /// The id the data-collection service registered for itself in the Reviewer settings key,
        /// or null when none is stored.
        /// </summary>
        public static string GetReviewerServiceClientIdFromRegistery()
        {
            return ReadRegistryValue(AppConstants.REVIEWER_REGISTRY_KEY, AppConstants.REVIEWERSERVICE_ID_REGISTRY_KEY) as string;
        }

        /// <summary>
        /// Reads a value under HKEY_LOCAL_MACHINE. Off Windows there is no registry: the value is
        /// absent and that is written to the log.
        /// </summary>
        private static object ReadRegistryValue(string subKey, string valueName)
        {
            if (!OperatingSystem.IsWindows())
            {
                Log.Logger.Information("No Windows registry on this system; {Key}\\{Value} is not set", subKey, valueName);
                return null;
            }

            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(subKey))
            {
                return key?.GetValue(valueName);
            }
        }

        #endregion

        #region Windows

        /// <summary>
        /// Writes shortcut.url beside the program: an Internet shortcut that opens the Reviewer at
        /// protocol://localhost:port/.
        /// </summary>
        public static void CreateShortcutFileWithNewUrl(string protocol, ushort port)
        {
            string path = Path.Combine(AppContext.BaseDirectory, AppConstants.SHORTCUT_FILE_NAME);
            File.WriteAllText(path, "[InternetShortcut]" + Environment.NewLine + $"URL={protocol}://localhost:{port}/" + Environment.NewLine);
        }

        /// <summary>
        /// An error entry in the Windows Application event log under the source "Reviewer Api";
        /// off Windows the text goes to the log as an error.
        /// </summary>
        public static void WriteToWindowsEventLog(string message)
        {
            WriteEventLog(message, true);
        }

        /// <summary>
        /// As WriteToWindowsEventLog, as an information entry.
        /// </summary>
        public static void WriteInfoToWindowsEventLog(string message)
        {
            WriteEventLog(message, false);
        }

        private static void WriteEventLog(string message, bool error)
        {
            if (OperatingSystem.IsWindows())
            {
                if (!EventLog.SourceExists(AppConstants.APPLICATION_NAME))
                {
                    EventLog.CreateEventSource(AppConstants.APPLICATION_NAME, EventLogName);
                }
                EventLog.WriteEntry(AppConstants.APPLICATION_NAME, message, error ? EventLogEntryType.Error : EventLogEntryType.Information);
                return;
            }

            if (error)
            {
                Log.Logger.Error(message);
            }
            else
            {
                Log.Logger.Information(message);
            }
        }

        /// <summary>
        /// The certificate with this thumbprint in the local machine's personal store, or null
        /// when the store holds none; callers then fall back to a .pfx file. Only Windows has that
        /// store, so elsewhere the result is null and that is written to the log.
        /// </summary>
        public static X509Certificate2 GetHttpsCertificateFromStore(string thumbprint)
        {
            if (!OperatingSystem.IsWindows())
            {
                Log.Logger.Information("No local machine certificate store on this system; certificate {Thumbprint} is not found there", thumbprint);
                return null;
            }

            using (X509Store store = new X509Store(StoreName.My, StoreLocation.LocalMachine))
            {
                store.Open(OpenFlags.ReadOnly);
                X509Certificate2Collection found = store.Certificates.Find(X509FindType.FindByThumbprint, thumbprint, false);
                return found.Count > 0 ? found[0] : null;
            }
        }

        /// <summary>
        /// The operating system's name and version, for example "Microsoft Windows 10.0.19045".
        /// </summary>
        public static string GetOsVer()
        {
            return RuntimeInformation.OSDescription;
        }

        /// <summary>
        /// The build number of the operating system version (for example 19045 on Windows 10 22H2).
        /// </summary>
        public static int GetOsBuild()
        {
            return Environment.OSVersion.Version.Build;
        }

        #endregion

        #region Extensions

        /// <summary>
        /// Makes text safe as one file or folder name: every character that Windows forbids in a
        /// name, path separators included, becomes '_'. For example "Line 1/2: A" gives
        /// "Line 1_2_ A".
        /// </summary>
        public static string NormalizePath(this string path)
        {
            if (path == null)
            {
                return null;
            }

            char[] chars = path.ToCharArray();
            for (int i = 0; i < chars.Length; i++)
            {
                if (Array.IndexOf(InvalidFileNameChars, chars[i]) >= 0)
                {
                    chars[i] = '_';
                }
            }
            return new string(chars);
        }

        /// <summary>
        /// Copies length items starting at index, for example the 20 name registers at offset 28
        /// of a Modbus block.
        /// </summary>
        public static T[] SubArray<T>(this T[] data, int index, int length)
        {
            T[] result = new T[length];
            Array.Copy(data, index, result, 0, length);
            return result;
        }

        #endregion
    }
}
