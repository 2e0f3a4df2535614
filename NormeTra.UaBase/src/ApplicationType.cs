using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    #region ApplicationType Enumeration
#if (!OPCUA_EXCLUDE_ApplicationType)
    /// <summary>
    /// The type of application.
    /// </summary>
    [DataContract(Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd")]
    public enum ApplicationType
    {
        /// <summary>
        /// The application is a server.
        /// </summary>
        [EnumMember(Value="Server_0")]
        Server = 0,
        
        /// <summary>
        /// The application is a client.
        /// </summary>
        [EnumMember(Value="Client_1")]
        Client = 1,
        
        /// <summary>
        /// The application is both a client and a server.
        /// </summary>
        [EnumMember(Value="ClientAndServer_2")]
        ClientAndServer = 2,
        
        /// <summary>
        /// The application is a discovery server.
        /// </summary>
        [EnumMember(Value="DiscoveryServer_3")]
        DiscoveryServer = 3
    }
#endif
    #endregion
}
