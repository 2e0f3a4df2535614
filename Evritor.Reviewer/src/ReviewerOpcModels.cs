using System;
using System.Xml.Serialization;
using NormeTra.UaBase;

namespace Evritor.Reviewer
{
    #region ModelInfo
    public static class Namespaces
    {
        public const string OpcUa = "http://opcfoundation.org/UA/";
        public const string OpcUaXsd = "http://opcfoundation.org/UA/2008/02/Types.xsd";
        public const string Reviewer = "http://evritor.com/reviewer/";
        public const string ReviewerXsd = "http://evritor.com/reviewer/Types.xsd";
    }
    #endregion

    #region Methods
    [System.CodeDom.Compiler.GeneratedCode("UaModeler", "1.6.11")]
    public static class Methods
    {
        public const uint ReviewerReport_RunWithDates = 7001;
        public const uint ReviewerCTT_MethodNoInput = 7002;
        public const uint ReviewerCTT_MethodWithInput = 7003;
        public const uint ReviewerReport_Run = 7004;
        public const uint ReviewerReport_RunWithEndDate = 7005;
        public const uint ReviewerModbusAlarm_Acknoledge = 7006;
    }
    #endregion

    #region ObjectTypes

    [System.CodeDom.Compiler.GeneratedCode("UaModeler", "1.6.11")]
    public static class ObjectTypes
    {
        public const uint ReviewerEventLogEvent = 1003;
        public const uint ReviewerRevisionEvent = 1006;
        public const uint ReviewerChannel = 1014;
        public const uint ReviewerChannelMinMax = 1015;
        public const uint ReviewerCTT = 1009;
        public const uint ReviewerEventLog = 1002;
        public const uint ReviewerGroup = 1005;
        public const uint ReviewerInstrument = 1004;
        public const uint ReviewerModbusAlarm = 1016;
        public const uint ReviewerModbusChannel = 1017;
        public const uint ReviewerModbusGroup = 1012;
        public const uint ReviewerModbusInstrument = 1011;
        public const uint ReviewerReport = 1013;
        public const uint ReviewerRevision = 1007;
        public const uint ReviewerSegment = 1008;
    }
    #endregion

    #region DataTypeIds
    [System.CodeDom.Compiler.GeneratedCode("UaModeler", "1.6.11")]
    public static class DataTypes
    {
        public const uint ReviewerBatchStatusType = 3017;
        public const uint ReviewerBatch = 3010;
        public const uint ReviewerBatchField = 3011;
        public const uint ReviewerBatchPhase = 3012;
        public const uint ReviewerBatchStatus = 3014;
        public const uint ReviewerChannelABBlock = 3006;
        public const uint ReviewerChannelConfig = 3007;
        public const uint ReviewerChannelSample = 3004;
        public const uint ReviewerChannelSampleMinMax = 3005;
        public const uint ReviewerEvent = 3002;
        public const uint ReviewerMessage = 3008;
        public const uint ReviewerModbusAlarmConfig = 3016;
        public const uint ReviewerModbusAlarmResponse = 3021;
        public const uint ReviewerModbusBatchFieldResponse = 3020;
        public const uint ReviewerModbusChannelConfig = 3019;
        public const uint ReviewerModbusChannelResponse = 3022;
        public const uint ReviewerModbusDataValue = 3023;
        public const uint ReviewerModbusGroupResponse = 3018;
        public const uint ReviewerModbusInstrumentConfig = 3015;
        public const uint ReviewerModbusInstrumentResponse = 3024;
        public const uint ReviewerModbusMessage = 3025;
        public const uint ReviewerSegmentConfig = 3009;
        public const uint WasIs = 3003;
    }
    #endregion

    #region Objects and Variables
    [System.CodeDom.Compiler.GeneratedCode("UaModeler", "1.6.11")]
    public static class Objects
    {
        public const uint ReviewerGroup_Channels = 5038;
        public const uint ReviewerGroup_Segments = 5009;
        public const uint ReviewerInstrument_Groups = 5008;
        public const uint ReviewerModbusChannel_Alarms = 5049;
        public const uint ReviewerModbusGroup_BatchFields = 5069;
        public const uint ReviewerModbusGroup_Channels = 5068;
        public const uint ReviewerModbusInstrument_Groups = 5048;
        public const uint ReviewerSegment_Channels = 5037;
        public const uint ReviewerBatch_Encoding_DefaultBinary = 5011;
        public const uint ReviewerBatch_Encoding_DefaultJson = 5030;
        public const uint ReviewerBatch_Encoding_DefaultXml = 5012;
        public const uint ReviewerBatchField_Encoding_DefaultBinary = 5031;
        public const uint ReviewerBatchField_Encoding_DefaultJson = 5033;
        public const uint ReviewerBatchField_Encoding_DefaultXml = 5032;
        public const uint ReviewerBatchPhase_Encoding_DefaultBinary = 5034;
        public const uint ReviewerBatchPhase_Encoding_DefaultJson = 5036;
        public const uint ReviewerBatchPhase_Encoding_DefaultXml = 5035;
        public const uint ReviewerBatchStatus_Encoding_DefaultBinary = 5039;
        public const uint ReviewerBatchStatus_Encoding_DefaultJson = 5041;
        public const uint ReviewerBatchStatus_Encoding_DefaultXml = 5040;
        public const uint ReviewerChannelABBlock_Encoding_DefaultBinary = 5013;
        public const uint ReviewerChannelABBlock_Encoding_DefaultJson = 5015;
        public const uint ReviewerChannelABBlock_Encoding_DefaultXml = 5014;
        public const uint ReviewerChannelConfig_Encoding_DefaultBinary = 5016;
        public const uint ReviewerChannelConfig_Encoding_DefaultJson = 5024;
        public const uint ReviewerChannelConfig_Encoding_DefaultXml = 5023;
        public const uint ReviewerChannelSample_Encoding_DefaultBinary = 5017;
        public const uint ReviewerChannelSample_Encoding_DefaultJson = 5019;
        public const uint ReviewerChannelSample_Encoding_DefaultXml = 5018;
        public const uint ReviewerChannelSampleMinMax_Encoding_DefaultBinary = 5020;
        public const uint ReviewerChannelSampleMinMax_Encoding_DefaultJson = 5022;
        public const uint ReviewerChannelSampleMinMax_Encoding_DefaultXml = 5021;
        public const uint ReviewerEvent_Encoding_DefaultBinary = 5003;
        public const uint ReviewerEvent_Encoding_DefaultJson = 5005;
        public const uint ReviewerEvent_Encoding_DefaultXml = 5004;
        public const uint ReviewerMessage_Encoding_DefaultBinary = 5025;
        public const uint ReviewerMessage_Encoding_DefaultJson = 5027;
        public const uint ReviewerMessage_Encoding_DefaultXml = 5026;
        public const uint ReviewerModbusAlarmConfig_Encoding_DefaultBinary = 5053;
        public const uint ReviewerModbusAlarmConfig_Encoding_DefaultJson = 5055;
        public const uint ReviewerModbusAlarmConfig_Encoding_DefaultXml = 5054;
        public const uint ReviewerModbusAlarmResponse_Encoding_DefaultBinary = 5056;
        public const uint ReviewerModbusAlarmResponse_Encoding_DefaultJson = 5058;
        public const uint ReviewerModbusAlarmResponse_Encoding_DefaultXml = 5057;
        public const uint ReviewerModbusBatchFieldResponse_Encoding_DefaultBinary = 5065;
        public const uint ReviewerModbusBatchFieldResponse_Encoding_DefaultJson = 5067;
        public const uint ReviewerModbusBatchFieldResponse_Encoding_DefaultXml = 5066;
        public const uint ReviewerModbusChannelConfig_Encoding_DefaultBinary = 5045;
        public const uint ReviewerModbusChannelConfig_Encoding_DefaultJson = 5047;
        public const uint ReviewerModbusChannelConfig_Encoding_DefaultXml = 5046;
        public const uint ReviewerModbusChannelResponse_Encoding_DefaultBinary = 5050;
        public const uint ReviewerModbusChannelResponse_Encoding_DefaultJson = 5052;
        public const uint ReviewerModbusChannelResponse_Encoding_DefaultXml = 5051;
        public const uint ReviewerModbusDataValue_Encoding_DefaultBinary = 5070;
        public const uint ReviewerModbusDataValue_Encoding_DefaultJson = 5072;
        public const uint ReviewerModbusDataValue_Encoding_DefaultXml = 5071;
        public const uint ReviewerModbusGroupResponse_Encoding_DefaultBinary = 5059;
        public const uint ReviewerModbusGroupResponse_Encoding_DefaultJson = 5061;
        public const uint ReviewerModbusGroupResponse_Encoding_DefaultXml = 5060;
        public const uint ReviewerModbusInstrumentConfig_Encoding_DefaultBinary = 5042;
        public const uint ReviewerModbusInstrumentConfig_Encoding_DefaultJson = 5044;
        public const uint ReviewerModbusInstrumentConfig_Encoding_DefaultXml = 5043;
        public const uint ReviewerModbusInstrumentResponse_Encoding_DefaultBinary = 5062;
        public const uint ReviewerModbusInstrumentResponse_Encoding_DefaultJson = 5064;
        public const uint ReviewerModbusInstrumentResponse_Encoding_DefaultXml = 5063;
        public const uint ReviewerModbusMessage_Encoding_DefaultBinary = 5073;
        public const uint ReviewerModbusMessage_Encoding_DefaultJson = 5075;
        public const uint ReviewerModbusMessage_Encoding_DefaultXml = 5074;
        public const uint ReviewerSegmentConfig_Encoding_DefaultBinary = 5010;
        public const uint ReviewerSegmentConfig_Encoding_DefaultJson = 5029;
        public const uint ReviewerSegmentConfig_Encoding_DefaultXml = 5028;
        public const uint WasIs_Encoding_DefaultBinary = 5002;
        public const uint WasIs_Encoding_DefaultJson = 5007;
        public const uint WasIs_Encoding_DefaultXml = 5006;
        public const uint Namespaces_http___evritor_com_reviewer_ = 5001;
    }
    #endregion

    #region EnumValues
    #region ReviewerBatchStatusType
    [System.Runtime.Serialization.DataContract(Namespace = Namespaces.ReviewerXsd)]
    public enum ReviewerBatchStatusType
    {
        [System.Runtime.Serialization.EnumMember(Value="None_0")]
        None = 0,
        [System.Runtime.Serialization.EnumMember(Value="Annotated_1")]
        Annotated = 1,
        [System.Runtime.Serialization.EnumMember(Value="Approved_2")]
        Approved = 2,
        [System.Runtime.Serialization.EnumMember(Value="Reviewed_3")]
        Reviewed = 3,
        [System.Runtime.Serialization.EnumMember(Value="Released_4")]
        Released = 4,
        [System.Runtime.Serialization.EnumMember(Value="Failed_5")]
        Failed = 5,
        [System.Runtime.Serialization.EnumMember(Value="Validated_6")]
        Validated = 6,
    }
    #endregion
    #endregion

    #region Names for Browse Paths
    public static class BrowseNames
    {
        public const string Acknoledge = "Acknoledge";
        public const string Active = "Active";
        public const string AdjustedTicks = "AdjustedTicks";
        public const string Alarms = "Alarms";
        public const string BatchFields = "BatchFields";
        public const string BatchRunning = "BatchRunning";
        public const string Batches = "Batches";
        public const string Bool = "Bool";
        public const string ChannelUniqueId = "ChannelUniqueId";
        public const string Channels = "Channels";
        public const string Config = "Config";
        public const string ConfigurationRevision = "ConfigurationRevision";
        public const string CurrentRead = "CurrentRead";
        public const string CurrentReadAdmin = "CurrentReadAdmin";
        public const string CurrentWrite = "CurrentWrite";
        public const string CurrentWriteAdmin = "CurrentWriteAdmin";
        public const string DateTime = "DateTime";
        public const string DontSupportSourceTimestamp = "DontSupportSourceTimestamp";
        public const string Double = "Double";
        public const string End = "End";
        public const string EventLog = "EventLog";
        public const string Events = "Events";
        public const string Float = "Float";
        public const string FloatWithHA = "FloatWithHA";
        public const string GroupId = "GroupId";
        public const string GroupName = "GroupName";
        public const string GroupNo = "GroupNo";
        public const string Groups = "Groups";
        public const string InstrName = "InstrName";
        public const string InstrType = "InstrType";
        public const string InstrumentDateTime = "InstrumentDateTime";
        public const string InstrumentResponse = "InstrumentResponse";
        public const string Int = "Int";
        public const string IntArray = "IntArray";
        public const string MacAddr = "MacAddr";
        public const string Message = "Message";
        public const string Messages = "Messages";
        public const string MethodNoInput = "MethodNoInput";
        public const string MethodWithInput = "MethodWithInput";
        public const string Name = "Name";
        public const string Reviewer_XmlSchema = "Reviewer";
        public const string ReviewerBatch = "ReviewerBatch";
        public const string ReviewerBatchField = "ReviewerBatchField";
        public const string ReviewerBatchPhase = "ReviewerBatchPhase";
        public const string ReviewerBatchStatus = "ReviewerBatchStatus";
        public const string ReviewerBatchStatusType = "ReviewerBatchStatusType";
        public const string ReviewerCTT = "ReviewerCTT";
        public const string ReviewerChannel = "ReviewerChannel";
        public const string ReviewerChannelABBlock = "ReviewerChannelABBlock";
        public const string ReviewerChannelConfig = "ReviewerChannelConfig";
        public const string ReviewerChannelMinMax = "ReviewerChannelMinMax";
        public const string ReviewerChannelSample = "ReviewerChannelSample";
        public const string ReviewerChannelSampleMinMax = "ReviewerChannelSampleMinMax";
        public const string ReviewerEvent = "ReviewerEvent";
        public const string ReviewerEventLog = "ReviewerEventLog";
        public const string ReviewerEventLogEvent = "ReviewerEventLogEvent";
        public const string ReviewerGroup = "ReviewerGroup";
        public const string ReviewerInstrument = "ReviewerInstrument";
        public const string ReviewerMessage = "ReviewerMessage";
        public const string ReviewerModbusAlarm = "ReviewerModbusAlarm";
        public const string ReviewerModbusAlarmConfig = "ReviewerModbusAlarmConfig";
        public const string ReviewerModbusAlarmResponse = "ReviewerModbusAlarmResponse";
        public const string ReviewerModbusBatchFieldResponse = "ReviewerModbusBatchFieldResponse";
        public const string ReviewerModbusChannel = "ReviewerModbusChannel";
        public const string ReviewerModbusChannelConfig = "ReviewerModbusChannelConfig";
        public const string ReviewerModbusChannelResponse = "ReviewerModbusChannelResponse";
        public const string ReviewerModbusDataValue = "ReviewerModbusDataValue";
        public const string ReviewerModbusGroup = "ReviewerModbusGroup";
        public const string ReviewerModbusGroupResponse = "ReviewerModbusGroupResponse";
        public const string ReviewerModbusInstrument = "ReviewerModbusInstrument";
        public const string ReviewerModbusInstrumentConfig = "ReviewerModbusInstrumentConfig";
        public const string ReviewerModbusInstrumentResponse = "ReviewerModbusInstrumentResponse";
        public const string ReviewerModbusMessage = "ReviewerModbusMessage";
        public const string ReviewerReport = "ReviewerReport";
        public const string ReviewerRevision = "ReviewerRevision";
        public const string ReviewerRevisionEvent = "ReviewerRevisionEvent";
        public const string ReviewerSegment = "ReviewerSegment";
        public const string ReviewerSegmentConfig = "ReviewerSegmentConfig";
        public const string Run = "Run";
        public const string RunWithDates = "RunWithDates";
        public const string RunWithEndDate = "RunWithEndDate";
        public const string Samples = "Samples";
        public const string SecurityRevision = "SecurityRevision";
        public const string Segments = "Segments";
        public const string Start = "Start";
        public const string Status = "Status";
        public const string String = "String";
        public const string StringArray = "StringArray";
        public const string TriggerNode01 = "TriggerNode01";
        public const string TriggerNode02 = "TriggerNode02";
        public const string Unacknoledged = "Unacknoledged";
        public const string Values = "Values";
        public const string WasIs = "WasIs";
        public const string http___evritor_com_reviewer_ = "http://evritor.com/reviewer/";
    }
    #endregion
}
