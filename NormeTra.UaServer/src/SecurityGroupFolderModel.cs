using System;
using System.Collections.Generic;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    /// <summary>
    /// The type for a folder containing groups managing the security for PubSub communication.
    /// </summary>
    [UaTypeDefinition(NodeId = 15452U, NamespaceUri = "http://opcfoundation.org/UA/")]
    public  class SecurityGroupFolderModel : FolderModel, IMethodDispatcher
    {
        /// <summary>
        /// The backing field is written through SetField by the property, and cloning replaces the
        /// reference rather than sharing the template's array.
        /// </summary>
        private String[] m_SupportedSecurityPolicyUris;

        #region Constructors
        /// <summary>
        /// Initializes the instance.
        /// </summary>
        public SecurityGroupFolderModel() :
            this(null)
        {
        }

        /// <summary>
        /// Clones the template.
        /// </summary>
        /// <param name="template">The copy template.</param>
        /// <param name="dummy">Dummy argument to disable call to old copy constructors still in V3</param>
        public SecurityGroupFolderModel(SecurityGroupFolderModel template, DummyArgument dummy = null) : 
            base((FolderModel)template)
        {
            // Without a template, SupportedSecurityPolicyUris stays null.
            if (template != null)
            {
                if (template.SupportedSecurityPolicyUris != null)
                {
                    // The array is cloned so that later edits to the template's array do not show
                    // up in this instance. The strings themselves are immutable, so a shallow
                    // clone is enough.
                    this.SupportedSecurityPolicyUris = template.SupportedSecurityPolicyUris.Clone() as string[];
                }
            }
        }
        #endregion

        #region ObjectState Properties

        /// <summary>
        /// URIs of the SecurityPolicys supported by the server for SecurityGroups in the folder.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public  String[] SupportedSecurityPolicyUris { get { return this.m_SupportedSecurityPolicyUris; } set { this.SetField(ref this.m_SupportedSecurityPolicyUris, value, "SupportedSecurityPolicyUris"); } }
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
            // All calls go through DispatchMethod, which handles the four security-group methods
            // and answers BadMethodInvalid for anything else.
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
            ISecurityGroupFolderMethods implementation = this.SecurityGroupFolderMethods;

            // use the instance object if no independent object is registered.
            if (implementation == null)
            {
                // A registered SecurityGroupFolderMethods object takes precedence over an instance
                // that implements the interface itself.
                implementation = this as ISecurityGroupFolderMethods;
            }

            // return error is no implementation exists.
            if (implementation == null)
            {
                // Missing implementation is reported as access denied rather than as an unknown
                // method.
                return StatusCodes.BadUserAccessDenied;
            }

            // dispatch SecurityGroupFolderType.AddSecurityGroup
            if (methodHandle.MethodDeclarationId == MethodIds.SecurityGroupFolderType_AddSecurityGroup)
            {
                String name;
                NodeId id;
                // Five positional inputs are read with no count check: string, double, string, and
                // two UInt32 values; null Variants for the string inputs become null.
                StatusCode result = implementation.AddSecurityGroup(context, this, (inputArguments[0].IsNull)?null:inputArguments[0].ToString(), inputArguments[1].ToDouble(), (inputArguments[2].IsNull)?null:inputArguments[2].ToString(), inputArguments[3].ToUInt32(), inputArguments[4].ToUInt32(), out name, out id);

                if (result.IsGood())
                {
                    // Both outputs are set only on success, name in slot 0 and NodeId in slot 1,
                    // so outputArguments must already hold two entries.
                    outputArguments[0] = new Variant(name);
                    outputArguments[1] = new Variant(id);
                }

                return result;
            }

            // dispatch SecurityGroupFolderType.AddSecurityGroupFolder
            else if (methodHandle.MethodDeclarationId == MethodIds.SecurityGroupFolderType_AddSecurityGroupFolder)
            {
                NodeId id;
                // A single folder-name input is read; a null Variant is passed as a null name.
                StatusCode result = implementation.AddSecurityGroupFolder(context, this, (inputArguments[0].IsNull)?null:inputArguments[0].ToString(), out id);

                if (result.IsGood())
                {
                    outputArguments[0] = new Variant(id);
                }

                return result;
            }

            // dispatch SecurityGroupFolderType.RemoveSecurityGroup
            else if (methodHandle.MethodDeclarationId == MethodIds.SecurityGroupFolderType_RemoveSecurityGroup)
            {
                // Removal returns no outputs, so only the handler's status reaches the caller.
                StatusCode result = implementation.RemoveSecurityGroup(context, this, inputArguments[0].ToNodeId());

                // This evaluation has no effect; the status is returned as the handler gave it.
                result.IsGood();

                return result;
            }

            // dispatch SecurityGroupFolderType.RemoveSecurityGroupFolder
            else if (methodHandle.MethodDeclarationId == MethodIds.SecurityGroupFolderType_RemoveSecurityGroupFolder)
            {
                StatusCode result = implementation.RemoveSecurityGroupFolder(context, this, inputArguments[0].ToNodeId());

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
        public ISecurityGroupFolderMethods SecurityGroupFolderMethods { get; set;}
    }
}
