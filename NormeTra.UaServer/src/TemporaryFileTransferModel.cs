/*
 * Routes calls of three object methods to an implementor. The server asks GetMethodDispatcher for
 * a handler and gets DispatchMethod, which picks the call by method declaration id, unpacks the
 * inputs, calls the implementor and writes its out values into the output list on success. The
 * implementor is the TemporaryFileTransferMethods property when set, otherwise this object if a
 * derived class implements the interface. ClientProcessingTimeout is a setting copied from a
 * template.
 */
#region Using Directives

using System.Collections;
using System.Collections.Generic;
using NormeTra.UaBase;

#endregion

namespace NormeTra.UaServer
{
    /// <summary>
    /// A generic temporary file transfer object.
    /// </summary>
    [UaTypeDefinition(NodeId = 15744, NamespaceUri = UaBase.Namespaces.OpcUa)]
    public class TemporaryFileTransferModel : BaseObjectModel, IMethodDispatcher
    {
        #region Private Fields

        private double m_ClientProcessingTimeout;
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes the instance with the default values.
        /// </summary>
        public TemporaryFileTransferModel() : this(null)
        {
        }

        /// <summary>
        /// Initializes the instance from a template.
        /// </summary>
        public TemporaryFileTransferModel(TemporaryFileTransferModel template, DummyArgument dummy = null) : base(template)
        {
            // Only the timeout is copied; TemporaryFileTransferMethods is not, so a copy has no
            // custom implementor until one is assigned.
            if (template != null)
            {
                this.ClientProcessingTimeout = template.ClientProcessingTimeout;
            }
        }

        #endregion

        #region Public Properties

        [UaInstanceDeclaration(NamespaceUri = UaBase.Namespaces.OpcUa)]
        public double ClientProcessingTimeout
        {
            get 
            {
                return this.m_ClientProcessingTimeout;
            }

            set
            {
                this.SetField<double>(ref this.m_ClientProcessingTimeout, value, nameof(ClientProcessingTimeout));
            }
        }

        /// <summary>
        /// The object implementing the TemporaryFileTransferType methods.
        /// </summary>
        public ITemporaryFileTransferMethods TemporaryFileTransferMethods { get; set; }

        #endregion

        #region IMethodDispatcher Members

        /// <summary>
        /// Returns a method dispatcher for this method.
        /// </summary>
        public virtual CallMethodEventHandler GetMethodDispatcher(
            RequestContext context,
            NodeId    objectId,
            NodeId    methodId)
        {
            // Returns the same handler for every object and method id; the choice between methods
            // is made inside DispatchMethod.
            return this.DispatchMethod;
        }

        /// <summary>
        /// Dispatches a method to implementor defined methods.
        /// </summary>
        public virtual StatusCode DispatchMethod(
            RequestContext context,
            MethodHandle   methodHandle,
            IList<Variant> inputArguments,
            List<StatusCode> inputArgumentResults,
            List<Variant>  outputArguments)
        {
            // check for custom implementor.
            var implementor = this.TemporaryFileTransferMethods;

            // SDK compiled functionality can be used as a fallback implementor, when no custom implementation.
            if (implementor == null)
            {
                // Falls back to this instance, which works only when a derived class implements
                // ITemporaryFileTransferMethods; otherwise the as cast yields null.
                implementor = this as ITemporaryFileTransferMethods;
            }

            if (implementor == null)
            {
                // With no implementor every call is refused before the method id is examined.
                return StatusCodes.BadUserAccessDenied;
            }

            if (methodHandle.MethodDeclarationId == MethodIds.TemporaryFileTransferType_CloseAndCommit)
            {
                NodeId result;

                // The first input is converted to uint and passed with this object; the code
                // relies on inputArguments holding at least one element.
                StatusCode error = implementor.CloseAndCommit(
                    context,
                    this,
                    inputArguments[0].ToUInt32(),
                    out result);

                // Outputs are written by index and only on a good status, so outputArguments must
                // already hold one slot; on failure the slots are left as they were.
                if (error.IsGood())
                {
                    outputArguments[0] = new Variant(result);
                }

                return error;
            }

            if (methodHandle.MethodDeclarationId == MethodIds.TemporaryFileTransferType_GenerateFileForRead)
            {
                NodeId fileNodeId;
                uint fileHandle;
                NodeId putMethodNodeId;

                // Here the first input is passed on as a Variant without conversion.
                StatusCode error = implementor.GenerateFileForRead(
                    context,
                    this,
                    inputArguments[0],
                    out fileNodeId,
                    out fileHandle,
                    out putMethodNodeId);

                if (error.IsGood())
                {
                    outputArguments[0] = new Variant(fileNodeId);
                    outputArguments[1] = new Variant(fileHandle);
                    // Three slots are written, so the caller must have sized outputArguments to at
                    // least three.
                    outputArguments[2] = new Variant(putMethodNodeId);
                }

                return error;
            }

            if (methodHandle.MethodDeclarationId == MethodIds.TemporaryFileTransferType_GenerateFileForWrite)
            {
                NodeId fileNodeId;
                uint fileHandle;

                StatusCode error = implementor.GenerateFileForWrite(
                    context,
                    this,
                    inputArguments[0],
                    out fileNodeId,
                    out fileHandle);

                if (error.IsGood())
                {
                    outputArguments[0] = new Variant(fileNodeId);
                    // Two slots are needed for this method.
                    outputArguments[1] = new Variant(fileHandle);
                }

                return error;
            }

            // Any other method id ends here with BadMethodInvalid.
            return StatusCodes.BadMethodInvalid;
        }
        #endregion
    }
}
