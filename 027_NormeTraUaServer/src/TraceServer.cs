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
    }

    /// <summary>
    /// Exposes static methods for trace functions of the UaServer classes.
    /// </summary>
    public class TraceServerInternal : TraceBase<TraceServerInternalModuleInfo>
    {
    }
}
