using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    #region AxisScaleEnumeration Enumeration
#if (!OPCUA_EXCLUDE_AxisScaleEnumeration)

    /// <summary>
    /// The scale of an axis.
    /// </summary>
    [DataContract(Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd")]
    public enum AxisScaleEnumeration
    {
        /// <summary>
        /// Linear scale.
        /// </summary>
        [EnumMember(Value="Linear_0")]
        Linear = 0,
        
        /// <summary>
        /// Logarithmic scale.
        /// </summary>
        [EnumMember(Value="Log_1")]
        Log = 1,
        
        /// <summary>
        /// Natural logarithmic scale.
        /// </summary>
        [EnumMember(Value="Ln_2")]
        Ln = 2
    }
#endif
    #endregion
}
