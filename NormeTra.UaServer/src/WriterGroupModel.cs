/*
 * Models a PubSub writer group as a server object and owns both its DataSetWriterModel children
 * and the runtime IWriterGroup created from the connection. The internal constructor builds
 * message and transport settings models from the configuration, creates the runtime group, and
 * subscribes to status and Connection changes. Update checks the new configuration, updates the
 * settings in place, and then rebuilds the runtime group. Each time the runtime group is created
 * or disposed, the new reference is pushed to every writer. Each ReducedState change pushes the
 * parent's enabled flag to the writers. Diagnostics events from the runtime group are posted
 * through a synchronization context. AddDataSetWriter and RemoveDataSetWriter calls are dispatched
 * to WriterGroupMethods or to this object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    /// <summary>
    /// Provides access to a WriterGroupType.
    /// </summary>
    [UaTypeDefinition(NodeId = NormeTra.UaBase.ObjectTypes.WriterGroupType, NamespaceUri = NormeTra.UaBase.Namespaces.OpcUa)]
    [UaAutoNodeVersion]
    public class WriterGroupModel : PubSubGroupModel, System.Collections.Specialized.INotifyCollectionChanged, IEnumerable<DataSetWriterModel>, IDisposable, IMethodDispatcher
    {
        #region Private Members
        private string m_HeaderLayoutUri;
        private double m_KeepAliveTime;
        private string[] m_LocaleIds;
        private byte m_Priority;
        private double m_PublishingInterval;
        private ushort m_WriterGroupId;

        /// <summary>
        /// Child writers in the order they were added; AddWriter rejects a name that is already in
        /// use.
        /// </summary>
        private readonly List<DataSetWriterModel> m_writers = new List<DataSetWriterModel>();
        /// <summary>
        /// Created only by the internal constructor; WriterGroup_DiagnosticsUpdated posts through
        /// it.
        /// </summary>
        private readonly SynchronizationContextPoster m_synchronizationContext;
        /// <summary>
        /// AddWriter uses this to resolve a writer's DataSetName to a published data set.
        /// </summary>
        private readonly IDataSetLocator m_locator;
        /// <summary>
        /// Base context that CreateWriterGroup copies for each new runtime group.
        /// </summary>
        private readonly MessageContext m_messageContext;
        /// <summary>
        /// Current runtime group; null before creation, after DisposeWriterGroup, or while the
        /// Connection is null.
        /// </summary>
        private IWriterGroup m_writerGroup;

        #endregion

        #region Internal Methods

        /// <summary>
        /// Initializes the object.
        /// </summary>
        internal WriterGroupModel(IPubSubConnection connection, WriterGroupDataType configuration, MessageContext messageContext, IDataSetLocator locator)
            : base(connection, configuration)
        {
            if (messageContext == null) throw new ArgumentNullException(nameof(messageContext));
            if (locator == null) throw new ArgumentNullException(nameof(locator));

            m_synchronizationContext = SynchronizationContextPoster.Create();
            m_locator = locator;
            m_messageContext = messageContext;

            HeaderLayoutUri = configuration.HeaderLayoutUri;
            KeepAliveTime = configuration.KeepAliveTime;
            LocaleIds = configuration.LocaleIds?.ToArray();
            Priority = configuration.Priority;
            PublishingInterval = configuration.PublishingInterval;
            WriterGroupId = configuration.WriterGroupId;

            // Unrecognised or missing settings types become null here, and Update later requires
            // the incoming configuration to match that null or non-null state.
            MessageSettings = CreateMessageSettings(configuration.MessageSettings); 
            TransportSettings = CreateTransportSettings(configuration.TransportSettings);

            // LiveValues are created up front so that the null checks in the diagnostics handler
            // pass and the token values get written.
            Diagnostics = new PubSubDiagnosticsWriterGroupModel()
            {
                LiveValues = { SecurityTokenID = new BaseDataVariableModel<uint>(), TimeToNextTokenID = new BaseDataVariableModel<double>() }
            };

            // Registered before SetEnabled below, so the enabled state set during construction
            // already reaches the writers through PropagateState.
            Status.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(Status.ReducedState))
                {
                    PropagateState();
                }
            };

            // Assigned before CreateWriterGroup because that method calls
            // Connection.CreateWriterGroup.
            Connection = connection;
            Status.SetEnabled(configuration.Enabled);
            CreateWriterGroup();

            // Cleared only after the first runtime group exists; the Connection handler below
            // ignores Connection changes while this flag is set.
            Status.IsConfiguring = false;

            // A non-null Connection rebuilds the runtime group against it; a null Connection
            // disposes the group, and the writers then hold null.
            PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(Connection) && !Status.IsConfiguring)
                {
                    if (Connection != null)
                    {
                        CreateWriterGroup();
                    }
                    else
                    {
                        DisposeWriterGroup();
                    }
                }
            };
        }

        /// <summary>
        /// Updates the object.
        /// </summary>
        internal StatusCode Update(WriterGroupDataType configuration)
        {
            if (configuration == null) throw new ArgumentNullException(nameof(configuration));
            if (Connection == null) throw new InvalidOperationException("The Connection needs to be set before update.");
            // A null Name in the configuration means the name is kept; only a different non-null
            // name is rejected.
            if (configuration.Name != null && configuration.Name != Name) throw new InvalidOperationException("The name of the WriterGroup cannot be changed.");

            // Both sides must agree on whether message settings exist. If both exist, the existing
            // model updates itself and may reject a different settings type. If only one side has
            // them, the request is rejected. If neither does, the update continues.
            if (MessageSettings != null)
            {
                if (configuration.MessageSettings != null)
                {
                    var code = MessageSettings.Update(configuration.MessageSettings);

                    if (code.IsBad())
                    {
                        return code;
                    }
                }
                else
                {
                    return StatusCodes.BadRequestNotAllowed;
                }
            }
            else if(configuration.MessageSettings != null)
            {
                return StatusCodes.BadRequestNotAllowed;
            }

            // Same rule as for message settings, checked only after message settings have been
            // handled.
            if (TransportSettings != null)
            {
                if (configuration.TransportSettings != null)
                {
                    var code = TransportSettings.Update(configuration.TransportSettings);

                    if (code.IsBad())
                    {
                        return code;
                    }
                }
                else
                {
                    return StatusCodes.BadRequestNotAllowed;
                }
            }
            else if (configuration.TransportSettings != null)
            {
                return StatusCodes.BadRequestNotAllowed;
            }

            // Assigned before base.Update and before the rebuild, so the new runtime group is
            // created with these values.
            HeaderLayoutUri = configuration.HeaderLayoutUri;
            KeepAliveTime = configuration.KeepAliveTime;
            LocaleIds = configuration.LocaleIds?.ToArray();
            Priority = configuration.Priority;
            PublishingInterval = configuration.PublishingInterval;
            WriterGroupId = configuration.WriterGroupId;

            var result = base.Update(configuration);

            if (result.IsBad())
                return result;

            Status.SetEnabled(configuration.Enabled);

            // CreateWriterGroup disposes the current runtime group and creates a new one, even if
            // only an unrelated value changed; any exception is returned as a status code instead
            // of being thrown.
            try
            {
                CreateWriterGroup();
            }
            catch (Exception ex)
            {
                return new StatusCode(ex);
            }

            return StatusCodes.Good;
        }

        private void CreateWriterGroup()
        {
            // Disposing first means at most one runtime group is subscribed and referenced at any
            // time.
            DisposeWriterGroup();

            // A copy, so the MaxMessageSize set for this group does not change the shared
            // m_messageContext.
            var context = new MessageContext(m_messageContext) { MaxMessageSize = (int)MaxNetworkMessageSize };

            // Null settings models are passed as null data types.
            var writerGroup = Connection.CreateWriterGroup(
                context,
                SecurityGroupId,
                SecurityMode,
                WriterGroupId,
                Name,
                PublishingInterval,
                KeepAliveTime,
                Priority,
                HeaderLayoutUri,
                GroupProperties,
                TransportSettings?.ToDataType(),
                MessageSettings?.ToDataType());

            // Removed again in DisposeWriterGroup before the group is disposed.
            writerGroup.DiagnosticsUpdated += WriterGroup_DiagnosticsUpdated;

            m_writerGroup = writerGroup;
            // Writers receive the new group before Status.PubSubElement is set.
            PropagateWriterGroup();
            Status.PubSubElement = writerGroup;
        }

        private void DisposeWriterGroup()
        {
            // A second call, or a call before any group exists, does nothing.
            if (m_writerGroup != null)
            {
                m_writerGroup.DiagnosticsUpdated -= WriterGroup_DiagnosticsUpdated;
                m_writerGroup.Dispose();
                m_writerGroup = null;
                // Gives every writer a null group, so none keeps a reference to the disposed one.
                PropagateWriterGroup();
                Status.PubSubElement = null;
            }
        }

        private void WriterGroup_DiagnosticsUpdated(object sender, WriterGroupDiagnosticsEventArgs e)
        {
            // The counters and live values are written in the posted callback rather than in the
            // thread that raised the event.
            m_synchronizationContext.Post(_ =>
            {
                Diagnostics.Counters.FailedTransmissions.SetRawCounterValue(e.FailedTransmissionsCounter);
                Diagnostics.Counters.SentNetworkMessages.SetRawCounterValue(e.SentNetworkMessagesCounter);
                Diagnostics.Counters.EncryptionErrors.SetRawCounterValue(e.EncryptionErrorsCounter);
                Diagnostics.UpdateTotalCounters();

                if (Diagnostics.LiveValues.SecurityTokenID != null)
                {
                    // A missing token id is shown as 0.
                    Diagnostics.LiveValues.SecurityTokenID.Value = e.SecurityTokenId ?? 0;
                }

                if (Diagnostics.LiveValues.TimeToNextTokenID != null)
                {
                    // A missing time to the next token is shown as positive infinity.
                    Diagnostics.LiveValues.TimeToNextTokenID.Value = e.TimeToNextTokenId ?? double.PositiveInfinity;
                }
            }, null);
        }

        private static WriterGroupTransportModel CreateTransportSettings(WriterGroupTransportDataType transportSettings)
        {
            // Type patterns are tested in order and the first match wins, so the Datagram2 type is
            // tested before the plain datagram type. Null or any other type gives null.
            switch (transportSettings)
            {
                case DatagramWriterGroupTransport2DataType datagram2:
                    return new DatagramWriterGroupTransportModel(datagram2);
                case DatagramWriterGroupTransportDataType datagram:
                    return new DatagramWriterGroupTransportModel(datagram);
                case BrokerWriterGroupTransportDataType broker:
                    return new BrokerWriterGroupTransportModel(broker);
                default:
                    return null;
            }
        }
        
        private static WriterGroupMessageModel CreateMessageSettings(WriterGroupMessageDataType messageSettings)
        {
            // Null or any encoding other than JSON or UADP gives null, and the group then has no
            // MessageSettings.
            switch (messageSettings)
            {
                case JsonWriterGroupMessageDataType json:
                    return new JsonWriterGroupMessageModel(json);
                case UadpWriterGroupMessageDataType uadp:
                    return new UadpWriterGroupMessageModel(uadp);
                default:
                    return null;
            }
        }
        #endregion

        #region INotifyCollectionChanged Members
        /// <summary>
        /// Raised when the collection changes.
        /// </summary>
        public event System.Collections.Specialized.NotifyCollectionChangedEventHandler CollectionChanged;
        #endregion

        #region IEnumerable<DataSetWriterModel> Members
        /// <summary>
        /// Returns an enumerator that can be used to iterate through the collection.
        /// </summary>
        /// <returns>A <see cref="IEnumerator{T}"/> that can be used to iterate through the collection.</returns>
        public IEnumerator<DataSetWriterModel> GetEnumerator()
        {
            // Enumerates the live list, so adding or removing a writer during enumeration makes
            // List<T> throw InvalidOperationException.
            return m_writers.GetEnumerator();
        }

        /// <summary>
        /// Returns an enumerator that can be used to iterate through the collection.
        /// </summary>
        /// <returns>A <see cref="IEnumerator"/> that can be used to iterate through the collection.</returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return m_writers.GetEnumerator();
        }
        #endregion

        private void PropagateWriterGroup()
        {
            foreach (var writer in m_writers)
            {
                writer.WriterGroup = m_writerGroup;
            }
        }

        private void PropagateState()
        {
            // Writers count as parent-enabled only when ReducedState is exactly Enabled; every
            // other state passes false.
            var enabled = Status.ReducedState == ReducedPubSubState.Enabled;

            foreach (var writer in m_writers)
            {
                writer.Status.IsParentEnabled = enabled;
            }
        }

        /// <summary>
        /// Converts the object to a data type.
        /// </summary>
        internal virtual WriterGroupDataType ToDataType(bool includePersistOnlyData)
        {
            // Writers are serialised with the same includePersistOnlyData flag, and Enabled is the
            // negation of Status.IsDisabled.
            var result = new WriterGroupDataType
            {
                DataSetWriters =
                    new DataSetWriterDataTypeCollection(
                        m_writers?.Select(w => w.ToDataType(includePersistOnlyData))),
                Enabled = !Status.IsDisabled,
                KeepAliveTime = KeepAliveTime,
                GroupProperties = GroupProperties,
                HeaderLayoutUri = HeaderLayoutUri,
                LocaleIds = LocaleIds,
                MaxNetworkMessageSize = MaxNetworkMessageSize,
                MessageSettings = MessageSettings?.ToDataType(),
                Name = Name,
                Priority = Priority,
                PublishingInterval = PublishingInterval,
                SecurityGroupId = SecurityGroupId,
                SecurityKeyServices = SecurityKeyServices,
                SecurityMode = SecurityMode,
                TransportSettings = TransportSettings?.ToDataType(),
                WriterGroupId = WriterGroupId
            };

            return result;
        }

        internal DataSetWriterModel AddWriter(DataSetWriterDataType configuration, string[] preferredLocales, NodeId[] roles, object state, out StatusCode code)
        {
            // The name check is an ordinal string comparison against every existing writer and
            // happens before the data set lookup.
            if (m_writers.Any(w => configuration.Name == w.Name))
            {
                code = StatusCodes.BadBrowseNameDuplicated;
                return null;
            }

            // For example, a DataSetName with no published data set returns BadNotFound and no
            // writer is created.
            var dataSet = m_locator.FindPublishedDataSet(configuration.DataSetName);

            if (dataSet == null)
            {
                code = StatusCodes.BadNotFound;
                return null;
            }

            // Receives the current runtime group, which may be null; AddDataSetWriter assigns it
            // again after the Add event.
            var writer = new DataSetWriterModel(m_writerGroup, configuration, dataSet, preferredLocales, roles, state);

            AddDataSetWriter(writer);

            code = StatusCodes.Good;
            return writer;
        }

        internal bool RemoveWriter(string name, out object state)
        {
            // Only the first writer with that name is removed.
            var writer = m_writers.FirstOrDefault(w => w.Name == name);
            if (writer != null)
            {
                RemoveWriter(writer, out state);
                return true;
            }

            state = null;
            return false;
        }

        private void AddDataSetWriter(DataSetWriterModel writer)
        {
            // Add comes first so that CollectionChanged handlers find the writer in the
            // enumeration.
            m_writers.Add(writer);

            // invoke subscriber change event handler
            CollectionChanged?.Invoke(this, new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Add, writer));

            writer.WriterGroup = m_writerGroup;
            // Uses the same enabled rule as PropagateState, so a new writer starts in line with
            // the current state.
            writer.Status.IsParentEnabled = Status.ReducedState == ReducedPubSubState.Enabled;
        }

        private void RemoveWriter(DataSetWriterModel writer, out object state)
        {
            // The Remove event is raised only if the writer was in the list, but the writer is
            // disposed either way.
            if (m_writers.Remove(writer))
            {
                // invoke subscriber change event handler
                CollectionChanged?.Invoke(this, new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Remove, writer));
            }

            writer.Dispose();
            // The state object is read after Dispose and handed back to the caller.
            state = writer.StateObject;
        }

        /// <summary>
        /// Compares the settings that shape network messages. Name, WriterGroupId, LocaleIds and
        /// the writers are not compared.
        /// </summary>
        internal bool IsMatch(WriterGroupDataType group)
        {
            if (SecurityMode != group.SecurityMode)
                return false;

            // Null and empty SecurityGroupId count as equal. For example, "" against null matches,
            // but "g1" against null fails the inequality and returns false.
            if (!(string.IsNullOrEmpty(SecurityGroupId) && string.IsNullOrEmpty(group.SecurityGroupId)) && SecurityGroupId != group.SecurityGroupId)
                return false;

            if (!TypeUtils.IsEqual(SecurityKeyServices, group.SecurityKeyServices))
                return false;

            if (MaxNetworkMessageSize != group.MaxNetworkMessageSize)
                return false;

            if (PublishingInterval != group.PublishingInterval)
                return false;

            if (KeepAliveTime != group.KeepAliveTime)
                return false;

            if (Priority != group.Priority)
                return false;

            if (!(string.IsNullOrEmpty(HeaderLayoutUri) && string.IsNullOrEmpty(group.HeaderLayoutUri)) && HeaderLayoutUri != group.HeaderLayoutUri)
                return false;
            
            // The settings models are converted to data types first so both sides are compared in
            // the same form.
            if (!TypeUtils.IsEqual(TransportSettings?.ToDataType(), group.TransportSettings))
                return false;

            if (!TypeUtils.IsEqual(MessageSettings?.ToDataType(), group.MessageSettings))
                return false;

            return true;
        }

        internal DataSetWriterModel FindWriter(string name)
        {
            return m_writers.FirstOrDefault(item => item.Name == name);
        }

        /// <summary>
        /// The synchronization context and status are disposed first. Every writer is then disposed
        /// and the list cleared, so the final PropagateWriterGroup reaches no writers.
        /// </summary>
        public void Dispose()
        {
            m_synchronizationContext.Dispose();
            Status.Dispose();
            
            foreach (var writer in m_writers)
            {
                writer.Dispose();
            }

            m_writers.Clear();

            DisposeWriterGroup();
        }

        #region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public WriterGroupModel()
        :
            this(null)
        {

        }

        /// <summary>
        /// Initializes the object with the specified Template
        /// </summary>
        public WriterGroupModel(WriterGroupModel template, NormeTra.UaBase.DummyArgument dummy = null)
        :
            base(template)
        {
            // Only property values and diagnostics are copied; the writer list starts empty, and
            // no runtime group, locator or message context is set.
            if (template != null)
            {
                if (template.Diagnostics != null)
                {
                    Diagnostics = new PubSubDiagnosticsWriterGroupModel(template.Diagnostics);
                }
                HeaderLayoutUri = (string)template.HeaderLayoutUri?.Clone();
                KeepAliveTime = template.KeepAliveTime;
                LocaleIds = (string[])template.LocaleIds?.Clone();
                if (template.MessageSettings != null)
                {
                    MessageSettings = new WriterGroupMessageModel(template.MessageSettings);
                }
                Priority = template.Priority;
                PublishingInterval = template.PublishingInterval;
                if (template.TransportSettings != null)
                {
                    TransportSettings = new WriterGroupTransportModel(template.TransportSettings);
                }
                WriterGroupId = template.WriterGroupId;
            }
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Provides access to the HeaderLayoutUri property.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = NormeTra.UaBase.Namespaces.OpcUa)]
        public string HeaderLayoutUri
        {
            get { return m_HeaderLayoutUri;  }
            set { this.SetField(ref m_HeaderLayoutUri, value, "HeaderLayoutUri"); }
        }

        /// <summary>
        /// Provides access to the KeepAliveTime property.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = NormeTra.UaBase.Namespaces.OpcUa)]
        public double KeepAliveTime
        {
            get { return m_KeepAliveTime;  }
            set { this.SetField(ref m_KeepAliveTime, value, "KeepAliveTime"); }
        }

        /// <summary>
        /// Provides access to the LocaleIds property.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = NormeTra.UaBase.Namespaces.OpcUa)]
        public string[] LocaleIds
        {
            get { return m_LocaleIds;  }
            set { this.SetField(ref m_LocaleIds, value, "LocaleIds"); }
        }

        /// <summary>
        /// Provides access to the Priority property.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = NormeTra.UaBase.Namespaces.OpcUa)]
        public byte Priority
        {
            get { return m_Priority;  }
            set { this.SetField(ref m_Priority, value, "Priority"); }
        }

        /// <summary>
        /// Provides access to the PublishingInterval property.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = NormeTra.UaBase.Namespaces.OpcUa)]
        public double PublishingInterval
        {
            get { return m_PublishingInterval;  }
            set { this.SetField(ref m_PublishingInterval, value, "PublishingInterval"); }
        }

        /// <summary>
        /// Provides access to the WriterGroupId property.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = NormeTra.UaBase.Namespaces.OpcUa)]
        public ushort WriterGroupId
        {
            get { return m_WriterGroupId;  }
            set { this.SetField(ref m_WriterGroupId, value, "WriterGroupId"); }
        }

        #endregion
        #region Optional Children
        /// <summary>
        /// Provides access to the Diagnostics property.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = NormeTra.UaBase.Namespaces.OpcUa)]
        public PubSubDiagnosticsWriterGroupModel Diagnostics { get; set; }


        /// <summary>
        /// Provides access to the MessageSettings property.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = NormeTra.UaBase.Namespaces.OpcUa)]
        public WriterGroupMessageModel MessageSettings { get; set; }


        /// <summary>
        /// Provides access to the TransportSettings property.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = NormeTra.UaBase.Namespaces.OpcUa)]
        public WriterGroupTransportModel TransportSettings { get; set; }

        #endregion

        /// <summary>
        /// Provides access to the WriterGroupMethods property.
        /// </summary>
        public IWriterGroupMethods WriterGroupMethods { get; set; }

        /// <summary>
        /// Finds a DispatchMethod for the specified node.
        /// </summary>
        /// <param name="objectId">The node id of the object associated with the method.</param>
        /// <param name="methodId">The node id of the method being called.</param>
        /// <returns></returns>
        public virtual CallMethodEventHandler GetMethodDispatcher(
            RequestContext context, 
            NodeId objectId,
            NodeId methodId)
        {
            // The same dispatcher is returned for every object and method id; DispatchMethod
            // selects by MethodDeclarationId.
            return DispatchMethod;
        }

        /// <summary>
        /// Dispatches the WriterGroup object methods.
        /// </summary>
        public virtual StatusCode DispatchMethod(
            RequestContext context,
            MethodHandle methodHandle,
            IList<Variant> inputArguments,
            List<StatusCode> inputArgumentResults,
            List<Variant> outputArguments)
        {

            // An explicit WriterGroupMethods takes precedence; otherwise this object is used only
            // if it implements IWriterGroupMethods, and if neither exists the call is denied.
            IWriterGroupMethods instance = WriterGroupMethods;

            if (instance == null)
            {
                instance = this as IWriterGroupMethods;

                if (instance == null)
                {
                    return StatusCodes.BadUserAccessDenied;
                }
            }

            if (methodHandle.MethodDeclarationId == MethodIds.WriterGroupType_AddDataSetWriter)
            {
                NodeId dataSetWriterId = null;

                // The first input argument is decoded as a DataSetWriterDataType, with a new
                // instance as the default value.
                var result = instance.AddDataSetWriter(
                    context,
                    this,
                    inputArguments[0].GetValue(new DataSetWriterDataType()),
                    out dataSetWriterId);

                // The new writer's node id is written to the output argument only on success.
                if (result.IsGood())
                {
                    outputArguments[0] = new Variant(dataSetWriterId);
                }

                return result;
            }

            if (methodHandle.MethodDeclarationId == MethodIds.WriterGroupType_RemoveDataSetWriter)
            {
                var result = instance.RemoveDataSetWriter(
                    context,
                    this,
                    inputArguments[0].ToNodeId());

                return result;
            }

            // Any method other than AddDataSetWriter or RemoveDataSetWriter is rejected.
            return StatusCodes.BadMethodInvalid;
        }
    }
}
