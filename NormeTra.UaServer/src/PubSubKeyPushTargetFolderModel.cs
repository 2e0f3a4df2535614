using System.Collections.Generic;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    /// <summary>
    /// Provides access to the Push Targets used to send security keys to Subscribers.
    /// </summary>
    [UaTypeDefinition(NodeId = 25346U, NamespaceUri = "http://opcfoundation.org/UA/")]
    public  class PubSubKeyPushTargetFolderModel : FolderModel, IMethodDispatcher
    {
        #region Constructors
        /// <summary>
        /// Initializes the instance.
        /// </summary>
        public PubSubKeyPushTargetFolderModel() :
            this(null)
        {
        }

        /// <summary>
        /// Clones the template.
        /// </summary>
        /// <param name="template">The copy template.</param>
        /// <param name="dummy">Dummy argument to disable call to old copy constructors still in V3</param>
        public PubSubKeyPushTargetFolderModel(PubSubKeyPushTargetFolderModel template, DummyArgument dummy = null) : 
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
            // All method calls are routed to DispatchMethod, which selects one of four push-target
            // operations or returns BadMethodInvalid.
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
            IPubSubKeyPushTargetFolderMethods implementation = this.PubSubKeyPushTargetFolderMethods;

            // use the instance object if no independent object is registered.
            if (implementation == null)
            {
                // A registered PubSubKeyPushTargetFolderMethods object overrides any
                // implementation the instance itself provides.
                implementation = this as IPubSubKeyPushTargetFolderMethods;
            }

            // return error is no implementation exists.
            if (implementation == null)
            {
                // With no handler, every push-target call is refused as access denied.
                return StatusCodes.BadUserAccessDenied;
            }

            // dispatch PubSubKeyPushTargetFolderType.AddPushTarget
            if (methodHandle.MethodDeclarationId == MethodIds.PubSubKeyPushTargetFolderType_AddPushTarget)
            {
                NodeId id;
                // Six positional inputs are required with no count check. The fourth is decoded as
                // a UserTokenPolicy, the fifth as UInt16 and the sixth as double; null strings
                // pass through as null.
                StatusCode result = implementation.AddPushTarget(context, this, (inputArguments[0].IsNull)?null:inputArguments[0].ToString(), (inputArguments[1].IsNull)?null:inputArguments[1].ToString(), (inputArguments[2].IsNull)?null:inputArguments[2].ToString(), inputArguments[3].GetValue(new UserTokenPolicy()), inputArguments[4].ToUInt16(), inputArguments[5].ToDouble(), out id);

                if (result.IsGood())
                {
                    // The new target's NodeId is returned only when the handler reports success.
                    outputArguments[0] = new Variant(id);
                }

                return result;
            }

            // dispatch PubSubKeyPushTargetFolderType.AddPushTargetFolder
            else if (methodHandle.MethodDeclarationId == MethodIds.PubSubKeyPushTargetFolderType_AddPushTargetFolder)
            {
                NodeId id;
                // A single folder-name input is read; a null Variant becomes a null name.
                StatusCode result = implementation.AddPushTargetFolder(context, this, (inputArguments[0].IsNull)?null:inputArguments[0].ToString(), out id);

                if (result.IsGood())
                {
                    outputArguments[0] = new Variant(id);
                }

                return result;
            }

            // dispatch PubSubKeyPushTargetFolderType.RemovePushTarget
            else if (methodHandle.MethodDeclarationId == MethodIds.PubSubKeyPushTargetFolderType_RemovePushTarget)
            {
                // Removal has no output arguments, so the handler's status is the whole result.
                StatusCode result = implementation.RemovePushTarget(context, this, inputArguments[0].ToNodeId());

                // The result of this check is discarded; the status is returned unchanged whether
                // good or bad.
                result.IsGood();

                return result;
            }

            // dispatch PubSubKeyPushTargetFolderType.RemovePushTargetFolder
            else if (methodHandle.MethodDeclarationId == MethodIds.PubSubKeyPushTargetFolderType_RemovePushTargetFolder)
            {
                StatusCode result = implementation.RemovePushTargetFolder(context, this, inputArguments[0].ToNodeId());

                result.IsGood();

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
        public IPubSubKeyPushTargetFolderMethods PubSubKeyPushTargetFolderMethods { get; set;}
    }
}
