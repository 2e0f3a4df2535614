using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace NormeTra.UaBase
{
    /// <summary>
    /// Functions that hide the differences between the platforms the stack runs on.
    /// </summary>
    public static class PlatformUtils
    {
        #region Reflection
        /// <summary>
        /// Returns the types of an assembly; types that cannot be loaded are left out.
        /// </summary>
        public static Type[] GetTypes(Assembly assembly)
        {
            if (assembly == null)
            {
                throw new ArgumentNullException(nameof(assembly));
            }

            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null).ToArray();
            }
        }

        /// <summary>
        /// Returns the assembly that defines a type.
        /// </summary>
        public static Assembly GetAssembly(Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException(nameof(type));
            }

            return type.Assembly;
        }

        /// <summary>
        /// Returns the custom attributes of a type that are of type T.
        /// </summary>
        public static IEnumerable<T> GetCustomAttributes<T>(Type type, bool inherit) where T : Attribute
        {
            if (type == null)
            {
                return Enumerable.Empty<T>();
            }

            return type.GetCustomAttributes(typeof(T), inherit).OfType<T>();
        }
        #endregion

        #region Environment
        /// <summary>
        /// Whether the process runs on Windows.
        /// </summary>
        public static bool IsWindows()
        {
            return RuntimeInformation.IsOSPlatform(OSPlatform.Windows);
        }

        /// <summary>
        /// Returns the full path of the executable (the entry assembly) of the process.
        /// </summary>
        public static string GetExecutableFileName()
        {
            var assembly = Assembly.GetEntryAssembly();

            if (assembly != null && !string.IsNullOrEmpty(assembly.Location))
            {
                return assembly.Location;
            }

            return System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName;
        }

        /// <summary>
        /// Returns the file name, without the directory, of the executable of the process.
        /// </summary>
        public static string GetExecutableName()
        {
            var fileName = GetExecutableFileName();
            return fileName != null ? Path.GetFileName(fileName) : null;
        }

        /// <summary>
        /// Combines the parts of a path with the directory separator of the platform.
        /// </summary>
        public static string CombinePath(params string[] paths)
        {
            return Path.Combine(paths.Where(p => p != null).ToArray());
        }
        #endregion

        #region Keys
        /// <summary>
        /// Returns the public key of a certificate (an RSA key, or null for other algorithms).
        /// </summary>
        public static RSA GetPublicKey(ICertificate certificate)
        {
            if (certificate == null)
            {
                throw new ArgumentNullException(nameof(certificate));
            }

            return certificate.InternalCertificate.GetRSAPublicKey();
        }

        /// <summary>
        /// Returns the private key of a certificate (null when it has none).
        /// </summary>
        public static RSA GetPrivateKey(ICertificate certificate)
        {
            if (certificate == null)
            {
                throw new ArgumentNullException(nameof(certificate));
            }

            return GetPrivateKey(certificate.InternalCertificate);
        }

        /// <summary>
        /// Returns the private key of a certificate (null when it has none).
        /// </summary>
        public static RSA GetPrivateKey(X509Certificate2 certificate)
        {
            if (certificate == null)
            {
                throw new ArgumentNullException(nameof(certificate));
            }

            return certificate.HasPrivateKey ? certificate.GetRSAPrivateKey() : null;
        }

        /// <summary>
        /// Returns the size of the public key of a certificate in bits; 0 when it has no RSA key.
        /// </summary>
        public static int GetPublicKeySize(ICertificate certificate)
        {
            if (certificate == null)
            {
                throw new ArgumentNullException(nameof(certificate));
            }

            using (RSA rsa = certificate.InternalCertificate.GetRSAPublicKey())
            {
                return rsa != null ? rsa.KeySize : 0;
            }
        }
        #endregion
    }
}
