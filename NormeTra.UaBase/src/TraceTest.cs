using System.Diagnostics.CodeAnalysis;

namespace NormeTra.UaBase
{
    /// <summary>
    /// Contains information about the Test trace module.
    /// </summary>
    public class TraceTestModuleInfo : TraceModuleInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TraceTestModuleInfo"/> class.
        /// </summary>
        public TraceTestModuleInfo()
        {
            // This name is what TraceBase uses to register the Test subsystem as a module.
            Name = "NormeTra.Test";
        }
    }

    /// <summary>
    /// A subsystem for generating log messages anything related to UaTest.
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
    public class TraceTest : TraceBase<TraceTestModuleInfo> {}
}
