/*
 * Settings bag for the server, holding its application identity, product name, data folder, base
 * addresses, certificate common name and a cap on history values returned per read.
 */
using Serilog;
using NormeTra.UaBase;
using NormeTra.UaServer;

namespace Evritor.Reviewer.OpcUa.Interfaces
{
    public class OpcUaServerSettings
    {
        public string ApplicationName   { get; set; }
        public string ApplicationUri    { get; set; }
        public string ProductName       { get; set; }
        public string ProgramDataFolder { get; set; }
        public string BaseAddresses     { get; set; }
        public string ServerCertificateCN { get; set; }
        public uint MaxHistoryDataValuesPerRead { get; set; }
    }
}
