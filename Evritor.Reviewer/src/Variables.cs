namespace Evritor.Reviewer {
    
    
    #pragma warning disable 1591

    [System.CodeDom.Compiler.GeneratedCodeAttribute("UaModeler", "1.6.11")]
    public static class Variables {
        public const uint ReviewerBatchStatusType_EnumStrings = 6077;
        
        public const uint OPCBinarySchema_TypeSystem_Reviewer_BinarySchema = 6020;
        
        public const uint OPCBinarySchema_TypeSystem_Reviewer_BinarySchema_NamespaceUri = 6021;
        
        public const uint OPCBinarySchema_TypeSystem_Reviewer_BinarySchema_ReviewerBatch = 6012;
        
        public const uint OPCBinarySchema_TypeSystem_Reviewer_BinarySchema_ReviewerBatchField = 6025;
        
        public const uint OPCBinarySchema_TypeSystem_Reviewer_BinarySchema_ReviewerBatchPhase = 6027;
        
        public const uint OPCBinarySchema_TypeSystem_Reviewer_BinarySchema_ReviewerBatchStatus = 6075;
        
        public const uint OPCBinarySchema_TypeSystem_Reviewer_BinarySchema_ReviewerChannelABBlock = 6063;
        
        public const uint OPCBinarySchema_TypeSystem_Reviewer_BinarySchema_ReviewerChannelConfig = 6065;
        
        public const uint OPCBinarySchema_TypeSystem_Reviewer_BinarySchema_ReviewerChannelSample = 6117;
        
        public const uint OPCBinarySchema_TypeSystem_Reviewer_BinarySchema_ReviewerChannelSampleMinMax = 6119;
        
        public const uint OPCBinarySchema_TypeSystem_Reviewer_BinarySchema_ReviewerEvent = 6032;
        
        public const uint OPCBinarySchema_TypeSystem_Reviewer_BinarySchema_ReviewerMessage = 6047;
        
        public const uint OPCBinarySchema_TypeSystem_Reviewer_BinarySchema_ReviewerModbusAlarmConfig = 6090;
        
        public const uint OPCBinarySchema_TypeSystem_Reviewer_BinarySchema_ReviewerModbusAlarmResponse = 6092;
        
        public const uint OPCBinarySchema_TypeSystem_Reviewer_BinarySchema_ReviewerModbusBatchFieldResponse = 6104;
        
        public const uint OPCBinarySchema_TypeSystem_Reviewer_BinarySchema_ReviewerModbusChannelConfig = 6080;
        
        public const uint OPCBinarySchema_TypeSystem_Reviewer_BinarySchema_ReviewerModbusChannelResponse = 6085;
        
        public const uint OPCBinarySchema_TypeSystem_Reviewer_BinarySchema_ReviewerModbusDataValue = 6110;
        
        public const uint OPCBinarySchema_TypeSystem_Reviewer_BinarySchema_ReviewerModbusGroupResponse = 6099;
        
        public const uint OPCBinarySchema_TypeSystem_Reviewer_BinarySchema_ReviewerModbusInstrumentConfig = 6078;
        
        public const uint OPCBinarySchema_TypeSystem_Reviewer_BinarySchema_ReviewerModbusInstrumentResponse = 6101;
        
        public const uint OPCBinarySchema_TypeSystem_Reviewer_BinarySchema_ReviewerModbusMessage = 6112;
        
        public const uint OPCBinarySchema_TypeSystem_Reviewer_BinarySchema_ReviewerSegmentConfig = 6052;
        
        public const uint OPCBinarySchema_TypeSystem_Reviewer_BinarySchema_WasIs = 6003;
        
        public const uint XmlSchema_TypeSystem_Reviewer_XmlSchema = 6022;
        
        public const uint XmlSchema_TypeSystem_Reviewer_XmlSchema_NamespaceUri = 6023;
        
        public const uint XmlSchema_TypeSystem_Reviewer_XmlSchema_ReviewerBatch = 6024;
        
        public const uint XmlSchema_TypeSystem_Reviewer_XmlSchema_ReviewerBatchField = 6026;
        
        public const uint XmlSchema_TypeSystem_Reviewer_XmlSchema_ReviewerBatchPhase = 6028;
        
        public const uint XmlSchema_TypeSystem_Reviewer_XmlSchema_ReviewerBatchStatus = 6076;
        
        public const uint XmlSchema_TypeSystem_Reviewer_XmlSchema_ReviewerChannelABBlock = 6064;
        
        public const uint XmlSchema_TypeSystem_Reviewer_XmlSchema_ReviewerChannelConfig = 6066;
        
        public const uint XmlSchema_TypeSystem_Reviewer_XmlSchema_ReviewerChannelSample = 6118;
        
        public const uint XmlSchema_TypeSystem_Reviewer_XmlSchema_ReviewerChannelSampleMinMax = 6120;
        
        public const uint XmlSchema_TypeSystem_Reviewer_XmlSchema_ReviewerEvent = 6033;
        
        public const uint XmlSchema_TypeSystem_Reviewer_XmlSchema_ReviewerMessage = 6048;
        
        public const uint XmlSchema_TypeSystem_Reviewer_XmlSchema_ReviewerModbusAlarmConfig = 6091;
        
        public const uint XmlSchema_TypeSystem_Reviewer_XmlSchema_ReviewerModbusAlarmResponse = 6093;
        
        public const uint XmlSchema_TypeSystem_Reviewer_XmlSchema_ReviewerModbusBatchFieldResponse = 6105;
        
        public const uint XmlSchema_TypeSystem_Reviewer_XmlSchema_ReviewerModbusChannelConfig = 6081;
        
        public const uint XmlSchema_TypeSystem_Reviewer_XmlSchema_ReviewerModbusChannelResponse = 6086;
        
        public const uint XmlSchema_TypeSystem_Reviewer_XmlSchema_ReviewerModbusDataValue = 6111;
        
        public const uint XmlSchema_TypeSystem_Reviewer_XmlSchema_ReviewerModbusGroupResponse = 6100;
        
        public const uint XmlSchema_TypeSystem_Reviewer_XmlSchema_ReviewerModbusInstrumentConfig = 6079;
        
        public const uint XmlSchema_TypeSystem_Reviewer_XmlSchema_ReviewerModbusInstrumentResponse = 6102;
        
        public const uint XmlSchema_TypeSystem_Reviewer_XmlSchema_ReviewerModbusMessage = 6113;
        
        public const uint XmlSchema_TypeSystem_Reviewer_XmlSchema_ReviewerSegmentConfig = 6071;
        
        public const uint XmlSchema_TypeSystem_Reviewer_XmlSchema_WasIs = 6005;
        
        public const uint ReviewerEventLogEvent_EventLog = 6004;
        
        public const uint ReviewerRevisionEvent_WasIs = 6001;
        
        public const uint ReviewerChannel_Config = 6067;
        
        public const uint ReviewerChannel_Samples = 6068;
        
        public const uint ReviewerChannel_Values = 6040;
        
        public const uint ReviewerChannelMinMax_Config = 6069;
        
        public const uint ReviewerChannelMinMax_Samples = 6070;
        
        public const uint ReviewerChannelMinMax_Values = 6041;
        
        public const uint ReviewerCTT_Bool = 6043;
        
        public const uint ReviewerCTT_CurrentRead = 6054;
        
        public const uint ReviewerCTT_CurrentReadAdmin = 6056;
        
        public const uint ReviewerCTT_CurrentWrite = 6055;
        
        public const uint ReviewerCTT_CurrentWriteAdmin = 6057;
        
        public const uint ReviewerCTT_DateTime = 6044;
        
        public const uint ReviewerCTT_DontSupportSourceTimestamp = 6074;
        
        public const uint ReviewerCTT_Double = 6072;
        
        public const uint ReviewerCTT_Float = 6073;
        
        public const uint ReviewerCTT_FloatWithHA = 6049;
        
        public const uint ReviewerCTT_Int = 6045;
        
        public const uint ReviewerCTT_IntArray = 6053;
        
        public const uint ReviewerCTT_MethodWithInput_InputArguments = 6059;
        
        public const uint ReviewerCTT_String = 6042;
        
        public const uint ReviewerCTT_StringArray = 6046;
        
        public const uint ReviewerCTT_TriggerNode01 = 6062;
        
        public const uint ReviewerCTT_TriggerNode02 = 6061;
        
        public const uint ReviewerEventLog_Events = 6002;
        
        public const uint ReviewerGroup_Batches = 6029;
        
        public const uint ReviewerGroup_Config = 6050;
        
        public const uint ReviewerGroup_End = 6036;
        
        public const uint ReviewerGroup_GroupName = 6010;
        
        public const uint ReviewerGroup_GroupNo = 6009;
        
        public const uint ReviewerGroup_Messages = 6051;
        
        public const uint ReviewerGroup_Start = 6035;
        
        public const uint ReviewerInstrument_End = 6038;
        
        public const uint ReviewerInstrument_InstrName = 6006;
        
        public const uint ReviewerInstrument_InstrType = 6007;
        
        public const uint ReviewerInstrument_MacAddr = 6008;
        
        public const uint ReviewerInstrument_Start = 6037;
        
        public const uint ReviewerModbusAlarm_Active = 6096;
        
        public const uint ReviewerModbusAlarm_Config = 6094;
        
        public const uint ReviewerModbusAlarm_Status = 6095;
        
        public const uint ReviewerModbusAlarm_Unacknoledged = 6107;
        
        public const uint ReviewerModbusChannel_ChannelUniqueId = 6109;
        
        public const uint ReviewerModbusChannel_Config = 6083;
        
        public const uint ReviewerModbusChannel_Samples = 6084;
        
        public const uint ReviewerModbusChannel_Values = 6087;
        
        public const uint ReviewerModbusGroup_BatchRunning = 6098;
        
        public const uint ReviewerModbusGroup_GroupId = 6108;
        
        public const uint ReviewerModbusGroup_GroupNo = 6106;
        
        public const uint ReviewerModbusGroup_Message = 6114;
        
        public const uint ReviewerModbusGroup_Name = 6097;
        
        public const uint ReviewerModbusInstrument_AdjustedTicks = 6088;
        
        public const uint ReviewerModbusInstrument_Config = 6082;
        
        public const uint ReviewerModbusInstrument_InstrumentDateTime = 6089;
        
        public const uint ReviewerModbusInstrument_InstrumentResponse = 6103;
        
        public const uint ReviewerReport_RunWithDates_InputArguments = 6058;
        
        public const uint ReviewerReport_RunWithEndDate_InputArguments = 6060;
        
        public const uint ReviewerRevision_ConfigurationRevision = 6039;
        
        public const uint ReviewerRevision_SecurityRevision = 6011;
        
        public const uint ReviewerSegment_Config = 6030;
        
        public const uint ReviewerSegment_End = 6034;
        
        public const uint ReviewerSegment_Start = 6031;
        
        public const uint Namespaces_http___evritor_com_reviewer__IsNamespaceSubset = 6013;
        
        public const uint Namespaces_http___evritor_com_reviewer__NamespacePublicationDate = 6014;
        
        public const uint Namespaces_http___evritor_com_reviewer__NamespaceUri = 6015;
        
        public const uint Namespaces_http___evritor_com_reviewer__NamespaceVersion = 6016;
        
        public const uint Namespaces_http___evritor_com_reviewer__StaticNodeIdTypes = 6017;
        
        public const uint Namespaces_http___evritor_com_reviewer__StaticNumericNodeIdRange = 6018;
        
        public const uint Namespaces_http___evritor_com_reviewer__StaticStringNodeIdPattern = 6019;
    }

    #pragma warning restore 1591
}
