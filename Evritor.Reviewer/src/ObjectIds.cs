#pragma warning disable 1591

using System.CodeDom.Compiler;
using NormeTra.UaBase;
using OpcUa = NormeTra.UaBase;

namespace Evritor.Reviewer
{
    /// <summary>
    /// Defines constants which can be used to specify nodeIds.
    /// </summary>
    [GeneratedCode("UaModeler", "1.6.11")]
    public static class ObjectIds
    {
        public static readonly NormeTra.UaBase.ExpandedNodeId ReviewerGroup_Channels = new NormeTra.UaBase.ExpandedNodeId(5038u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId ReviewerGroup_Segments = new NormeTra.UaBase.ExpandedNodeId(5009u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId ReviewerInstrument_Groups = new NormeTra.UaBase.ExpandedNodeId(5008u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId ReviewerModbusChannel_Alarms = new NormeTra.UaBase.ExpandedNodeId(5049u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId ReviewerModbusGroup_BatchFields = new NormeTra.UaBase.ExpandedNodeId(5069u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId ReviewerModbusGroup_Channels = new NormeTra.UaBase.ExpandedNodeId(5068u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId ReviewerModbusInstrument_Groups = new NormeTra.UaBase.ExpandedNodeId(5048u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId ReviewerSegment_Channels = new NormeTra.UaBase.ExpandedNodeId(5037u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId ReviewerBatch_Encoding_DefaultBinary = new NormeTra.UaBase.ExpandedNodeId(5011u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId ReviewerBatch_Encoding_DefaultJson = new NormeTra.UaBase.ExpandedNodeId(5030u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId ReviewerBatch_Encoding_DefaultXml = new NormeTra.UaBase.ExpandedNodeId(5012u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId ReviewerBatchField_Encoding_DefaultBinary = new NormeTra.UaBase.ExpandedNodeId(5031u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId ReviewerBatchField_Encoding_DefaultJson = new NormeTra.UaBase.ExpandedNodeId(5033u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId ReviewerBatchField_Encoding_DefaultXml = new NormeTra.UaBase.ExpandedNodeId(5032u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId ReviewerBatchPhase_Encoding_DefaultBinary = new NormeTra.UaBase.ExpandedNodeId(5034u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId ReviewerBatchPhase_Encoding_DefaultJson = new NormeTra.UaBase.ExpandedNodeId(5036u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId ReviewerBatchPhase_Encoding_DefaultXml = new NormeTra.UaBase.ExpandedNodeId(5035u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId ReviewerBatchStatus_Encoding_DefaultBinary = new NormeTra.UaBase.ExpandedNodeId(5039u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId ReviewerBatchStatus_Encoding_DefaultJson = new NormeTra.UaBase.ExpandedNodeId(5041u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId ReviewerBatchStatus_Encoding_DefaultXml = new NormeTra.UaBase.ExpandedNodeId(5040u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId ReviewerChannelABBlock_Encoding_DefaultBinary = new NormeTra.UaBase.ExpandedNodeId(5013u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId ReviewerChannelABBlock_Encoding_DefaultJson = new NormeTra.UaBase.ExpandedNodeId(5015u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId ReviewerChannelABBlock_Encoding_DefaultXml = new NormeTra.UaBase.ExpandedNodeId(5014u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId ReviewerChannelConfig_Encoding_DefaultBinary = new NormeTra.UaBase.ExpandedNodeId(5016u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId ReviewerChannelConfig_Encoding_DefaultJson = new NormeTra.UaBase.ExpandedNodeId(5024u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId ReviewerChannelConfig_Encoding_DefaultXml = new NormeTra.UaBase.ExpandedNodeId(5023u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId ReviewerChannelSample_Encoding_DefaultBinary = new NormeTra.UaBase.ExpandedNodeId(5017u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId ReviewerChannelSample_Encoding_DefaultJson = new NormeTra.UaBase.ExpandedNodeId(5019u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId ReviewerChannelSample_Encoding_DefaultXml = new NormeTra.UaBase.ExpandedNodeId(5018u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId ReviewerChannelSampleMinMax_Encoding_DefaultBinary = new NormeTra.UaBase.ExpandedNodeId(5020u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId ReviewerChannelSampleMinMax_Encoding_DefaultJson = new NormeTra.UaBase.ExpandedNodeId(5022u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId ReviewerChannelSampleMinMax_Encoding_DefaultXml = new NormeTra.UaBase.ExpandedNodeId(5021u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId ReviewerEvent_Encoding_DefaultBinary = new NormeTra.UaBase.ExpandedNodeId(5003u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId ReviewerEvent_Encoding_DefaultJson = new NormeTra.UaBase.ExpandedNodeId(5005u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId ReviewerEvent_Encoding_DefaultXml = new NormeTra.UaBase.ExpandedNodeId(5004u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId ReviewerMessage_Encoding_DefaultBinary = new NormeTra.UaBase.ExpandedNodeId(5025u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId ReviewerMessage_Encoding_DefaultJson = new NormeTra.UaBase.ExpandedNodeId(5027u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId ReviewerMessage_Encoding_DefaultXml = new NormeTra.UaBase.ExpandedNodeId(5026u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId ReviewerModbusAlarmConfig_Encoding_DefaultBinary = new NormeTra.UaBase.ExpandedNodeId(5053u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId ReviewerModbusAlarmConfig_Encoding_DefaultJson = new NormeTra.UaBase.ExpandedNodeId(5055u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId ReviewerModbusAlarmConfig_Encoding_DefaultXml = new NormeTra.UaBase.ExpandedNodeId(5054u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId ReviewerModbusAlarmResponse_Encoding_DefaultBinary = new NormeTra.UaBase.ExpandedNodeId(5056u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId ReviewerModbusAlarmResponse_Encoding_DefaultJson = new NormeTra.UaBase.ExpandedNodeId(5058u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId ReviewerModbusAlarmResponse_Encoding_DefaultXml = new NormeTra.UaBase.ExpandedNodeId(5057u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId ReviewerModbusBatchFieldResponse_Encoding_DefaultBinary = new NormeTra.UaBase.ExpandedNodeId(5065u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId ReviewerModbusBatchFieldResponse_Encoding_DefaultJson = new NormeTra.UaBase.ExpandedNodeId(5067u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId ReviewerModbusBatchFieldResponse_Encoding_DefaultXml = new NormeTra.UaBase.ExpandedNodeId(5066u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId ReviewerModbusChannelConfig_Encoding_DefaultBinary = new NormeTra.UaBase.ExpandedNodeId(5045u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId ReviewerModbusChannelConfig_Encoding_DefaultJson = new NormeTra.UaBase.ExpandedNodeId(5047u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId ReviewerModbusChannelConfig_Encoding_DefaultXml = new NormeTra.UaBase.ExpandedNodeId(5046u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId ReviewerModbusChannelResponse_Encoding_DefaultBinary = new NormeTra.UaBase.ExpandedNodeId(5050u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId ReviewerModbusChannelResponse_Encoding_DefaultJson = new NormeTra.UaBase.ExpandedNodeId(5052u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId ReviewerModbusChannelResponse_Encoding_DefaultXml = new NormeTra.UaBase.ExpandedNodeId(5051u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId ReviewerModbusDataValue_Encoding_DefaultBinary = new NormeTra.UaBase.ExpandedNodeId(5070u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId ReviewerModbusDataValue_Encoding_DefaultJson = new NormeTra.UaBase.ExpandedNodeId(5072u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId ReviewerModbusDataValue_Encoding_DefaultXml = new NormeTra.UaBase.ExpandedNodeId(5071u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId ReviewerModbusGroupResponse_Encoding_DefaultBinary = new NormeTra.UaBase.ExpandedNodeId(5059u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId ReviewerModbusGroupResponse_Encoding_DefaultJson = new NormeTra.UaBase.ExpandedNodeId(5061u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId ReviewerModbusGroupResponse_Encoding_DefaultXml = new NormeTra.UaBase.ExpandedNodeId(5060u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId ReviewerModbusInstrumentConfig_Encoding_DefaultBinary = new NormeTra.UaBase.ExpandedNodeId(5042u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId ReviewerModbusInstrumentConfig_Encoding_DefaultJson = new NormeTra.UaBase.ExpandedNodeId(5044u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId ReviewerModbusInstrumentConfig_Encoding_DefaultXml = new NormeTra.UaBase.ExpandedNodeId(5043u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId ReviewerModbusInstrumentResponse_Encoding_DefaultBinary = new NormeTra.UaBase.ExpandedNodeId(5062u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId ReviewerModbusInstrumentResponse_Encoding_DefaultJson = new NormeTra.UaBase.ExpandedNodeId(5064u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId ReviewerModbusInstrumentResponse_Encoding_DefaultXml = new NormeTra.UaBase.ExpandedNodeId(5063u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId ReviewerModbusMessage_Encoding_DefaultBinary = new NormeTra.UaBase.ExpandedNodeId(5073u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId ReviewerModbusMessage_Encoding_DefaultJson = new NormeTra.UaBase.ExpandedNodeId(5075u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId ReviewerModbusMessage_Encoding_DefaultXml = new NormeTra.UaBase.ExpandedNodeId(5074u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId ReviewerSegmentConfig_Encoding_DefaultBinary = new NormeTra.UaBase.ExpandedNodeId(5010u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId ReviewerSegmentConfig_Encoding_DefaultJson = new NormeTra.UaBase.ExpandedNodeId(5029u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId ReviewerSegmentConfig_Encoding_DefaultXml = new NormeTra.UaBase.ExpandedNodeId(5028u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId WasIs_Encoding_DefaultBinary = new NormeTra.UaBase.ExpandedNodeId(5002u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId WasIs_Encoding_DefaultJson = new NormeTra.UaBase.ExpandedNodeId(5007u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId WasIs_Encoding_DefaultXml = new NormeTra.UaBase.ExpandedNodeId(5006u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId Namespaces_http___evritor_com_reviewer_ = new NormeTra.UaBase.ExpandedNodeId(5001u, "http://evritor.com/reviewer/");
    }
}
#pragma warning restore 1591
