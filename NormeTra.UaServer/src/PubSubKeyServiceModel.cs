/*
 * Represents a PubSub key service object node with two child folders, one for key push targets and
 * one for security groups, and routes its GetSecurityGroup and GetSecurityKeys calls to a handler.
 * The server gets DispatchMethod through GetMethodDispatcher. DispatchMethod picks the handler,
 * unpacks the input Variants by position and calls it. It writes the output Variants back only
 * when the handler reports a good status. The copy constructor builds new folder models from the
 * template's folders and leaves absent ones null.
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
    /// The PubSubKeyServiceModel class.
    /// </summary>
    [UaTypeDefinition(NodeId = 15906u, NamespaceUri = "http://opcfoundation.org/UA/")]
	public class PubSubKeyServiceModel : BaseObjectModel, IMethodDispatcher
    {
        #region constructor/destructor
        public PubSubKeyServiceModel() : this(null)
        {
        }
        /// <summary>
        /// The copy gets fresh folder models built from the template's folders rather than the same
        /// instances. A null template, or a null folder on it, leaves the matching property null.
        /// </summary>
        public PubSubKeyServiceModel(PubSubKeyServiceModel template, DummyArgument dummy = null) : base(template, null)
        {
            if (template != null)
            {
                if (template.KeyPushTargets != null)
                {
                    KeyPushTargets = new PubSubKeyPushTargetFolderModel(template.KeyPushTargets);
                }
                if (template.SecurityGroups != null)
                {
                    SecurityGroups = new SecurityGroupFolderModel(template.SecurityGroups);
                }
            }
        }
        #endregion
        
        #region Public Properties
		[UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
		public PubSubKeyPushTargetFolderModel KeyPushTargets { get; set; }
		[UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
		public SecurityGroupFolderModel SecurityGroups { get; set; }
        #endregion

        #region IMethodDispatcher Members
        /// <summary>
        /// The object and method ids are ignored and the same DispatchMethod delegate is returned
        /// every time; the method is chosen later from the method handle.
        /// </summary>
        public virtual CallMethodEventHandler GetMethodDispatcher(RequestContext context, NodeId objectId, NodeId methodId)
        {
            return DispatchMethod;
        }
        public virtual StatusCode DispatchMethod(RequestContext context, MethodHandle methodHandle, IList<Variant> inputArguments, List<StatusCode> inputArgumentResults, List<Variant> outputArguments)
		{
			// The handler set on the property wins. Only when it is null does the object itself
			// serve, if a subclass implements IPubSubKeyServiceMethods. With neither, the call
			// fails with BadUserAccessDenied.
			NormeTra.UaServer.IPubSubKeyServiceMethods objectToCall =
				PubSubKeyServiceMethods;
			if (objectToCall == null)
			{
				objectToCall = this as NormeTra.UaServer.IPubSubKeyServiceMethods;
			}
			if (objectToCall == null)
			{
				return StatusCodes.BadUserAccessDenied;
			}
            if (methodHandle.MethodDeclarationId == MethodIds.PubSubKeyServiceType_GetSecurityGroup)
            {	
			// A null Variant becomes a null group id instead of a string.
			System.String securityGroupId = inputArguments[0].IsNull ? null : inputArguments[0].ToString();
			NodeId groupProperties;		
			StatusCode statusCode = objectToCall.GetSecurityGroup(context,
				this,				securityGroupId,
				out groupProperties				);
			if (statusCode.IsGood())
			{
				outputArguments[0] = new Variant(groupProperties);
			}
			return statusCode;
            }
            if (methodHandle.MethodDeclarationId == MethodIds.PubSubKeyServiceType_GetSecurityKeys)
            {	
			// Inputs are read by position, so group id "g1", starting token 5 and count 3 must
			// arrive at indices 0, 1 and 2.
			System.String securityGroupId = inputArguments[0].IsNull ? null : inputArguments[0].ToString();
			System.UInt32 startingTokenId = inputArguments[1].ToUInt32();
			System.UInt32 requestedKeyCount = inputArguments[2].ToUInt32();
			string securityPolicyUri;
			uint firstTokenId;
			byte[][] keys;
			double timeToNextKey;
			double keyLifetime;		
			StatusCode statusCode = objectToCall.GetSecurityKeys(context,
				this,				securityGroupId,
				startingTokenId,
				requestedKeyCount,
				out securityPolicyUri,
				out firstTokenId,
				out keys,
				out timeToNextKey,
				out keyLifetime				);
			// Outputs are assigned by index, and List<T> does not grow on indexed assignment, so
			// outputArguments must already hold five slots.
			if (statusCode.IsGood())
			{
				outputArguments[0] = new Variant(securityPolicyUri);
				outputArguments[1] = new Variant(firstTokenId);
				// The cast selects the Variant constructor overload that takes a sequence of byte
				// arrays.
				outputArguments[2] = new Variant((IEnumerable<byte[]>)keys);
				outputArguments[3] = new Variant(timeToNextKey);
				outputArguments[4] = new Variant(keyLifetime);
			}
			return statusCode;
            }
			// An unknown method id reaches this line only after a handler was found; without one,
			// BadUserAccessDenied is returned first.
			return StatusCodes.BadMethodInvalid;
		}
        #endregion

		#region Public Properties
		/// <summary>
		/// Object for the PubSubKeyServiceMethods methods.
		/// </summary>
		public IPubSubKeyServiceMethods PubSubKeyServiceMethods { get; set; }
		#endregion
    }
}

#pragma warning restore 1591
