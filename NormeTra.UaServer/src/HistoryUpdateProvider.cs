namespace NormeTra.UaServer
{
    #region HistoryUpdateDataCompleteEventHandler Delegate
    /// <summary>
    /// The callback called when a HistoryUpdate operation for values completes.
    /// </summary>
    /// <param name="operationHandle">The operation handle.</param>
    /// <param name="callbackData">The data passed when the transaction was started.</param>
    /// <param name="result">The result of the operation.</param>
    /// <param name="doNotBlockThread">if set to true the calling thread must not be blocked.</param>
    public delegate void HistoryUpdateDataCompleteEventHandler(
        HistoryDataOperationHandle operationHandle,
        object callbackData,
        NormeTra.UaBase.HistoryUpdateResult result,
        bool doNotBlockThread);
    #endregion

    #region HistoryUpdateEventCompleteEventHandler Delegate
    /// <summary>
    /// The callback called when a HistoryUpdate operation for events completes.
    /// </summary>
    /// <param name="operationHandle">The operation handle.</param>
    /// <param name="callbackData">The data passed when the transaction was started.</param>
    /// <param name="result">The result of the operation.</param>
    /// <param name="doNotBlockThread">if set to true the calling thread must not be blocked.</param>
    public delegate void HistoryUpdateEventCompleteEventHandler(
        HistoryEventOperationHandle operationHandle,
        object callbackData,
        NormeTra.UaBase.HistoryUpdateResult result,
        bool doNotBlockThread);
    #endregion

    #region IHistoryUpdateDataManager Interface
    /// <summary>
    /// An interface to an object that provides asynchronous updating of values.
    /// </summary>
    public interface IHistoryUpdateDataManager
    {
        /// <summary>
        /// Begins the a transaction for a HistoryUpdate operation (update raw, update processed,
        /// update at time, delete raw or delete at time).
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="totalItemCountHint">The total count items that will be read.</param>
        /// <param name="transactionType">The type of subscription transaction.</param>
        /// <param name="callback">The callback to use when the results are available.</param>
        /// <param name="callbackData">Arbitrary data that is returned on the callback.</param>
        /// <param name="handle">A handle for the transaction.</param>
        /// <returns>Good status code if successful.</returns>
        NormeTra.UaBase.StatusCode BeginHistoryUpdateDataTransaction(
            RequestContext context,
            uint totalItemCountHint,
            TransactionType transactionType,
            System.Delegate callback,
            object callbackData,
            out HistoryDataTransactionHandle handle);

        /// <summary>
        /// Commits the specified HistoryUpdate operation (update raw, update processed,
        /// update at time, delete raw or delete at time).
        /// </summary>
        /// <param name="transaction">The transaction object callers can use to add items to the transaction.</param>
        void FinishHistoryUpdateDataTransaction(HistoryDataTransactionHandle transaction);

        /// <summary>
        /// Registers an UpdateData operation to a transaction.
        /// </summary>
        /// <param name="operationHandle">The operation handle. Callers can supply their own object.</param>
        /// <param name="details">The update details.</param>
        /// <returns>
        /// Bad_TooManyOperations if too many operations have been registered to the transaction.
        /// Bad_BufferFull if the system is overloaded.
        /// </returns>
        /// <exception cref="UaServices.ServiceResultException">Thrown if parameters are invlaid.</exception>
        NormeTra.UaBase.StatusCode BeginHistoryUpdateData(
            HistoryDataOperationHandle operationHandle,
            NormeTra.UaBase.UpdateDataDetails details);

        /// <summary>
        /// Registers an UpdateStructureData operation to a transaction.
        /// </summary>
        /// <param name="operationHandle">The operation handle. Callers can supply their own object.</param>
        /// <param name="details">The update details.</param>
        /// <returns>
        /// Bad_TooManyOperations if too many operations have been registered to the transaction.
        /// Bad_BufferFull if the system is overloaded.
        /// </returns>
        /// <exception cref="UaServices.ServiceResultException">Thrown if parameters are invlaid.</exception>
        NormeTra.UaBase.StatusCode BeginHistoryUpdateStructureData(
            HistoryDataOperationHandle operationHandle,
            NormeTra.UaBase.UpdateStructureDataDetails details);

        /// <summary>
        /// Registers a DeleteRawModified operation to a transaction.
        /// </summary>
        /// <param name="operationHandle">The operation handle. Callers can supply their own object.</param>
        /// <param name="details">The delete details.</param>
        /// <returns>
        /// Bad_TooManyOperations if too many operations have been registered to the transaction.
        /// Bad_BufferFull if the system is overloaded.
        /// </returns>
        /// <exception cref="UaServices.ServiceResultException">Thrown if parameters are invlaid.</exception>
        NormeTra.UaBase.StatusCode BeginHistoryDeleteRaw(
            HistoryDataOperationHandle operationHandle,
            NormeTra.UaBase.DeleteRawModifiedDetails details);

        /// <summary>
        /// Registers a DeleteAtTime operation to a transaction.
        /// </summary>
        /// <param name="operationHandle">The operation handle. Callers can supply their own object.</param>
        /// <param name="details">The delete details.</param>
        /// <returns>
        /// Bad_TooManyOperations if too many operations have been registered to the transaction.
        /// Bad_BufferFull if the system is overloaded.
        /// </returns>
        /// <exception cref="UaServices.ServiceResultException">Thrown if parameters are invlaid.</exception>
        NormeTra.UaBase.StatusCode BeginHistoryDeleteAtTime(
            HistoryDataOperationHandle operationHandle,
            NormeTra.UaBase.DeleteAtTimeDetails details);
    }
    #endregion

    #region IHistoryUpdateEventManager Interface
    /// <summary>
    /// An interface to an object that provides asynchronous access to operations for updating historical events.
    /// </summary>
    public interface IHistoryUpdateEventManager
    {
        /// <summary>
        /// Begins the a transaction for a HistoryUpdate operation for events.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="totalItemCountHint">The total count items that will be read.</param>
        /// <param name="transactionType">The type of subscription transaction.</param>
        /// <param name="callback">The callback to use when the results are available.</param>
        /// <param name="callbackData">Arbitrary data that is returned on the callback.</param>
        /// <param name="handle">A handle for the transaction.</param>
        /// <returns>Good status code if successful.</returns>
        NormeTra.UaBase.StatusCode BeginHistoryUpdateEventTransaction(
            RequestContext context,
            uint totalItemCountHint,
            TransactionType transactionType,
            System.Delegate callback,
            object callbackData,
            out HistoryEventTransactionHandle handle);

        /// <summary>
        /// Commits the specified HistoryUpdate transaction for events.
        /// </summary>
        /// <param name="transaction">The transaction object callers can use to add items to the transaction.</param>
        void FinishHistoryUpdateEventTransaction(HistoryEventTransactionHandle transaction);

        /// <summary>
        /// Registers a History UpdateEvent operation to a transaction.
        /// </summary>
        /// <param name="operationHandle">The operation handle. Callers can supply their own object.</param>
        /// <param name="settings">The settings for the item at.</param>
        /// <returns>
        /// Bad_TooManyOperations if too many operations have been registered to the transaction.
        /// Bad_BufferFull if the system is overloaded.
        /// </returns>
        /// <exception cref="UaServices.ServiceResultException">Thrown if parameters are invlaid.</exception>
        NormeTra.UaBase.StatusCode BeginHistoryUpdateEvent(
            HistoryEventOperationHandle operationHandle,
            NormeTra.UaBase.UpdateEventDetails settings);

        /// <summary>
        /// Registers a History DeleteEvent operation to a transaction.
        /// </summary>
        /// <param name="operationHandle">The operation handle. Callers can supply their own object.</param>
        /// <param name="settings">The settings for the item at.</param>
        /// <returns>
        /// Bad_TooManyOperations if too many operations have been registered to the transaction.
        /// Bad_BufferFull if the system is overloaded.
        /// </returns>
        /// <exception cref="UaServices.ServiceResultException">Thrown if parameters are invlaid.</exception>
        NormeTra.UaBase.StatusCode BeginHistoryDeleteEvent(
            HistoryEventOperationHandle operationHandle,
            NormeTra.UaBase.DeleteEventDetails settings);
    }
    #endregion

}
