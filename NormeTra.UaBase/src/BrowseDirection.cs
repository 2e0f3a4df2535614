using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    #region BrowseDirection Enumeration
#if (!OPCUA_EXCLUDE_BrowseDirection)
    /// <summary>
    /// The directions of the references to return.
    /// </summary>
    [DataContract(Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd")]
    public enum BrowseDirection
    {
        /// <summary>
        /// Return forward references.
        /// </summary>
        [EnumMember(Value="Forward_0")]
        Forward = 0,
        
        /// <summary>
        /// Return inverse references.
        /// </summary>
        [EnumMember(Value="Inverse_1")]
        Inverse = 1,
        
        /// <summary>
        /// Return forward and inverse references.
        /// </summary>
        [EnumMember(Value="Both_2")]
        Both = 2,
        
        /// <summary>
        /// Invalid value.
        /// </summary>
        [EnumMember(Value="Invalid_3")]
        Invalid = 3
    }
#endif
    #endregion
}
