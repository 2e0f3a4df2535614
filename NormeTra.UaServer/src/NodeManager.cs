#region Using Directives

using System;
using System.Collections.Concurrent;
using NormeTra.UaBase;

#endregion

namespace NormeTra.UaServer
{
    #region InternalClientDataChangeEventHandler

    /// <summary>
    /// Called for a data change notification.
    /// </summary>
    public delegate void InternalClientDataChangeEventHandler(
        RequestContext context,
        MonitoredItemHandle itemHandle,
        MonitoredItemNotification dataChange,
        object callbackData);
    #endregion

    #region InternalClientEventEventHandler

    /// <summary>
    /// Called for an event notification.
    /// </summary>
    public delegate void InternalClientEventEventHandler(
        RequestContext context,
        MonitoredItemHandle itemHandle,
        EventFieldList e,
        object callbackData);
    #endregion

    #region MonitoredItemType Enumeration

    /// <summary>
    /// The type of item being modified.
    /// </summary>
    public enum MonitoredItemType
    {
        /// <summary>
        /// A data monitored item.
        /// </summary>
        Data,

        /// <summary>
        /// An event monitored item.
        /// </summary>
        Event,

        /// <summary>
        /// A data monitored item (the name the subscription code uses).
        /// </summary>
        DataVariable = Data,

        /// <summary>
        /// A data monitored item that reports data changes (same as Data).
        /// </summary>
        ReportDataChanges = Data
    }

    #endregion

    #region NodeHandleType Enumeration

    /// <summary>
    /// The different ways to read a node.
    /// </summary>
    public static class NodeHandleType
    {
        /// <summary>
        /// An internal node that has no state to maintain.
        /// </summary>
        public const uint Internal = 0;

        /// <summary>
        /// An internal node that requires periodic calls to read its value.
        /// </summary>
        public const uint InternalPolled = 1;

        /// <summary>
        /// An internal node that supports unsolicited change notifications.
        /// </summary>
        public const uint InternalPush = 2;

        /// <summary>
        /// An external node that requires periodic calls to read its value.
        /// </summary>
        public const uint ExternalPolled = 3;

        /// <summary>
        /// An external node that supports to value change notifications.
        /// </summary>
        public const uint ExternalPush = 4;

        /// <summary>
        /// For vendor defined handles.
        /// </summary>
        public const uint VendorDefined = 100;

        /// <summary>
        /// A node kept in memory by the node manager (same as Internal).
        /// </summary>
        public const uint InMemoryNode = Internal;

        /// <summary>
        /// A node linked to a model and read through its mapper (same as InternalPolled).
        /// </summary>
        public const uint MappedNode = InternalPolled;

        /// <summary>
        /// An in-memory node whose changes are pushed to the monitored items (same as InternalPush).
        /// </summary>
        public const uint PushNode = InternalPush;
    }
    #endregion

    #region INodeManager Interface

    /// <summary>
    /// The interface that all node managers must implement.
    /// </summary>
    public interface INodeManager
    {
        /// <summary>
        /// Called when the server is starting.
        /// </summary>
        void Startup();

        /// <summary>
        /// Called when the server is shutting down.
        /// </summary>
        void Shutdown();

        /// <summary>
        /// Called when a new session is opened.
        /// </summary>
        /// <param name="session">The session which is just opened.</param>
        void SessionOpened(Session session);

        /// <summary>
        /// Called when the session is activated. A session is activated each time a secure channel is opened for a session.
        /// </summary>
        /// <param name="session">The session which is just activated.</param>
        void SessionActivated(Session session);

        /// <summary>
        /// Called when the session is closed.
        /// </summary>
        /// <param name="session">The session which will be closed.</param>
        void SessionClosed(Session session);

        /// <summary>
        /// Gets the handle for a browse operation used to navigate the address space.
        /// The client calls the Browse, TranslateBrowsePaths or the RegisterNodes services.
        /// </summary>
        /// <param name="context">The request context.</param>
        /// <param name="view">The view (can be NULL).</param>
        /// <param name="nodeId">The id of the node.</param>
        /// <param name="handle">The new browse handle.</param>
        /// <returns>Good if successful.</returns>
        StatusCode GetBrowseHandle(
            RequestContext context,
            ViewHandle view,
            NodeId nodeId,
            out BrowseHandle handle);

        /// <summary>
        /// Gets the handle for an view.
        /// The client calls the Browse or TranslateBrowsePaths services.
        /// </summary>
        /// <param name="context">The request context.</param>
        /// <param name="view">The description of the view.</param>
        /// <param name="handle">The new view handle.</param>
        /// <returns>Good if successful.</returns>
        StatusCode GetViewHandle(
            RequestContext context,
            ViewDescription view,
            out ViewHandle handle);

        /// <summary>
        /// Gets the handle for an attribute of a node.
        /// The client calls the Read, Write, CreateMonitoredItems or RegisterNodes service.
        /// </summary>
        /// <param name="context">The request context.</param>
        /// <param name="nodeId">The id of the node.</param>
        /// <param name="attributeId">The attribute id.</param>
        /// <param name="handle">The new attribute handle.</param>
        /// <returns>Good if successful.</returns>
        StatusCode GetNodeHandle(
            RequestContext context,
            NodeId nodeId,
            uint attributeId,
            out NodeAttributeHandle handle);

        /// <summary>
        /// Gets the handle for an object used to create deliver event notifications.
        /// The client calls the CreateMonitoredItems or RegisterNodes service.
        /// </summary>
        /// <param name="context">The request context.</param>
        /// <param name="nodeId">The id of the node.</param>
        /// <param name="handle">The new notifier handle.</param>
        /// <returns>Good if successful.</returns>
        StatusCode GetNotifierHandle(
            RequestContext context,
            NodeId nodeId,
            out NotifierHandle handle);

        /// <summary>
        /// Gets the handle for a method of an object.
        /// The client calls the CreateMonitoredItems Call service.
        /// </summary>
        /// <param name="context">The request context.</param>
        /// <param name="objectId">The id of the node.</param>
        /// <param name="methodId">The id of the method.</param>
        /// <param name="handle">The new method handle.</param>
        /// <returns>Good if successful.</returns>
        StatusCode GetMethodHandle(
            RequestContext context,
            NodeId objectId,
            NodeId methodId,
            out MethodHandle handle);

        /// <summary>
        /// Gets the handle for a history data node.
        /// The client calls HistoryRead service.
        /// </summary>
        /// <param name="context">The request context.</param>
        /// <param name="variableId">The id of the node.</param>
        /// <param name="handle">The new history data node handle.</param>
        /// <returns>Good if successful.</returns>
        StatusCode GetHistoryDataHandle(
            RequestContext context,
            NodeId variableId,
            out HistoryDataHandle handle);

        /// <summary>
        /// Gets the handle for a history event node.
        /// The client calls HistoryRead service.
        /// </summary>
        /// <param name="context">The request context.</param>
        /// <param name="notifierId">The id of the node.</param>
        /// <param name="handle">The new history event node handle.</param>
        /// <returns>Good if successful.</returns>
        StatusCode GetHistoryEventHandle(
            RequestContext context,
            NodeId notifierId,
            out HistoryEventHandle handle);

        /// <summary>
        /// Begins the asynchronous step in a browse operation.
        /// The client calls the Browse, TranslateBrowsePath or RegisterNodes service.
        /// </summary>
        /// <param name="context">The request context.</param>
        /// <param name="nodeToBrowse">The browse operation.</param>
        /// <param name="continuationPoint">The continuation point.</param>
        /// <param name="releaseContinuationPoint">True if the continuation point does not need to be used, but must be released from memory.</param>
        /// <param name="callback">The method to call with the results.</param>
        /// <param name="callbackData">The data to return with the callback.</param>
        /// <returns>Good if successful.</returns>
        StatusCode BeginBrowse(
            RequestContext context,
            BrowseOperationHandle nodeToBrowse,
            ContinuationPoint continuationPoint,
            bool releaseContinuationPoint,
            Delegate callback,
            object callbackData);

        /// <summary>
        /// Begins the asynchronous step of translating a relative path.
        /// The client calls the TranslateBrowsePaths service.
        /// </summary>
        /// <param name="context">The request context.</param>
        /// <param name="nodeToBrowse">The browse operation.</param>
        /// <param name="relativePath">The relative path.</param>
        /// <param name="index">The index of the relative path element to process.</param>
        /// <param name="callback">The method to call with the results.</param>
        /// <param name="callbackData">The data to return with the callback.</param>
        /// <returns>Good if successful.</returns>
        StatusCode BeginTranslate(
            RequestContext context,
            BrowseOperationHandle nodeToBrowse,
            RelativePath relativePath,
            uint index,
            Delegate callback,
            object callbackData);
    }
    #endregion

    #region INodeManagerEx Interface

    /// <summary>
    /// An extension to the node manager interface.
    /// </summary>
    public interface INodeManagerEx : INodeManager
    {
        /// <summary>
        /// Registers a reference from a node in this manager to a node in another manager.
        /// </summary>
        /// <param name="sourceNodeId">The source node id.</param>
        /// <param name="manager">The target node manager.</param>
        void AddCrossReference(NodeId sourceNodeId, INodeManager manager);

        /// <summary>
        /// Removes a reference from a node in this manager to a node in another manager.
        /// </summary>
        /// <param name="sourceNodeId">The source node id.</param>
        /// <param name="manager">The target node manager.</param>
        void RemoveCrossReference(NodeId sourceNodeId, INodeManager manager);
    }
    #endregion
}
