using System;
using System.CodeDom.Compiler;
using NormeTra.UaBase;

namespace NormeTra.UaServer.Model
{

    [GeneratedCode("UaModeler", "1.6.8")]

    public static class DataTypeIds
    {
        public static readonly ExpandedNodeId TraceLevel = new ExpandedNodeId(3002U, "http://normetra.com/schemas/uaserver/model");
    }

    /// <summary>
    /// A class which declares the identifiers for the methods in the model.
    /// </summary>
    [GeneratedCode("UaModeler", "1.6.8")]
    public static class MethodIds
    {
        /// <summary>
        /// The identifier for the Server_Trace_Configure Method.
        /// </summary>
        public static readonly ExpandedNodeId Server_Trace_Configure = new ExpandedNodeId("Server.Trace.Configure", "http://normetra.com/schemas/uaserver/model");
        
        /// <summary>
        /// The identifier for the Server_Trace_SetTraceLevel Method.
        /// </summary>
        public static readonly ExpandedNodeId Server_Trace_SetTraceLevel = new ExpandedNodeId("Server.Trace.SetTraceLevel", "http://normetra.com/schemas/uaserver/model");
    }

    /// <summary>
    ///   A class which declares the identifiers for all objects in the model.
    /// </summary>
    [GeneratedCode("UaModeler", "1.6.8")]
    public static class ObjectIds
    {
        /// <summary>
        ///   The identifier for the Server_Trace Object.
        /// </summary>
        public static readonly ExpandedNodeId Trace = new ExpandedNodeId("Server.Trace", "http://normetra.com/schemas/uaserver/model");
    }

    /// <summary>
    /// A class which declares the identifiers for the variables in the model.
    /// </summary>
    [GeneratedCode("UaModeler", "1.6.8")]
    public static class VariableIds
    {
        /// <summary>
        /// The identifier for the TraceLevel_EnumStrings Variable.
        /// </summary>
        public static readonly ExpandedNodeId TraceLevel_EnumStrings = new ExpandedNodeId(6010U, "http://normetra.com/schemas/uaserver/model");

        /// <summary>
        /// The identifier for the Server_PublishSubscribe_NodeVersion Variable.
        /// </summary>
        public static readonly ExpandedNodeId PublishSubscribe_NodeVersion = new ExpandedNodeId("Server.PublishSubscribe.NodeVersion", "http://normetra.com/schemas/uaserver/model");
        
        /// <summary>
        /// The identifier for the Server_PublishSubscribe_PublishedDataSets_NodeVersion Variable.
        /// </summary>
        public static readonly ExpandedNodeId PublishSubscribe_PublishedDataSets_NodeVersion = new ExpandedNodeId("Server.PublishSubscribe.PublishedDataSets.NodeVersion", "http://normetra.com/schemas/uaserver/model");
        
        /// <summary>
        /// The identifier for the Server_Trace_Configure_InputArguments Variable.
        /// </summary>
        public static readonly ExpandedNodeId Trace_Configure_InputArguments = new ExpandedNodeId("Server.Trace.Configure.InputArguments", "http://normetra.com/schemas/uaserver/model");
        
        /// <summary>
        /// The identifier for the Server_Trace_DefaultTraceLevel Variable.
        /// </summary>
        public static readonly ExpandedNodeId Trace_DefaultTraceLevel = new ExpandedNodeId("Server.Trace.DefaultTraceLevel", "http://normetra.com/schemas/uaserver/model");
        
        /// <summary>
        /// The identifier for the Server_Trace_FastTrace Variable.
        /// </summary>
        public static readonly ExpandedNodeId Trace_FastTrace = new ExpandedNodeId("Server.Trace.FastTrace", "http://normetra.com/schemas/uaserver/model");
        
        /// <summary>
        /// The identifier for the Server_Trace_MasterTraceEnabled Variable.
        /// </summary>
        public static readonly ExpandedNodeId Trace_MasterTraceEnabled = new ExpandedNodeId("Server.Trace.MasterTraceEnabled", "http://normetra.com/schemas/uaserver/model");
        
        /// <summary>
        /// The identifier for the Server_Trace_MaxEntriesPerLog Variable.
        /// </summary>
        public static readonly ExpandedNodeId Trace_MaxEntriesPerLog = new ExpandedNodeId("Server.Trace.MaxEntriesPerLog", "http://normetra.com/schemas/uaserver/model");

        /// <summary>
        /// The identifier for the Server_Trace_MaxLogFileBackups Variable.
        /// </summary>
        public static readonly ExpandedNodeId Trace_MaxLogFileBackups = new ExpandedNodeId("Server.Trace.MaxLogFileBackups", "http://normetra.com/schemas/uaserver/model");
        
        /// <summary>
        /// The identifier for the Server_Trace_SetTraceLevel_InputArguments Variable.
        /// </summary>
        public static readonly ExpandedNodeId Trace_SetTraceLevel_InputArguments = new ExpandedNodeId("Server.Trace.SetTraceLevel.InputArguments", "http://normetra.com/schemas/uaserver/model");
        
        /// <summary>
        /// The identifier for the Server_Trace_TraceFilePath Variable.
        /// </summary>
        public static readonly ExpandedNodeId Trace_TraceFilePath = new ExpandedNodeId("Server.Trace.TraceFilePath", "http://normetra.com/schemas/uaserver/model");
    }
}
