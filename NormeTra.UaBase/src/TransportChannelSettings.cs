using System.Collections.Generic;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A set of configurable parameters for a transport channel.
    /// </summary>
    public class TransportChannelSettings
    {
        /// <summary>
        /// Gets or sets the protocol factory used to create transport protocol specific instances.
        /// </summary>
        /// <value>The protocol factory.</value>
        public IProtocolFactory ProtocolFactory { get; set; }

        /// <summary>
        /// Gets or sets the protocol settings
        /// </summary>
        /// <value>
        /// The protocol settings.
        /// </value>
        public ProtocolListenerSettings ProtocolSettings { get; set; }

        /// <summary>
        /// Gets or sets the security provider used to create security protocol specific instances.
        /// </summary>
        /// <value>The security provider.</value>
        public ISecurityProvider SecurityProvider { get; set; }

        /// <summary>
        /// Gets or sets the endpoint description of the endpoint to connect to.
        /// </summary>
        /// <value>The description.</value>
        public EndpointDescription Description { get; set; }

        /// <summary>
        /// Gets or sets the configuration of the client.
        /// </summary>
        /// <value>The configuration.</value>
        public EndpointConfiguration Configuration { get; set; }

        /// <summary>
        /// Gets or sets the clientCertificate.
        /// </summary>
        /// <value>The clientCertificate.</value>
        public IList<ICertificate> ClientCertificates { get; set; }

        /// <summary>
        /// Gets or sets the disableIncludeChains.
        /// </summary>
        /// <value>The disableIncludeChains.</value>
        public bool DisableIncludeChains { get; set; }

        /// <summary>
        /// Gets or sets the server certificate.
        /// </summary>
        /// <value>The server certificate.</value>
        public ICertificate ServerCertificate { get; set; }

        /// <summary>
        /// Gets or sets the certificate validator.
        /// </summary>
        /// <value>The certificate validator.</value>
        public ICertificateValidator CertificateValidator { get; set; }

        /// <summary>
        /// Gets or sets the message context to use when encoding/decoding messages.
        /// </summary>
        /// <value>The message context.</value>
        public MessageContext MessageContext { get; set; }

        /// <summary>
        /// Gets or sets the namespace table.
        /// </summary>
        /// <value>The namespace table.</value>
        public NamespaceTable NamespaceUris 
        {
            get
            {
                // MessageContext must be set before this property is read or written, or a
                // NullReferenceException follows. There is no separate namespace table on these
                // settings.
                return MessageContext.NamespaceUris;
            }

            set
            {
                // This writes into the MessageContext object, so every other holder of that same
                // context sees the new table too.
                MessageContext.NamespaceUris = value;
            }
        }
          
        /// <summary>
        /// Gets or sets the encodeable factory.
        /// </summary>
        /// <value>The encodeable factory.</value>
        public EncodeableFactory Factory 
        {
            get
            {
                // MessageContext must be set first. The factory is the one held by the context,
                // not a separate copy kept here.
                return MessageContext.Factory;
            }

            set
            {
                // This replaces the factory on the shared MessageContext, so every channel using
                // that context decodes with the new factory.
                MessageContext.Factory = value;
            }
        }
    }
}
