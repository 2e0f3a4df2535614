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
        public static readonly NormeTra.UaBase.ExpandedNodeId ReviewerEventLogEvent = new NormeTra.UaBase.ExpandedNodeId(1003u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId ReviewerRevisionEvent = new NormeTra.UaBase.ExpandedNodeId(1006u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId ReviewerChannel = new NormeTra.UaBase.ExpandedNodeId(1014u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId ReviewerChannelMinMax = new NormeTra.UaBase.ExpandedNodeId(1015u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId ReviewerCTT = new NormeTra.UaBase.ExpandedNodeId(1009u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId ReviewerEventLog = new NormeTra.UaBase.ExpandedNodeId(1002u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId ReviewerGroup = new NormeTra.UaBase.ExpandedNodeId(1005u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId ReviewerInstrument = new NormeTra.UaBase.ExpandedNodeId(1004u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId ReviewerModbusAlarm = new NormeTra.UaBase.ExpandedNodeId(1016u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId ReviewerModbusChannel = new NormeTra.UaBase.ExpandedNodeId(1017u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId ReviewerModbusGroup = new NormeTra.UaBase.ExpandedNodeId(1012u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId ReviewerModbusInstrument = new NormeTra.UaBase.ExpandedNodeId(1011u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId ReviewerReport = new NormeTra.UaBase.ExpandedNodeId(1013u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId ReviewerRevision = new NormeTra.UaBase.ExpandedNodeId(1007u, "http://evritor.com/reviewer/");
        public static readonly NormeTra.UaBase.ExpandedNodeId ReviewerSegment = new NormeTra.UaBase.ExpandedNodeId(1008u, "http://evritor.com/reviewer/");
    }
}
#pragma warning restore 1591
