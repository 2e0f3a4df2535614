/*
 * Represents a role set object node whose AddRole and RemoveRole calls are forwarded to a handler.
 * GetMethodDispatcher returns DispatchMethod. DispatchMethod takes the handler from the
 * RoleSetMethods property, or else from the object itself when it implements IRoleSetMethods. It
 * then converts the input Variants by position and returns the handler's status.
 */
#pragma warning disable 1591

#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using NormeTra.UaBase;
#endregion

namespace NormeTra.UaServer
{
    /// <summary>
    /// The RoleSetModel class.
    /// </summary>
    [UaTypeDefinition(NodeId = 15607u, NamespaceUri = "http://opcfoundation.org/UA/")]
	public class RoleSetModel : BaseObjectModel, IMethodDispatcher
    {
        #region constructor/destructor
        public RoleSetModel() : this(null)
        {
        }
        /// <summary>
        /// The template goes only to the base class; this constructor assigns no handler of its
        /// own.
        /// </summary>
        public RoleSetModel(RoleSetModel template, DummyArgument dummy = null) : base(template, null)
        {
        }
        #endregion

        #region IMethodDispatcher Members
        public virtual CallMethodEventHandler GetMethodDispatcher(RequestContext context, NodeId objectId, NodeId methodId)
        {
            return DispatchMethod;
        }
        public virtual StatusCode DispatchMethod(RequestContext context, MethodHandle methodHandle, IList<Variant> inputArguments, List<StatusCode> inputArgumentResults, List<Variant> outputArguments)
		{
			// Without a handler, BadUserAccessDenied is returned before the method id is checked,
			// so even an unknown method gets that status.
			NormeTra.UaServer.IRoleSetMethods objectToCall =
				RoleSetMethods;
			if (objectToCall == null)
			{
				objectToCall = this as NormeTra.UaServer.IRoleSetMethods;
			}
			if (objectToCall == null)
			{
				return StatusCodes.BadUserAccessDenied;
			}
            if (methodHandle.MethodDeclarationId == MethodIds.RoleSetType_AddRole)
            {	
			// Both string inputs map a null Variant to null, so a role name "Operator" with a null
			// rule passes ("Operator", null) to AddRole.
			System.String roleName = inputArguments[0].IsNull ? null : inputArguments[0].ToString();
			System.String identityMappingRuleString = inputArguments[1].IsNull ? null : inputArguments[1].ToString();
			NodeId role;		
			StatusCode statusCode = objectToCall.AddRole(context,
				this,				roleName,
				identityMappingRuleString,
				out role				);
			if (statusCode.IsGood())
			{
				// The new role's node id goes into the first output slot, which the caller must
				// have allocated, and only on a good status.
				outputArguments[0] = new Variant(role);
			}
			return statusCode;
            }
            if (methodHandle.MethodDeclarationId == MethodIds.RoleSetType_RemoveRole)
            {	
			// RemoveRole has no outputs, so its status is the whole result.
			NodeId roleNodeId = inputArguments[0].ToNodeId();
			StatusCode statusCode = objectToCall.RemoveRole(context,
				this,				roleNodeId				);
			return statusCode;
            }
			return StatusCodes.BadMethodInvalid;
		}
        #endregion

		#region Public Properties
		/// <summary>
		/// Object for the RoleSetMethods methods.
		/// </summary>
		public IRoleSetMethods RoleSetMethods { get; set; }
		#endregion
    }
}

#pragma warning restore 1591
