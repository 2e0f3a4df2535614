using System.Linq;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    /// <summary>
    /// Configuration object for the Authorization Service.
    /// </summary>
    [UaTypeDefinition(NodeId = UaBase.ObjectTypes.AuthorizationServiceConfigurationType, NamespaceUri = Namespaces.OpcUa)]
    public class AuthorizationServiceConfigurationModel : BaseObjectModel
    {
        private string m_IssuerEndpointUrl;
        /// <summary>
        /// The network address that identifies the Issuer service.
        /// </summary>

        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public string IssuerEndpointUrl
        {
            get
            {
                return m_IssuerEndpointUrl;
            }

            set
            {
                SetField(ref m_IssuerEndpointUrl, value, "IssuerEndpointUrl");
            }
        }
        private byte[] m_ServiceCertificate;
        /// <summary>
        /// The entire DER encoded authorization service certificate.
        /// </summary>

        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public byte[] ServiceCertificate
        {
            get
            {
                return m_ServiceCertificate;
            }

            set
            {
                SetField(ref m_ServiceCertificate, value, "ServiceCertificate");
            }
        }
        private string m_ServiceUri;
        /// <summary>
        /// The ApplicationURI for the authorization service.
        /// </summary>

        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public string ServiceUri
        {
            get
            {
                return m_ServiceUri;
            }

            set
            {
                SetField(ref m_ServiceUri, value, "ServiceUri");
            }
        }

        #region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public AuthorizationServiceConfigurationModel()
        :
            this(null, null)
        {
        }

        /// <summary>
        /// Initializes the object with a template.
        /// </summary>
        /// <param name="template">The template to construct this instance from. The template must have the same or a more derived type than the object itself.</param>
        /// <param name="dummy"></param>
        public AuthorizationServiceConfigurationModel(AuthorizationServiceConfigurationModel template, DummyArgument dummy = null)
        :
        base(template)
        {
            // A null template leaves all three settings null.
            if (template != null)
            {
                // Strings are immutable, so Clone on a string hands back the same reference; the
                // copy is harmless but creates no new string.
                IssuerEndpointUrl = template.IssuerEndpointUrl == null ? null : template.IssuerEndpointUrl.Clone() as string;
                // The certificate bytes are cloned so that changing the template's array
                // afterwards does not alter this object's certificate.
                ServiceCertificate = template.ServiceCertificate == null ? null : template.ServiceCertificate.Clone() as byte[];
                ServiceUri = template.ServiceUri == null ? null : template.ServiceUri.Clone() as string;
            }
        }
        #endregion
    }
}
