#region Using Directives

using System;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

#endregion

namespace NormeTra.UaBase
{
    #region UaClientEnums Enumeration

    /// <summary>
    /// Specifies events notifier type.
    /// </summary>
    [DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")][Flags]
    public enum EventNotifierType : byte
    {
        /// <summary>
        /// Does not subscribe.
        /// </summary>
        [EnumMember(Value = "None_0")]
        None = 0,

        /// <summary>
        /// Subscribe to node events.
        /// </summary>
        [EnumMember(Value = "SubscribeToEvents_1")]
        SubscribeToEvents = 1,

        /// <summary>
        /// Supports history read.
        /// </summary>
        [EnumMember(Value = "HistoryRead_4")]
        HistoryRead = 4,

        /// <summary>
        /// Supports history write.
        /// </summary>
        [EnumMember(Value = "HistoryWrite_8")]
        HistoryWrite = 8
    }

    /// <summary>
    /// Server Diagnostics Level.
    /// </summary>
    [DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
    public enum DiagnosticsLevel
    {
        /// <summary>
        /// Counters only.
        /// </summary>
        [EnumMember(Value = "Basic_0")]
        Basic = 0,

        /// <summary>
        /// Counters and profiler.
        /// </summary>
        [EnumMember(Value = "Advanced_1")]
        Advanced = 1,

        /// <summary>
        /// Advanced counters, profiler and ETW info events.
        /// </summary>
        [EnumMember(Value = "Info_2")]
        Info = 2,

        /// <summary>
        /// Advanced counters, profiler and ETW error events.
        /// </summary>
        [EnumMember(Value = "Log_3")]
        Log = 3,

        /// <summary>
        /// Advanced counters, profiler and ETW verbose events.
        /// </summary>
        [EnumMember(Value = "Debug_4")]
        Debug = 4
    }

    /// <summary>
    /// Specifies data change trigger type.
    /// </summary>
    [DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
    public enum DataChangeTrigger
    {
        /// <summary>
        /// Trigger notification if status changes.
        /// </summary>
        [EnumMember(Value = "Status_0")]
        Status = 0,

        /// <summary>
        /// Trigger notification if status or value changes.
        /// </summary>
        [EnumMember(Value = "StatusValue_1")]
        StatusValue = 1,

        /// <summary>
        /// Trigger notification if status, value or timestamp changes.
        /// </summary>
        [EnumMember(Value = "StatusValueTimestamp_2")]
        StatusValueTimestamp = 2
    }

    /// <summary>
    /// Specifies Data Change Filter filter type.
    /// </summary>
    [DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
    public enum DeadbandType
    {
        /// <summary>
        /// No deadband is used.
        /// </summary>
        [EnumMember(Value = "None_0")]
        None = 0,

        /// <summary>
        /// The value of the deadbandValue field is the absolute value.
        /// </summary>
        [EnumMember(Value = "Absolute_1")]
        Absolute = 1,

        /// <summary>
        /// The value of the deadbandValue field is percent of EU range for this item.
        /// </summary>
        [EnumMember(Value = "Percent_2")]
        Percent = 2
    }

    /// <summary>
    /// Specifies if the length of an array is limited.
    /// </summary>
    [DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
    public enum ConversionLimitEnum
    {
        /// <summary>
        /// No conversion of the value at all.
        /// </summary>
        [EnumMember(Value = "NoConversion_0")]
        NoConversion = 0,

        /// <summary>
        /// Convert only if we have exactly same length array.
        /// </summary>
        [EnumMember(Value = "Limited_1")]
        Limited = 1,

        /// <summary>
        /// Convert until the shorter array ends.
        /// </summary>
        [EnumMember(Value = "Unlimited_2")]
        Unlimited = 2
    }

    /// <summary>
    /// Defines the way of ordering in the dataset message.
    /// </summary>
    [DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
    public enum DataSetOrderingType
    {
        /// <summary>
        /// Used as the default value, order is ascending by dataSetWriterId.
        /// </summary>
        [EnumMember(Value = "Undefined_0")]
        Undefined = 0,

        /// <summary>
        /// Order is ascending by dataSetWriterId.
        /// </summary>
        [EnumMember(Value = "AscendingWriterId_1")]
        AscendingWriterId = 1,

        /// <summary>
        /// Only one single DataSetMessage is carried in the NetworkMessage, this is only possible if exactly one dataset writer is included.
        /// </summary>
        [EnumMember(Value = "AscendingWriterIdSingle_2")]
        AscendingWriterIdSingle = 2
    }

    /// <summary>
    /// Defines field contents options.
    /// </summary>
    [DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")][Flags]
    public enum DataSetFieldContentMask : uint
    {
        /// <summary>
        /// The DataValue contains no information.
        /// </summary>
        [EnumMember(Value = "None_0")]
        None = 0x00000000,

        /// <summary>
        /// Only the StatusCode is valid.
        /// </summary>
        [EnumMember(Value = "StatusCode_1")]
        StatusCode = 0x00000001,

        /// <summary>
        /// Only the SourceTimestamp is valid.
        /// </summary>
        [EnumMember(Value = "SourceTimestamp_2")]
        SourceTimestamp = 0x00000002,

        /// <summary>
        /// Only the ServerTimestamp is valid.
        /// </summary>
        [EnumMember(Value = "ServerTimestamp_4")]
        ServerTimestamp = 0x00000004,

        /// <summary>
        /// Only the SourcePicoSeconds is valid.
        /// </summary>
        [EnumMember(Value = "SourcePicoSeconds_8")]
        SourcePicoSeconds = 0x00000008,

        /// <summary>
        /// Only the ServerPicoseconds is valid.
        /// </summary>
        [EnumMember(Value = "ServerPicoSeconds_16")]
        ServerPicoSeconds = 0x00000010,

        /// <summary>
        /// If this flag is set the Variant field only contains the value in a Variant.
        /// </summary>
        [EnumMember(Value = "RawData_32")]
        RawData = 0x00000020
    }

    /// <summary>
    /// Defines field flags.
    /// </summary>
    [DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")][Flags]
    public enum DataSetFieldFlags : ushort
    {
        /// <summary>
        /// There are no special flags.
        /// </summary>
        [EnumMember(Value = "None_0")]
        None = 0x00,

        /// <summary>
        /// This DataSetField represents a subscribed Service Level variable and its values have been promoted to be NetworkMessage header fields.
        /// </summary>
        [EnumMember(Value = "PromotedField_1")]
        PromotedField = 0x01
    }

    #endregion
}
