using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace NormeTra.UaBase
{
    /// <summary>
    /// Contains information about the Debug trace module.
    /// </summary>
    public class TraceDebugModuleInfo : TraceModuleInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TraceDebugModuleInfo"/> class.
        /// </summary>
        public TraceDebugModuleInfo()
        {
            // This name is what TraceBase uses to register the Debug subsystem as a module.
            Name = "NormeTra.Debug";
        }
    }

    /// <summary>
    /// A subsystem for generating log messages anything related to debug.
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
    public class TraceDebug : TraceBase<TraceDebugModuleInfo> { }
}
