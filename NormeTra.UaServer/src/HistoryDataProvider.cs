namespace NormeTra.UaServer
{
    #region HistoryReadDataCompleteEventHandler Delegate
    /// <summary>
    /// The callback called when a HistoryRead operation for values completes.
    /// </summary>
    /// <param name="operationHandle">The operation handle.</param>
    /// <param name="callbackData">The data passed when the transaction was started.</param>
    /// <param name="result">The result of the operation.</param>
    /// <param name="doNotBlockThread">if set to true the calling thread must not be blocked.</param>
    public delegate void HistoryReadDataCompleteEventHandler(
        HistoryDataOperationHandle operationHandle,
        object callbackData,
        NormeTra.UaBase.HistoryReadResult result,
        bool doNotBlockThread);
    #endregion

    #region IHistoryDataEnumerator Interface
    /// <summary>
    /// An interface for a class provides access to the historical values for a node.
    /// </summary>
    public interface IHistoryDataEnumerator
    {
        /// <summary>
        /// Moves to the next value.
        /// </summary>
        /// <returns>true if a value is available at the new position.</returns>
        bool MoveNext();

        /// <summary>
        /// Moves to the previous value.
        /// </summary>
        /// <returns>true if a value is available at the new position.</returns>
        bool MoveBack();

        /// <summary>
        /// Resets the enumerator to the specified time.
        /// </summary>
        /// <param name="timestamp">The timestamp.</param>
        void Reset(System.DateTime timestamp);

        /// <summary>
        /// Gets the value at the current position.
        /// </summary>
        /// <returns>The raw data value.</returns>
        NormeTra.UaBase.DataValue GetValue();

        /// <summary>
        /// Gets the modification info for the current position (if any).
        /// </summary>
        /// <returns>The modification info.</returns>
        NormeTra.UaBase.ModificationInfo GetModificationInfo();
    }
    #endregion

    #region IHistoryDataSource Interface
    /// <summary>
    /// An interface for a class that a node can use to implement read history.
    /// </summary>
    public interface IHistoryDataSource
    {
        /// <summary>
        /// Gets the enumerator.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="timestamp">The timestamp.</param>
        /// <returns>The historical data enumerator.</returns>
        IHistoryDataEnumerator GetEnumerator(RequestContext context, System.DateTime timestamp);
    }
    #endregion

    #region IHistoryReadDataManager Interface
    /// <summary>
    /// An interface to an object that provides asynchronous reading of historical values.
    /// </summary>
    public interface IHistoryReadDataManager
    {
        /// <summary>
        /// Begins the a transaction for a HistoryRead Raw, Processing or AtTime operation.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="totalItemCountHint">The total count items that will be read.</param>
        /// <param name="timestampsToReturn">The timestamps to return with the values.</param>
        /// <param name="transactionType">The type of subscription transaction.</param>
        /// <param name="details">The history read modes including the start and end time in case of raw or processed</param>
        /// <param name="callback">The callback to use when the results are available.</param>
        /// <param name="callbackData">Arbitrary data that is returned on the callback.</param>
        /// <param name="handle">A handle for the transaction.</param>
        /// <returns>Good status code if successful.</returns>
        NormeTra.UaBase.StatusCode BeginHistoryReadDataTransaction(
            RequestContext context,
            uint totalItemCountHint,
            NormeTra.UaBase.TimestampsToReturn timestampsToReturn,
            TransactionType transactionType,
            NormeTra.UaBase.HistoryReadDetails details,
            System.Delegate callback,
            object callbackData,
            out HistoryDataTransactionHandle handle);

        /// <summary>
        /// Commits the specified HistoryRead Raw, Processing or AtTime transaction.
        /// </summary>
        /// <param name="transaction">The transaction object callers can use to add items to the transaction.</param>
        void FinishHistoryReadDataTransaction(HistoryDataTransactionHandle transaction);

        /// <summary>
        /// Registers a HistoryRead Raw operation to a transaction.
        /// </summary>
        /// <param name="operationHandle">The operation handle. Callers can supply their own object.</param>
        /// <param name="valueToRead">The settings for the value.</param>
        /// <returns>
        /// Bad_TooManyOperations if too many operations have been registered to the transaction.
        /// Bad_BufferFull if the system is overloaded.
        /// </returns>
        /// <exception cref="UaServices.ServiceResultException">Thrown if parameters are invlaid.</exception>
        NormeTra.UaBase.StatusCode BeginHistoryReadRaw(
            HistoryDataOperationHandle operationHandle,
            NormeTra.UaBase.HistoryReadValueId valueToRead);

        /// <summary>
        /// Registers a HistoryRead Processing operation to a transaction.
        /// </summary>
        /// <param name="operationHandle">The operation handle callers can supply their own object.</param>
        /// <param name="valueToRead">The settings for the value.</param>
        /// <returns>
        /// Bad_TooManyOperations if too many operations have been registered to the transaction.
        /// Bad_BufferFull if the system is overloaded.
        /// </returns>
        /// <exception cref="UaServices.ServiceResultException">Thrown if parameters are invlaid.</exception>
        NormeTra.UaBase.StatusCode BeginHistoryReadProcessed(
            HistoryDataOperationHandle operationHandle,
            NormeTra.UaBase.HistoryReadValueId valueToRead);

        /// <summary>
        /// Registers a HistoryRead AtTime operation to a transaction.
        /// </summary>
        /// <param name="operationHandle">The operation handle callers can supply their own object.</param>
        /// <param name="valueToRead">The settings for the value.</param>
        /// <returns>
        /// Bad_TooManyOperations if too many operations have been registered to the transaction.
        /// Bad_BufferFull if the system is overloaded.
        /// </returns>
        /// <exception cref="UaServices.ServiceResultException">Thrown if parameters are invlaid.</exception>
        NormeTra.UaBase.StatusCode BeginHistoryReadAtTime(
            HistoryDataOperationHandle operationHandle,
            NormeTra.UaBase.HistoryReadValueId valueToRead);
    }
    #endregion




}
