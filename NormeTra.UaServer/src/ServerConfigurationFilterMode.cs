#region Using Directives

using NormeTra.UaBase;
using NormeTra.UaSchema;

#endregion

namespace NormeTra.UaServer
{
    /// <summary>
    /// Initialization modes for the configuration of the server.
    /// </summary>
    public enum ServerConfigurationFilterMode
    {
        /// <summary>
        /// Configuration client uses NamespaceIndexes for CertificateGroupIds
        /// and does not filter the CertificateTypes depending on the EndPoints configured.
        /// This mode is compatible with the mode in release version 3.9.x and earlier.
        /// </summary>
        GroupIdsAsNamespaceIndexes = 0,
        
        /// <summary>
        /// Configuration client uses known CertificateGroupIds and does not filter the CertificateTypes depending on the EndPoints configured.
        /// </summary>
        GroupIdsAsWellKnownValues = 1,

        /// <summary>
        /// Configuration client uses known CertificateGroupIds and filter the CertificateTypes depending on the EndPoints configured.
        /// </summary>
        FilterCertificateTypes = 2
    }
}
