namespace Evritor.Reviewer
{
  using NormeTra.UaBase;
  
  /// <summary>
  /// A class that declares constants for all Variables in the model.
  /// </summary>
  [System.CodeDom.Compiler.GeneratedCodeAttribute("UaModeler", "1.6.11")]
  public static class VariableIds
  {
    /// <summary>
    /// The identifier for the <see cref="ReviewerBatchStatusType_EnumStrings"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId ReviewerBatchStatusType_EnumStrings = new ExpandedNodeId(6077, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="OPCBinarySchema_TypeSystem_Reviewer_BinarySchema"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId OPCBinarySchema_TypeSystem_Reviewer_BinarySchema = new ExpandedNodeId(6020, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="OPCBinarySchema_TypeSystem_Reviewer_BinarySchema_NamespaceUri"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId OPCBinarySchema_TypeSystem_Reviewer_BinarySchema_NamespaceUri = new ExpandedNodeId(6021, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="OPCBinarySchema_TypeSystem_Reviewer_BinarySchema_ReviewerBatch"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId OPCBinarySchema_TypeSystem_Reviewer_BinarySchema_ReviewerBatch = new ExpandedNodeId(6012, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="OPCBinarySchema_TypeSystem_Reviewer_BinarySchema_ReviewerBatchField"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId OPCBinarySchema_TypeSystem_Reviewer_BinarySchema_ReviewerBatchField = new ExpandedNodeId(6025, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="OPCBinarySchema_TypeSystem_Reviewer_BinarySchema_ReviewerBatchPhase"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId OPCBinarySchema_TypeSystem_Reviewer_BinarySchema_ReviewerBatchPhase = new ExpandedNodeId(6027, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="OPCBinarySchema_TypeSystem_Reviewer_BinarySchema_ReviewerBatchStatus"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId OPCBinarySchema_TypeSystem_Reviewer_BinarySchema_ReviewerBatchStatus = new ExpandedNodeId(6075, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="OPCBinarySchema_TypeSystem_Reviewer_BinarySchema_ReviewerChannelABBlock"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId OPCBinarySchema_TypeSystem_Reviewer_BinarySchema_ReviewerChannelABBlock = new ExpandedNodeId(6063, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="OPCBinarySchema_TypeSystem_Reviewer_BinarySchema_ReviewerChannelConfig"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId OPCBinarySchema_TypeSystem_Reviewer_BinarySchema_ReviewerChannelConfig = new ExpandedNodeId(6065, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="OPCBinarySchema_TypeSystem_Reviewer_BinarySchema_ReviewerChannelSample"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId OPCBinarySchema_TypeSystem_Reviewer_BinarySchema_ReviewerChannelSample = new ExpandedNodeId(6117, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="OPCBinarySchema_TypeSystem_Reviewer_BinarySchema_ReviewerChannelSampleMinMax"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId OPCBinarySchema_TypeSystem_Reviewer_BinarySchema_ReviewerChannelSampleMinMax = new ExpandedNodeId(6119, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="OPCBinarySchema_TypeSystem_Reviewer_BinarySchema_ReviewerEvent"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId OPCBinarySchema_TypeSystem_Reviewer_BinarySchema_ReviewerEvent = new ExpandedNodeId(6032, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="OPCBinarySchema_TypeSystem_Reviewer_BinarySchema_ReviewerMessage"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId OPCBinarySchema_TypeSystem_Reviewer_BinarySchema_ReviewerMessage = new ExpandedNodeId(6047, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="OPCBinarySchema_TypeSystem_Reviewer_BinarySchema_ReviewerModbusAlarmConfig"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId OPCBinarySchema_TypeSystem_Reviewer_BinarySchema_ReviewerModbusAlarmConfig = new ExpandedNodeId(6090, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="OPCBinarySchema_TypeSystem_Reviewer_BinarySchema_ReviewerModbusAlarmResponse"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId OPCBinarySchema_TypeSystem_Reviewer_BinarySchema_ReviewerModbusAlarmResponse = new ExpandedNodeId(6092, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="OPCBinarySchema_TypeSystem_Reviewer_BinarySchema_ReviewerModbusBatchFieldResponse"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId OPCBinarySchema_TypeSystem_Reviewer_BinarySchema_ReviewerModbusBatchFieldResponse = new ExpandedNodeId(6104, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="OPCBinarySchema_TypeSystem_Reviewer_BinarySchema_ReviewerModbusChannelConfig"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId OPCBinarySchema_TypeSystem_Reviewer_BinarySchema_ReviewerModbusChannelConfig = new ExpandedNodeId(6080, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="OPCBinarySchema_TypeSystem_Reviewer_BinarySchema_ReviewerModbusChannelResponse"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId OPCBinarySchema_TypeSystem_Reviewer_BinarySchema_ReviewerModbusChannelResponse = new ExpandedNodeId(6085, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="OPCBinarySchema_TypeSystem_Reviewer_BinarySchema_ReviewerModbusDataValue"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId OPCBinarySchema_TypeSystem_Reviewer_BinarySchema_ReviewerModbusDataValue = new ExpandedNodeId(6110, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="OPCBinarySchema_TypeSystem_Reviewer_BinarySchema_ReviewerModbusGroupResponse"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId OPCBinarySchema_TypeSystem_Reviewer_BinarySchema_ReviewerModbusGroupResponse = new ExpandedNodeId(6099, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="OPCBinarySchema_TypeSystem_Reviewer_BinarySchema_ReviewerModbusInstrumentConfig"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId OPCBinarySchema_TypeSystem_Reviewer_BinarySchema_ReviewerModbusInstrumentConfig = new ExpandedNodeId(6078, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="OPCBinarySchema_TypeSystem_Reviewer_BinarySchema_ReviewerModbusInstrumentResponse"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId OPCBinarySchema_TypeSystem_Reviewer_BinarySchema_ReviewerModbusInstrumentResponse = new ExpandedNodeId(6101, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="OPCBinarySchema_TypeSystem_Reviewer_BinarySchema_ReviewerModbusMessage"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId OPCBinarySchema_TypeSystem_Reviewer_BinarySchema_ReviewerModbusMessage = new ExpandedNodeId(6112, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="OPCBinarySchema_TypeSystem_Reviewer_BinarySchema_ReviewerSegmentConfig"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId OPCBinarySchema_TypeSystem_Reviewer_BinarySchema_ReviewerSegmentConfig = new ExpandedNodeId(6052, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="OPCBinarySchema_TypeSystem_Reviewer_BinarySchema_WasIs"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId OPCBinarySchema_TypeSystem_Reviewer_BinarySchema_WasIs = new ExpandedNodeId(6003, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="XmlSchema_TypeSystem_Reviewer_XmlSchema"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId XmlSchema_TypeSystem_Reviewer_XmlSchema = new ExpandedNodeId(6022, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="XmlSchema_TypeSystem_Reviewer_XmlSchema_NamespaceUri"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId XmlSchema_TypeSystem_Reviewer_XmlSchema_NamespaceUri = new ExpandedNodeId(6023, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="XmlSchema_TypeSystem_Reviewer_XmlSchema_ReviewerBatch"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId XmlSchema_TypeSystem_Reviewer_XmlSchema_ReviewerBatch = new ExpandedNodeId(6024, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="XmlSchema_TypeSystem_Reviewer_XmlSchema_ReviewerBatchField"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId XmlSchema_TypeSystem_Reviewer_XmlSchema_ReviewerBatchField = new ExpandedNodeId(6026, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="XmlSchema_TypeSystem_Reviewer_XmlSchema_ReviewerBatchPhase"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId XmlSchema_TypeSystem_Reviewer_XmlSchema_ReviewerBatchPhase = new ExpandedNodeId(6028, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="XmlSchema_TypeSystem_Reviewer_XmlSchema_ReviewerBatchStatus"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId XmlSchema_TypeSystem_Reviewer_XmlSchema_ReviewerBatchStatus = new ExpandedNodeId(6076, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="XmlSchema_TypeSystem_Reviewer_XmlSchema_ReviewerChannelABBlock"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId XmlSchema_TypeSystem_Reviewer_XmlSchema_ReviewerChannelABBlock = new ExpandedNodeId(6064, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="XmlSchema_TypeSystem_Reviewer_XmlSchema_ReviewerChannelConfig"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId XmlSchema_TypeSystem_Reviewer_XmlSchema_ReviewerChannelConfig = new ExpandedNodeId(6066, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="XmlSchema_TypeSystem_Reviewer_XmlSchema_ReviewerChannelSample"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId XmlSchema_TypeSystem_Reviewer_XmlSchema_ReviewerChannelSample = new ExpandedNodeId(6118, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="XmlSchema_TypeSystem_Reviewer_XmlSchema_ReviewerChannelSampleMinMax"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId XmlSchema_TypeSystem_Reviewer_XmlSchema_ReviewerChannelSampleMinMax = new ExpandedNodeId(6120, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="XmlSchema_TypeSystem_Reviewer_XmlSchema_ReviewerEvent"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId XmlSchema_TypeSystem_Reviewer_XmlSchema_ReviewerEvent = new ExpandedNodeId(6033, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="XmlSchema_TypeSystem_Reviewer_XmlSchema_ReviewerMessage"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId XmlSchema_TypeSystem_Reviewer_XmlSchema_ReviewerMessage = new ExpandedNodeId(6048, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="XmlSchema_TypeSystem_Reviewer_XmlSchema_ReviewerModbusAlarmConfig"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId XmlSchema_TypeSystem_Reviewer_XmlSchema_ReviewerModbusAlarmConfig = new ExpandedNodeId(6091, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="XmlSchema_TypeSystem_Reviewer_XmlSchema_ReviewerModbusAlarmResponse"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId XmlSchema_TypeSystem_Reviewer_XmlSchema_ReviewerModbusAlarmResponse = new ExpandedNodeId(6093, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="XmlSchema_TypeSystem_Reviewer_XmlSchema_ReviewerModbusBatchFieldResponse"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId XmlSchema_TypeSystem_Reviewer_XmlSchema_ReviewerModbusBatchFieldResponse = new ExpandedNodeId(6105, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="XmlSchema_TypeSystem_Reviewer_XmlSchema_ReviewerModbusChannelConfig"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId XmlSchema_TypeSystem_Reviewer_XmlSchema_ReviewerModbusChannelConfig = new ExpandedNodeId(6081, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="XmlSchema_TypeSystem_Reviewer_XmlSchema_ReviewerModbusChannelResponse"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId XmlSchema_TypeSystem_Reviewer_XmlSchema_ReviewerModbusChannelResponse = new ExpandedNodeId(6086, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="XmlSchema_TypeSystem_Reviewer_XmlSchema_ReviewerModbusDataValue"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId XmlSchema_TypeSystem_Reviewer_XmlSchema_ReviewerModbusDataValue = new ExpandedNodeId(6111, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="XmlSchema_TypeSystem_Reviewer_XmlSchema_ReviewerModbusGroupResponse"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId XmlSchema_TypeSystem_Reviewer_XmlSchema_ReviewerModbusGroupResponse = new ExpandedNodeId(6100, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="XmlSchema_TypeSystem_Reviewer_XmlSchema_ReviewerModbusInstrumentConfig"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId XmlSchema_TypeSystem_Reviewer_XmlSchema_ReviewerModbusInstrumentConfig = new ExpandedNodeId(6079, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="XmlSchema_TypeSystem_Reviewer_XmlSchema_ReviewerModbusInstrumentResponse"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId XmlSchema_TypeSystem_Reviewer_XmlSchema_ReviewerModbusInstrumentResponse = new ExpandedNodeId(6102, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="XmlSchema_TypeSystem_Reviewer_XmlSchema_ReviewerModbusMessage"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId XmlSchema_TypeSystem_Reviewer_XmlSchema_ReviewerModbusMessage = new ExpandedNodeId(6113, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="XmlSchema_TypeSystem_Reviewer_XmlSchema_ReviewerSegmentConfig"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId XmlSchema_TypeSystem_Reviewer_XmlSchema_ReviewerSegmentConfig = new ExpandedNodeId(6071, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="XmlSchema_TypeSystem_Reviewer_XmlSchema_WasIs"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId XmlSchema_TypeSystem_Reviewer_XmlSchema_WasIs = new ExpandedNodeId(6005, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="ReviewerEventLogEvent_EventLog"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId ReviewerEventLogEvent_EventLog = new ExpandedNodeId(6004, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="ReviewerRevisionEvent_WasIs"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId ReviewerRevisionEvent_WasIs = new ExpandedNodeId(6001, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="ReviewerChannel_Config"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId ReviewerChannel_Config = new ExpandedNodeId(6067, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="ReviewerChannel_Samples"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId ReviewerChannel_Samples = new ExpandedNodeId(6068, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="ReviewerChannel_Values"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId ReviewerChannel_Values = new ExpandedNodeId(6040, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="ReviewerChannelMinMax_Config"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId ReviewerChannelMinMax_Config = new ExpandedNodeId(6069, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="ReviewerChannelMinMax_Samples"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId ReviewerChannelMinMax_Samples = new ExpandedNodeId(6070, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="ReviewerChannelMinMax_Values"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId ReviewerChannelMinMax_Values = new ExpandedNodeId(6041, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="ReviewerCTT_Bool"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId ReviewerCTT_Bool = new ExpandedNodeId(6043, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="ReviewerCTT_CurrentRead"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId ReviewerCTT_CurrentRead = new ExpandedNodeId(6054, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="ReviewerCTT_CurrentReadAdmin"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId ReviewerCTT_CurrentReadAdmin = new ExpandedNodeId(6056, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="ReviewerCTT_CurrentWrite"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId ReviewerCTT_CurrentWrite = new ExpandedNodeId(6055, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="ReviewerCTT_CurrentWriteAdmin"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId ReviewerCTT_CurrentWriteAdmin = new ExpandedNodeId(6057, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="ReviewerCTT_DateTime"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId ReviewerCTT_DateTime = new ExpandedNodeId(6044, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="ReviewerCTT_DontSupportSourceTimestamp"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId ReviewerCTT_DontSupportSourceTimestamp = new ExpandedNodeId(6074, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="ReviewerCTT_Double"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId ReviewerCTT_Double = new ExpandedNodeId(6072, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="ReviewerCTT_Float"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId ReviewerCTT_Float = new ExpandedNodeId(6073, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="ReviewerCTT_FloatWithHA"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId ReviewerCTT_FloatWithHA = new ExpandedNodeId(6049, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="ReviewerCTT_Int"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId ReviewerCTT_Int = new ExpandedNodeId(6045, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="ReviewerCTT_IntArray"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId ReviewerCTT_IntArray = new ExpandedNodeId(6053, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="ReviewerCTT_MethodWithInput_InputArguments"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId ReviewerCTT_MethodWithInput_InputArguments = new ExpandedNodeId(6059, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="ReviewerCTT_String"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId ReviewerCTT_String = new ExpandedNodeId(6042, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="ReviewerCTT_StringArray"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId ReviewerCTT_StringArray = new ExpandedNodeId(6046, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="ReviewerCTT_TriggerNode01"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId ReviewerCTT_TriggerNode01 = new ExpandedNodeId(6062, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="ReviewerCTT_TriggerNode02"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId ReviewerCTT_TriggerNode02 = new ExpandedNodeId(6061, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="ReviewerEventLog_Events"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId ReviewerEventLog_Events = new ExpandedNodeId(6002, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="ReviewerGroup_Batches"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId ReviewerGroup_Batches = new ExpandedNodeId(6029, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="ReviewerGroup_Config"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId ReviewerGroup_Config = new ExpandedNodeId(6050, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="ReviewerGroup_End"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId ReviewerGroup_End = new ExpandedNodeId(6036, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="ReviewerGroup_GroupName"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId ReviewerGroup_GroupName = new ExpandedNodeId(6010, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="ReviewerGroup_GroupNo"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId ReviewerGroup_GroupNo = new ExpandedNodeId(6009, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="ReviewerGroup_Messages"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId ReviewerGroup_Messages = new ExpandedNodeId(6051, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="ReviewerGroup_Start"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId ReviewerGroup_Start = new ExpandedNodeId(6035, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="ReviewerInstrument_End"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId ReviewerInstrument_End = new ExpandedNodeId(6038, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="ReviewerInstrument_InstrName"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId ReviewerInstrument_InstrName = new ExpandedNodeId(6006, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="ReviewerInstrument_InstrType"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId ReviewerInstrument_InstrType = new ExpandedNodeId(6007, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="ReviewerInstrument_MacAddr"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId ReviewerInstrument_MacAddr = new ExpandedNodeId(6008, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="ReviewerInstrument_Start"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId ReviewerInstrument_Start = new ExpandedNodeId(6037, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="ReviewerModbusAlarm_Active"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId ReviewerModbusAlarm_Active = new ExpandedNodeId(6096, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="ReviewerModbusAlarm_Config"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId ReviewerModbusAlarm_Config = new ExpandedNodeId(6094, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="ReviewerModbusAlarm_Status"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId ReviewerModbusAlarm_Status = new ExpandedNodeId(6095, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="ReviewerModbusAlarm_Unacknoledged"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId ReviewerModbusAlarm_Unacknoledged = new ExpandedNodeId(6107, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="ReviewerModbusChannel_ChannelUniqueId"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId ReviewerModbusChannel_ChannelUniqueId = new ExpandedNodeId(6109, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="ReviewerModbusChannel_Config"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId ReviewerModbusChannel_Config = new ExpandedNodeId(6083, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="ReviewerModbusChannel_Samples"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId ReviewerModbusChannel_Samples = new ExpandedNodeId(6084, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="ReviewerModbusChannel_Values"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId ReviewerModbusChannel_Values = new ExpandedNodeId(6087, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="ReviewerModbusGroup_BatchRunning"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId ReviewerModbusGroup_BatchRunning = new ExpandedNodeId(6098, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="ReviewerModbusGroup_GroupId"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId ReviewerModbusGroup_GroupId = new ExpandedNodeId(6108, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="ReviewerModbusGroup_GroupNo"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId ReviewerModbusGroup_GroupNo = new ExpandedNodeId(6106, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="ReviewerModbusGroup_Message"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId ReviewerModbusGroup_Message = new ExpandedNodeId(6114, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="ReviewerModbusGroup_Name"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId ReviewerModbusGroup_Name = new ExpandedNodeId(6097, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="ReviewerModbusInstrument_AdjustedTicks"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId ReviewerModbusInstrument_AdjustedTicks = new ExpandedNodeId(6088, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="ReviewerModbusInstrument_Config"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId ReviewerModbusInstrument_Config = new ExpandedNodeId(6082, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="ReviewerModbusInstrument_InstrumentDateTime"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId ReviewerModbusInstrument_InstrumentDateTime = new ExpandedNodeId(6089, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="ReviewerModbusInstrument_InstrumentResponse"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId ReviewerModbusInstrument_InstrumentResponse = new ExpandedNodeId(6103, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="ReviewerReport_RunWithDates_InputArguments"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId ReviewerReport_RunWithDates_InputArguments = new ExpandedNodeId(6058, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="ReviewerReport_RunWithEndDate_InputArguments"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId ReviewerReport_RunWithEndDate_InputArguments = new ExpandedNodeId(6060, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="ReviewerRevision_ConfigurationRevision"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId ReviewerRevision_ConfigurationRevision = new ExpandedNodeId(6039, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="ReviewerRevision_SecurityRevision"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId ReviewerRevision_SecurityRevision = new ExpandedNodeId(6011, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="ReviewerSegment_Config"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId ReviewerSegment_Config = new ExpandedNodeId(6030, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="ReviewerSegment_End"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId ReviewerSegment_End = new ExpandedNodeId(6034, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="ReviewerSegment_Start"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId ReviewerSegment_Start = new ExpandedNodeId(6031, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="Namespaces_http___evritor_com_reviewer__IsNamespaceSubset"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId Namespaces_http___evritor_com_reviewer__IsNamespaceSubset = new ExpandedNodeId(6013, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="Namespaces_http___evritor_com_reviewer__NamespacePublicationDate"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId Namespaces_http___evritor_com_reviewer__NamespacePublicationDate = new ExpandedNodeId(6014, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="Namespaces_http___evritor_com_reviewer__NamespaceUri"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId Namespaces_http___evritor_com_reviewer__NamespaceUri = new ExpandedNodeId(6015, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="Namespaces_http___evritor_com_reviewer__NamespaceVersion"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId Namespaces_http___evritor_com_reviewer__NamespaceVersion = new ExpandedNodeId(6016, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="Namespaces_http___evritor_com_reviewer__StaticNodeIdTypes"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId Namespaces_http___evritor_com_reviewer__StaticNodeIdTypes = new ExpandedNodeId(6017, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="Namespaces_http___evritor_com_reviewer__StaticNumericNodeIdRange"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId Namespaces_http___evritor_com_reviewer__StaticNumericNodeIdRange = new ExpandedNodeId(6018, "http://evritor.com/reviewer/");

    /// <summary>
    /// The identifier for the <see cref="Namespaces_http___evritor_com_reviewer__StaticStringNodeIdPattern"/> Variable.
    /// </summary>
    public static readonly ExpandedNodeId Namespaces_http___evritor_com_reviewer__StaticStringNodeIdPattern = new ExpandedNodeId(6019, "http://evritor.com/reviewer/");
  }
}
