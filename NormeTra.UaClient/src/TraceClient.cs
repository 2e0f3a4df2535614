namespace NormeTra.UaClient
{
    /// <summary>
    /// The application trace client module.
    /// </summary>
    public class TraceClientModuleInfo : NormeTra.UaBase.TraceModuleInfo
    {
        /// <summary>
        /// The constructor.
        /// </summary>
        public TraceClientModuleInfo()
        {
            // This name identifies the client module to the tracing infrastructure. Changing it
            // alters how trace output and settings are matched to this module.
            Name = "NormeTra.Client";
        }
    }

    /// <summary>
    /// Provides tracing for the client module.
    /// </summary>
    public class TraceClient : NormeTra.UaBase.TraceBase<TraceClientModuleInfo>
    {
        /// <summary>
        /// Initializes a new instance of the TraceClient class.
        /// </summary>
        public TraceClient(){}
    }
}
