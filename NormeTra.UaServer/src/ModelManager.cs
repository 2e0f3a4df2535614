namespace NormeTra.UaServer
{
    #region IModelManager Interface
    /// <summary>
    /// A interface to a class that binds and manages automation model objects.
    /// </summary>
    public interface IModelManager
    {
        /// <summary>
        /// Binds the model instance to the server node model.
        /// </summary>
        System.IDisposable BindModel(
            NormeTra.UaBase.NodeId rootId,
            object instance,
            System.Func<object, CreateInstanceSettings> createInstanceSettings,
            System.Threading.SynchronizationContext context,
            NormeTra.UaBase.NodeId parentNotifierId = null);
    }
    #endregion

    #region IActivatableModel Interface
    /// <summary>
    /// An interface for models that are activated and deactivated.
    /// </summary>
    public interface IActivatableModel
    {
        /// <summary>
        /// Activates the model.
        /// </summary>
        /// <param name="context">The request context.</param>
        void ActivateModel(RequestContext context);

        /// <summary>
        /// Deactivates the model.
        /// </summary>
        void DeactivateModel();
    }
    #endregion

    #region IModelDescriptor Interface
    /// <summary>
    /// The common interface for all model descriptors.
    /// </summary>
    internal interface IModelDescriptor
    {
        /// <summary>
        /// Gets the browse path used to locate the node relative to the root node.
        /// </summary>
        /// <value>
        /// The browse path used to locate the node relative to the root node.
        /// </value>
        NormeTra.UaBase.AbsoluteName[] Path { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is notifier.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is notifier; otherwise, <c>false</c>.
        /// </value>
        bool IsNotifier { get; }
    }
    #endregion

    #region IAttributeModelDescriptor Interface
    /// <summary>
    /// The interface for attribute model descriptors.
    /// </summary>
    internal interface IAttributeModelDescriptor : IModelDescriptor
    {
        /// <summary>
        /// Gets the init mode.
        /// </summary>
        /// <value>
        /// The init mode.
        /// </value>
        InitMode InitMode { get; }

        /// <summary>
        /// Gets the bind mode.
        /// </summary>
        /// <value>
        /// The bind mode.
        /// </value>
        BindMode BindMode { get; }

        /// <summary>
        /// Gets the attribute id.
        /// </summary>
        /// <value>
        /// The attribute id.
        /// </value>
        uint AttributeId { get; }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        NormeTra.UaBase.DataValue Value { get; set; }

        /// <summary>
        /// Subscribes the value changed.
        /// </summary>
        /// <param name="onNext">The handler to invoke when the value changes.</param>
        /// <returns>The object that cancels the subscription when disposed.</returns>
        System.IDisposable SubscribeValueChanged(System.Action<NormeTra.UaBase.DataValue> onNext);
    }
    #endregion

    #region IMethodsModelDescriptor Interface
    /// <summary>
    /// The interface for method model descriptors.
    /// </summary>
    internal interface IMethodsModelDescriptor : IModelDescriptor
    {
        /// <summary>
        /// Gets the dispatcher for synchronous method calls.
        /// </summary>
        IMethodDispatcher MethodDispatcher { get; }
    }
    #endregion

    #region IAsyncMethodsModelDescriptor Interface
    /// <summary>
    /// The interface for async method model descriptors.
    /// </summary>
    internal interface IAsyncMethodsModelDescriptor : IModelDescriptor
    {
        /// <summary>
        /// Gets the dispatcher for asynchronous method calls.
        /// </summary>
        IAsyncMethodDispatcher AsyncMethodDispatcher { get; }
    }
    #endregion

    #region IEventModelDescriptor Interface
    /// <summary>
    /// The interface for event model descriptors.
    /// </summary>
    internal interface IEventModelDescriptor : IModelDescriptor
    {
        /// <summary>
        /// Subscribes to events raised.
        /// </summary>
        /// <param name="onNext">The handler to invoke when an event is raised.</param>
        /// <returns>The object that cancels the subscription when disposed.</returns>
        System.IDisposable SubscribeEventRaised(System.Action<object> onNext);
    }
    #endregion

    #region ICollectionModelDescriptor Interface
    /// <summary>
    /// The interface for descriptors that represent a collection of objects.
    /// </summary>
    internal interface ICollectionModelDescriptor : IObjectModelDescriptor, IModelDescriptor
    {
        /// <summary>
        /// Gets the items in the collection.
        /// </summary>
        /// <value>
        /// The items in the collection.
        /// </value>
        System.Collections.IEnumerable Items { get; }

        /// <summary>
        /// Gets the model descriptor representing a model in the colleciton.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <returns>The model descriptor representing the model.</returns>
        IObjectModelDescriptor GetModelDescriptor(object model);

        /// <summary>
        /// Subscribes to collection items being added/removed.
        /// </summary>
        /// <param name="onNext">The handler to invoke when the collection changes.</param>
        /// <returns>The object that cancels the subscription when disposed.</returns>
        System.IDisposable SubscribeCollectionChanged(System.Action<System.Collections.Specialized.NotifyCollectionChangedEventArgs> onNext);
    }
    #endregion

    #region IConditionModelDescriptor Interface
    /// <summary>
    /// The interface for condition model descriptors.
    /// </summary>
    internal interface IConditionModelDescriptor : IModelDescriptor
    {
        /// <summary>
        /// Gets the condition.
        /// </summary>
        /// <value>
        /// The condition.
        /// </value>
        ICondition Condition { get; }
    }
    #endregion

    #region ICondition Interface
    /// <summary>
    /// The interface for condition models.
    /// </summary>
    public interface ICondition
    {
        /// <summary>
        /// Gets a value indicating whether state should be retained between server restarts.
        /// </summary>
        /// <value>
        ///   <c>true</c> if state should be retained; otherwise, <c>false</c>.
        /// </value>
        bool Retain { get; }

        /// <summary>
        /// Gets the source node for the condition.
        /// </summary>
        /// <value>
        /// The source node for the condition.
        /// </value>
        NormeTra.UaBase.NodeId SourceNode { get; }

        /// <summary>
        /// Creates an event.
        /// </summary>
        /// <param name="manager">The filter manager.</param>
        /// <param name="autoGenerateEventIdAndTime">if set to <c>true</c> the server will assign the EventId and Time.</param>
        /// <returns>Returns the event.</returns>
        GenericEvent CreateEvent(FilterManager manager, bool autoGenerateEventIdAndTime);
    }
    #endregion

    #region IDataSamplingManager Interface
    /// <summary>
    /// An interface to the an object that provides data change sampling services.
    /// </summary>
    public interface IDataSamplingManager
    {
        /// <summary>
        /// Called by the SessionManager when a session is closed.
        /// </summary>
        /// <param name="session">The session.</param>
        void SessionClosed(Session session);

        /// <summary>
        /// Starts monitoring the item.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="handle">The handle.</param>
        /// <param name="request">The request.</param>
        /// <param name="callback">The callback.</param>
        /// <returns>The sampling interval selected.</returns>
        double StartMonitoring(
            RequestContext context,
            MonitoredItemHandle handle,
            NormeTra.UaBase.MonitoredItemCreateRequest request,
            DataChangeEventHandler callback);

        /// <summary>
        /// Stops monitoring the node.
        /// </summary>
        /// <param name="itemHandle">The item handle.</param>
        void StopMonitoring(MonitoredItemHandle itemHandle);

        /// <summary>
        /// Sets the monitoring mode.
        /// </summary>
        /// <param name="itemHandle">The item handle.</param>
        /// <param name="monitoringMode">The monitoring mode.</param>
        void SetMonitoringMode(MonitoredItemHandle itemHandle, NormeTra.UaBase.MonitoringMode monitoringMode);

        /// <summary>
        /// Modifies the monitoring.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="handle">The handle.</param>
        /// <param name="request">The request.</param>
        /// <returns>The sampling interval selected.</returns>
        double ModifyMonitoring(
            RequestContext context,
            MonitoredItemHandle handle,
            NormeTra.UaBase.MonitoredItemModifyRequest request);

        /// <summary>
        /// Called by the SessionManager when a new session is activated after a transfer.
        /// </summary>
        /// <param name="session">The session.</param>
        void SessionActivated(Session session);

        /// <summary>
        /// Releases all resources used by the current instance.
        /// </summary>
        void Dispose();
    }
    #endregion

    #region UaServer.IEventManagerEx Interface
    /// <summary>
    /// An interface to an object that provides extended event monitoring services.
    /// </summary>
    public interface IEventManagerEx : IEventManager
    {
        /// <summary>
        /// Called when new notifiers are registered with a node manager that implements the event service.
        /// </summary>
        /// <param name="notifierId">The node identifier for the notifier.</param>
        /// <param name="manager">The node manager object.</param>
        void AddNotifier(NormeTra.UaBase.NodeId notifierId, IEventManager manager);

        /// <summary>
        /// Called when notifiers are removed from a node manager that implements the event service.
        /// </summary>
        /// <param name="notifierId">The node identifier for the notifier.</param>
        /// <param name="manager">The node manager object.</param>
        void RemoveNotifier(NormeTra.UaBase.NodeId notifierId, IEventManager manager);

        /// <summary>
        /// Delivers an event to one or more nodes in the address space and all of their notifying ancestors
        /// (ancestors following HasNotifier references only).
        /// </summary>
        /// <param name="notifierId">The node identifier.</param>
        /// <param name="e">The event.</param>
        void ReportEvent(NormeTra.UaBase.NodeId notifierId, GenericEvent e);
    }
    #endregion
}
