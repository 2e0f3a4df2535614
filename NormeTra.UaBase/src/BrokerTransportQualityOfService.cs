using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    #region BrokerTransportQualityOfService Enumeration
#if (!OPCUA_EXCLUDE_BrokerTransportQualityOfService)
    /// <summary>
    /// The quality of service used when publishing on a Broker.
    /// </summary>
    [DataContract(Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd")]
    public enum BrokerTransportQualityOfService
    {
        /// <summary>
        /// No specific quality of service is configured.
        /// </summary>
        [EnumMember(Value="NotSpecified_0")]
        NotSpecified = 0,
        
        /// <summary>
        /// Messages are delivered on a best effort basis.
        /// </summary>
        [EnumMember(Value="BestEffort_1")]
        BestEffort = 1,
        
        /// <summary>
        /// Messages are delivered at least once.
        /// </summary>
        [EnumMember(Value="AtLeastOnce_2")]
        AtLeastOnce = 2,
        
        /// <summary>
        /// Messages are delivered at most once.
        /// </summary>
        [EnumMember(Value="AtMostOnce_3")]
        AtMostOnce = 3,
        
        /// <summary>
        /// Messages are delivered exactly once.
        /// </summary>
        [EnumMember(Value="ExactlyOnce_4")]
        ExactlyOnce = 4
    }
#endif
    #endregion
}
