using System;
using System.Collections.Generic;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    /// <summary>
    /// A category for browse name aliases.
    /// </summary>
    [UaTypeDefinition(NodeId = 23456U, NamespaceUri = "http://opcfoundation.org/UA/")]
    public  class AliasNameCategoryModel : FolderModel, IMethodDispatcher
    {
        #region Constructors
        /// <summary>
        /// Initializes the instance.
        /// </summary>
        public AliasNameCategoryModel() :
            this(null)
        {
        }

        /// <summary>
        /// Clones the template.
        /// </summary>
        /// <param name="template">The copy template.</param>
        /// <param name="dummy">Dummy argument to disable call to old copy constructors still in V3</param>
        public AliasNameCategoryModel(AliasNameCategoryModel template, DummyArgument dummy = null) : 
            base((FolderModel)template)
        {
            // A null template leaves every optional property unset, so the default constructor
            // yields an instance with no LastChange value.
            if (template != null)
            {
                // LastChange is optional; copying only a non-null value keeps an absent template
                // property absent instead of overwriting with null.
                if (template.LastChange != null)
                {
                    // The value is a nullable UInt32, so assignment copies the number and the
                    // clone never shares state with the template.
                    this.LastChange = template.LastChange;
                }
            }
        }
        #endregion

        #region ObjectState Properties

        /// <summary>
        /// Provides client applications with an efficient method of detecting changes for a namespace.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public  System.Nullable<UInt32> LastChange { get { return this.m_LastChange; } set { this.SetField(ref this.m_LastChange, value, "LastChange"); } }
        #endregion

        // ------------------------------------
        // Attribute Fields
        private System.Nullable<UInt32> m_LastChange;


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
            // Every method on this object, known or not, is routed to DispatchMethod, which picks
            // the handler and returns BadMethodInvalid for unrecognised ids.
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
            IAliasNameCategoryMethods implementation = this.AliasNameCategoryMethods;

            // use the instance object if no independent object is registered.
            if (implementation == null)
            {
                // A registered AliasNameCategoryMethods object takes precedence; a subclass that
                // implements the interface itself only serves calls while that property is null.
                implementation = this as IAliasNameCategoryMethods;
            }

            // return error is no implementation exists.
            if (implementation == null)
            {
                // With neither a registered handler nor a self-implementing subclass, every call
                // is refused as access denied rather than reported as unimplemented.
                return StatusCodes.BadUserAccessDenied;
            }

            // dispatch AliasNameCategoryType.FindAlias
            if (methodHandle.MethodDeclarationId == MethodIds.AliasNameCategoryType_FindAlias)
            {
                AliasNameDataType[] aliases;
                // Arguments are read by position with no count check, so fewer than two inputs
                // throws out of this method. A null first Variant is passed on as a null string
                // rather than its text form.
                StatusCode result = implementation.FindAlias(context, this, (inputArguments[0].IsNull)?null:inputArguments[0].ToString(), inputArguments[1].ToNodeId(), out aliases);

                if (result.IsGood())
                {
                    // The output slot is filled only on a good result; on failure
                    // outputArguments[0] keeps whatever the caller placed there.
                    outputArguments[0] = new Variant(aliases);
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
        public IAliasNameCategoryMethods AliasNameCategoryMethods { get; set;}
    }
}
