using System;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    #region AlarmMask Enumeration
#if (!OPCUA_EXCLUDE_AlarmMask)
    /// <summary>
    /// A value indicating various states of an alarm.
    /// </summary>
    [DataContract(Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd")]
    [Flags]
    public enum AlarmMask : ushort
    {
        /// <summary>
        /// No state bits are set.
        /// </summary>
        [EnumMember(Value="None_0")]
        None = 0,
        /// <summary>
        /// The alarm is active.
        /// </summary>
        [EnumMember(Value="Active_1")]
        Active = 1,
        /// <summary>
        /// The alarm has not been acknowledged
        /// </summary>
        [EnumMember(Value="Unacknowledged_2")]
        Unacknowledged = 2,
        /// <summary>
        /// The alarm has not been confirmed (used when confirm is required).
        /// </summary>
        [EnumMember(Value="Unconfirmed_4")]
        Unconfirmed = 4,
    }
#endif
    #endregion
}
