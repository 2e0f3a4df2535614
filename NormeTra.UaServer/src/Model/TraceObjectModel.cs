/*
 * Routes calls on the trace object's methods to an ITraceObjectMethods implementation: the one
 * assigned to TraceObjectMethods, or else the model itself if it implements that interface.
 */
using System;
using System.Collections.Generic;
using NormeTra.UaBase;

namespace NormeTra.UaServer.Model
{
    public class TraceObjectModel : BaseObjectModel, IMethodDispatcher
    {

        #region Constructors, Destructor, Initialization

        public TraceObjectModel():this(null) { }

        public TraceObjectModel(TraceObjectModel template)
            : base(template, default(DummyArgument))
        {
        }
        #endregion

        #region IMethodDispatcher Members

        /// <summary>
        /// Returns the same handler for any object or method id; DispatchMethod tells the methods
        /// apart.
        /// </summary>
        public virtual CallMethodEventHandler GetMethodDispatcher(RequestContext context, NodeId objectId, NodeId methodId)
        {
            return DispatchMethod;
        }

        public virtual StatusCode DispatchMethod(
            RequestContext context,
            MethodHandle methodHandle,
            IList<Variant> inputArguments,
            List<StatusCode> inputArgumentResults,
            List<Variant> outputArguments)
        {
            // An assigned TraceObjectMethods takes precedence over the model itself; with neither,
            // every call reports BadNotImplemented.
            var impl = TraceObjectMethods ?? this as ITraceObjectMethods;
            if (impl == null) return StatusCodes.BadNotImplemented;

            // Ids are matched by string identifier in namespace index 1, and arguments are read by
            // position; any other declaration ends in BadMethodInvalid.
            if (methodHandle.MethodDeclarationId.Equals(new NodeId("Server.Trace.SetTraceLevel", 1)))
            {
                return impl.SetTraceLevel(context, this,
                    inputArguments[0].ToBoolean(),
                    (TraceLevel)inputArguments[1].ToInt32());
            }
            if (methodHandle.MethodDeclarationId.Equals(new NodeId("Server.Trace.Configure", 1)))
            {
                return impl.Configure(context, this,
                    inputArguments[0].ToUInt32(),
                    inputArguments[1].ToByte(),
                    inputArguments[2].ToBoolean());
            }

            return StatusCodes.BadMethodInvalid;
        }

        public ITraceObjectMethods TraceObjectMethods { get; set; }

        #endregion
    }
}
