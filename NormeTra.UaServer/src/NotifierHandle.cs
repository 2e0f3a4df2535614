#region Using Directives

using NormeTra.UaBase;

#endregion

namespace NormeTra.UaServer
{
    #region ModifyDataMonitoringCompleteEventHandler

    /// <summary>
    /// The callback used to modify list of data monitored items in the server.
    /// </summary>
    public delegate void ModifyDataMonitoringCompleteEventHandler(
        MonitoredItemOperationHandle operationHandle,
        object callbackData,
        DataMonitoringResult result,
        bool doNotBlockThread);
    #endregion

    #region ModifyEventMonitoringCompleteEventHandler

    /// <summary>
    /// The callback used to modify list of event monitored items in the server.
    /// </summary>
    public delegate void ModifyEventMonitoringCompleteEventHandler(
        MonitoredItemOperationHandle operationHandle,
        object callbackData,
        EventMonitoringResult result,
        bool doNotBlockThread);
    #endregion

    #region INotifierManagerCallback Interface

    /// <summary>
    /// The interface for a very internal class.
    /// </summary>
    public interface INotifierManagerCallback
    {
        /// <summary>
        /// Used to notify the object when monitoring starts.
        /// </summary>
        /// <param name="notifierId">The id that is being monitored.</param>
        /// <param name="monitoredItem">The monitored item that triggered the callback.</param>
        void OnMonitoringStarted(NodeId notifierId,
            EventMonitoredItem monitoredItem);

        /// <summary>
        /// Used to notify the object when monitoring for a notifier is modified.
        /// </summary>
        /// <param name="notifierId">The id of the notifier whose monitoring is changing.</param>
        /// <param name="monitoredItem">The monitored item that triggered the callback.</param>
        void OnMonitoringModified(NodeId notifierId, EventMonitoredItem monitoredItem);

        /// <summary>
        /// Used to notify the object when monitoring stops.
        /// </summary>
        /// <param name="notifierId">The id of the notifier whose monitoring is stopping.</param>
        /// <param name="monitoredItem">The monitored item that triggered the callback.</param>
        void OnMonitoringStopped(NodeId notifierId, EventMonitoredItem monitoredItem);

        /// <summary>
        /// Used to notify the object when a condition refresh is requested.
        /// </summary>
        /// <param name="notifierId">The id that requesting the refresh.</param>
        /// <param name="itemHandle">The event monitored item or the subscription.</param>
        /// <param name="callback">The delegate to call to send the events.</param>
        void OnConditionRefresh(
             NodeId notifierId,
             MonitoredItemHandle itemHandle,
             EventNotificationEventHandler callback);
    }
    #endregion
}
