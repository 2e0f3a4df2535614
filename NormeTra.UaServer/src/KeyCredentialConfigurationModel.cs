/*
 * Models a key credential configuration object and also acts as its own method dispatcher. It
 * holds four optional settings copied from a template: endpoint URLs, profile URI, resource URI
 * and service status. It routes calls to DeleteCredential, GetEncryptingKey and UpdateCredential
 * to an IKeyCredentialConfigurationMethods handler. That handler is taken from the
 * KeyCredentialConfigurationMethods property if set, or otherwise from this object when it
 * implements the interface. Inputs are unpacked from Variants, and outputs are written back only
 * on a good result.
 */
#region Using Directives
using System.Collections.Generic;
using NormeTra.UaBase;
#endregion

namespace NormeTra.UaServer
{
    /// <summary>
    /// A description for the <see cref="KeyCredentialConfigurationModel"/> ObjectType.
    /// </summary>
    [UaTypeDefinition(NodeId = 18001u, NamespaceUri = Namespaces.OpcUa)]
    public class KeyCredentialConfigurationModel : BaseObjectModel, IMethodDispatcher
    {
        /// <summary>
        /// Handler for method calls; it is not a node property, so it is plainly assigned and is
        /// not copied by the copy constructor.
        /// </summary>
        private IKeyCredentialConfigurationMethods m_KeyCredentialConfigurationMethods;
        private string[] m_EndpointUrls;
        private string m_ProfileUri;
        private string m_ResourceUri;
        private StatusCode? m_ServiceStatus;

        public KeyCredentialConfigurationModel() : this(null, null)
        {
        }

        public KeyCredentialConfigurationModel(KeyCredentialConfigurationModel template, DummyArgument dummy = null) : base(template, null)
        {
            if (template != null)
            {
                if (template.EndpointUrls != null)
                {
                    // Array Clone makes a new array holding the same string references, so
                    // replacing elements in one array does not affect the other.
                    this.EndpointUrls = (string[])template.EndpointUrls.Clone();
                }
                // A conditional is used here instead of an if, with the same effect: a null value
                // stays null.
                this.ProfileUri = (template.ProfileUri == null) ? null : (string)template.ProfileUri.Clone();
                this.ResourceUri = (template.ResourceUri == null) ? null : (string)template.ResourceUri.Clone();
                if (template.ServiceStatus.HasValue)
                {
                    this.ServiceStatus = template.ServiceStatus.Value;
                }
            }
        }

        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public string[] EndpointUrls
        {
            get
            {
                return m_EndpointUrls;
            }

            set
            {
                SetField(ref m_EndpointUrls, value, "EndpointUrls");
            }
        }

        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public string ProfileUri
        {
            get
            {
                return m_ProfileUri;
            }

            set
            {
                SetField(ref m_ProfileUri, value, "ProfileUri");
            }
        }

        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public string ResourceUri
        {
            get
            {
                return m_ResourceUri;
            }

            set
            {
                SetField(ref m_ResourceUri, value, "ResourceUri");
            }
        }

        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public StatusCode? ServiceStatus
        {
            get
            {
                return m_ServiceStatus;
            }

            set
            {
                SetField(ref m_ServiceStatus, value, "ServiceStatus");
            }
        }

        /// <summary>
        /// Ignores its arguments and returns DispatchMethod for every object and method id, so all
        /// calls on this object go through the id checks below.
        /// </summary>
        public virtual CallMethodEventHandler GetMethodDispatcher(RequestContext context, NodeId objectId, NodeId methodId)
        {
            return DispatchMethod;
        }

        public virtual StatusCode DispatchMethod(RequestContext context, MethodHandle methodHandle, IList<Variant> inputArguments, List<StatusCode> inputArgumentResults, List<Variant> outputArguments)
        {
            // Handler lookup order is the explicitly set property first, then this object cast to
            // the interface; with neither, every call is refused with BadUserAccessDenied before
            // the method id is looked at.
            IKeyCredentialConfigurationMethods methods = KeyCredentialConfigurationMethods;
            if (methods == null)
            {
                methods = this as IKeyCredentialConfigurationMethods;
            }
            if (methods == null)
            {
                return StatusCodes.BadUserAccessDenied;
            }
            if (methodHandle.MethodDeclarationId == MethodIds.KeyCredentialConfigurationType_DeleteCredential)
            {
                StatusCode result = methods.DeleteCredential(context, this);
                result.IsGood();
                return result;
            }
            else if (methodHandle.MethodDeclarationId == MethodIds.KeyCredentialConfigurationType_GetEncryptingKey)
            {
                // Reads the first two inputs; a null Variant becomes a null string and any other
                // is converted with ToString. The two outputs are written by index, so
                // outputArguments must already hold two slots, and they are left untouched when
                // the result is not good.
                StatusCode result = methods.GetEncryptingKey(context, this, ((inputArguments[0].IsNull) ? null : inputArguments[0].ToString()), ((inputArguments[1].IsNull) ? null : inputArguments[1].ToString()), out byte[] certificateTypeId, out string encryptingKeyUri);
                if (result.IsGood())
                {
                    outputArguments[0] = new Variant((IEnumerable<byte>)certificateTypeId);
                    outputArguments[1] = new Variant(encryptingKeyUri);
                }
                return result;
            }
            else if (methodHandle.MethodDeclarationId == MethodIds.KeyCredentialConfigurationType_UpdateCredential)
            {
                // Takes four inputs in order. The second is passed through ToByteString directly,
                // while the first, third and fourth turn a null Variant into a null string.
                StatusCode result = methods.UpdateCredential(context, this, ((inputArguments[0].IsNull) ? null : inputArguments[0].ToString()), inputArguments[1].ToByteString(), ((inputArguments[2].IsNull) ? null : inputArguments[2].ToString()), ((inputArguments[3].IsNull) ? null : inputArguments[3].ToString()));
                result.IsGood();
                return result;
            }
            // Any method id other than the three above is rejected with BadMethodInvalid.
            return StatusCodes.BadMethodInvalid;
        }

        public IKeyCredentialConfigurationMethods KeyCredentialConfigurationMethods
        {
            get
            {
                return m_KeyCredentialConfigurationMethods;
            }

            set
            {
                m_KeyCredentialConfigurationMethods = value;
            }
        }
    }
}
