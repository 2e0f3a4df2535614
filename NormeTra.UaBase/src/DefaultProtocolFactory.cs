using System;
using System.Net;
using System.Net.Sockets;
using NormeTra.UaSchema;

namespace NormeTra.UaBase
{
    /// <summary>
    /// The protocol factory of the UA TCP transport (opc.tcp).
    /// </summary>
    public class DefaultProtocolFactory : IProtocolFactory
    {
        #region Constants
        /// <summary>The transport profile of UA TCP with UA Secure Conversation and UA Binary.</summary>
        public const string UaTcpTransportProfileUri = Profiles.UaTcpTransport;
        #endregion

        #region IProtocolFactory Members
        /// <inheritdoc/>
        public IProtocolListener CreateListener(ProtocolListenerSettings settings)
        {
            if (settings is TcpProtocolListenerSettings tcpSettings)
            {
                return new TapTcpListener(tcpSettings);
            }

            // A null settings object also ends here, with a null type name in the message.
            throw new StatusException(StatusCodes.BadNotSupported, "No listener for the protocol settings {0}.", settings?.GetType().Name);
        }

        /// <inheritdoc/>
        public ProtocolListenerSettings CreateListenerSettings(ApplicationInstanceBase application, string transportProfileUri, Uri endpointUrl)
        {
            if (endpointUrl == null)
            {
                throw new ArgumentNullException(nameof(endpointUrl));
            }

            if (endpointUrl.Scheme != "opc.tcp")
            {
                throw new StatusException(StatusCodes.BadNotSupported, "Transport not supported: {0}", endpointUrl);
            }

            var settings = new TcpProtocolListenerSettings
            {
                Port = (ushort)(endpointUrl.Port > 0 ? endpointUrl.Port : DefaultPorts.UaTcp),
                InternetProtocolVersion = InternetProtocolVersion.Any
            };

            // A zero or negative buffer size leaves the listener's own chunk size in place.
            if (application?.DefaultEndpointConfiguration != null && application.DefaultEndpointConfiguration.MaxBufferSize > 0)
            {
                settings.MaxMessageChunkSize = application.DefaultEndpointConfiguration.MaxBufferSize;
            }

            // The endpoint configured for this URL may name the interface and IP version.
            string networkInterface = null;
            var endpoints = application?.ApplicationSettings?.EndpointSettings?.Endpoint;

            if (endpoints != null)
            {
                foreach (var endpoint in endpoints)
                {
                    // The first configured endpoint with the same port and an equal host wins, and
                    // entries whose URL does not parse are skipped. Ports are compared as given,
                    // so two URLs that both lack a port match.
                    if (endpoint != null && Uri.TryCreate(endpoint.EndpointUrl, UriKind.Absolute, out Uri url) &&
                        url.Port == endpointUrl.Port && SecurityUtils.AreDomainsEqual(url.DnsSafeHost, endpointUrl.DnsSafeHost))
                    {
                        networkInterface = endpoint.NetworkInterface;
                        settings.InternetProtocolVersion = endpoint.InternetProtocolVersion;
                        break;
                    }
                }
            }

            // An address in the URL or the configuration binds to that address; otherwise all
            // interfaces of the configured IP version are used.
            if (IPAddress.TryParse(networkInterface, out IPAddress address) ||
                IPAddress.TryParse(endpointUrl.DnsSafeHost, out address))
            {
                settings.NetworkInterface = address;
            }
            else if (settings.InternetProtocolVersion == InternetProtocolVersion.IPv4Only || !Socket.OSSupportsIPv6)
            {
                settings.NetworkInterface = IPAddress.Any;
            }
            else
            {
                settings.NetworkInterface = IPAddress.IPv6Any;
            }

            return settings;
        }

        /// <inheritdoc/>
        public void SetTransportProfile(ApplicationInstanceBase application, EndpointDescription description)
        {
            if (description == null)
            {
                throw new ArgumentNullException(nameof(description));
            }

            // A description without a URL still gets the TCP profile.
            if (description.EndpointUrl != null && !description.EndpointUrl.StartsWith("opc.tcp:", StringComparison.OrdinalIgnoreCase))
            {
                throw new StatusException(StatusCodes.BadNotSupported, "Transport not supported: {0}", description.EndpointUrl);
            }

            description.TransportProfileUri = UaTcpTransportProfileUri;
        }
        #endregion
    }
}
