namespace NormeTra.UaServer
{
    #region GetHistoryEventHandleEventHandler Delegate
    /// <summary>
    /// A delegate for a function that should be invoked to get a HistoryEventHandle for a node in the GetHistoryEventHandle method.
    /// </summary>
    public delegate NormeTra.UaBase.StatusCode GetHistoryEventHandleEventHandler(
        RequestContext context,
        NormeTra.UaBase.NodeId notifierId,
        out HistoryEventHandle handle);
    #endregion

    #region EventNotificationEventHandler Delegate
    /// <summary>
    /// A delegate that is used when reporting event notifications.
    /// </summary>
    /// <param name="context">The request context.</param>
    /// <param name="itemHandle">The handle for the monitored item the event is being sent to.</param>
    /// <param name="e">The event.</param>
    /// <param name="doNotBlockThread">if set to false and callback functions are registered
    /// to events the calling thread will be blocked until all events are delivered.</param>
    public delegate void EventNotificationEventHandler(RequestContext context, MonitoredItemHandle itemHandle, GenericEvent e, bool doNotBlockThread);
    #endregion

    #region IEventManager Interface
    /// <summary>
    /// An interface to the an object that provides event monitoring services.
    /// </summary>
    public interface IEventManager
    {
        #region Event Handling Functions

        /// <summary>
        /// Begins the a transaction for a STart, Stop, Modify or SetMode operation.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="totalItemCountHint">The total count items that will be read.</param>
        /// <param name="transactionType">The type of subscription transaction.</param>
        /// <param name="callback">The callback to use when the results are available.</param>
        /// <param name="callbackData">Arbitrary data that is returned on the callback.</param>
        /// <param name="handle">A handle for the transaction.</param>
        /// <returns>Good status code if successful.</returns>
        NormeTra.UaBase.StatusCode BeginEventTransaction(
            RequestContext context,
            uint totalItemCountHint,
            TransactionType transactionType,
            System.Delegate callback,
            object callbackData,
            out TransactionHandle handle);

        /// <summary>
        /// Commits the specified transaction.
        /// </summary>
        /// <param name="transaction">The transaction object callers can use to add items to the transaction.</param>
        void FinishEventTransaction(TransactionHandle transaction);

        /// <summary>
        /// Called to start the event monitoring.
        /// </summary>
        /// <param name="operationHandle">A handle for the operation.</param>
        /// <param name="settings">Settings for the monitored item.</param>
        /// <param name="monitoredItemId">The unique identifier for the monitored item.</param>
        /// <param name="callback">The callback for events.</param>
        /// <returns>Good status code if successful.</returns>
        NormeTra.UaBase.StatusCode BeginStartEventMonitoring(
            NotifierOperationHandle operationHandle,
            NormeTra.UaBase.MonitoredItemCreateRequest settings,
            uint monitoredItemId,
            EventNotificationEventHandler callback);

        /// <summary>
        /// Called to modify an event monitored item.
        /// </summary>
        /// <param name="operationHandle">A handle for the operation.</param>
        /// <param name="settings">The settings to use.</param>
        /// <returns>Good status code if successful.</returns>
        NormeTra.UaBase.StatusCode BeginModifyEventMonitoring(
            MonitoredItemOperationHandle operationHandle,
            NormeTra.UaBase.MonitoredItemModifyRequest settings);

        /// <summary>
        /// Called to stop an event monitored item.
        /// </summary>
        /// <param name="operationHandle">A handle for the operation.</param>
        /// <returns>Good status code if successful.</returns>
        NormeTra.UaBase.StatusCode BeginStopEventMonitoring(MonitoredItemOperationHandle operationHandle);

        /// <summary>
        /// Called to set a monitoring mode for an event monitored item.
        /// </summary>
        /// <param name="operationHandle">A handle for the operation.</param>
        /// <param name="monitoringMode">Thenew monitoring mode.</param>
        /// <param name="parameters">The new parameters.</param>
        /// <returns>Good status code if successful.</returns>
        NormeTra.UaBase.StatusCode BeginSetEventMonitoringMode(
            MonitoredItemOperationHandle operationHandle,
            NormeTra.UaBase.MonitoringMode monitoringMode,
            NormeTra.UaBase.MonitoringParameters parameters);

        /// <summary>
        /// Called when event monitoring starts for a node.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="notifierId">The node identifier.</param>
        /// <param name="itemHandle">The monitored item handle.</param>
        /// <param name="parameters">The monitoring parameters.</param>
        /// <param name="callback">The callback to invoke when events occur.</param>
        void EventMonitoringStarted(
            RequestContext context,
            NormeTra.UaBase.NodeId notifierId,
            MonitoredItemHandle itemHandle,
            NormeTra.UaBase.MonitoringParameters parameters,
            EventNotificationEventHandler callback);

        /// <summary>
        /// Called when the the parameters for a monitored item are changed.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="notifierId">The node identifier.</param>
        /// <param name="itemHandle">The monitored item handle.</param>
        /// <param name="parameters">The new monitoring parameters.</param>
        void EventMonitoringModified(
            RequestContext context,
            NormeTra.UaBase.NodeId notifierId,
            MonitoredItemHandle itemHandle,
            NormeTra.UaBase.MonitoringParameters parameters);

        /// <summary>
        /// Called when the event monitoring stops for a node.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="notifierId">The node identifier.</param>
        /// <param name="itemHandle">The monitored item handle.</param>
        void EventMonitoringStopped(
            RequestContext context,
            NormeTra.UaBase.NodeId notifierId,
            MonitoredItemHandle itemHandle);

        /// <summary>
        /// Called by the SessionManager when a ConditionRefresh is invoked.
        /// </summary>
        /// <param name="context">The request context.</param>
        /// <param name="notifierId">The notifier identifier.</param>
        /// <param name="itemHandle">The item handle to refresh.</param>
        /// <param name="callback">The callback delegate to deliver events to.</param>
        void ConditionRefresh(
            RequestContext context,
            NormeTra.UaBase.NodeId notifierId,
            MonitoredItemHandle itemHandle,
            EventNotificationEventHandler callback);
        #endregion
    }
    #endregion




}
