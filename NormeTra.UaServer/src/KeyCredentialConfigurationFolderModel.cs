using System.Collections.Generic;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    /// <summary>
    /// A folder containing key credential configurations.
    /// </summary>
    [UaTypeDefinition(NodeId = 17496U, NamespaceUri = "http://opcfoundation.org/UA/")]
    public  class KeyCredentialConfigurationFolderModel : FolderModel, IMethodDispatcher
    {
        #region Constructors
        /// <summary>
        /// Initializes the instance.
        /// </summary>
        public KeyCredentialConfigurationFolderModel() :
            this(null)
        {
        }

        /// <summary>
        /// Clones the template.
        /// </summary>
        /// <param name="template">The copy template.</param>
        /// <param name="dummy">Dummy argument to disable call to old copy constructors still in V3</param>
        public KeyCredentialConfigurationFolderModel(KeyCredentialConfigurationFolderModel template, DummyArgument dummy = null) : 
            base((FolderModel)template)
        {
        }
        #endregion

        #region BaseObjectState Overloaded Methods
        #endregion

        #region Method Dispatcher

        /// <summary>
        /// Called when an unknown method call arrives.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="objectId">The calling instance NodeId.</param>
        /// <param name="methodId">The method NodeId.</param>
        public virtual CallMethodEventHandler GetMethodDispatcher(RequestContext context, NodeId objectId, NodeId methodId)
        {
            // All calls go through DispatchMethod, which resolves the handler and maps unknown
            // method ids to BadMethodInvalid.
            return this.DispatchMethod;
        }

        /// <summary>
        /// Calls the specified method.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="methodHandle">The method to call.</param>
        /// <param name="inputArguments">The input arguments for the call.</param>
        /// <param name="inputArgumentResults">The result codes for the input arguments.</param>
        /// <param name="outputArguments">The output arguments.</param>
        public virtual StatusCode DispatchMethod(
            RequestContext context,
            MethodHandle methodHandle,
            IList<Variant> inputArguments,
            List<StatusCode> inputArgumentResults,
            List<Variant> outputArguments)
        {
            // determine the implementation of the methods.
            IKeyCredentialConfigurationFolderMethods implementation = this.KeyCredentialConfigurationFolderMethods;

            // use the instance object if no independent object is registered.
            if (implementation == null)
            {
                // The registered KeyCredentialConfigurationFolderMethods object wins; the
                // instance's own interface implementation is only a fallback.
                implementation = this as IKeyCredentialConfigurationFolderMethods;
            }

            // return error is no implementation exists.
            if (implementation == null)
            {
                // No handler at all is reported as access denied, not as an unsupported method.
                return StatusCodes.BadUserAccessDenied;
            }

            // dispatch KeyCredentialConfigurationFolderType.CreateCredential
            if (methodHandle.MethodDeclarationId == MethodIds.KeyCredentialConfigurationFolderType_CreateCredential)
            {
                NodeId nodeId;
                // Four positional inputs are required with no count check; fewer throws. The first
                // three map null Variants to null strings, and the fourth is converted as a string
                // array.
                StatusCode result = implementation.CreateCredential(context, this, (inputArguments[0].IsNull)?null:inputArguments[0].ToString(), (inputArguments[1].IsNull)?null:inputArguments[1].ToString(), (inputArguments[2].IsNull)?null:inputArguments[2].ToString(), inputArguments[3].ToStringArray(), out nodeId);

                if (result.IsGood())
                {
                    // The new credential NodeId is written only on success, leaving the output
                    // slot untouched on failure.
                    outputArguments[0] = new Variant(nodeId);
                }

                return result;
            }

            return StatusCodes.BadMethodInvalid;
        }
        #endregion

        /// <summary>
        /// The implementation for methods on this class.
        /// </summary>
        /// <remarks>
        /// This properties contains the external method implementation set by 
        /// when the node manager was initialized. Only set this to override
        /// the default method implementation.
        /// </remarks>
        public IKeyCredentialConfigurationFolderMethods KeyCredentialConfigurationFolderMethods { get; set;}
    }
}
