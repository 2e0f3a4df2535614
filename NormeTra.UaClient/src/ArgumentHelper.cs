namespace NormeTra.UaClient
{
    /// <summary>
    /// Describes a data change pushed for a monitored item.
    /// </summary>
    public class DataChange
    {
        /// <summary>
        /// Gets or sets the monitored item that was changed.
        /// </summary>
        public DataMonitoredItem MonitoredItem { get; set; }

        /// <summary>
        /// Gets or sets the new value.
        /// </summary>
        public NormeTra.UaBase.DataValue Value { get; set; }
        
        /// <summary>
        /// Gets or sets a value indicating whether the notification is the result of a republish.
        /// </summary>
        public bool Republish { get; set; }
    }
    
    /// <summary>
    /// Contains the data associated with a DataChanged event.
    /// </summary>
    public class DataChangedEventArgs : System.EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the DataChangedEventArgs class.
        /// </summary>
        /// <param name="dataChanges">The list of changed monitored items.</param>
        internal DataChangedEventArgs(System.Collections.Generic.List<DataChange> dataChanges)
        {
            // The list is stored as given, so handlers see and can change the caller's own list.
            DataChanges = dataChanges;
        }

        /// <summary>
        /// Gets or sets the list of (changed) monitored Items.
        /// </summary>
        /// <value>The data changes.</value>
        public System.Collections.Generic.List<DataChange> DataChanges { get; set; }
    }

    /// <summary>
    /// Describes a new event pushed for a monitored item.
    /// </summary>
    public class NewEvent
    {
        /// <summary>
        /// Gets or sets the monitored item that was changed.
        /// </summary>
        public EventMonitoredItem MonitoredItem { get; set; }

        /// <summary>
        /// Gets or sets the event field list that was sent.
        /// </summary>
        public NormeTra.UaBase.EventFieldList Event { get; set; }
        
        /// <summary>
        /// Gets or sets a value indicating whether the notification is the result of a republish.
        /// </summary>
        public bool Republish { get; set; }

        /// <summary>
        /// Gets the value for the specified event field.
        /// </summary>
        /// <typeparam name="T">The expected .NET type for the value of the event field.</typeparam>
        /// <param name="browsePath">Browse path relative to the event type of the event.</param>
        /// <returns>The value of the event field.</returns>
        public T Get<T>(string browsePath)
        {
            // Delegates with default(T) as the fallback and no string table; the lookup then
            // relies on the string-to-QualifiedName conversion alone.
            return Get<T>(default(T), null, browsePath);
        }

        /// <summary>
        /// Gets the value for the specified event field or the default value.
        /// </summary>
        /// <typeparam name="T">The expected .NET type for the value of the event field.</typeparam>
        /// <param name="defaultValue">The default value.</param>
        /// <param name="browsePath">Browse path relative to the event type of the event.</param>
        /// <returns>The value of the event field.</returns>
        public T Get<T>(T defaultValue, string browsePath)
        {
            // The string table argument is passed as null, so the path is resolved only through
            // the QualifiedName conversion of the string.
            return Get<T>(defaultValue, null, browsePath);
        }

        /// <summary>
        /// Gets the value for the specified event field or the default value.
        /// </summary>
        /// <typeparam name="T">A valid .NET type which is expected as 
        /// the event field's value.</typeparam>
        /// <param name="browsePath">Browse path relative to the event type of the event.</param>
        /// <param name="defaultValue">The default value returned if no value
        /// of type <paramref name="T"/> could be found at specified browse
        /// path.</param>
        /// <returns>The value of the event field.</returns>
        public T Get<T>(T defaultValue, NormeTra.UaBase.StringTable sourceTable, string browsePath)
        {
            // Without a monitored item there is no filter to map the path to a field index, and
            // without an event list there are no fields. Both cases return default(T), not the
            // supplied default value.
            if (this.MonitoredItem == null || Event == null)
            {
                return default(T);
            }

            // The whole string is converted into a single QualifiedName, so it is treated as one
            // path element rather than split into several.
            return this.MonitoredItem.Filter.GetValue<T>(Event, (NormeTra.UaBase.QualifiedName)browsePath, defaultValue);
        }
          
        /// <summary>
        /// Gets the value for the specified event field.
        /// </summary>
        /// <typeparam name="T">The expected .NET type for the value of the event field.</typeparam>
        /// <param name="browsePath">Browse path relative to the event type of the event.</param>
        /// <returns>The value of the event field.</returns>
        public T Get<T>(params NormeTra.UaBase.QualifiedName[] browsePath)
        {
            // The params array may be empty. How an empty path is resolved is left to the filter.
            return Get<T>(default(T), browsePath);
        }

        /// <summary>
        /// Gets the value for the specified event field or the default value.
        /// </summary>
        /// <typeparam name="T">The expected .NET type for the value of the event field.</typeparam>
        /// <param name="defaultValue">The default value.</param>
        /// <param name="browsePath">Browse path relative to the event type of the event.</param>
        /// <returns>The value of the event field.</returns>
        public T Get<T>(T defaultValue, params NormeTra.UaBase.QualifiedName[] browsePath)
        {
            // The same guard as the string overloads, with the same result: default(T) when either
            // the item or the event is missing.
            if (this.MonitoredItem == null || Event == null)
            {
                return default(T);
            }

            // The filter that selected the fields also knows their order, so it maps the browse
            // path to a position in the event field list.
            return this.MonitoredItem.Filter.GetValue<T>(Event, browsePath, defaultValue);
        }

        /// <summary>
        /// Gets the value for the specified event field.
        /// </summary>
        /// <typeparam name="T">The expected .NET type for the value of the event field.</typeparam>
        /// <param name="sourceTable">The source string table.</param>
        /// <param name="browsePath">Browse path relative to the event type of the event.</param>
        /// <returns>The value of the event field.</returns>
        public T Get<T>(NormeTra.UaBase.StringTable sourceTable, params NormeTra.UaBase.AbsoluteName[] browsePath)
        {
            // Delegates with default(T) as the fallback. The string table decides whether the
            // absolute names are converted at all.
            return Get<T>(default(T), sourceTable, browsePath);
        }

        /// <summary>
        /// Gets the value for the specified event field or the default value.
        /// </summary>
        /// <typeparam name="T">The expected .NET type for the value of the event field.</typeparam>
        /// <param name="defaultValue">The default value.</param>
        /// <param name="sourceTable">The source string table.</param>
        /// <param name="browsePath">Browse path relative to the event type of the event.</param>
        /// <returns>The value of the event field.</returns>
        public T Get<T>(T defaultValue, NormeTra.UaBase.StringTable sourceTable, params NormeTra.UaBase.AbsoluteName[] browsePath)
        {
            // The guard keeps the session lookup below from dereferencing a missing monitored
            // item.
            if (this.MonitoredItem == null || Event == null)
            {
                return default(T);
            }

            NormeTra.UaBase.QualifiedName[] _browsePath = null;

            // Converting absolute names needs the session's namespace table, reached through the
            // subscription. A missing string table, subscription or session leaves the path null
            // and skips the conversion.
            if (sourceTable != null && MonitoredItem.Subscription != null &&
                MonitoredItem.Subscription.Session != null)
            {
                // Namespace URIs in the absolute names are turned into indices from the current
                // session table. After a reconnect that changes the server's namespace order, the
                // same name can map to a different index.
                _browsePath = NormeTra.UaBase.AbsoluteName.ToQualifiedNames(browsePath,
                    MonitoredItem.Subscription.Session.NamespaceUris);
            }

            return this.MonitoredItem.Filter.GetValue<T>(Event, _browsePath, defaultValue);
        }
    }

    /// <summary>
    /// Contains the data associated with a NewEvents event.
    /// </summary>
    public class NewEventsEventArgs : System.EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the NewEvents Event Args Class.
        /// </summary>
        /// <param name="events">The list of events.</param>
        internal NewEventsEventArgs(System.Collections.Generic.List<NewEvent> events)
        {
            // The list is stored as given, with no copy.
            Events = events;
        }

        /// <summary>
        /// Gets or sets the list of new events.
        /// </summary>
        /// <value>The events.</value>
        public System.Collections.Generic.List<NewEvent> Events { get; set; }
    }
    
 /// <summary>
    /// Contains the data associated with a NotificationMessage received event.
    /// </summary>
    public class NotificationMessageReceivedEventArgs : System.EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the NotificationMessageReceivedEventArgs class.
        /// </summary>
        internal NotificationMessageReceivedEventArgs(NormeTra.UaBase.NotificationMessage message, bool republish)
        {
            // The message and the republish flag are fixed at construction, so handlers can read
            // them but not replace them.
            NotificationMessage = message;
            Republish = republish;
            // Messages are acknowledged to the server by default. A handler sets this to false to
            // hold back the acknowledgement.
            Confirmed = true;
        }

        /// <summary>
        /// Gets the notification message.
        /// </summary>
        /// <value>The notification message.</value>
        public NormeTra.UaBase.NotificationMessage NotificationMessage { get; private set; }
        
        /// <summary>
        /// NotificationMessage  was received by Republish.
        /// </summary>        
        public bool Republish { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether if this NotificationMessage should be confirmed (Acknowledged) to the server.
        /// </summary>
        /// <value>This NotificationMessage should be confirmed to the server.</value>
        public bool Confirmed { get; set; }
    }

    /// <summary>
    /// Contains the data associated with a MissingSequenceNumberEvent received event.
    /// </summary>
    public class MissingSequenceNumberEventArgs : System.EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the MissingSequenceNumberEventArgs class.
        /// </summary>
        internal MissingSequenceNumberEventArgs(uint currentSequenceNumber, 
            uint lastNumberInSequence, 
            uint largestSequenceNumber,
            System.Collections.Generic.List<uint> availableSequenceNumbers)
        {
            // All three numbers are uint, so a gap can span the wraparound. For example, if the
            // last number in sequence is 4294967295, the next expected value is 1, because OPC UA
            // skips 0.
            CurrentSequenceNumber = currentSequenceNumber;
            LastNumberInSequence = lastNumberInSequence;
            LargestSequenceNumber = largestSequenceNumber;
            // The list is exposed as IEnumerable but keeps the caller's reference, so later
            // changes to the list are visible through this property.
            AvailableSequenceNumbers = availableSequenceNumbers;
            // By default the sequence is reset when a number is missing. A handler sets this to
            // false to keep waiting for the gap to be filled instead.
            Reset = true;
        }

        /// <summary>
        /// Gets the sequenceNumber of this NotificationMessage.
        /// </summary>
        /// <value>The current sequence number.</value>
        public uint CurrentSequenceNumber { get; private set; }

        /// <summary>
        /// Gets the sequenceNumber of the last received NotificationMessage.
        /// </summary>
        /// <value>The last number in sequence.</value>
        public uint LastNumberInSequence { get; private set; }

        /// <summary>
        /// The largest sequenceNumber already processed.
        /// </summary>
        public uint LargestSequenceNumber { get; private set; }

        /// <summary>
        /// The available sequence numbers.
        /// </summary>
        public System.Collections.Generic.IEnumerable<uint> AvailableSequenceNumbers { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether the sequence should be reset.
        /// </summary>
        /// <value>The reset.</value>
        public bool Reset { get; set; }
    }

 /// <summary>
    /// Contains the data associated with a subscription recreation.
    /// </summary>
    public class SubscriptionRecreatedEventArgs : System.EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the SubscriptionRecreatedEventArgs class.
        /// </summary> 
        internal SubscriptionRecreatedEventArgs()
        {
            // All three lists start empty rather than null, so handlers can enumerate them without
            // a null check. RemovedLinks, OldNamespaceUris and Exception are not initialized and
            // can be null.
            NotMappedMonitoredItems = new System.Collections.Generic.List<MonitoredItem>();
            RemovedMonitoredItems   = new System.Collections.Generic.List<MonitoredItem>();
            StatusCodes             = new System.Collections.Generic.List<NormeTra.UaBase.StatusCode>();
        }

        /// <summary>
        /// Gets or sets the old namespaces table.
        /// </summary>
        public NormeTra.UaBase.NamespaceTable OldNamespaceUris { get; internal set; }
                
        /// <summary>
        /// Monitored items that could not be mapped to the new subscription.
        /// </summary>
        public System.Collections.Generic.List<MonitoredItem> NotMappedMonitoredItems { get; internal set; }

        /// <summary>
        /// List of the monitored items removed from the monitored items list.
        /// </summary>
        public System.Collections.Generic.List<MonitoredItem> RemovedMonitoredItems { get; internal set; }
        
        /// <summary>
        /// Status codes.
        /// </summary>
        public System.Collections.Generic.List<NormeTra.UaBase.StatusCode> StatusCodes { get; internal set; }
        
        /// <summary>
        /// Exception.
        /// </summary>
        public System.Exception Exception { get; internal set; }

        /// <summary>
        /// Gets the removed links.
        /// </summary>
        public System.Collections.Generic.Dictionary<MonitoredItem, System.Collections.Generic.List<MonitoredItem>> RemovedLinks { get; internal set; }
    }

    /// <summary>
    /// Contains the data associated with a republish error.
    /// </summary>
    public class RepublishErrorEventArgs : System.EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the RepublishErrorEventArgs class.
        /// </summary>
        internal RepublishErrorEventArgs(uint sequenceNumber, NormeTra.UaBase.StatusCode error)
        {
            // The sequence number identifies the message whose republish request failed. The error
            // holds the status the request returned.
            SequenceNumber = sequenceNumber;
            Error = error;
        }

        /// <summary>
        /// Gets the sequence number of the message.
        /// </summary>
        /// <value>The sequence number.</value>
        public uint SequenceNumber { get; private set; }

        /// <summary>
        /// Gets the error.
        /// </summary>
        /// <value>The error.</value>
        public NormeTra.UaBase.StatusCode Error { get; private set; }
    }

    /// <summary>
    /// Contains the data associated with a subscription status change event.
    /// </summary>
    public class SubscriptionStatusChangedEventArgs : System.EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the SubscriptionStatusChangedEventArgs class.
        /// </summary>
        internal SubscriptionStatusChangedEventArgs(
            SubscriptionConnectionStatus currentStatus,
            SubscriptionConnectionStatus oldStatus,
            NormeTra.UaBase.StatusCode error)
        {
            // Both the old and the new status are carried, so handlers can react to specific
            // transitions instead of only the final state.
            CurrentStatus = currentStatus;
            OldStatus = oldStatus;
            Error = error;
        }

        /// <summary>
        /// Gets the current status of subscription.
        /// </summary>
        /// <value>The current.</value>
        public SubscriptionConnectionStatus CurrentStatus { get; private set; }

        /// <summary>
        /// Gets the old status of subscription.
        /// </summary>
        /// <value>The previous.</value>
        public SubscriptionConnectionStatus OldStatus { get; private set; }

        /// <summary>
        /// Gets the error.
        /// </summary>
        /// <value>The error.</value>
        public NormeTra.UaBase.StatusCode Error { get; private set; }
    }

    /// <summary>
    /// Contains the data associated with a monitored item operation completed event.
    /// </summary>
    public class MonitoredItemOperationCompleteEventArgs : System.EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the MonitoredItemOperationCompleteEventArgs class.
        /// </summary>
        /// <param name="monitoredItems">The monitored items which operation finished.</param>
        /// <param name="results">The results of the operation.</param>
        /// <param name="userData">The caller defined data</param>
        internal MonitoredItemOperationCompleteEventArgs(
            System.Collections.Generic.List<MonitoredItem> monitoredItems,
            System.Collections.Generic.List<NormeTra.UaBase.StatusCode> results,
            object userData)
        {
            // Results are expected to line up with MonitoredItems by index. The lists are stored
            // as given, with no check on their lengths.
            MonitoredItems = monitoredItems;
            Results = results;
            // The user data is passed back untouched, so a caller can match this completion to its
            // own request.
            UserData = userData;
        }

        /// <summary>
        /// Gets the monitored items which operation finished.
        /// </summary>
        /// <value>The Monitored Items.</value>
        public System.Collections.Generic.List<MonitoredItem> MonitoredItems { get; private set; }
        
        /// <summary>
        /// Gets the results of the operation.
        /// </summary>
        /// <value>The results.</value>
        public System.Collections.Generic.List<NormeTra.UaBase.StatusCode> Results { get; private set; }
        
        /// <summary>
        /// Gets the caller defined data.
        /// </summary>
        /// <value>The user data.</value>
        public object UserData { get; private set; }
    }
}
