using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using NormeTra.UaBase;

namespace Evritor.Reviewer
{
    #region DataTypes Identifiers 
    /// <summary>
    /// A class that declares constants for all DataTypes in the designed namespaces.
    /// </summary>
    [GeneratedCode("UaModeler", "1.6.11")]
    public static class DataTypeIds
    {
        #region Constants
        /// <summary>
        /// The identifier for the <c>ReviewerBatchStatusType</c> Structure.
        /// </summary>
        public static readonly ExpandedNodeId ReviewerBatchStatusType = new ExpandedNodeId(3017u, "http://evritor.com/reviewer/");

        /// <summary>
        /// The identifier for the <c>ReviewerBatch</c> Structure.
        /// </summary>
        public static readonly ExpandedNodeId ReviewerBatch = new ExpandedNodeId(3010u, "http://evritor.com/reviewer/");

        /// <summary>
        /// The identifier for the <c>ReviewerBatchField</c> Structure.
        /// </summary>
        public static readonly ExpandedNodeId ReviewerBatchField = new ExpandedNodeId(3011u, "http://evritor.com/reviewer/");

        /// <summary>
        /// The identifier for the <c>ReviewerBatchPhase</c> Structure.
        /// </summary>
        public static readonly ExpandedNodeId ReviewerBatchPhase = new ExpandedNodeId(3012u, "http://evritor.com/reviewer/");

        /// <summary>
        /// The identifier for the <c>ReviewerBatchStatus</c> Structure.
        /// </summary>
        public static readonly ExpandedNodeId ReviewerBatchStatus = new ExpandedNodeId(3014u, "http://evritor.com/reviewer/");

        /// <summary>
        /// The identifier for the <c>ReviewerChannelABBlock</c> Structure.
        /// </summary>
        public static readonly ExpandedNodeId ReviewerChannelABBlock = new ExpandedNodeId(3006u, "http://evritor.com/reviewer/");

        /// <summary>
        /// The identifier for the <c>ReviewerChannelConfig</c> Structure.
        /// </summary>
        public static readonly ExpandedNodeId ReviewerChannelConfig = new ExpandedNodeId(3007u, "http://evritor.com/reviewer/");

        /// <summary>
        /// The identifier for the <c>ReviewerChannelSample</c> Structure.
        /// </summary>
        public static readonly ExpandedNodeId ReviewerChannelSample = new ExpandedNodeId(3004u, "http://evritor.com/reviewer/");

        /// <summary>
        /// The identifier for the <c>ReviewerChannelSampleMinMax</c> Structure.
        /// </summary>
        public static readonly ExpandedNodeId ReviewerChannelSampleMinMax = new ExpandedNodeId(3005u, "http://evritor.com/reviewer/");

        /// <summary>
        /// The identifier for the <c>ReviewerEvent</c> Structure.
        /// </summary>
        public static readonly ExpandedNodeId ReviewerEvent = new ExpandedNodeId(3002u, "http://evritor.com/reviewer/");

        /// <summary>
        /// The identifier for the <c>ReviewerMessage</c> Structure.
        /// </summary>
        public static readonly ExpandedNodeId ReviewerMessage = new ExpandedNodeId(3008u, "http://evritor.com/reviewer/");

        /// <summary>
        /// The identifier for the <c>ReviewerModbusAlarmConfig</c> Structure.
        /// </summary>
        public static readonly ExpandedNodeId ReviewerModbusAlarmConfig = new ExpandedNodeId(3016u, "http://evritor.com/reviewer/");

        /// <summary>
        /// The identifier for the <c>ReviewerModbusAlarmResponse</c> Structure.
        /// </summary>
        public static readonly ExpandedNodeId ReviewerModbusAlarmResponse = new ExpandedNodeId(3021u, "http://evritor.com/reviewer/");

        /// <summary>
        /// The identifier for the <c>ReviewerModbusBatchFieldResponse</c> Structure.
        /// </summary>
        public static readonly ExpandedNodeId ReviewerModbusBatchFieldResponse = new ExpandedNodeId(3020u, "http://evritor.com/reviewer/");

        /// <summary>
        /// The identifier for the <c>ReviewerModbusChannelConfig</c> Structure.
        /// </summary>
        public static readonly ExpandedNodeId ReviewerModbusChannelConfig = new ExpandedNodeId(3019u, "http://evritor.com/reviewer/");

        /// <summary>
        /// The identifier for the <c>ReviewerModbusChannelResponse</c> Structure.
        /// </summary>
        public static readonly ExpandedNodeId ReviewerModbusChannelResponse = new ExpandedNodeId(3022u, "http://evritor.com/reviewer/");

        /// <summary>
        /// The identifier for the <c>ReviewerModbusDataValue</c> Structure.
        /// </summary>
        public static readonly ExpandedNodeId ReviewerModbusDataValue = new ExpandedNodeId(3023u, "http://evritor.com/reviewer/");

        /// <summary>
        /// The identifier for the <c>ReviewerModbusGroupResponse</c> Structure.
        /// </summary>
        public static readonly ExpandedNodeId ReviewerModbusGroupResponse = new ExpandedNodeId(3018u, "http://evritor.com/reviewer/");

        /// <summary>
        /// The identifier for the <c>ReviewerModbusInstrumentConfig</c> Structure.
        /// </summary>
        public static readonly ExpandedNodeId ReviewerModbusInstrumentConfig = new ExpandedNodeId(3015u, "http://evritor.com/reviewer/");

        /// <summary>
        /// The identifier for the <c>ReviewerModbusInstrumentResponse</c> Structure.
        /// </summary>
        public static readonly ExpandedNodeId ReviewerModbusInstrumentResponse = new ExpandedNodeId(3024u, "http://evritor.com/reviewer/");

        /// <summary>
        /// The identifier for the <c>ReviewerModbusMessage</c> Structure.
        /// </summary>
        public static readonly ExpandedNodeId ReviewerModbusMessage = new ExpandedNodeId(3025u, "http://evritor.com/reviewer/");

        /// <summary>
        /// The identifier for the <c>ReviewerSegmentConfig</c> Structure.
        /// </summary>
        public static readonly ExpandedNodeId ReviewerSegmentConfig = new ExpandedNodeId(3009u, "http://evritor.com/reviewer/");

        /// <summary>
        /// The identifier for the <c>WasIs</c> Structure.
        /// </summary>
        public static readonly ExpandedNodeId WasIs = new ExpandedNodeId(3003u, "http://evritor.com/reviewer/");
        #endregion
    }
    #endregion
}
