using System.Net;
using System.Security.Cryptography.X509Certificates;
using NormeTra.UaSchema;

namespace NormeTra.UaBase
{
    /// <summary>
    /// Describes the settings that the transport connection listener should use when receiving messages.
    /// </summary>
    public class TcpProtocolListenerSettings : ProtocolListenerSettings
    {
        /// <summary>
        /// Gets or sets the port to listen on. If not specified, the default port is used.
        /// </summary>
        public ushort Port { get; set; }

        /// <summary>
        /// The network interface to listen on. If null the listener is disabled.
        /// </summary>
        public IPAddress NetworkInterface { get; set; }

        /// <summary>
        /// The IP protocol to use.
        /// </summary>
        /// <remarks>
        /// If the network interface is an IPv6 address the listener accepts
        /// IPv4 as well as IPv6 connections.
        /// If IPv6Only is used the listener creates an IPv6 only socket.
        /// </remarks>
        public InternetProtocolVersion InternetProtocolVersion { get; set; }
    }
}
