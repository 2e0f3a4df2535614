/*
 * Holds the configuration state of a server application and routes calls on its configuration and
 * certificate methods to a handler object. Scalar and array settings are kept in private fields
 * and written through SetField, while CertificateGroups and TransactionDiagnostics are plain
 * auto-properties holding child models. The copy constructor builds CertificateGroups in both
 * cases: with no template it makes an empty folder and returns, otherwise it copies every setting
 * and rebuilds the child models from the template's. A method call goes from GetMethodDispatcher
 * to DispatchMethod, which compares the method declaration id against seven known ids, reads input
 * arguments by position, calls the handler and fills output slots only when the result is Good.
 */
#region Using Directives

using System.Collections.Generic;
using NormeTra.UaBase;

#endregion

namespace NormeTra.UaServer
{
    /// <summary>
    /// Stores an instance of the ServerConfigurationType ObjectType.
    /// </summary>
    [UaTypeDefinition(NodeId = 12581, NamespaceUri = Namespaces.OpcUa)]
    public partial class ServerConfigurationModel : BaseObjectModel, IMethodDispatcher
    {
        #region Private Fields
        /// <summary>
        /// Nullable so that a value that was never set stays null; ApplicationConfigurationModel
        /// reads null as Server.
        /// </summary>
        private ApplicationType? m_ApplicationType;
        private string m_ApplicationUri;
        /// <summary>
        /// Nullable for the same reason: null means the setting was never given, which is not the
        /// same as false.
        /// </summary>
        private bool? m_HasSecureElement;
        private uint m_MaxTrustListSize;
        private bool m_MulticastDnsEnabled;
        private string m_ProductUri;
        private string[] m_ServerCapabilities;
        private string[] m_SupportedPrivateKeyFormats;
        #endregion

        /// <summary>
        /// Initializes this <see cref="ServerConfigurationModel"/> instance with
        /// default values.
        /// </summary>
        public ServerConfigurationModel()
        :
            this(null)
        {
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        public ServerConfigurationModel(ServerConfigurationModel template, DummyArgument dummy = null)
        :
            base(template)
        {
            // With no template, only CertificateGroups is created, so it is set after construction
            // in both branches; every other field keeps its default.
            if (template == null)
            {
                this.CertificateGroups = new CertificateGroupFolderModel();
                return;
            }

            // Copying only when non-null leaves the field null in that case, which is also what it
            // would be after a plain assignment.
            if (template.ApplicationType != null)
            {
                this.ApplicationType = template.ApplicationType;
            }

            if (template.ApplicationUri != null)
            {
                // String.Clone returns the same instance; strings cannot be changed, so sharing it
                // with the template has no effect on either model.
                this.ApplicationUri = (string)template.ApplicationUri.Clone();
            }

            // A new folder model is built from the template's, so the copy never holds the same
            // CertificateGroups object as the template.
            this.CertificateGroups = new CertificateGroupFolderModel(template.CertificateGroups);

            if (template.HasSecureElement != null)
            {
                this.HasSecureElement = template.HasSecureElement;
            }

            // Value types, so assignment copies them directly.
            this.MaxTrustListSize = template.MaxTrustListSize;
            this.MulticastDnsEnabled = template.MulticastDnsEnabled;
            if (template.ProductUri != null)
            {
                this.ProductUri = (string)template.ProductUri.Clone();
            }

            // New arrays with the same string elements; a null array stays null.
            this.ServerCapabilities = (template.ServerCapabilities != null)?(string[])template.ServerCapabilities.Clone():null;
            this.SupportedPrivateKeyFormats = (template.SupportedPrivateKeyFormats != null)?(string[])template.SupportedPrivateKeyFormats.Clone():null;
            
            // Copied only when present, so a copy of a model without diagnostics also has none.
            if (template.TransactionDiagnostics != null)
            {
                this.TransactionDiagnostics = new TransactionDiagnosticsModel(template.TransactionDiagnostics);
            }
        }

        #region Public Properties

        /// <summary>
        /// Stores the value of the ApplicationType property.
        ///
        /// Specifies the type of application the ServerConfigurationType corresponds to.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public ApplicationType? ApplicationType
        {
            get
            {
                return this.m_ApplicationType;
            }

            set
            {
                this.SetField(ref this.m_ApplicationType, value, nameof(this.ApplicationType));
            }
        }

        /// <summary>
        /// Stores the value of the ApplicationUri property.
        ///
        /// The application URI for the ServerConfigurationType.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public string ApplicationUri
        {
            get
            {
                return this.m_ApplicationUri;
            }

            set
            {
                this.SetField(ref this.m_ApplicationUri, value, nameof(this.ApplicationUri));
            }
        }

        /// <summary>
        /// Stores the value of the CertificateGroups property.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public CertificateGroupFolderModel CertificateGroups
        {
            // Auto-property: assignments here do not go through SetField like the fields above do.
            get; set;
        }

        /// <summary>
        /// Stores the value of the HasSecureElement property.
        ///
        /// Has the value TRUE if the ServerConfigurationType has a secure element, that can be used for certificates.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public bool? HasSecureElement
        {
            get
            {
                return this.m_HasSecureElement;
            }

            set
            {
                this.SetField(ref this.m_HasSecureElement, value, nameof(this.HasSecureElement));
            }
        }

        /// <summary>
        /// Stores the value of the MaxTrustListSize property.
        ///
        /// Specifies the maximum trust list size for the ServerConfigurationType.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public uint MaxTrustListSize
        {
            get
            {
                return this.m_MaxTrustListSize;
            }

            set
            {
                this.SetField(ref this.m_MaxTrustListSize, value, nameof(this.MaxTrustListSize));
            }
        }

        /// <summary>
        /// Stores the value of the MulticastDnsEnabled property.
        ///
        /// Specifies whether the multicast Domain Name System is enabled for the ServerConfigurationType.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public bool MulticastDnsEnabled
        {
            get
            {
                return this.m_MulticastDnsEnabled;
            }

            set
            {
                this.SetField(ref this.m_MulticastDnsEnabled, value, nameof(this.MulticastDnsEnabled));
            }
        }

        /// <summary>
        /// Stores the value of the ProductUri property.
        ///
        /// The product URI for the ServerConfigurationType.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public string ProductUri
        {
            get
            {
                return this.m_ProductUri;
            }

            set
            {
                this.SetField(ref this.m_ProductUri, value, nameof(this.ProductUri));
            }
        }

        /// <summary>
        /// Stores the value of the ServerCapabilities property.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public string[] ServerCapabilities
        {
            get
            {
                return this.m_ServerCapabilities;
            }

            set
            {
                this.SetField(ref this.m_ServerCapabilities, value, nameof(this.ServerCapabilities));
            }
        }

        /// <summary>
        /// Stores the value of the SupportedPrivateKeyFormats property.
        ///
        /// The private key formats supported by CreateSigningRequest.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public string[] SupportedPrivateKeyFormats
        {
            get
            {
                return this.m_SupportedPrivateKeyFormats;
            }

            set
            {
                this.SetField(ref this.m_SupportedPrivateKeyFormats, value, nameof(this.SupportedPrivateKeyFormats));
            }
        }

        /// <summary>
        /// Stores the value of the TransactionDiagnostics property.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public TransactionDiagnosticsModel TransactionDiagnostics
        {
            get; set;
        }
        #endregion

        #region Public Methods
        /// <see cref="IMethodDispatcher.GetMethodDispatcher"/>
        public virtual CallMethodEventHandler GetMethodDispatcher(RequestContext context, NodeId objectId, NodeId methodId)
        {
            // The same handler is returned whatever the ids are; selection happens in
            // DispatchMethod.
            return DispatchMethod;
        }

        /// <see cref="IMethodDispatcher.DispatchMethod"/>
        public virtual StatusCode DispatchMethod(
            RequestContext context,
            MethodHandle methodHandle,
            IList<Variant> inputArguments,
            List<StatusCode> inputArgumentResults,
            List<Variant> outputArguments)
        {
            // An explicitly set handler wins over the fallback cast below.
            var callback = this.ServerConfigurationMethods;

            if (callback == null)
            {
                callback = this as IServerConfigurationMethods;
            }

            if (callback == null)
            {
                // With no handler from either source, every method call is refused with this
                // status.
                return StatusCodes.BadUserAccessDenied;
            }

            // ApplyChanges and CancelChanges take no arguments; the handler's status is returned
            // unchanged.
            if (methodHandle.MethodDeclarationId == MethodIds.ServerConfigurationType_ApplyChanges)
            {
                var result = callback.ApplyChanges(context, this);

                return result;
            }

            if (methodHandle.MethodDeclarationId == MethodIds.ServerConfigurationType_CancelChanges)
            {
                var result = callback.CancelChanges(context, this);

                return result;
            }

            if (methodHandle.MethodDeclarationId == MethodIds.ServerConfigurationType_CreateSigningRequest)
            {
                // Inputs are read by position without a count check, so the caller must pass at
                // least five arguments in this order.
                NodeId certificateGroupId = inputArguments[0].ToNodeId();
                NodeId certificateTypeId = inputArguments[1].ToNodeId();
                // A null Variant becomes a null subject name instead of the text that ToString
                // would produce for it.
                string subjectName = inputArguments[2].IsNull?null:inputArguments[2].ToString();
                bool regeneratePrivateKey = inputArguments[3].ToBoolean();
                byte[] nonce = inputArguments[4].ToByteString();

                byte[] csr;
                var result = callback.CreateSigningRequest(context, this, certificateGroupId, certificateTypeId, subjectName, regeneratePrivateKey, nonce, out csr);

                // The List indexer only replaces an item, so outputArguments must already hold a
                // slot at index 0; on a failing status the slot is left as it was.
                if (result.IsGood())
                {
                    outputArguments[0] = new Variant(csr);
                }

                return result;
            }

            if (methodHandle.MethodDeclarationId == MethodIds.ServerConfigurationType_GetCertificates)
            {
                // One input, the certificate group id; two outputs are written to slots 0 and 1.
                NodeId certificateGroupId = inputArguments[0].ToNodeId();

                NodeId[] certificateTypeIds;
                byte[][] certificates;
                var result = callback.GetCertificates(context, this, certificateGroupId, out certificateTypeIds, out certificates);

                if (result.IsGood())
                {
                    outputArguments[0] = new Variant(certificateTypeIds);
                    outputArguments[1] = new Variant(certificates);
                }

                return result;
            }

            // Takes no inputs; only the certificate list goes out.
            if (methodHandle.MethodDeclarationId == MethodIds.ServerConfigurationType_GetRejectedList)
            {
                byte[][] certificates;
                var result = callback.GetRejectedList(context, this, out certificates);

                if (result.IsGood())
                {
                    outputArguments[0] = new Variant(certificates);
                }

                return result;
            }

            // No arguments; the handler's status is returned as is.
            if (methodHandle.MethodDeclarationId == MethodIds.ServerConfigurationType_ResetToServerDefaults)
            {
                var result = callback.ResetToServerDefaults(context, this);

                return result;
            }

            if (methodHandle.MethodDeclarationId == MethodIds.ServerConfigurationType_UpdateCertificate)
            {
                // Six positional inputs are read here, in the order the handler takes them.
                NodeId certificateGroupId = inputArguments[0].ToNodeId();
                NodeId certificateTypeId = inputArguments[1].ToNodeId();
                byte[] certificate = inputArguments[2].ToByteString();
                byte[][] issuerCertificates = inputArguments[3].ToByteStringArray();
                // Same null handling as the subject name above: a null Variant gives a null
                // format.
                string privateKeyFormat = inputArguments[4].IsNull?null:inputArguments[4].ToString();
                byte[] privateKey = inputArguments[5].ToByteString();

                bool applyChangesRequired;
                var result = callback.UpdateCertificate(context, this, certificateGroupId, certificateTypeId, certificate, issuerCertificates, privateKeyFormat, privateKey, out applyChangesRequired);

                if (result.IsGood())
                {
                    // Only the flag is returned, and only on a Good status.
                    outputArguments[0] = new Variant(applyChangesRequired);
                }

                return result;
            }

            // Any id not matched above ends here.
            return StatusCodes.BadMethodInvalid;
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Stores the value of the ServerConfigurationMethods property.
        /// </summary>
        /// <exclude />
        public IServerConfigurationMethods ServerConfigurationMethods
        {
            // Set by hosting code; while it is null, DispatchMethod uses this model itself if it
            // implements the interface.
            get; set;
        }
        #endregion
    }
}
