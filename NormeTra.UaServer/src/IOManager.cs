namespace NormeTra.UaServer
{
    #region DataChangeEventHandler Delegate
    /// <summary>
    /// A delegate that is used when reporting data changes.
    /// </summary>
    /// <param name="context">The request context.</param>
    /// <param name="itemHandle">The handle for the monitored item the value is being sent to.</param>
    /// <param name="dataValue">The new value.</param>
    /// <param name="doNotBlockThread">if set to true the calling thread must not be blocked.</param>
    public delegate void DataChangeEventHandler(RequestContext context, MonitoredItemHandle itemHandle, NormeTra.UaBase.DataValue dataValue, bool doNotBlockThread);
    #endregion

    #region IIOManager Interface
    /// <summary>
    /// An interface to an object that provides asynchronous read, write and monitoring services.
    /// </summary>
    public interface IIOManager
    {
        #region Transaction Methods
        /// <summary>
        /// Begins the a transaction for Read, Write, DataMonitoredItemCreate, DataMonitoredItemModify,
        /// DataMonitoredItemDelete or DataMonitoredItemSetMode requests.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="totalItemCountHint">The total count items that will be read.</param>
        /// <param name="maxAge">The max age of values to update.</param>
        /// <param name="timestampsToReturn">The timestamps to return with the values.</param>
        /// <param name="transactionType">The type of subscription transaction.</param>
        /// <param name="callback">The callback to use when the results are available.</param>
        /// <param name="callbackData">Arbitrary data that is returned on the callback.</param>
        /// <param name="handle">A handle for the transaction.</param>
        /// <returns>Good status code if successful.</returns>
        NormeTra.UaBase.StatusCode BeginDataTransaction(
            RequestContext context,
            uint totalItemCountHint,
            double maxAge,
            NormeTra.UaBase.TimestampsToReturn timestampsToReturn,
            TransactionType transactionType,
            System.Delegate callback,
            object callbackData,
            out TransactionHandle handle);

        /// <summary>
        /// Commits the specified transaction.
        /// </summary>
        /// <param name="transaction">The transaction object callers can use to add items to the transaction.</param>
        void FinishDataTransaction(TransactionHandle transaction);

        /// <summary>
        /// Registers a Read operation to a transaction.
        /// </summary>
        /// <param name="operationHandle">The operation handle. Callers can supply their own object.</param>
        /// <param name="settings">The settings for the value.</param>
        /// <returns>
        /// Bad_TooManyOperations if too many operations have been registered to the transaction.
        /// Bad_BufferFull if the system is overloaded.
        /// </returns>
        /// <exception cref="UaServices.ServiceResultException">Thrown if parameters are invlaid.</exception>
        NormeTra.UaBase.StatusCode BeginRead(
            NodeAttributeOperationHandle operationHandle,
            NormeTra.UaBase.ReadValueId settings);

        /// <summary>
        /// Registers a Write operation to a transaction.
        /// </summary>
        /// <param name="operationHandle">The operation handle. Callers can supply their own object.</param>
        /// <param name="settings">The settings for the value.</param>
        /// <returns>
        /// Bad_TooManyOperations if too many operations have been registered to the transaction.
        /// Bad_BufferFull if the system is overloaded.
        /// </returns>
        /// <exception cref="UaServices.ServiceResultException">Thrown if parameters are invlaid.</exception>
        NormeTra.UaBase.StatusCode BeginWrite(
            NodeAttributeOperationHandle operationHandle,
            NormeTra.UaBase.WriteValue settings);

        /// <summary>
        /// Registers a start data monitoring operation to a transaction.
        /// </summary>
        /// <param name="operationHandle">The operation handle. Callers can supply their own object.</param>
        /// <param name="monitoredItemId">The unique identifier for the monitored item.</param>
        /// <param name="settings">The settings.</param>
        /// <param name="callback">The callback for data changes.</param>
        /// <returns>Good status code if successful.</returns>
        NormeTra.UaBase.StatusCode BeginStartDataMonitoring(
            NodeAttributeOperationHandle operationHandle,
            uint monitoredItemId,
            NormeTra.UaBase.MonitoredItemCreateRequest settings,
            DataChangeEventHandler callback);

        /// <summary>
        /// Registers a modify data monitoring operation to a transaction.
        /// </summary>
        /// <param name="operationHandle">The operation handle. Callers can supply their own object.</param>
        /// <param name="settings">The settings.</param>
        /// <returns>Good status code if successful.</returns>
        NormeTra.UaBase.StatusCode BeginModifyDataMonitoring(
            MonitoredItemOperationHandle operationHandle,
            NormeTra.UaBase.MonitoredItemModifyRequest settings);

        /// <summary>
        /// Registers a stop data monitoring operation to a transaction.
        /// </summary>
        /// <param name="operationHandle">The operation handle. Callers can supply their own object.</param>
        /// <returns>Good status code if successful.</returns>
        NormeTra.UaBase.StatusCode BeginStopDataMonitoring(
            MonitoredItemOperationHandle operationHandle);

        /// <summary>
        /// Registers a set data monitoring mode operation to a transaction.
        /// </summary>
        /// <param name="operationHandle">The operation handle. Callers can supply their own object.</param>
        /// <param name="monitoringMode">The new monitoring mode.</param>
        /// <param name="parameters">The parameters.</param>
        /// <returns>Good status code if successful.</returns>
        NormeTra.UaBase.StatusCode BeginSetDataMonitoringMode(
            MonitoredItemOperationHandle operationHandle,
            NormeTra.UaBase.MonitoringMode monitoringMode,
            NormeTra.UaBase.MonitoringParameters parameters);
        #endregion

    }
    #endregion




}
