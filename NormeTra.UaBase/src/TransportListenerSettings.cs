using System.Collections.Generic;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A set of configurable parameters for a transport listener.
    /// </summary>
    public class TransportListenerSettings
    {
        /// <summary>
        /// Gets or sets the protocol factory.
        /// </summary>
        /// <value>The protocol factory.</value>
        public IProtocolFactory ProtocolFactory { get; set; }

        /// <summary>
        /// Gets or sets the protocol settings.
        /// </summary>
        /// <value>
        /// The protocol settings.
        /// </value>
        public ProtocolListenerSettings ProtocolSettings { get; set; }

        /// <summary>
        /// Gets or sets the security provider.
        /// </summary>
        /// <value>The security provider.</value>
        public ISecurityProvider SecurityProvider { get; set; }

        /// <summary>
        /// Gets or sets the certificate validator.
        /// </summary>
        /// <value>The certificate validator.</value>
        public ICertificateValidator CertificateValidator { get; set; }

        /// <summary>
        /// Gets or sets the endpoint descriptions.
        /// </summary>
        /// <value>The descriptions.</value>
        public IList<EndpointDescription> Descriptions { get; set; }

        /// <summary>
        /// Gets or sets the configuration.
        /// </summary>
        /// <value>The configuration.</value>
        public EndpointConfiguration Configuration { get; set; }

        /// <summary>
        /// Gets or sets the server certificate.
        /// </summary>
        /// <value>The server certificate.</value>
        public IList<ICertificate> ServerCertificates { get; set; }

        /// <summary>
        /// Gets or sets the disableIncludeChains.
        /// </summary>
        /// <value>The disableIncludeChains.</value>
        public bool DisableIncludeChains { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the <see cref="TransportListenerSettings"/> is enabled for reverse connect.
        /// </summary>
        /// <value>
        ///   <c>true</c> if reverse connect is enabled; otherwise, <c>false</c>.
        /// </value>
        public bool EnableReverseConnect { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the <see cref="TransportListenerSettings"/> is disabled for normal connect.
        /// </summary>
        /// <value>
        ///   <c>true</c> if normal connect is disabled; otherwise, <c>false</c>.
        /// </value>
        public bool DisableNormalConnect { get; set; }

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
                // This forwards to MessageContext, which must be assigned before this property is
                // used, or a NullReferenceException follows.
                return MessageContext.NamespaceUris;
            }

            set
            {
                // This changes the table inside the shared MessageContext, so every listener or
                // channel built from the same context sees it.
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
                // MessageContext must be set first. The factory lives on the context, and these
                // settings hold no separate copy.
                return MessageContext.Factory;
            }

            set
            {
                // This replaces the factory on the shared MessageContext, so decoding changes for
                // every user of that context, not only this listener.
                MessageContext.Factory = value;
            }
        }
    }
}
