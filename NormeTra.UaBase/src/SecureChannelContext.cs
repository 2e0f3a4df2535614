namespace NormeTra.UaBase
{
    /// <summary>
    /// Holds the context for a secure channel.
    /// </summary>
    public class SecureChannelContext
    {
        #region Public Methods
        /// <summary>
        /// Creates a new context instance.
        /// </summary>
        /// <param name="secureChannelId">The secure channel id.</param>
        /// <param name="endpointDescription">The endpoint description.</param>
        /// <param name="serverCertificate">The server certificate.</param>
        /// <param name="clientCertificate">The client certificate.</param>
        /// <param name="messageEncoding">The encoding of the service message/response.</param>
        public SecureChannelContext(
            string secureChannelId, 
            EndpointDescription endpointDescription, 
            ICertificate serverCertificate, 
            ICertificate clientCertificate,
            RequestEncoding messageEncoding)
        {
            // All values are fixed at construction. Any of them may be null, and the derived
            // properties below fall back to defaults.
            SecureChannelId = secureChannelId;
            EndpointDescription = endpointDescription;
            ServerCertificate = serverCertificate;
            ClientCertificate = clientCertificate;
            MessageEncoding = messageEncoding;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets the secure channel id.
        /// </summary>
        public string SecureChannelId { get; }

        /// <summary>
        /// Gets the endpoint description.
        /// </summary>
        public EndpointDescription EndpointDescription { get; }

        /// <summary>
        /// Gets the server certificate.
        /// </summary>
        public ICertificate ServerCertificate { get; }

        /// <summary>
        /// Gets the client certificate.
        /// </summary>
        public ICertificate ClientCertificate { get; }

        /// <summary>
        /// Gets the encoding of the service message/response.
        /// </summary>
        public RequestEncoding MessageEncoding { get; }

        /// <summary>
        /// Gets the security policy uri.
        /// </summary>
        public string SecurityPolicyUri
        {
            get
            {
                // With no endpoint description the channel is treated as having no security
                // policy.
                if (EndpointDescription == null)
                {
                    return SecurityPolicies.None;
                }

                return EndpointDescription.SecurityPolicyUri;
            }
        }

        /// <summary>
        /// Gets the security mode.
        /// </summary>
        public MessageSecurityMode SecurityMode
        {
            get
            {
                // With no endpoint description the channel reports no message security.
                if (EndpointDescription == null)
                {
                    return MessageSecurityMode.None;
                }

                return EndpointDescription.SecurityMode;
            }
        }

        /// <summary>
        /// Gets the transport profile uri.
        /// </summary>
        public string TransportProfileUri
        {
            get
            {
                // With no endpoint description the UA TCP transport profile is assumed.
                if (EndpointDescription == null)
                {
                    return Profiles.UaTcpTransport;
                }

                return EndpointDescription.TransportProfileUri;
            }
        }
        #endregion
    }
}
