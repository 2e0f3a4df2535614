/*
 * Exposes an address-space file object whose method calls all pass through one dispatcher.
 * GetMethodDispatcher hands every call to DispatchMethod, which handles ExportNamespace itself and
 * sends any other method id to the inherited FileModel dispatcher. The ExportNamespace work is
 * done by whichever IAddressSpaceFileMethods implementation is found when the call arrives.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using NormeTra.UaBase;
using NormeTra.UaServer;

namespace NormeTra.UaServer
{
	[UaTypeDefinitionAttribute(NodeId=11595, 
	    NamespaceUri="http://opcfoundation.org/UA/")]
	public class AddressSpaceFileModel : FileModel, IMethodDispatcher
	{
		#region public constructors 
		public AddressSpaceFileModel () : 
			this((AddressSpaceFileModel)null, (DummyArgument)null)
		{
		}

		/// <summary>
		/// A null template leaves the object as the base constructor built it, because this class
		/// has no state of its own to copy.
		/// </summary>
		public AddressSpaceFileModel(
			AddressSpaceFileModel template, 
			DummyArgument dummy = null) : base(template, null)
		{
			if (template == null)
			{
				return;
			}
		}
		#endregion

		#region public Properties
		#endregion

		#region public methods

	    public override CallMethodEventHandler GetMethodDispatcher(
			RequestContext context,
			NodeId            objectId,
			NodeId            methodId)
		{
			// The context and node ids are not inspected, so every object and method gets the same
			// delegate.
			return new CallMethodEventHandler(DispatchMethod);
		}

        // Dispatches the method to the correct method call
        public override StatusCode DispatchMethod(
            RequestContext context,
            MethodHandle methodHandle,
            IList<Variant> inputArguments,
            List<StatusCode> inputArgumentResults,
            List<Variant> outputArguments)
        {
            // The implementation comes from FileMethods first and this model second; if neither
            // provides it, ExportNamespace is refused.
            IAddressSpaceFileMethods methods = FileMethods as IAddressSpaceFileMethods;
            if (methods == null) methods = this as IAddressSpaceFileMethods;
            // The refusal covers only ExportNamespace, so other method ids still reach the base
            // dispatcher when no implementation is found.
            if (methods == null && methodHandle.MethodDeclarationId == NormeTra.UaBase.MethodIds.AddressSpaceFileType_ExportNamespace) return StatusCodes.BadUserAccessDenied;
            
            if (methodHandle.MethodDeclarationId == NormeTra.UaBase.MethodIds.AddressSpaceFileType_ExportNamespace)
            {
                // ExportNamespace receives only the context and this model; inputArguments are not
                // read and outputArguments stay untouched.
                StatusCode result = methods.ExportNamespace(
                    context,
                    this);
                result.IsGood();
                return result;
            }
            return base.DispatchMethod(context, methodHandle, inputArguments, inputArgumentResults, outputArguments);
        }
		#endregion
	}
}
