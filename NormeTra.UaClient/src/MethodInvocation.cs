using System;
using System.Collections.Generic;
using NormeTra.UaBase;

namespace NormeTra.UaClient
{
    /// <summary>
    /// Stores metadata associated with a method invocation
    /// </summary>
    public class MethodInvocation
    {
        #region Public Members

        /// <summary>
        /// The id for the object on which the method was invoked.
        /// </summary>
        public NodeId ObjectId
        {
            // The object on which the method is called, which the call request sends with the
            // method id.
            get; set;
        }

        /// <summary>
        /// The id for the method node.
        /// </summary>
        public NodeId MethodId
        {
            // The method node that was invoked on the object.
            get; set;
        }

        /// <summary>
        /// The status code returned by the Call() request.
        /// </summary>
        public StatusCode Error
        {
            // Result of the call as a whole.
            get; set;
        }

        /// <summary>
        /// The input arguments.
        /// </summary>
        public List<Variant> InputArguments
        {
            // Values sent to the method.
            get; set;
        }

        /// <summary>
        /// The result for each input argument.
        /// </summary>
        public StatusCode[] InputArgumentErrors
        {
            // One status for each input argument.
            get; set;
        }

        /// <summary>
        /// The output arguments.
        /// </summary>
        public Variant[] OutputArguments
        {
            // Values returned by the method.
            get; set;
        }

        /// <summary>
        /// User-defined data attached to the object.
        /// </summary>
        public Object UserData
        {
            // Held for the caller; nothing in this class reads it.
            get; set;
        }
        #endregion
    }
}
