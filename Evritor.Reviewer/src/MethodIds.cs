using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using NormeTra.UaBase;

namespace Evritor.Reviewer
{
    #region Methods Identifiers
    /// <summary>
    /// A class that declares constants for all Methods in the designed namespaces.
    /// </summary>
    [GeneratedCode("UaModeler", "1.6.11")]
    public static class MethodIds
    {
        #region Constants
        /// <summary>
        /// The identifier for the <c>ReviewerCTT_MethodNoInput</c> Method.
        /// </summary>
        public static readonly ExpandedNodeId ReviewerCTT_MethodNoInput = new ExpandedNodeId(7002u, "http://evritor.com/reviewer/");

        /// <summary>
        /// The identifier for the <c>ReviewerCTT_MethodWithInput</c> Method.
        /// </summary>
        public static readonly ExpandedNodeId ReviewerCTT_MethodWithInput = new ExpandedNodeId(7003u, "http://evritor.com/reviewer/");

        /// <summary>
        /// The identifier for the <c>ReviewerModbusAlarm_Acknoledge</c> Method.
        /// </summary>
        public static readonly ExpandedNodeId ReviewerModbusAlarm_Acknoledge = new ExpandedNodeId(7006u, "http://evritor.com/reviewer/");

        /// <summary>
        /// The identifier for the <c>ReviewerReport_Run</c> Method.
        /// </summary>
        public static readonly ExpandedNodeId ReviewerReport_Run = new ExpandedNodeId(7004u, "http://evritor.com/reviewer/");

        /// <summary>
        /// The identifier for the <c>ReviewerReport_RunWithDates</c> Method.
        /// </summary>
        public static readonly ExpandedNodeId ReviewerReport_RunWithDates = new ExpandedNodeId(7001u, "http://evritor.com/reviewer/");

        /// <summary>
        /// The identifier for the <c>ReviewerReport_RunWithEndDate</c> Method.
        /// </summary>
        public static readonly ExpandedNodeId ReviewerReport_RunWithEndDate = new ExpandedNodeId(7005u, "http://evritor.com/reviewer/");
        #endregion
    }
    #endregion
}
