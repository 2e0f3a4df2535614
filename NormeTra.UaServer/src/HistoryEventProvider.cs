namespace NormeTra.UaServer
{
    #region HistoryReadEventCompleteEventHandler Delegate
    /// <summary>
    /// The callback called when a HistoryRead operation for events completes.
    /// </summary>
    /// <param name="operationHandle">The operation handle.</param>
    /// <param name="callbackData">The data passed when the transaction was started.</param>
    /// <param name="result">The result of the operation.</param>
    /// <param name="doNotBlockThread">if set to true the calling thread must not be blocked.</param>
    public delegate void HistoryReadEventCompleteEventHandler(
        HistoryEventOperationHandle operationHandle,
        object callbackData,
        NormeTra.UaBase.HistoryReadResult result,
        bool doNotBlockThread);
    #endregion

    #region IHistoryReadEventManager Interface
    /// <summary>
    /// An interface to an object that provides asynchronous reading of historical events.
    /// </summary>
    public interface IHistoryReadEventManager
    {
        /// <summary>
        /// Begins the a transaction for a HistoryRead Event operation.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="totalItemCountHint">The total count items that will be read.</param>
        /// <param name="transactionType">The type of subscription transaction.</param>
        /// <param name="details">The details for the event read operation.</param>
        /// <param name="callback">The callback to use when the results are available.</param>
        /// <param name="callbackData">Arbitrary data that is returned on the callback.</param>
        /// <param name="handle">A handle for the transaction.</param>
        /// <returns>Good status code if successful.</returns>
        NormeTra.UaBase.StatusCode BeginHistoryReadEventTransaction(
            RequestContext context,
            uint totalItemCountHint,
            TransactionType transactionType,
            NormeTra.UaBase.ReadEventDetails details,
            System.Delegate callback,
            object callbackData,
            out HistoryEventTransactionHandle handle);

        /// <summary>
        /// Commits the specified event read operation.
        /// </summary>
        /// <param name="transaction">The transaction object callers can use to add items to the transaction.</param>
        void FinishHistoryReadEventTransaction(HistoryEventTransactionHandle transaction);

        /// <summary>
        /// Registers a read event operation to a transaction.
        /// </summary>
        /// <param name="operationHandle">The operation handle. Callers can supply their own object.</param>
        /// <param name="notifierToRead">The node id of the notifier to read.</param>
        /// <returns>
        /// Bad_TooManyOperations if too many operations have been registered to the transaction.
        /// Bad_BufferFull if the system is overloaded.
        /// </returns>
        /// <exception cref="UaServices.ServiceResultException">Thrown if parameters are invlaid.</exception>
        NormeTra.UaBase.StatusCode BeginHistoryReadEvent(
            HistoryEventOperationHandle operationHandle,
            NormeTra.UaBase.HistoryReadValueId notifierToRead);
    }
    #endregion




}
