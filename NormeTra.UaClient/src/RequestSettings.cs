/*
 * Holds options for each request; the constructor sets their defaults and public setters can
 * change them.
 */
using NormeTra.UaBase;

namespace NormeTra.UaClient
{
    public class RequestSettings
    {
        public RequestSettings()
        {
            OperationTimeout = 30000;
            // Both symbolic-id-and-text flags are combined, which asks for diagnostics at the
            // service level and at the operation level.
            DiagnosticsMasks = DiagnosticsMasks.ServiceSymbolicIdAndText | DiagnosticsMasks.OperationSymbolicIdAndText;
            RequestId = 0;
            // ushort.MaxValue makes the default limit 65535, even though the property is a uint
            // and accepts larger values.
            MaxOperationsPerRequest = ushort.MaxValue;
        }

        public int OperationTimeout
        {
            get;
            set;
        }
        public DiagnosticsMasks DiagnosticsMasks
        {
            get;
            set;
        }
        public uint RequestId
        {
            get;
            set;
        }
        public uint MaxOperationsPerRequest
        {
            get;
            set;
        }
    }
}
