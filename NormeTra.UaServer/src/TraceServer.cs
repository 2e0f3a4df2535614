using System;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    /// <summary>
    /// Specifies the trace module information.
    /// </summary>
    public class TraceServerModuleInfo : TraceModuleInfo
    {
        /// <summary>
        /// Initializes the module information.
        /// </summary>
        public TraceServerModuleInfo()
        {
            // SessionManager traces handler and validator calls through TraceServer.
            Name = "NormeTra.Server";
        }

        #region Trace Shortcuts
        // The server code also traces through the module info itself; these forward to TraceServer.
        public static bool IncludeError => TraceServer.IncludeError;
        public static bool IncludeWarning => TraceServer.IncludeWarning;
        public static bool IncludeInfo => TraceServer.IncludeInfo;
        public static bool IncludeInterfaceCall => TraceServer.IncludeInterfaceCall;
        public static bool IncludeProgramFlow => TraceServer.IncludeProgramFlow;
        public static void Error(string message, params object[] args) => TraceServer.Error(message, args);
        public static void Error(Exception e, string message, params object[] args) => TraceServer.Error(e, message, args);
        public static void Warning(string message, params object[] args) => TraceServer.Warning(message, args);
        public static void Info(string message, params object[] args) => TraceServer.Info(message, args);
        public static void InterfaceCall(string message, params object[] args) => TraceServer.InterfaceCall(message, args);
        public static void ProgramFlow(string message, params object[] args) => TraceServer.ProgramFlow(message, args);
        #endregion
    }

    /// <summary>
    /// Exposes static methods for trace functions of the UaServer classes.
    /// </summary>
    public class TraceServer : TraceBase<TraceServerModuleInfo>
    {
    }
    
    /// <summary>
    /// Specifies the trace module information.
    /// </summary>
    public class TraceServerInternalModuleInfo : TraceModuleInfo
    {
        /// <summary>
        /// Initializes the module information.
        /// </summary>
        public TraceServerInternalModuleInfo()
        {
            // SessionManager's entry, exit and internal error traces go through
            // TraceServerInternal.
            Name = "NormeTra.ServerInternal";
        }

        #region Trace Shortcuts
        // The server code also traces through the module info itself; these forward to TraceServerInternal.
        public static bool IncludeInfo => TraceServerInternal.IncludeInfo;
        public static bool IncludeProgramFlow => TraceServerInternal.IncludeProgramFlow;
        public static void Error(Exception e, string message, params object[] args) => TraceServerInternal.Error(e, message, args);
        public static void Info(string message, params object[] args) => TraceServerInternal.Info(message, args);
        public static void ProgramFlow(string message, params object[] args) => TraceServerInternal.ProgramFlow(message, args);
        #endregion
    }

    /// <summary>
    /// Exposes static methods for trace functions of the UaServer classes.
    /// </summary>
    public class TraceServerInternal : TraceBase<TraceServerInternalModuleInfo>
    {
    }
}
