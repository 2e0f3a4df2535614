/*
 * Holds a security group object node's key lifetime, future and past key counts, group id and
 * security policy URI, and routes its ForceKeyRotation and InvalidateKeys calls to a handler. Each
 * value lives in a private field written through SetField with the property name.
 * GetMethodDispatcher returns DispatchMethod, which picks the handler from the
 * SecurityGroupMethods property or the object itself. It then calls one of the two methods,
 * neither of which takes inputs or fills outputs, and returns the handler's status as is.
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
    /// The SecurityGroupModel class.
    /// </summary>
    [UaTypeDefinition(NodeId = 15471u, NamespaceUri = "http://opcfoundation.org/UA/")]
	public class SecurityGroupModel : BaseObjectModel, IMethodDispatcher
    {
        #region constructor/destructor
        public SecurityGroupModel() : this(null)
        {
        }
        /// <summary>
        /// Values are copied through the property setters, so each one passes through SetField as
        /// any later change would. With a null template the three numbers stay zero and both
        /// strings stay null.
        /// </summary>
        public SecurityGroupModel(SecurityGroupModel template, DummyArgument dummy = null) : base(template, null)
        {
            if (template != null)
            {
                KeyLifetime = template.KeyLifetime;
                MaxFutureKeyCount = template.MaxFutureKeyCount;
                MaxPastKeyCount = template.MaxPastKeyCount;
				// String.Clone returns the same instance; since strings cannot change, the copy
				// still behaves as independent.
				SecurityGroupId = template.SecurityGroupId == null ? null : template.SecurityGroupId.Clone() as string;
				SecurityPolicyUri = template.SecurityPolicyUri == null ? null : template.SecurityPolicyUri.Clone() as string;
            }
        }
        #endregion
        
        #region Private Fields
        /// <summary>
        /// The backing fields are private and written in this class only by the setters below, so
        /// they start at zero or null until set.
        /// </summary>
        private double m_KeyLifetime;
        private uint m_MaxFutureKeyCount;
        private uint m_MaxPastKeyCount;
        private string m_SecurityGroupId;
        private string m_SecurityPolicyUri;
        #endregion
        
        #region Public Properties
		[UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
		public double KeyLifetime
		{
			get
			{
				return m_KeyLifetime;
			}
		
			set
			{
				// The double is passed on as given; no range test on the lifetime is made in this
				// class.
				SetField<double>(ref m_KeyLifetime, value, "KeyLifetime");
			}
		}
		[UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
		public uint MaxFutureKeyCount
		{
			get
			{
				return m_MaxFutureKeyCount;
			}
		
			set
			{
				SetField<uint>(ref m_MaxFutureKeyCount, value, "MaxFutureKeyCount");
			}
		}
		[UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
		public uint MaxPastKeyCount
		{
			get
			{
				return m_MaxPastKeyCount;
			}
		
			set
			{
				SetField<uint>(ref m_MaxPastKeyCount, value, "MaxPastKeyCount");
			}
		}
		[UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
		public string SecurityGroupId
		{
			get
			{
				return m_SecurityGroupId;
			}
		
			set
			{
				SetField<string>(ref m_SecurityGroupId, value, "SecurityGroupId");
			}
		}
		[UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
		public string SecurityPolicyUri
		{
			get
			{
				return m_SecurityPolicyUri;
			}
		
			set
			{
				SetField<string>(ref m_SecurityPolicyUri, value, "SecurityPolicyUri");
			}
		}
        #endregion

        #region IMethodDispatcher Members
        /// <summary>
        /// The same dispatcher comes back for every object and method id; the method handle decides
        /// later.
        /// </summary>
        public virtual CallMethodEventHandler GetMethodDispatcher(RequestContext context, NodeId objectId, NodeId methodId)
        {
            return DispatchMethod;
        }
        public virtual StatusCode DispatchMethod(RequestContext context, MethodHandle methodHandle, IList<Variant> inputArguments, List<StatusCode> inputArgumentResults, List<Variant> outputArguments)
		{
			// The property's handler wins; otherwise a subclass implementing ISecurityGroupMethods
			// serves. With neither, BadUserAccessDenied is returned before any method id is
			// compared.
			NormeTra.UaServer.ISecurityGroupMethods objectToCall =
				SecurityGroupMethods;
			if (objectToCall == null)
			{
				objectToCall = this as NormeTra.UaServer.ISecurityGroupMethods;
			}
			if (objectToCall == null)
			{
				return StatusCodes.BadUserAccessDenied;
			}
            if (methodHandle.MethodDeclarationId == MethodIds.SecurityGroupType_ForceKeyRotation)
            {				
			// The handler receives only the request context and this group; inputArguments and
			// outputArguments are left untouched.
			StatusCode statusCode = objectToCall.ForceKeyRotation(context,
				this				);
			return statusCode;
            }
            if (methodHandle.MethodDeclarationId == MethodIds.SecurityGroupType_InvalidateKeys)
            {				
			StatusCode statusCode = objectToCall.InvalidateKeys(context,
				this				);
			return statusCode;
            }
			// Any other method id ends here, after a handler was found.
			return StatusCodes.BadMethodInvalid;
		}
        #endregion

		#region Public Properties
		/// <summary>
		/// Object for the SecurityGroupMethods methods.
		/// </summary>
		public ISecurityGroupMethods SecurityGroupMethods { get; set; }
		#endregion
    }
}

#pragma warning restore 1591
