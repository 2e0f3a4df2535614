/*
 * Runs one PubSub connection: it keeps the configuration as model properties, owns the live
 * IPubSubConnection built by a provider, and holds the writer and reader groups under it. The
 * constructor checks its dependencies, copies the configuration and subscribes to Status so every
 * change of ReducedState sets IsParentEnabled on all groups before it builds the connection.
 * Update changes Address and TransportSettings in place, then rebuilds the connection, which
 * disposes the old one and hands the new one to every group. Diagnostics events from the
 * connection are posted through a synchronization context. Node method calls for adding and
 * removing groups are routed to an IPubSubConnectionMethods provider.
 */
namespace NormeTra.UaServer
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq;

    using NormeTra.UaBase;
    using KeyValuePair = NormeTra.UaBase.KeyValuePair;

    #endregion // Using Directives

    [UaTypeDefinition(NodeId = 14209, NamespaceUri = "http://opcfoundation.org/UA/")]
    [UaAutoNodeVersion()]
    public partial class PubSubConnectionModel :
        BaseObjectModel,
        INotifyCollectionChanged,
        IEnumerable<PubSubGroupModel>,
        IDisposable,
        IMethodDispatcher
    {
        #region Private Fields

        /// <summary>
        /// Created once per instance; Connection_DiagnosticsUpdated posts its work here, and
        /// Dispose releases it first.
        /// </summary>
        private readonly SynchronizationContextPoster m_synchronizationContext;
        private readonly IPubSubConnectionProvider m_connectionProvider;
        private readonly IDataSetLocator m_locator;
        private readonly IPubSubVariableService m_variableService;
        private readonly MessageContext m_messageContext;
        /// <summary>
        /// The live connection; CreateConnection replaces it and DisposeConnection sets it back to
        /// null.
        /// </summary>
        private IPubSubConnection m_connection;
        /// <summary>
        /// Writer and reader groups live in separate lists, so a writer group and a reader group
        /// may share a name.
        /// </summary>
        private List<WriterGroupModel> m_writerGroups = new List<WriterGroupModel>();
        private List<ReaderGroupModel> m_readerGroups = new List<ReaderGroupModel>();

        #endregion // Private Fields

        #region Properties

        [UaInstanceDeclaration(AttributeId = 1, IsAttribute = true)]
        public NodeId NodeId
        {
            get;
            set;
        }

        /// <summary>
        /// Fixed at construction; Update throws when given a different non-null name.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Returns the live list itself, so an enumeration running during an add or remove sees the
        /// change.
        /// </summary>
        public IEnumerable<WriterGroupModel> WriterGroups { get { return m_writerGroups; } }
        public IEnumerable<ReaderGroupModel> ReaderGroups { get { return m_readerGroups; } }

        #endregion // Properties

        #region INotifyCollectionChanged

        /// <summary>
        /// Raised once per single group added or removed, with the group as the changed item.
        /// </summary>
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        #endregion // INotifyCollectionChanged

        #region Constructor

        /// <summary>
        /// The internal constructor throws if any dependency is null, and it builds a live
        /// connection through the provider before returning.
        /// </summary>
        internal PubSubConnectionModel(
            PubSubConnectionDataType configuration,
            MessageContext messageContext,
            IPubSubConnectionProvider connectionProvider,
            IDataSetLocator locator,
            IPubSubVariableService variableService)
        {
            if (configuration == null) throw new ArgumentNullException(nameof(configuration));
            if (messageContext == null) throw new ArgumentNullException(nameof(messageContext));
            if (connectionProvider == null) throw new ArgumentNullException(nameof(connectionProvider));
            if (locator == null) throw new ArgumentNullException(nameof(locator));
            if (variableService == null) throw new ArgumentNullException(nameof(variableService));

            m_synchronizationContext = SynchronizationContextPoster.Create();
            m_messageContext = messageContext;
            m_connectionProvider = connectionProvider;
            m_locator = locator;
            m_variableService = variableService;

            Name = configuration.Name;
            Address = NetworkAddressModel.Create(configuration.Address);
            // The configured collection is read through a List cast; a null collection stays null.
            ConnectionProperties = ((List<KeyValuePair>)configuration.ConnectionProperties)?.ToArray();
            PublisherId = configuration.PublisherId;
            TransportProfileUri = new SelectionListModel<string>() { Value = configuration.TransportProfileUri };
            // This may be null when no settings are given and the profile is not UDP UADP. Update
            // then keeps requiring null settings.
            TransportSettings = CreateTransportSettings(configuration.TransportSettings, configuration.TransportProfileUri);
            Diagnostics = new PubSubDiagnosticsConnectionModel();

            Status = new PubSubStatusModel();
            Status.IsParentEnabled = true;
            // Subscribed before SetEnabled, so the initial enabled state and every later change,
            // including those from Update, reach the groups through PropagateState.
            Status.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(PubSubStatusModel.ReducedState))
                {
                    PropagateState();
                }
            };
            Status.SetEnabled(configuration.Enabled);

            // IsConfiguring is cleared only after the connection exists and Status holds it.
            CreateConnection();
            Status.IsConfiguring = false;
        }
        #endregion //Constructor

        #region Update

        /// <summary>
        /// EnterConfiguringState and LeaveConfiguringState only toggle Status.IsConfiguring;
        /// callers pair them around a batch of changes.
        /// </summary>
        internal void EnterConfiguringState()
        {
            Status.IsConfiguring = true;
        }

        internal void LeaveConfiguringState()
        {
            Status.IsConfiguring = false;
        }

        /// <summary>
        /// Updates the connection with a new configuration.
        /// </summary>
        /// <param name="configuration"></param>
        /// <returns> BadRequestNotAllowed If the Wrong Connection Transport Type was used.</returns>
        internal StatusCode Update(PubSubConnectionDataType configuration)
        {
            // A null Name keeps the current name; only a different non-null name is rejected.
            if (configuration == null) throw new ArgumentNullException(nameof(configuration));
            if (configuration.Name != null && configuration.Name != Name)
            {
                throw new InvalidOperationException("The name of a Connection cannot be changed.");
            }
            StatusCode result;
            // Address must keep its presence: if it exists now and is given, it is updated in
            // place; if only one side has it, the result is BadRequestNotAllowed; if both lack it,
            // nothing happens.
            if (Address != null)
            {
                if (configuration.Address != null)
                {
                    result = Address.Update(configuration.Address);
                    if (result.IsBad()) return result;
                }
                else
                {
                    return StatusCodes.BadRequestNotAllowed;
                }
            }
            else if (configuration.Address != null)
            {
                return StatusCodes.BadRequestNotAllowed;
            }

            // TransportSettings follows the same presence rule, checked after Address, so a
            // rejection here returns with Address already updated.
            if (TransportSettings != null)
            {
                if (configuration.TransportSettings != null)
                {
                    result = TransportSettings.Update(configuration.TransportSettings);
                    if (result.IsBad()) return result;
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

            // The remaining fields are replaced outright, and a null properties list clears them.
            ConnectionProperties = ((List<KeyValuePair>)configuration.ConnectionProperties)?.ToArray();
            PublisherId = configuration.PublisherId;
            TransportProfileUri.Value = configuration.TransportProfileUri;
            // If this changes ReducedState, the Status handler set in the constructor pushes the
            // new enabled flag to all groups.
            Status.SetEnabled(configuration.Enabled);

            // The connection is rebuilt on every successful field update, even when nothing
            // changed.
            try
            {
                CreateConnection();
            }
            catch (InvalidOperationException)
            {
                // InvalidOperationException passes to the caller; any other failure becomes a bad
                // status code, with m_connection left null because DisposeConnection ran first.
                throw;
            }
            catch (Exception ex)
            {
                return new StatusCode(ex);
            }

            return StatusCodes.Good;
        }

        /// <summary>
        /// The old connection is disposed before the provider is asked for a new one, so two
        /// connections never exist at once.
        /// </summary>
        private void CreateConnection()
        {
            DisposeConnection();
            // Null Address, TransportProfileUri or TransportSettings reach the provider as null.
            var connection = m_connectionProvider.CreateConnection(
                (Variant)PublisherId,
                TransportProfileUri?.Value,
                Address?.ToDataType(),
                ConnectionProperties,
                TransportSettings?.ToDataType()
            );
            // Subscribed before the connection is stored, so DisposeConnection can always
            // unsubscribe the same handler.
            connection.DiagnosticsUpdated += Connection_DiagnosticsUpdated;

            m_connection = connection;
            // Groups get the new connection before Status does.
            PropagateConnection();
            Status.PubSubElement = connection;
        }

        /// <summary>
        /// Does nothing when there is no connection, so calling it twice is harmless.
        /// </summary>
        private void DisposeConnection()
        {
            if (m_connection != null)
            {
                m_connection.DiagnosticsUpdated -= Connection_DiagnosticsUpdated;
                m_connection.Dispose();
                m_connection = null;

                Status.PubSubElement = null;
            }
        }

        private void Connection_DiagnosticsUpdated(object sender, PubSubConnectionDiagnosticsEventArgs e)
        {
            // The work is posted, not run inline, so model values change on the captured context
            // and not on the connection's thread.
            m_synchronizationContext.Post(
                _ =>
                {
                    // The ResolvedAddress node may be absent, in which case only the total
                    // counters are refreshed.
                    if (Diagnostics.LiveValues.ResolvedAddress != null)
                    {
                        Diagnostics.LiveValues.ResolvedAddress.Value = e.ResolvedAddress;
                    }
                    Diagnostics.UpdateTotalCounters();
                },
                null
            );
        }

        #endregion // Update

        #region Serialization

        /// <summary>
        /// Builds the configuration back from model state; Enabled is the negation of
        /// Status.IsDisabled, and includePersistOnlyData is handed to each group's own ToDataType.
        /// </summary>
        internal virtual PubSubConnectionDataType ToDataType(bool includePersistOnlyData)
        {
            return new PubSubConnectionDataType()
            {
                Address = Address?.ToDataType(),
                ConnectionProperties = (KeyValuePairCollection)ConnectionProperties,
                Enabled = !Status.IsDisabled,
                Name = Name,
                PublisherId = new Variant(PublisherId),
                ReaderGroups = new ReaderGroupDataTypeCollection(ReaderGroups.Select(g => g.ToDataType(includePersistOnlyData))),
                TransportProfileUri = TransportProfileUri?.Value,
                TransportSettings = TransportSettings?.ToDataType(),
                WriterGroups = new WriterGroupDataTypeCollection(WriterGroups.Select(g => g.ToDataType(includePersistOnlyData)))
            };
        }

        /// <summary>
        /// Picks the model from the runtime type of the settings; null or unmatched settings fall
        /// through to the profile check below.
        /// </summary>
        private static ConnectionTransportModel CreateTransportSettings(ConnectionTransportDataType transportSettings, string transportProfileUri)
        {
            switch (transportSettings)
            {
                case DatagramConnectionTransport2DataType st2:
                    return new DatagramConnectionTransportModel(st2);
                case DatagramConnectionTransportDataType st1:
                    return new DatagramConnectionTransportModel(st1);
                case BrokerConnectionTransportDataType bt:
                    return new BrokerConnectionTransportModel(bt);
            }
            // Only the UDP UADP profile URI (or "opc.udp") gets default datagram settings. Any other
            // profile without settings yields null.
            if (transportProfileUri == "http://opcfoundation.org/UA-Profile/Transport/pubsub-udp-uadp"
                || transportProfileUri == "opc.udp") // UDP Transport without transport settings, use the default settings
            {
                return new DatagramConnectionTransportModel();
            }
            else
            {
                return null;
            }
        }
        #endregion // Serialization

        #region Internal Functions

        /// <summary>
        /// Rejects a writer group whose name is already used by another writer group, returning
        /// null with BadBrowseNameDuplicated; otherwise the group is built on the current
        /// connection.
        /// </summary>
        internal WriterGroupModel AddWriterGroup(WriterGroupDataType configuration, out StatusCode code)
        {
            if (FindWriterGroup(configuration.Name) != null)
            {
                code = StatusCodes.BadBrowseNameDuplicated;
                return null;
            }

            var writerGroup = new WriterGroupModel(m_connection, configuration, m_messageContext, m_locator);
            // Adding raises CollectionChanged before Connection and the parent flag are assigned,
            // so listeners see the group before those are set.
            AddWriterGroup(writerGroup);

            writerGroup.Connection = m_connection;
            // The new group learns the connection's enabled state now, because PropagateState only
            // reaches groups already in the list.
            writerGroup.Status.IsParentEnabled = Status.ReducedState == ReducedPubSubState.Enabled;
            code = StatusCodes.Good;

            return writerGroup;
        }

        /// <summary>
        /// Private overload that stores the group and raises the Add notification.
        /// </summary>
        private void AddWriterGroup(WriterGroupModel writerGroupModel)
        {
            m_writerGroups.Add(writerGroupModel);
            CollectionChanged?.Invoke(
                this,
                new NotifyCollectionChangedEventArgs(
                    NotifyCollectionChangedAction.Add,
                    writerGroupModel
                )
            );
        }

        /// <summary>
        /// Mirrors AddWriterGroup for reader groups, which also get the variable service.
        /// </summary>
        internal ReaderGroupModel AddReaderGroup(
            ReaderGroupDataType configuration,
            out StatusCode code
        )
        {
            if (FindReaderGroup(configuration.Name) != null)
            {
                code = StatusCodes.BadBrowseNameDuplicated;
                return null;
            }

            var readerGroup = new ReaderGroupModel(m_connection, configuration, m_messageContext, m_locator, m_variableService);
            AddReaderGroup(readerGroup);

            readerGroup.Connection = m_connection;
            readerGroup.Status.IsParentEnabled = Status.ReducedState == ReducedPubSubState.Enabled;
            code = StatusCodes.Good;

            return readerGroup;

        }

        private void AddReaderGroup(ReaderGroupModel readerGroupModel)
        {
            m_readerGroups.Add(readerGroupModel);
            CollectionChanged?.Invoke(
                this,
                new NotifyCollectionChangedEventArgs(
                    NotifyCollectionChangedAction.Add,
                    readerGroupModel
                )
            );
        }

        /// <summary>
        /// The group is disposed even when it was not in the list; the Remove notification fires
        /// only when it was.
        /// </summary>
        private void RemoveReaderGroup(ReaderGroupModel readerGroupModel)
        {
            if (m_readerGroups.Remove(readerGroupModel))
            {
                CollectionChanged?.Invoke(
                    this,
                    new NotifyCollectionChangedEventArgs(
                        NotifyCollectionChangedAction.Remove,
                        readerGroupModel
                    )
                );
            }
            readerGroupModel.Dispose();
        }

        /// <summary>
        /// Same as RemoveReaderGroup, for writer groups.
        /// </summary>
        private void RemoveWriterGroup(WriterGroupModel writerGroupModel)
        {
            if (m_writerGroups.Remove(writerGroupModel))
            {
                CollectionChanged?.Invoke(
                    this,
                    new NotifyCollectionChangedEventArgs(
                        NotifyCollectionChangedAction.Remove,
                        writerGroupModel
                    )
                );
            }
            writerGroupModel.Dispose();
        }

        #endregion //Internal Functions
        #region Public Functions

        /// <summary>
        /// Enumerates all reader groups first, then all writer groups.
        /// </summary>
        public IEnumerator<PubSubGroupModel> GetEnumerator()
        {
            return m_readerGroups.Concat<PubSubGroupModel>(m_writerGroups).GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Hands the current connection, or null, to every group; CreateConnection calls it after
        /// each rebuild.
        /// </summary>
        private void PropagateConnection()
        {
            foreach (var writerGroup in m_writerGroups)
            {
                writerGroup.Connection = m_connection;
            }
            foreach (var readerGroup in m_readerGroups)
            {
                readerGroup.Connection = m_connection;
            }
        }

        /// <summary>
        /// Groups count as having an enabled parent only while ReducedState is exactly Enabled; any
        /// other state disables them.
        /// </summary>
        private void PropagateState()
        {
            var enabled = Status.ReducedState == ReducedPubSubState.Enabled;
            foreach (var writerGroup in m_writerGroups)
            {
                writerGroup.Status.IsParentEnabled = enabled;
            }
            foreach (var readerGroup in m_readerGroups)
            {
                readerGroup.Status.IsParentEnabled = enabled;
            }
        }

        /// <summary>
        /// Returns the first writer group whose Name equals the given one, or null; lookups are
        /// case-sensitive.
        /// </summary>
        internal WriterGroupModel FindWriterGroup(string name)
        {
            return m_writerGroups.FirstOrDefault(r => r.Name == name);
        }

        internal ReaderGroupModel FindReaderGroup(string name)
        {
            return m_readerGroups.FirstOrDefault(r => r.Name == name);
        }

        /// <summary>
        /// Returns true when a group was found, removed and disposed, and false when no group had
        /// that name.
        /// </summary>
        internal bool RemoveWriterGroup(string name)
        {
            var group = FindWriterGroup(name);

            if (group != null)
            {
                RemoveWriterGroup(group);
                return true;
            }
            return false;
        }

        internal bool RemoveReaderGroup(string name)
        {
            var group = FindReaderGroup(name);

            if (group != null)
            {
                RemoveReaderGroup(group);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Matches on transport profile, address and transport settings only; name, publisher id
        /// and enabled state are not compared.
        /// </summary>
        internal bool IsMatch(PubSubConnectionDataType con)
        {
            return (TransportProfileUri?.Value == con.TransportProfileUri)
                && TypeUtils.IsEqual(Address?.ToDataType(), con.Address)
                && TypeUtils.IsEqual(TransportSettings?.ToDataType(), con.TransportSettings);
        }

        /// <summary>
        /// Returns the first reader group whose own IsMatch accepts the given configuration, or
        /// null.
        /// </summary>
        internal ReaderGroupModel MatchReaderGroup(ReaderGroupDataType group)
        {
            return m_readerGroups.FirstOrDefault(g => g.IsMatch(group));
        }

        internal WriterGroupModel MatchWriterGroup(WriterGroupDataType group)
        {
            return m_writerGroups.FirstOrDefault(g => g.IsMatch(group));
        }

        /// <summary>
        /// Releases the context and Status first, then disposes and clears both group lists, and
        /// closes the connection last, so groups are disposed while it still exists.
        /// </summary>
        public void Dispose()
        {
            m_synchronizationContext.Dispose();
            Status.Dispose();
            foreach (var group in m_writerGroups)
            {
                group.Dispose();
            }
            m_writerGroups.Clear();
            foreach (var group in m_readerGroups)
            {
                group.Dispose();
            }
            m_readerGroups.Clear();
            DisposeConnection();
        }
        #endregion // Public Functions

        #region Methods

        /// <summary>
        /// Returns the same dispatcher whatever object and method ids are asked for.
        /// </summary>
        public virtual CallMethodEventHandler GetMethodDispatcher(RequestContext context, NodeId objectId, NodeId methodId)
        {
            return DispatchMethod;
        }

        /// <summary>
        /// The PubSubConnectionMethods property wins; otherwise the model itself is used if it
        /// implements IPubSubConnectionMethods, and with neither the call fails with
        /// BadUserAccessDenied.
        /// </summary>
        public virtual StatusCode DispatchMethod(RequestContext context, MethodHandle methodHandle, IList<Variant> inputArguments, List<StatusCode> inputArgumentResults, List<Variant> outputArguments)
        {
            // find the service provider for the connection.
            var serviceProvider = this.PubSubConnectionMethods ?? (this as IPubSubConnectionMethods);

            // dispatch to service provider.
            if (serviceProvider == null)
            {
                return StatusCodes.BadUserAccessDenied;
            }

            if (methodHandle.MethodDeclarationId == MethodIds.PubSubConnectionType_AddReaderGroup)
            {
                NodeId groupId;
                // A first argument that does not hold a ReaderGroupDataType falls back to an empty
                // one; the group id is written to the first output slot only on success.
                StatusCode error = serviceProvider.AddReaderGroup(context, this, inputArguments[0].GetValue<ReaderGroupDataType>(new ReaderGroupDataType()), out groupId);
                if (error.IsGood())
                {
                    outputArguments[0] = new Variant(groupId);
                }
                return error;
            }

            if (methodHandle.MethodDeclarationId == MethodIds.PubSubConnectionType_AddWriterGroup)
            {
                NodeId groupId;
                StatusCode error = serviceProvider.AddWriterGroup(context, this, inputArguments[0].GetValue<WriterGroupDataType>(new WriterGroupDataType()), out groupId);
                if (error.IsGood())
                {
                    outputArguments[0] = new Variant(groupId);
                }
                return error;
            }

            if (methodHandle.MethodDeclarationId == MethodIds.PubSubConnectionType_RemoveGroup)
            {
                // The first argument is read as the NodeId of the group to remove, and no output
                // is written.
                StatusCode error = serviceProvider.RemoveGroup(context, this, inputArguments[0].ToNodeId());
                return error;
            }
            // Any method id other than the three handled above gets BadMethodInvalid.
            return StatusCodes.BadMethodInvalid;
        }

        /// <summary>
        /// Optional provider for the add and remove methods; when unset, DispatchMethod falls back
        /// to the model itself.
        /// </summary>
        public IPubSubConnectionMethods PubSubConnectionMethods { get; set; }

        #endregion // Methods
    }
}
