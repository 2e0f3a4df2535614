using System;
using NormeTra.UaSchema;

namespace NormeTra.UaBase
{
    /// <summary>
    /// The security provider of Windows applications: Windows store paths (like "LocalMachine\My")
    /// open the Windows certificate stores; everything else is done as by the <see cref="DefaultSecurityProvider"/>.
    /// </summary>
    public class WindowsSecurityProvider : DefaultSecurityProvider, ISecurityProvider
    {
        #region ISecurityProvider Members
        /// <inheritdoc/>
        public new ICertificateStore CreateCertificateStore(string storePath, bool noPrivateKeys, bool readOnly = false)
        {
            return CreateCertificateStore(new CertificateStoreSettings { StorePath = storePath, NoPrivateKeys = noPrivateKeys, ReadOnly = readOnly });
        }

        /// <inheritdoc/>
        public new ICertificateStore CreateCertificateStore(CertificateStoreSettings settings)
        {
            if (settings == null)
            {
                throw new ArgumentNullException(nameof(settings));
            }

            if (SecurityUtils.IsWindowStorePath(settings.StorePath))
            {
                return new WindowsCertificateStore(this, settings);
            }

            return base.CreateCertificateStore(settings);
        }
        #endregion
    }
}
