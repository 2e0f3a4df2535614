#pragma warning disable 1591

using System.CodeDom.Compiler;
using NormeTra.UaBase;
using OpcUa = NormeTra.UaBase;

namespace Evritor.Reviewer
{
    /// <summary>
    /// Defines constants which can be used to specify node ids.
    /// </summary>
    [GeneratedCode("UaModeler", "1.6.11")]
    public static class ObjectTypeIds
    {
        public static readonly OpcUa.ExpandedNodeId ReviewerEventLogEvent = new OpcUa.ExpandedNodeId(1003u, "http://evritor.com/reviewer/");
        public static readonly OpcUa.ExpandedNodeId ReviewerRevisionEvent = new OpcUa.ExpandedNodeId(1006u, "http://evritor.com/reviewer/");
        public static readonly OpcUa.ExpandedNodeId ReviewerChannel = new OpcUa.ExpandedNodeId(1014u, "http://evritor.com/reviewer/");
        public static readonly OpcUa.ExpandedNodeId ReviewerChannelMinMax = new OpcUa.ExpandedNodeId(1015u, "http://evritor.com/reviewer/");
        public static readonly OpcUa.ExpandedNodeId ReviewerCTT = new OpcUa.ExpandedNodeId(1009u, "http://evritor.com/reviewer/");
        public static readonly OpcUa.ExpandedNodeId ReviewerEventLog = new OpcUa.ExpandedNodeId(1002u, "http://evritor.com/reviewer/");
        public static readonly OpcUa.ExpandedNodeId ReviewerGroup = new OpcUa.ExpandedNodeId(1005u, "http://evritor.com/reviewer/");
        public static readonly OpcUa.ExpandedNodeId ReviewerInstrument = new OpcUa.ExpandedNodeId(1004u, "http://evritor.com/reviewer/");
        public static readonly OpcUa.ExpandedNodeId ReviewerModbusAlarm = new OpcUa.ExpandedNodeId(1016u, "http://evritor.com/reviewer/");
        public static readonly OpcUa.ExpandedNodeId ReviewerModbusChannel = new OpcUa.ExpandedNodeId(1017u, "http://evritor.com/reviewer/");
        public static readonly OpcUa.ExpandedNodeId ReviewerModbusGroup = new OpcUa.ExpandedNodeId(1012u, "http://evritor.com/reviewer/");
        public static readonly OpcUa.ExpandedNodeId ReviewerModbusInstrument = new OpcUa.ExpandedNodeId(1011u, "http://evritor.com/reviewer/");
        public static readonly OpcUa.ExpandedNodeId ReviewerReport = new OpcUa.ExpandedNodeId(1013u, "http://evritor.com/reviewer/");
        public static readonly OpcUa.ExpandedNodeId ReviewerRevision = new OpcUa.ExpandedNodeId(1007u, "http://evritor.com/reviewer/");
        public static readonly OpcUa.ExpandedNodeId ReviewerSegment = new OpcUa.ExpandedNodeId(1008u, "http://evritor.com/reviewer/");
    }
}
#pragma warning restore 1591
