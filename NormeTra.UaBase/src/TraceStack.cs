using System.Diagnostics.CodeAnalysis;

namespace NormeTra.UaBase
{
    /// <summary>
    /// Contains information about the Stack trace module.
    /// </summary>
    public class TraceStackModuleInfo : TraceModuleInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TraceStackModuleInfo"/> class.
        /// </summary>
        public TraceStackModuleInfo()
        {
            // This name is what TraceBase uses to register the Stack subsystem as a module.
            Name = "NormeTra.Stack";
        }
    }

    /// <summary>
    /// A subsystem for generating log messages anything related to UaStack.
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
    public class TraceStack : TraceBase<TraceStackModuleInfo> {}
}
