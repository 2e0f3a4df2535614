/*
 * Groups the server URL, the optional user name and password, and the security selection that
 * OpcUaClient.Connect reads to open a session.
 */
using ReviewerServices.Client.ModbusMaster;
using NormeTra.UaClient;

namespace ReviewerServices.Client.ModbusMaster
{
    public class ConnectionData
    {
        public string DiscoveryUrl { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public SecuritySelection SecuritySelection { get; set; }
    }
}
