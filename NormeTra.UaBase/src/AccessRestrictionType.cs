using System;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    #region AccessRestrictionType Enumeration
#if (!OPCUA_EXCLUDE_AccessRestrictionType)
    /// <summary>
    /// Specifies access restrictions (encryption, signing, session) related to Nodes and Services.
    /// </summary>
    [DataContract(Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd")]
    [Flags]
    public enum AccessRestrictionType : ushort
    {
        /// <summary>
        /// None of the following restrictions apply.
        /// </summary>
        [EnumMember(Value="None_0")]
        None = 0,
        
        /// <summary>
        /// The SecureChannel used for access must be signed.
        /// </summary>
        [EnumMember(Value="SigningRequired_1")]
        SigningRequired = 1,
        
        /// <summary>
        /// The SecureChannel used for access must be encrypted. 
        /// </summary>
        [EnumMember(Value="EncryptionRequired_2")]
        EncryptionRequired = 2,
        
        /// <summary>
        /// Access is only allowed on a SecureChannel which has been bound to a Session.
        /// </summary>
        [EnumMember(Value="SessionRequired_4")]
        SessionRequired = 4,
        
        /// <summary>
        /// The restrictions also apply to browsing the Node.
        /// </summary>
        [EnumMember(Value="ApplyRestrictionsToBrowse_8")]
        ApplyRestrictionsToBrowse = 8,
    }
#endif
    #endregion
}
