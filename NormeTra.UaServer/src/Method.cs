namespace NormeTra.UaServer
{
    #region CallCompleteEventHandler Delegate
    /// <summary>
    /// The callback called when a method call completes.
    /// </summary>
    public delegate void CallCompleteEventHandler(MethodOperationHandle handle, object callbackData, NormeTra.UaBase.CallMethodResult result, bool doNotBlockThread);
    #endregion

    #region CallMethodEventHandler Delegate
    /// <summary>
    /// A function that is called to process a syncronous method call.
    /// </summary>
    /// <param name="context">The request context.</param>
    /// <param name="methodHandle">The method handle.</param>
    /// <param name="inputArguments">The input arguments.</param>
    /// <param name="inputArgumentResults">The input argument results.</param>
    /// <param name="outputArguments">The output arguments.</param>
    /// <returns>Any error.</returns>
    public delegate NormeTra.UaBase.StatusCode CallMethodEventHandler(
        RequestContext context,
        MethodHandle methodHandle,
        System.Collections.Generic.IList<NormeTra.UaBase.Variant> inputArguments,
        System.Collections.Generic.List<NormeTra.UaBase.StatusCode> inputArgumentResults,
        System.Collections.Generic.List<NormeTra.UaBase.Variant> outputArguments);
    #endregion

    #region CallAsyncMethodEventHandler Delegate
    /// <summary>
    /// A function that is called to process an async method call.
    /// </summary>
    /// <param name="context">The request context.</param>
    /// <param name="methodHandle">The method handle.</param>
    /// <param name="inputArguments">The input arguments.</param>
    /// <returns>Any error.</returns>
    public delegate System.Threading.Tasks.Task<NormeTra.UaBase.CallMethodResult> CallAsyncMethodEventHandler(
        RequestContext context,
        MethodHandle methodHandle,
        System.Collections.Generic.IList<NormeTra.UaBase.Variant> inputArguments);
    #endregion

    #region IMethodDispatcher Interface
    /// <summary>
    /// An interface to an object that returns the handlers for synchronous method calls.
    /// </summary>
    public interface IMethodDispatcher
    {
        /// <summary>
        /// Called synchronously when a method call is received by the Node Manager.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="objectId">The object id.</param>
        /// <param name="methodId">The method id.</param>
        /// <returns>The the handler for the method call if it is accessible to the caller.</returns>
        /// <exception cref="UaServices.ServiceResultException"></exception>
        CallMethodEventHandler GetMethodDispatcher(RequestContext context, NormeTra.UaBase.NodeId objectId, NormeTra.UaBase.NodeId methodId);
    }
    #endregion

    #region IAsyncMethodDispatcher Interface
    /// <summary>
    /// An interface to an object that returns the handlers for asynchronous method calls.
    /// </summary>
    public interface IAsyncMethodDispatcher
    {
        /// <summary>
        /// Called asynchronously when a method call is received by the Node Manager.
        /// Started methods are added to a queue keyed by the session and channel.
        /// When later responses come for the same session/channel they will cause
        /// the queue to be processed.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="objectId">The object id.</param>
        /// <param name="methodId">The method id.</param>
        /// <returns>The the handler for the method call if it is accessible to the caller.</returns>
        /// <exception cref="UaServices.ServiceResultException"></exception>
        CallAsyncMethodEventHandler GetAsyncMethodDispatcher(RequestContext context, NormeTra.UaBase.NodeId objectId, NormeTra.UaBase.NodeId methodId);
    }
    #endregion

    #region IMethodManager Interface
    /// <summary>
    /// An interface to an object that handles a batch of asynchronous method calls.
    /// </summary>
    public interface IMethodManager
    {
        #region Call Methods
        /// <summary>
        /// Begins the a transaction for Call requests.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="totalItemCountHint">The total count items that will be read.</param>
        /// <param name="callback">The callback to use when the results are available.</param>
        /// <param name="callbackData">Arbitrary data that is returned on the callback.</param>
        /// <param name="handle">A handle for the transaction.</param>
        /// <returns>Good status code if successful.</returns>
        NormeTra.UaBase.StatusCode BeginCallTransaction(
            RequestContext context,
            uint totalItemCountHint,
            CallCompleteEventHandler callback,
            object callbackData,
            out TransactionHandle handle);

        /// <summary>
        /// Commits the specified transaction.
        /// </summary>
        /// <param name="transaction">The transaction object callers can use to add items to the transaction.</param>
        void FinishCallTransaction(TransactionHandle transaction);

        /// <summary>
        /// Registers a Call operation to a transaction.
        /// </summary>
        /// <param name="operationHandle">The operation handle. Callers can supply their own object.</param>
        /// <param name="inputArguments">The input arguments for the method.</param>
        /// <returns>
        /// Bad_TooManyOperations if too many operations have been registered to the transaction.
        /// Bad_BufferFull if the system is overloaded.
        /// </returns>
        /// <exception cref="UaServices.ServiceResultException">Thrown if parameters are invlaid.</exception>
        NormeTra.UaBase.StatusCode BeginCall(
            MethodOperationHandle operationHandle,
            System.Collections.Generic.IList<NormeTra.UaBase.Variant> inputArguments);

        #endregion
    }
    #endregion

}
